/*
 * Runs a seven-step tutorial in a fixed order. Each frame, Update reads game state from the spawn,
 * level, lose and minimap objects and opens the next panel once the previous one has been closed.
 * showPanel and hideAllPanels also set the overlay Image's alpha and turn the GraphicRaycaster on
 * or off along with the panels. The close button restores time scale if stopTimeScale is set, and
 * after the last panel it saves "false" under the GAME_TUTORIAL PlayerPrefs key.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialScript : MonoBehaviour
{

	/// <summary>
	/// Defaults to true, so a first run with no saved key shows the tutorial.
	/// </summary>
	private bool tutorialEnabled = true;

	public GraphicRaycaster graphicRaycaster; 
	public LevelController levelController;
	public SpawnController spawnController;
	public LoseManager loseManager;
	public GameObject minimapRight, minimapLeft;
	public GameObject[] panels;

	private bool tutorialComplete;
	/// <summary>
	/// Each flag is set when its panel opens, not when it closes; the next step also waits for
	/// panelIsActive to go false.
	/// </summary>
	private bool _tut_shoot_done; //PANEL_1
	private bool _tut_movement_done; //PANEL_2
	private bool _tut_minimap_done; //PANEL_3
	private bool _tut_barricade_done; //PANEL_4
	private bool _tut_fake_tree_done; //PANEL_5
	private bool _tut_end_level_done; //PANEL_6
	private bool _tut_enjoy_done; //PANEL_7

	/// <summary>
	/// Set by showPanel and cleared by hidePanel, so it is true while a panel is waiting to be
	/// closed.
	/// </summary>
	private bool panelIsActive;
	private Image image;

	public bool stopTimeScale;

	void Awake()
	{
		image = GetComponent<Image>();
	}
	// Use this for initialization
	void Start () {
		
		// Starts with every panel hidden, the overlay transparent and its raycaster off.
		hideAllPanels();

		if (PlayerPrefs.HasKey("GAME_TUTORIAL"))
		{
			// Any stored value other than exactly "true" turns the tutorial off.
			tutorialEnabled = PlayerPrefs.GetString("GAME_TUTORIAL", "true").Equals("true");
		}
		else
		{
			PlayerPrefs.SetString("GAME_TUTORIAL", "true");
		}
	}

	public void Update()
	{
		if(tutorialComplete || !tutorialEnabled)
		{
			// Once panel 7 has opened, this switches the component off for good, and the close
			// button still works through the UI.
			enabled = false;
			return;
		}
		
		//PANEL_1
		if (spawnController.running && !_tut_shoot_done)
		{
			_tut_shoot_done = true;
			// The first step does not check panelIsActive, because no earlier panel can be open.
			showPanel(0);
			if (stopTimeScale)
				Time.timeScale = 0;
		}
		//PANEL_2
		else if (_tut_shoot_done && !panelIsActive && !_tut_movement_done)
		{
			_tut_movement_done = true;
			showPanel(1);
			if (stopTimeScale)
				Time.timeScale = 0;
		}
		//PANEL_3
		else if (_tut_movement_done && !panelIsActive && !_tut_minimap_done && (minimapLeft.activeSelf || minimapRight.active))
		{
			_tut_minimap_done = true;
			showPanel(2);
			if (stopTimeScale)
				Time.timeScale = 0;
		}
		//PANEL_4
		else if (_tut_minimap_done && !panelIsActive && !_tut_barricade_done && (spawnController.currentWave > 1 || loseManager.totalBarricades <= 0))
		{
			_tut_barricade_done = true;
			showPanel(3);
			if(stopTimeScale)
				Time.timeScale = 0;
		}
		//PANEL_5
		else if (_tut_barricade_done && !panelIsActive && !_tut_fake_tree_done)
		{
			_tut_fake_tree_done = true;
			showPanel(4);
			if (stopTimeScale)
				Time.timeScale = 0;
		}
		//PANEL_6
		else if (_tut_fake_tree_done && !panelIsActive && levelController.levelCompleted && !_tut_end_level_done)
		{
			_tut_end_level_done = true;
			showPanel(5);
			if (stopTimeScale)
				Time.timeScale = 0;
		}
		//PANEL_7
		else if (_tut_end_level_done && !panelIsActive && !_tut_enjoy_done)
		{
			_tut_enjoy_done = true;
			// Set before the panel shows, so the next Update disables the component while panel 7
			// stays open.
			tutorialComplete = true;
			showPanel(6);
			if (stopTimeScale)
				Time.timeScale = 0;
		}
	}

	public void hidePanel(int index)
	{
		if (panels != null)
		{
			panels[index].SetActive(false);
		}

		panelIsActive = false;
	}

	public void showPanel(int index)
	{
		hideAllPanels();

		if(panels != null)
		{
				panels[index].SetActive(true);
		}

		if(image != null)
		{
			image.color = new Color(image.color.r, image.color.g, image.color.b, 0.7f);
		}
		graphicRaycaster.enabled = true;

		panelIsActive = true;
	}

	public void hideAllPanels()
	{
		// Goes through hidePanel for each index, which also clears panelIsActive.
		for(int i=0;i<panels.Length;i++)
		{
			hidePanel(i);
		}

		if (image != null)
		{
			image.color = new Color(image.color.r, image.color.g, image.color.b, 0);
		}
		graphicRaycaster.enabled = false;
	}

	public void ButtonClosePanelTutorial()
	{
		hideAllPanels();

		if(stopTimeScale)
			Time.timeScale = 1;

		// The preference is saved as "false" only after panel 7 has opened.
		if (tutorialComplete)
		{
			PlayerPrefs.SetString("GAME_TUTORIAL", "false");
			tutorialEnabled = false;
		}
	}
}

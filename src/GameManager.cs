/*
 * Keeps one game manager alive across scenes. On its first Awake it loads language and reached
 * level from PlayerPrefs, and it saves them back as levels are completed. Other scripts read
 * FreezeGame and currentLevelStats. playLevel builds the level's audio bundle group through
 * AudioManager first and then instantiates that level's prefab.
 */
using UnityEngine;

/// Single game manager kept across scenes: settings, the running level's stats and flags.
public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    [Header("Settings")]
    public string currentLanguage;
    public int currentLevel;

    [Header("Level State")]
    public LevelStats currentLevelStats = new LevelStats();
    public bool FreezeGame;
    public bool KillEveryone;

    [Header("Ads")]
    public bool useAds;

    [Header("Levels")]
    public GameObject[] levelsPrefabs;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            if (instance != this)
            {
                Destroy(this.gameObject);
            }
            // A duplicate returns before reading settings, so it never touches the live instance's
            // values.
            return;
        }

        GameSettings settings = getGameSettings();
        currentLanguage = settings.language;
        currentLevel = settings.level;
    }

    public GameSettings getGameSettings()
    {
        // Defaults when nothing is saved are the device language, music on and level 0.
        return new GameSettings(PlayerPrefs.GetString("LANGUAGE", new UtilsCustom().getDeviceLanguage()),
            PlayerPrefs.GetInt("MUSIC", 1) == 1,
            PlayerPrefs.GetInt("LEVEL", 0));
    }

    public void setGameSettings(GameSettings settings)
    {
        PlayerPrefs.SetString("LANGUAGE", settings.language);
        PlayerPrefs.SetInt("MUSIC", settings.musicEnabled ? 1 : 0);
        PlayerPrefs.SetInt("LEVEL", settings.level);
        // Only currentLanguage is mirrored here; callers that change the level set currentLevel
        // themselves.
        currentLanguage = settings.language;
    }

    public void clearLevelStats()
    {
        currentLevelStats = new LevelStats();
    }

    public void levelCompletedManager(int level)
    {
        // Completing level 2 stores 3 as the reached level and keeps the saved language and music
        // choice.
        currentLevel = level + 1;
        GameSettings settings = getGameSettings();
        setGameSettings(new GameSettings(settings.language, settings.musicEnabled, currentLevel));
    }

    public void playLevel(int level)
    {
        currentLevel = level;
        // The level's own sounds and music need their bundle group before the level starts.
        if (AudioManager.instance != null)
        {
            // level must be a valid index into levelsPrefabs, and that prefab must carry a
            // LevelConfiguration.
            AudioManager.instance.createBundleGroup(levelsPrefabs[level].GetComponent<LevelConfiguration>().levelBundleName, true);
        }
        Instantiate(levelsPrefabs[level]);
        Debug.Log("GameManager playLevel(): " + level);
    }
}

/*
 * Switches between the level-complete and game-over views, making the other one inactive. It fills
 * the shown view's children named TextScore and the like with GameManager's current level stats.
 * Without a GameManager the view opens with its texts unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

/// The shared UI (object "UI"): shows the level's end views filled with the level stats.
public class UIController : MonoBehaviour
{
    public GameObject levelCompleteView;
    public GameObject gameOverView;

    public void setLevelCompleteView()
    {
        gameOverView.SetActive(false);
        levelCompleteView.SetActive(true);
        setStatsTexts(levelCompleteView);
    }

    public void setGameOverView()
    {
        levelCompleteView.SetActive(false);
        gameOverView.SetActive(true);
        setStatsTexts(gameOverView);
    }

    private void setStatsTexts(GameObject view)
    {
        if (GameManager.instance == null) return;
        LevelStats stats = GameManager.instance.currentLevelStats;
        // The time is truncated to whole seconds: 125.7 becomes 125, shown as "2:05".
        int seconds = (int)stats.TotalTime;
        // names and values pair up by index, so both arrays must keep the same order.
        string[] names = { "TextScore", "TextBestScore", "TextEnemiesKilled", "TextShots", "TextTotalTime", "TextWaves" };
        string[] values = { stats.Score.ToString(), stats.BestScore.ToString(), stats.TotalEnemyKilled.ToString(),
            stats.ShotsAmount.ToString(), string.Format("{0}:{1:D2}", seconds / 60, seconds % 60), stats.MaxWaves.ToString() };
        for (int i = 0; i < names.Length; i++)
        {
            Transform child = view.transform.Find(names[i]);
            // A view without one of these children simply skips that stat.
            if (child != null)
            {
                child.GetComponent<Text>().text = values[i];
            }
        }
    }
}

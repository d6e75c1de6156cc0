using System;

/// Stats of the level being played, shown by UIController's end views.
[Serializable]
public class LevelStats
{
    public string level;
    public int Score;
    public int BestScore;
    public int ShotsAmount;
    public int TotalEnemyKilled;
    public int MaxWaves;
    public float TotalTime;
}

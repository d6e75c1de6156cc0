using System;

/// One score board entry, stored as {name, score}.
[Serializable]
public class HighScoresModel
{
    public string name;
    public int score;

    public HighScoresModel(string name, int score)
    {
        this.name = name;
        this.score = score;
    }
}

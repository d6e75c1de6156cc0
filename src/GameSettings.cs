/*
 * Language, music switch and reached level, as GameManager keeps them in PlayerPrefs.
 */
using System;

[Serializable]
public class GameSettings
{
    public string language;
    public bool musicEnabled;
    public int level;

    public GameSettings(string language, bool musicEnabled, int level)
    {
        this.language = language;
        this.musicEnabled = musicEnabled;
        this.level = level;
    }
}

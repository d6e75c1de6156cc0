using System;

/// <summary>
/// The level's display name in each language the game offers.
/// </summary>
[Serializable]
public class LevelName
{
    public string Español;
    public string English;
    public string Deutsch;
}

using UnityEngine;

/// <summary>
/// Names and bundle keys of a level, on the level root tagged "Level".
/// </summary>
public class LevelConfiguration : MonoBehaviour
{
    public LevelName levelName;

    [Header("Audio and texts")]
    public string levelBundleName;
    public string levelEnemiesBundleName;
    public string levelMusicName;
    public string initialMessageTextName;
}

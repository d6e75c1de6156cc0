/// <summary>
/// Three enemy categories: Ground, Air, and GroundAir, naming both.
/// </summary>
public enum EnemyCategoryEnum
{
    Ground,
    Air,
    GroundAir
}

/// <summary>
/// Unity stores enum fields as their numbers, so add new names at the end.
/// </summary>
public enum GameCharacterNameEnum
{
    Soldier,
    Police,
    Dron
}

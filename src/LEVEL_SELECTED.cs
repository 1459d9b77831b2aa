/// <summary>
/// Worlds by index, as Player.SaveGame.WorldSelected counts them (0 to 2).
/// </summary>
public enum LEVEL_SELECTED
{
    LARGE_WORLD_THREE = 2
}

/// <summary>
/// Indices of the hero's weapon slots (Player.SaveGame.WeaponSlots), numbered as WeaponType.
/// </summary>
public static class TYPES
{
    public const int CUT = (int)WeaponType.CUT;
    public const int GUN = (int)WeaponType.GUN;
    public const int ENERGY = (int)WeaponType.ENERGY;
}

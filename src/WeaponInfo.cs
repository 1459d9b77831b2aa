/*
 * Holds one weapon's unlock, possession and ammo state, cleared by the constructor through Reset.
 */
using UnityEngine;

public class WeaponInfo
{
	public bool Unlocked;
	public bool Possessed;
	public float Ammo;
    internal int lastAmmo = -1;
	public WeaponInfo()
	{
		Reset();
	}
	public void Reset()
	{
		Unlocked =false;
		Possessed = false;
		Ammo = 0;
        lastAmmo = -1;
	}
}

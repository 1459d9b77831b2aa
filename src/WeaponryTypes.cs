/*
 * Serializable data types for the player's weapons, guns, energy beams and traps. Damage writes
 * its values into a hit target's Params and sends it a "hit" message. The config classes hold
 * per-item settings plus runtime references filled in later. Weaponry.Init instantiates every
 * melee weapon and gun hand model, parents each to its hand at zero offset, and hides and
 * deactivates it. It also gives each weapon, gun and energy config the shared Wielder.
 */
using System;
using Drakkar;
using UnityEngine;

[Serializable]
public class Damage
{
    [PreferenceSpecific(500)]
    public DAMAGE_TYPE Type;
	
	[PreferenceSpecific(450)]
    public float BaseDamage = 10, KnockBack = 0;
    [PreferenceSpecific(410)]
    public bool CanFrag = false, Vampire = false;
    [PreferenceSpecific(380)]
    public bool NoActivators = true;

    public void SendHit(State_Controller hit_sc, State_Controller sender, Transform localTransform)
    {
        // A null target makes the hit a no-op. Every Params slot used here is written on each
        // call, so nothing from an earlier hit is left in them.
        if (hit_sc == null) return;
        hit_sc.Params.F1 = BaseDamage;
        hit_sc.Params.F2 = KnockBack;
        // Booleans are passed as 0/1: F3 holds Vampire and P2 holds CanFrag. P1 holds the
        // DAMAGE_TYPE as its integer value.
        hit_sc.Params.F3 = Vampire ? 1 : 0;
        hit_sc.Params.P1 = (int)Type;
        hit_sc.Params.P2 = CanFrag ? 1 : 0;
        hit_sc.Params.P3 = 0;
        hit_sc.Params.O1 = localTransform;

        if (NoActivators)
        {
            hit_sc.Params.O2 = Charlie_SC.instance;
        }
        else
        {
            hit_sc.Params.O2 = null;
        }

		hit_sc.Get_Msg("hit", sender);
    }
}

[Serializable]
public class TrapConfig
{

    [Spawnable]
    public GameObject Prefab;
    public bool Instant;
    public int SpriteFrame;
    public int DefaultAmmo;
}

[Serializable]
public class WeaponConfig
{

    public GameObject Prefab;
    public int SpriteFrame;
    [Spawnable]
    public GameObject Debris;
    public string IdleAnimation = string.Empty;
    public string RunAnimation = string.Empty;
}

[Serializable]
public class GunConfig
{
    public Damage damage;
    [PreferenceSpecific] public float MaxDistance = 10;
    public string AttackAnimation = "Fire1";
    public string IdleAnimation = "Idle";
    public string RunAnimation = "Run";
    internal Transform LeftFire;
    internal Transform RightFire;
    public int DefaultAmmo;

    public int SpriteFrame;

    public GameObject RightHand;
    public GameObject LeftHand;
    [Spawnable] public GameObject Trail;
    [Spawnable] public GameObject SpawnableBullet;
    [Spawnable] public GameObject FireFX;

    internal GameObject rightHandSpawned;
    internal GameObject leftHandSpawned;

    public Color FlashColor = Color.black;
    internal ParticleSystem leftParticle;
    internal ParticleSystem rightParticle;

    [Spawnable]
    public GameObject Debris;
    public SoundFX[] ShotSound;
    internal GameObject Wielder;
    internal LineRenderer L_Trail;
    internal LineRenderer R_Trail;
}


[Serializable]
public class EnergyConfig
{
    public Damage damagePerSecond;
    [Spawnable] public GameObject EnergyRay;
    [Spawnable] public GameObject EnergyEnd;
    public float MaxDistance = 10;

    public int maxReflections = 2;
    public int DefaultAmmo;

    public int SpriteFrame;

    public Color FlashColor = Color.white;

    /// <summary>
    /// Fixed sizes: four ray objects and three beam handlers, allocated per config whatever
    /// maxReflections is.
    /// </summary>
    internal GameObject[] Rays = new GameObject[4];
    internal EnergyBeamHandler[] Lines = new EnergyBeamHandler[3];
    internal GameObject Wielder;
}

[Serializable]
public class Weaponry
{
    public GameObject Wielder;
    public Transform RightHand;
    public Transform LeftHand;
    public Transform EnergySpot;
    public WeaponConfig[] Weapons;
    public LayerMask GunLayers;
    public GunConfig[] Guns;
    public EnergyConfig[] Energy;
    [Spawnable] public GameObject TrapSpawnFX;
    public SoundFX NoAmmoSound;
    public TrapConfig[] Traps;

    internal WeaponType CurrentWeaponType;
    internal Weapon currentCut;
    internal Weapon[] WeaponsCut;

    public int InitialWeapon = -1;
    internal int CurrentWeapon = -1;

    public void Init()
    {
        // WeaponsCut[w] is the Weapon component of the instance made from Weapons[w], so the two
        // arrays share indices.
        WeaponsCut = new Weapon[Weapons.Length];
        for (int w = 0; w < Weapons.Length; w++)
        {
            // Each prefab must carry a Weapon component. Instances are hidden from the hierarchy,
            // snapped onto RightHand and left inactive.
            GameObject go = UnityEngine.Object.Instantiate(Weapons[w].Prefab) as GameObject;
            WeaponsCut[w] = go.GetComponent<Weapon>();
            WeaponsCut[w].Wielder = Wielder;
            go.hideFlags = HideFlags.HideInHierarchy;

            go.transform.parent = RightHand;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.SetActive(false);
        }

        for (int g = 0; g < Guns.Length; g++)
        {
            if (Guns[g].RightHand)
            {
                Guns[g].rightHandSpawned = UnityEngine.Object.Instantiate(Guns[g].RightHand) as GameObject;
                // Optional children named "fire" and "shell" provide the fire transform and the
                // shell's particle system; a missing "fire" leaves RightFire null.
                Guns[g].RightFire = Guns[g].rightHandSpawned.transform.FindChild("fire");
                Transform shell = Guns[g].rightHandSpawned.transform.FindChild("shell");
                if (shell) Guns[g].rightParticle = shell.particleSystem;

                Guns[g].rightHandSpawned.hideFlags = HideFlags.HideInHierarchy;

                Guns[g].rightHandSpawned.transform.parent = RightHand;
                Guns[g].rightHandSpawned.transform.localPosition = Vector3.zero;
                Guns[g].rightHandSpawned.transform.localRotation = Quaternion.identity;
                Guns[g].rightHandSpawned.SetActive(false);
            }

            // Left-hand models are set up the same way but parented to LeftHand; a gun may have
            // either, both or neither.
            if (Guns[g].LeftHand)
            {
                Guns[g].leftHandSpawned = UnityEngine.Object.Instantiate(Guns[g].LeftHand) as GameObject;
                Guns[g].LeftFire = Guns[g].leftHandSpawned.transform.FindChild("fire");
                Transform shell = Guns[g].leftHandSpawned.transform.FindChild("shell");
                if (shell) Guns[g].leftParticle = shell.particleSystem;

                Guns[g].leftHandSpawned.hideFlags = HideFlags.HideInHierarchy;

                Guns[g].leftHandSpawned.transform.parent = LeftHand;
                Guns[g].leftHandSpawned.transform.localPosition = Vector3.zero;
                Guns[g].leftHandSpawned.transform.localRotation = Quaternion.identity;
                Guns[g].leftHandSpawned.SetActive(false);
            }

            // Every gun gets the Wielder, even one without hand models.
            Guns[g].Wielder = Wielder;
        }

        for (int e = 0; e < Energy.Length; e++)
        {
            // Energy configs only get the Wielder here; their Rays and Lines are not filled by
            // Init.
            Energy[e].Wielder = Wielder;
        }
    }
}

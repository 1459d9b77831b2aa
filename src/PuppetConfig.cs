/*
 * Holds Inspector-editable data for an enemy puppet: death pieces and loot, sound sets, and attack
 * settings. Its only behaviour is a frame-driven pause that gates attacks.
 */
using System;
using UnityEngine;

[Serializable]
public class PuppetDeathConfig
{
    public GameObject RagDollType;
    [SubSpawnable()]
    public GameObject Piece1;
    [SubSpawnable()]
    public GameObject Piece2;
    public Transform Piece1Anchor;
    public Transform Piece2Anchor;
    public Transform CutPoint;
    [SubSpawnable()]
    public GameObject Loot;
}
[Serializable]
public class PuppetAudio
{
    public Drakkar.SoundFX[] Awake;
    public Drakkar.SoundFX[] Attack;
    public Drakkar.SoundFX[] Hit;
}

[Serializable]
public class PuppetAttackConfig
{
    public bool Armed;
    [AnimSelector]
    public string IdleAnim;
    [AnimSelector]
    public string RunAnim;
    public bool RangedAttack;
    [SubSpawnable()]
    public GameObject Missile;
    public Transform ShootSpot;
    public float RangedAttackTime = 1f;
    public float PreAttackIdle = 0.0f;
    public int ComboLength = 2;
    public Transform[] Hands;
    public Weapon CurrentWeapon;
    float currentAttackIdle = 0.0f;

    /// <summary>
    /// Call once per frame. It returns false without counting time while gameplay is off, and adds
    /// DeltaTime until the total reaches PreAttackIdle, then returns true once and resets. With
    /// PreAttackIdle 0.5 and frames of 0.2, it returns true on the fourth call; with the default 0,
    /// it returns true on every call.
    /// </summary>
    public bool CouldAttack()
    {
        if (!Game_SC.GameplayOn)
            return false;
        if (currentAttackIdle >= PreAttackIdle)
        {
            currentAttackIdle = 0f;
            return true;
        }
        else
        {
            currentAttackIdle += Drakkar.DrakkarTime.DeltaTime();
            return false;
        }
    }
}

/*
 * Holds a puppet's health, pain threshold and hit effects. ApplyDamage subtracts scaled damage
 * from CurrentEnergy and reports whether that single hit met PainThreshold. IsDead and IsFragged
 * then read the running total, and HandleFire must be called each frame to stop fire started by
 * HitVFX.
 */
using System;
using UnityEngine;
using Drakkar;

[Serializable]
public class PuppetProperties
{
    public float Energy;
    internal float CurrentEnergy;
    public float PainThreshold;
    public float RecoveryTime = .5f;
    public float DamageMultiplier = 1f;
    public ParticleSystem FireFX;
    public ParticleSystem IceFX;
    public AudioSource FireSFX;
	[Spawnable]
    public GameObject FreezeOn;
	[Spawnable]
	public GameObject FreezeOff;
	[Spawnable]
	public GameObject FreezeFrag;
	public Transform HitSpot;
    public Transform MeshRoot;

    internal float FireFXTime;

    public PuppetProperties()
    {
        ResetEnergy();
    }

    public void ResetEnergy()
    {
        CurrentEnergy = Energy;
    }

    public bool ApplyDamage(float d)
    {
        // Example: with d = 10 and multiplier 1.5, 15 is removed, and the result is true when
        // PainThreshold is 12 or less.
        CurrentEnergy -= d * DamageMultiplier;

        return d * DamageMultiplier >= PainThreshold;
    }

    public void HitVFX(DAMAGE_TYPE type)
    {
        switch (type)
        {
            case DAMAGE_TYPE.BLUNT: D_MainSpawner.spawn("Hit", HitSpot); break;
            case DAMAGE_TYPE.CUT: D_MainSpawner.spawn("HitCut", HitSpot); break;
            case DAMAGE_TYPE.GUN: D_MainSpawner.spawn("HitGun", HitSpot); break;
            // Fire starts only when its effect is not already playing, and lasts 1 second of
            // HandleFire countdown.
            case DAMAGE_TYPE.FIRE: if (!FireFX.isPlaying) { FireFX.Play(true); FireSFX.Play(); FireFXTime = 1f; } break;
        }
    }

    public void HandleFire()
    {
        if (FireFXTime > 0f)
        {
            FireFXTime -= Time.deltaTime;

            if (FireFXTime <= 0f)
                StopFire();
        }
        else FireFXTime = 0f;
    }

    public void StopFire()
    {
        FireFX.Stop(true);
        FireSFX.Stop();
    }

    public bool IsFragged()
    {
        // Fragged once energy passes -60% of the maximum: with Energy 100, at CurrentEnergy -60 or
        // below.
        return CurrentEnergy <= -Energy * 0.6f;
    }

    public bool IsDead()
    {
        return CurrentEnergy <= 0f;
    }

    public void PlayIce()
    {
        IceFX.Clear(true);
        IceFX.Play(true);
    }

    public void StopIce()
    {
        IceFX.Stop(true);
    }

    public void ClearIce()
    {
        IceFX.Clear(true);
    }
}

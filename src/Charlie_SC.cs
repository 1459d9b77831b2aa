using UnityEngine;
using System;
using Drakkar;

[Serializable]
public class GroundColl
{
    public LayerMask CollisionLayers;
    public LayerMask GroundCollisionLayers;
    public LayerMask UnstableGround;
    public float GroundCollisionOffset;
    public float GroundCollisionRadius = 0.4f;

    public bool IsOnGround(Transform t)
    {
        // The sphere centre is raised by GroundCollisionOffset so the check sits just above the
        // feet.
        return Physics.CheckSphere(t.position + (Vector3.up * GroundCollisionOffset), GroundCollisionRadius, CollisionLayers);
    }

    public bool IsOnRealGround(Transform t)
    {
        return Physics.CheckSphere(t.position + (Vector3.up * GroundCollisionOffset), GroundCollisionRadius, GroundCollisionLayers);
    }

    public bool IsOnUnstableGround(Transform t)
    {
        return Physics.CheckSphere(t.position + (Vector3.up * GroundCollisionOffset), GroundCollisionRadius, UnstableGround);
    }
}

[Serializable]
public class CharlieSounds
{
    public SoundFX[] Steps;
    public SoundFX[] AttacksSmall;
    public SoundFX[] AttacksMed;
    public SoundFX[] AttacksBig;
    public SoundFX[] Jumps;
    public SoundFX[] Hits;
    public SoundFX[] Deaths;
    public SoundFX[] Falls;
}

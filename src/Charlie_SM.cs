using UnityEngine;
using Drakkar;

/// <summary>
/// The hero's state machine: it drives the parts Charlie_SC holds (pad, jumps, melee combo, gun,
/// energy beam, traps, hits, death and respawn).
/// </summary>
public class Charlie_SM : StateMachine<Charlie_SC>
{
    public enum STATES
    {
        RUN = 0,
        JUMP,
        FLIP,
        FALL,
        MELEE,
        GUN,
        ENERGY,
        HIT,
        DEAD = 14,
        // NUM_STATES sizes the state table, so it must stay last.
        NUM_STATES
    }

    // Values sent as Params.P1 with "SetWeapon" by a pickup; kept clear of the drawer slots 0..2.
    public static class GUNSTATES
    {
        public const int READY = 100;
    }

    public static class ENERGIESTATES
    {
        public const int READY = 200;
    }

    // Upward speed of a jump at JumpMultiplier 1.
    public const float JUMP_SPEED = 7f;
    // Seconds in which a new hit does no damage, and seconds the red hit sprite stays on.
    public const float POST_HIT_INVULNERABILITY = 1f;
    public const float HIT_FX_TIME = 0.2f;
    public const float RESPAWN_TIME = 3f;
    /// <summary>How far below his checkpoint the hero has fallen off the level.</summary>
    public const float FALL_DEATH_DEPTH = 20f;

    // Jump input this frame (a new press) and last frame (held), so a held key jumps once.
    private bool jumpPressed;
    private bool jumpHeld;
    // A melee press during a swing chains the next one, with the combo index it will take.
    private bool nextSwing;
    private int nextCombo;
    // Seconds left before the gun may fire its next round (half a clip: a clip cut short by
    // another one restarts without firing twice as fast).
    private float shotCooldown;
    private bool leftShot;

    private void Awake()
    {
        Init_StateMachine((byte)STATES.NUM_STATES, (byte)STATES.RUN);
    }

    protected override void Setup_States()
    {
        Set_Event(SM_MACHINE_EVENT.FIRST_BOOT, FirstBoot);
        Set_Event(SM_MACHINE_EVENT.EXTERNAL_UPDATE, ExternalUpdate);

        Register_Msg("hit", MSG_Hit);
        Register_Msg("SetWeapon", MSG_SetWeapon);
        Register_Msg("SetTrap", MSG_SetTrap);
        Register_Msg("CamC", MSG_CamC);
        Register_Msg("Woff", () => { sc.SetWeaponOff(); });

        Edit_State((byte)STATES.RUN);
        Set_State_Event(SM_STATE_EVENT.ENTER, Run_StateEnter);
        Set_State_Event(SM_STATE_EVENT.UPDATE, Run_StateUpdate);

        Edit_State((byte)STATES.JUMP);
        Set_State_Event(SM_STATE_EVENT.ENTER, Jump_StateEnter);
        Set_State_Event(SM_STATE_EVENT.UPDATE, Air_StateUpdate);

        Edit_State((byte)STATES.FLIP);
        Set_State_Event(SM_STATE_EVENT.ENTER, Flip_StateEnter);
        Set_State_Event(SM_STATE_EVENT.UPDATE, Air_StateUpdate);

        Edit_State((byte)STATES.FALL);
        Set_State_Event(SM_STATE_EVENT.ENTER, Fall_StateEnter);
        Set_State_Event(SM_STATE_EVENT.UPDATE, Air_StateUpdate);

        Edit_State((byte)STATES.MELEE);
        Set_State_Event(SM_STATE_EVENT.ENTER, Melee_StateEnter);
        Set_State_Event(SM_STATE_EVENT.UPDATE, Melee_StateUpdate);
        Set_State_Event(SM_STATE_EVENT.EXIT, Melee_StateExit);
        Set_State_Event(SM_STATE_EVENT.TIMER, Melee_StateTimer);
        // The weapon's hit zone is switched on only by the swing's own animation event.
        Register_State_Msg("Won", () => { sc.SetWeaponOn(); });

        Edit_State((byte)STATES.GUN);
        Set_State_Event(SM_STATE_EVENT.ENTER, Ranged_StateEnter);
        Set_State_Event(SM_STATE_EVENT.UPDATE, Gun_StateUpdate);
        Set_State_Event(SM_STATE_EVENT.EXIT, Ranged_StateExit);

        Edit_State((byte)STATES.ENERGY);
        Set_State_Event(SM_STATE_EVENT.ENTER, Ranged_StateEnter);
        Set_State_Event(SM_STATE_EVENT.UPDATE, Energy_StateUpdate);
        Set_State_Event(SM_STATE_EVENT.EXIT, Ranged_StateExit);

        Edit_State((byte)STATES.HIT);
        Set_State_Event(SM_STATE_EVENT.ENTER, Hit_StateEnter);
        Set_State_Event(SM_STATE_EVENT.EXIT, () => { sc._rootMove.enabled = true; });
        Set_State_Event(SM_STATE_EVENT.TIMER, Hit_StateTimer);

        Edit_State((byte)STATES.DEAD);
        Set_State_Event(SM_STATE_EVENT.ENTER, Dead_StateEnter);
        Set_State_Event(SM_STATE_EVENT.TIMER, Dead_StateTimer);
    }

    // ------------------------------ FIRST BOOT -------------------------

    private void FirstBoot()
    {
        // The configured energy is in only now, so the energy is filled here.
        sc.Properties.ResetEnergy();
        sc.Weapons.Init();
        sc.GUI_Setup();
        sc.gameCameraTransform = Camera_SC.instance.maincamera.transform;
        // After Weapons.Init: the weapons' Awake resolves the layer masks.
        sc.EnergyLayers = Weapon.floorLayer | Weapon.dynamicsLayer | Weapon.destroyableLayer | Weapon.pushableLayer;
        sc.RestoreWeapons();
        sc.StoreMasterCheckPoint(sc._transform);
        // No trap of this level is down yet (the spawner's pools have counted their copies off).
        Player.CurrentTrapsNum = 0;
    }

    // ------------------------------ EVERY FRAME -------------------------

    private void ExternalUpdate()
    {
        bool jump = sc.CTRL_Jump();
        jumpPressed = jump && !jumpHeld;
        jumpHeld = jump;

        if (sc.hitFX > 0f)
        {
            sc.hitFX -= Time.deltaTime;
            if (sc.hitFX <= 0f) sc.s_Hit.SetEnable(false);
        }
        if (sc.postHitInvulnerability > 0f) sc.postHitInvulnerability -= Time.deltaTime;
        sc.Properties.HandleFire();

        sc.ShowHideGUI();
        if (sc.current_state == (byte)STATES.DEAD) return;
        // Off the level: a fall death, with no push (P3).
        if (sc._transform.position.y < sc.CheckPointPosition.y - FALL_DEATH_DEPTH)
        {
            sc.Params.F2 = 0f;
            sc.Params.P3 = 1;
            Force_Change_State((byte)STATES.DEAD);
            return;
        }

        sc.HandleWeaponChange();
        sc.HandleTrapChange();
        sc.SlideOnEnemies();

        // The key balloon's button (B on the pad) hands the key to the activator that asked for it.
        Game_SC game = Game_SC.instance;
        if (sc.CurrentActivator != null && game.s_UseKey.enable
            && (DrakkarInput.Button(game.s_UseKey) || (DrakkarJoypad.JoyPad && DrakkarJoypad.GetBack())))
        {
            sc.CurrentActivator.Get_Msg("UseKey", sc);
        }
    }

    // ------------------------------ RUN -------------------------

    private void Run_StateEnter()
    {
        sc.shouldDoubleJump = false;
        sc.MeshRoot.localRotation = Quaternion.identity;
    }

    private void Run_StateUpdate()
    {
        Move();

        if (!Grounded())
        {
            Change_State((byte)STATES.FALL);
            return;
        }
        if (jumpPressed)
        {
            Change_State((byte)STATES.JUMP);
            return;
        }
        if (!DrakkarJoypad.JoyPad) sc.Attacking = sc.ShowAttackPad();
        if (sc.CTRL_Attack())
        {
            if (sc.Weapons.CurrentWeaponType == WeaponType.GUN && Player.SaveGame.WeaponSlots[1] >= 0)
            {
                Change_State((byte)STATES.GUN);
                return;
            }
            if (sc.Weapons.CurrentWeaponType == WeaponType.ENERGY && Player.SaveGame.WeaponSlots[2] >= 0)
            {
                Change_State((byte)STATES.ENERGY);
                return;
            }
        }
        else if (MeleeInput())
        {
            Change_State((byte)STATES.MELEE);
            return;
        }

        PlayMoveAnimation();
    }

    // Idle or run clip of the weapon in hand.
    private void PlayMoveAnimation()
    {
        string idle = "Idle", run = "Run";
        int slot = Player.SaveGame.WeaponSlots[(int)sc.Weapons.CurrentWeaponType];
        if (slot >= 0 && sc.Weapons.CurrentWeaponType == WeaponType.CUT && sc.Weapons.Weapons[slot].IdleAnimation != string.Empty)
        {
            idle = sc.Weapons.Weapons[slot].IdleAnimation;
            if (sc.Weapons.Weapons[slot].RunAnimation != string.Empty) run = sc.Weapons.Weapons[slot].RunAnimation;
        }
        else if (slot >= 0 && sc.Weapons.CurrentWeaponType == WeaponType.GUN)
        {
            idle = sc.Weapons.Guns[slot].IdleAnimation;
            run = sc.Weapons.Guns[slot].RunAnimation;
        }
        string anim = sc.MoveScale > 0f ? run : idle;
        if (!sc._animation[anim].enabled) sc._animation.CrossFade(anim, Charlie_SC.ANIMCROSSFADE);
    }

    // Pad and motion input; without input (cinematics, pause) the hero stands still.
    private void Move()
    {
        sc._rootMove.MoveVectorScale.z = 0f;
        sc.ShowPad();
        sc.GetMotionInput();
    }

    private bool Grounded()
    {
        return sc.OnStairs || sc.GroundCollision.IsOnGround(sc._transform);
    }

    // The pad's melee button, or the touch "Cut" button, with a cut weapon slotted.
    private bool MeleeInput()
    {
        if (Player.SaveGame.WeaponSlots[0] < 0) return false;
        if (sc.CTRL_Melee()) return true;
        if (DrakkarJoypad.JoyPad || sc.isFiring || sc.Attacking || DrakkarTime.Pause || !Game_SC.GameplayOn
            || !DrakkarInput.ButtonDown(sc.s_Cut)) return false;
        sc.WeaponGUIControl.SwitchTo(0);
        sc._rootMove.MoveVectorScale.z = 1f;
        return true;
    }

    // ------------------------------ JUMP / FLIP / FALL -------------------------

    private void Jump_StateEnter()
    {
        sc.shouldDoubleJump = true;
        TakeOff("JumpA");
    }

    private void Flip_StateEnter()
    {
        sc.shouldDoubleJump = false;
        TakeOff("Flip");
    }

    private void TakeOff(string anim)
    {
        Vector3 v = sc._rigidbody.velocity;
        v.y = JUMP_SPEED * sc.JumpMultiplier;
        sc._rigidbody.velocity = v;
        sc._animation.CrossFade(anim, Charlie_SC.ANIMCROSSFADE);
        Sound(sc.Sounds.Jumps);
        Player.Notify_Jump();
    }

    private void Fall_StateEnter()
    {
        sc._animation.CrossFade("JumpC", Charlie_SC.ANIMCROSSFADE);
    }

    private void Air_StateUpdate()
    {
        Move();

        if (MeleeInput())
        {
            sc.shouldAttackJump = true;
            Change_State((byte)STATES.MELEE);
            return;
        }
        if (jumpPressed && sc.shouldDoubleJump)
        {
            Change_State((byte)STATES.FLIP);
            return;
        }
        float vy = sc._rigidbody.velocity.y;
        if (vy <= 0f && Grounded())
        {
            Change_State((byte)STATES.RUN);
            return;
        }
        // The flip clip plays to the landing; a plain jump turns into the fall on the way down.
        if (vy < 0f && sc.current_state == (byte)STATES.JUMP) Change_State((byte)STATES.FALL);
    }

    // ------------------------------ MELEE COMBO -------------------------

    private void Melee_StateEnter()
    {
        sc.HidePad();
        // The first swing takes the cut weapon in hand (CTRL_Melee leaves it hidden after a gun).
        if (nextCombo == 0) sc.SetWeaponType(WeaponType.CUT);
        sc.SetWeaponOff();
        sc.isInCombo = true;
        sc.currentCombo = nextCombo;
        nextCombo = 0;
        nextSwing = false;
        if (sc.shouldAttackJump)
        {
            sc.shouldAttackJump = false;
            Player.Notify_JumpAttack();
        }

        // The five swings repeat while currentCombo (the damage multiplier's index) keeps growing.
        int swing = sc.currentCombo % sc.AttacksWeapon.Length;
        sc.lastAttackAnim = sc.AttacksWeapon[swing];
        sc.currentAttack = sc._animation[sc.lastAttackAnim];
        sc.currentAttack.time = 0f;
        sc.currentAttack.speed = sc.Weapons.currentCut != null ? sc.Weapons.currentCut.Speed : 1f;
        sc._animation.Play(sc.lastAttackAnim);
        sc.attackTime = 0f;

        Sound(swing < 2 ? sc.Sounds.AttacksSmall : swing < 4 ? sc.Sounds.AttacksMed : sc.Sounds.AttacksBig);

        Set_Timer(sc.currentAttack.length / sc.currentAttack.speed);
    }

    private void Melee_StateUpdate()
    {
        sc.attackTime += Time.deltaTime;
        sc.ShowPad();
        if (MeleeInput()) nextSwing = true;
    }

    private void Melee_StateTimer()
    {
        sc.SetWeaponOff();
        if (nextSwing && Game_SC.GameplayOn)
        {
            nextCombo = sc.currentCombo + 1;
            Force_Change_State((byte)STATES.MELEE);
        }
        else Change_State(Grounded() ? (byte)STATES.RUN : (byte)STATES.FALL);
    }

    private void Melee_StateExit()
    {
        sc.SetWeaponOff();
        sc.isInCombo = false;
        sc.currentCombo = 0;
    }

    // ------------------------------ GUN / ENERGY -------------------------

    private void Ranged_StateEnter()
    {
        sc.AttackState = Attack_State.ENTER;
        shotCooldown = 0f;
    }

    private void Ranged_StateExit()
    {
        sc.EndAttackState();
    }

    // Movement and the attack pad go on while firing; false when the attack is over.
    private bool KeepFiring(WeaponType type)
    {
        Move();
        if (!DrakkarJoypad.JoyPad) sc.Attacking = sc.ShowAttackPad();
        if (!Grounded())
        {
            Change_State((byte)STATES.FALL);
            return false;
        }
        if (sc.Weapons.CurrentWeaponType != type || !sc.CTRL_Attack() || !Game_SC.GameplayOn)
        {
            Change_State((byte)STATES.RUN);
            return false;
        }
        return true;
    }

    private void Gun_StateUpdate()
    {
        if (!KeepFiring(WeaponType.GUN)) return;

        shotCooldown -= Time.deltaTime;
        // Every time the attack clip starts over, one round is fired.
        bool starts = sc.AttackState == Attack_State.ENTER;
        sc.PerformGunAttack();
        if (starts && sc.AttackState == Attack_State.UPDATE && shotCooldown <= 0f
            && sc.current_state == (byte)STATES.GUN)
        {
            Shoot();
        }
    }

    private void Shoot()
    {
        int g = Player.SaveGame.WeaponSlots[1];
        GunConfig gun = sc.Weapons.Guns[g];
        WeaponInfo info = Player.SaveGame.GunsInfo[g];
        if (info.Ammo <= 0f)
        {
            sc.OutOfAmmo();
            return;
        }
        info.Ammo -= 1f;
        shotCooldown = sc._animation[gun.AttackAnimation].length * 0.5f;

        // Two-handed guns fire from each hand in turn.
        leftShot = !leftShot && gun.LeftFire != null;
        Transform fire = leftShot ? gun.LeftFire : gun.RightFire != null ? gun.RightFire : sc.ShootPoint;
        ParticleSystem shell = leftShot ? gun.leftParticle : gun.rightParticle;
        if (shell) shell.Play();
        if (gun.FireFX) D_MainSpawner.spawn(gun.FireFX, fire);
        Sound(gun.ShotSound);

        Vector3 dir = sc.MeshRoot.forward;
        if (gun.SpawnableBullet)
        {
            GameObject go = D_MainSpawner.spawn(gun.SpawnableBullet, fire);
            if (!go) return;
            go.transform.rotation = Quaternion.LookRotation(dir, Vector3.up);
            go.GetComponent<Bullet>().Wielder = sc._gameObject;
            return;
        }

        // The ray runs on the body's aim line from the shoot point: a hand's fire point is off to
        // the side and would pass by a target straight ahead. The trail starts at the fire point.
        Vector3 from = sc.ShootPoint.position, end = from + dir * gun.MaxDistance;
        RaycastHit hit;
        if (Physics.Raycast(from, dir, out hit, gun.MaxDistance, sc.Weapons.GunLayers))
        {
            end = hit.point;
            gun.damage.SendHit(hit.collider.GetComponent<State_Controller>(), sc, sc._transform);
        }
        if (gun.Trail)
        {
            GameObject trail = D_MainSpawner.spawn(gun.Trail, fire);
            if (!trail) return;
            LineRenderer line = trail.GetComponent<LineRenderer>();
            if (leftShot) gun.L_Trail = line; else gun.R_Trail = line;
            line.SetPosition(0, fire.position);
            line.SetPosition(1, end);
        }
    }

    private void Energy_StateUpdate()
    {
        if (!KeepFiring(WeaponType.ENERGY)) return;
        if (Player.SaveGame.EnergyInfo[Player.SaveGame.WeaponSlots[2]].Ammo <= 0f)
        {
            sc.OutOfAmmo();
            Change_State((byte)STATES.RUN);
            return;
        }
        sc.PerformEnergyAttack();
    }

    // ------------------------------ HIT / DEAD -------------------------

    private void Hit_StateEnter()
    {
        sc.HidePad();
        sc.EndAttackState();
        sc.SetWeaponOff();
        string anim = Charlie_SC.HitAnims[Random.Range(0, Charlie_SC.HitAnims.Length)];
        sc._animation.Play(anim);
        // The root mover would hold the horizontal speed, so it rests while the knockback acts.
        sc._rootMove.enabled = false;
        if (sc.Params.F2 > 0f) sc._rigidbody.AddForce(-sc.Hitdirection, ForceMode.Impulse);
        Sound(sc.Sounds.Hits);
        // Ends a little early so the next clip's crossfade overlaps the hit's tail.
        Set_Timer(sc._animation[anim].length - Charlie_SC.ANIMCROSSFADE);
    }

    private void Hit_StateTimer()
    {
        Change_State(Grounded() ? (byte)STATES.RUN : (byte)STATES.FALL);
    }

    private void Dead_StateEnter()
    {
        sc.HidePad();
        sc.EndAttackState();
        sc.SetWeaponOff();
        sc.isInCombo = false;
        sc.currentCombo = 0;
        sc._rootMove.MoveVectorScale.z = 0f;
        sc._rigidbody.velocity = Vector3.zero;

        // The ragdoll must exist before the camera follows it; the mode in use comes back on revive.
        sc.DieWithRagdoll();
        Camera_SC.instance.SaveMode();
        Camera_SC.instance.Get_Msg("CharlieIsDead", sc);

        Player.Notify_Death();
        // P3 marks a death without a push: a fall.
        if (sc.Params.P3 != 0)
        {
            Player.Notify_Fall();
            Sound(sc.Sounds.Falls);
        }
        else Sound(sc.Sounds.Deaths);

        if (Player.GameMode == GAMEMODE.SURVIVAL) Game_SC.instance.Get_Msg("survDead", sc);
        else Set_Timer(RESPAWN_TIME);
    }

    private void Dead_StateTimer()
    {
        sc.Properties.ResetEnergy();
        sc.LoadCheckPoint();
        Change_State((byte)STATES.RUN);
    }

    // ------------------------------ MESSAGES -------------------------

    /// <summary>
    /// Params: F1 damage, F2 knockback, P1 damage type (from 3 up a continuous damage per second),
    /// P3 non-zero for a death without a push, O1 the source's transform.
    /// </summary>
    private void MSG_Hit()
    {
        if (sc.current_state == (byte)STATES.DEAD || sc.postHitInvulnerability > 0f) return;

        sc.Hitdirection = Vector3.zero;
        if (sc.Params.O1 != null) sc.Hitdirection = (sc.Params.O1 as Transform).position - sc._transform.position;
        if (sc.Params.F2 > 0f)
        {
            // Away from the source and up, scaled by the knockback, as the puppets take it.
            sc.Hitdirection.y = 0f;
            sc.Hitdirection.Normalize();
            sc.Hitdirection -= Vector3.up;
            sc.Hitdirection.Normalize();
            sc.Hitdirection *= sc.Params.F2;
        }

        bool continuous = sc.Params.P1 >= (int)DAMAGE_TYPE.ENERGY;
        sc.Properties.ApplyDamage(continuous ? sc.Params.F1 * Time.deltaTime : sc.Params.F1);
        // The hit's effect at the hit spot, as the puppets show it (fire burns for a second).
        sc.Properties.HitVFX((DAMAGE_TYPE)sc.Params.P1);
        sc.s_Hit.SetEnable(true);
        sc.hitFX = HIT_FX_TIME;

        if (sc.Properties.CurrentEnergy <= 0f) Force_Change_State((byte)STATES.DEAD);
        else if (!continuous)
        {
            sc.postHitInvulnerability = POST_HIT_INVULNERABILITY;
            Force_Change_State((byte)STATES.HIT);
        }
    }

    /// <summary>
    /// P1: the drawer slot (0..2, as WeaponType), or GUNSTATES/ENERGIESTATES.READY from a pickup.
    /// </summary>
    private void MSG_SetWeapon()
    {
        if (sc.current_state == (byte)STATES.DEAD) return;
        int slot = sc.Params.P1 == GUNSTATES.READY ? 1 : sc.Params.P1 == ENERGIESTATES.READY ? 2 : sc.Params.P1;
        if (Player.SaveGame.WeaponSlots[slot] < 0) return;
        WeaponType type = (WeaponType)slot;
        sc.SetWeaponType(type);
        sc.WeaponGUIControl.SwitchTo(slot);
        if (type != WeaponType.CUT) Player.SaveGame.lastShootableType = type;
    }

    /// <summary>
    /// Drops the trap of the drawer's selected slot at the hero; an instant one fires as it appears.
    /// </summary>
    private void MSG_SetTrap()
    {
        if (sc.current_state == (byte)STATES.DEAD) return;
        int trap = Player.SaveGame.TrapSlots[sc.TrapGUIControl.Selected];
        if (trap < 0) return;
        WeaponInfo info = Player.SaveGame.TrapsInfo[trap];
        if (info.Ammo <= 0f)
        {
            sc.OutOfAmmo();
            return;
        }
        TrapConfig config = sc.Weapons.Traps[trap];
        // Placed traps and the freeze count down themselves when spent; the air strike does not.
        bool counted = config.Prefab.GetComponent<Trap>().Instant != Instant_Type.AIRSTRIKE;
        if (counted)
        {
            if (Player.CurrentTrapsNum >= Charlie_SC.MAX_TRAPS) return;
            Player.CurrentTrapsNum++;
        }
        GameObject go = D_MainSpawner.spawn(config.Prefab, sc._transform);
        if (!go)
        {
            if (counted) Player.CurrentTrapsNum--;
            return;
        }
        // An instant trap still active found nothing to act on, so it is not spent.
        if (config.Instant && go.activeSelf)
        {
            go.SetActive(false);
            return;
        }
        info.Ammo -= 1f;
        if (sc.Weapons.TrapSpawnFX) D_MainSpawner.spawn(sc.Weapons.TrapSpawnFX, sc._transform);
    }

    // A custom camera zone hands its camera point (O1) to the camera.
    private void MSG_CamC()
    {
        Camera_SC.instance.Params.O1 = sc.Params.O1;
        Camera_SC.instance.Get_Msg("Custom", sc);
    }

    private void Sound(SoundFX[] set)
    {
        if (set != null && set.Length > 0) sc._audioM.PlayRandomSound(set, 0);
    }
}

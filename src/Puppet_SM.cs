/*
 * Drives an enemy puppet through a byte-indexed state machine: Awake sizes it and picks the
 * inspector-set start state, and Setup_States binds per-state enter, update, exit and timer
 * callbacks plus string messages to handlers. Machine-wide messages such as "hit", "att" and
 * "Frozen" can force state changes from anywhere, while some messages are bound only inside one
 * state's Edit_State block. The handlers share flags and counters kept on sc (frozen, Awake,
 * HasNotifiedCombat, currentCombo, Hitdirection, whiteFlashTime), so one state's exit conditions
 * often depend on values set by a message. ExternalUpdate ticks the hit flash, fire and launch
 * requests outside the per-state callbacks.
 */
using UnityEngine;
using Drakkar;

public class Puppet_SM:StateMachine<Puppet_SC> 
{
    /// <summary>
    /// Values are cast to byte for the machine, so the enum must stay under 256 entries; NUM_STATES
    /// is the count, not a real state, and new states must go before it.
    /// </summary>
    public enum STATES
    {
        INIT,
        IDLE,
        APROACHING,
        FALL,
        HIT,
        RECOVERY,
        KNOCKED,
        ATTACK_WEAPON,
        FROZEN,
        LAUNCHED,
        NUM_STATES
    };
    
	/// <summary>
	/// Start state set in the inspector and handed to the machine on Awake.
	/// </summary>
	public Puppet_SM.STATES InitialState;
	
	private Vector3 v3;
	
	/// <summary>
	/// Name of the attack clip chosen by AttackW_StateEnter.
	/// </summary>
	private string anim;
	
	private void Awake() 
	{
		// The machine gets NUM_STATES slots, one per real state, and starts in InitialState.
		Init_StateMachine((byte)STATES.NUM_STATES,(byte)InitialState);
	}
	
	protected override void Setup_States()
	{
        #region State Events
        // These two events are machine-wide, so they are bound before any Edit_State call.
        Set_Event(SM_MACHINE_EVENT.FIRST_BOOT, FirstBoot);    
        Set_Event(SM_MACHINE_EVENT.EXTERNAL_UPDATE, ExternalUpdate);    
 
        #endregion State Events

        #region State Messages
        // Messages registered here with Register_Msg are machine-wide; "att", "Won" and "Woff"
        // also get state-scoped bindings below.
        Register_Msg("hit", MSG_Hit);
        Register_Msg("Won", MSG_Won);
        Register_Msg("act", MSG_Act);
        Register_Msg("deact", ()=>{sc.currentActivator = null;});
        Register_Msg("Woff", ()=>{sc.SetWeaponOff();});
        // Adds an upward acceleration of 20.2 for this one call.
        Register_Msg("WindUp", ()=>{sc._rigidbody.AddForce(Vector3.up*20.2f,ForceMode.Acceleration);});
        Register_Msg("att", MSG_Attack);
        Register_Msg("lost", MSG_Lost);
        Register_Msg("stop_fire", MSG_StopFire);
        // Force_Change_State is the same call AttackW_StateTimer uses to re-enter ATTACK_WEAPON
        // from itself, so a second "Frozen" re-runs Frozen_StateEnter and restarts the freeze
        // timer.
        Register_Msg("Frozen", ()=>{Force_Change_State((byte)STATES.FROZEN);});
        Register_Msg("on", MSG_Wakeup);
        Register_Msg("off", MSG_Sleep);
   
        #endregion State Messages
 
 
        #region INIT
        
            // Each Edit_State selects the state that the following Set_State_Event and
            // Register_State_Msg calls bind to, so these blocks must stay in this order.
            Edit_State((byte)(STATES.INIT));
 
                Set_State_Event(SM_STATE_EVENT.ENTER, Init_StateEnter);  
              
        #endregion INIT
      
        #region IDLE
        
            Edit_State((byte)(STATES.IDLE));
 
                Set_State_Event(SM_STATE_EVENT.ENTER, Idle_StateEnter);    
                Set_State_Event(SM_STATE_EVENT.UPDATE, Idle_StateUpdate);    
        
        #endregion IDLE
    
       
        #region ATTACKING
        
            Edit_State((byte)(STATES.APROACHING));
 
                Set_State_Event(SM_STATE_EVENT.ENTER, Aproaching_StateEnter);  
                Set_State_Event(SM_STATE_EVENT.UPDATE, Aproaching_StateUpdate);  
                
                // In APROACHING, "att" goes to IDLE, whose update then checks CanAttackPlayer and
                // CouldAttack before entering ATTACK_WEAPON.
                Register_State_Msg("att", ()=>{Change_State((byte)STATES.IDLE);});
        
        #endregion ATTACKING
    
        #region FALL
        
            Edit_State((byte)(STATES.FALL));
 
                Set_State_Event(SM_STATE_EVENT.ENTER, Fall_StateEnter);  
                Set_State_Event(SM_STATE_EVENT.UPDATE, Fall_StateUpdate);    
                
        #endregion FALL
          
        #region HIT
        
            Edit_State((byte)(STATES.HIT));
 
                Set_State_Event(SM_STATE_EVENT.ENTER, Hit_StateEnter);  
                
        #endregion HIT
     
        #region RECOVERY
        
            Edit_State((byte)(STATES.RECOVERY));
 
                Set_State_Event(SM_STATE_EVENT.ENTER, Recovery_StateEnter);  
                
        #endregion RECOVERY
       
        #region KNOCKED
        
            Edit_State((byte)(STATES.KNOCKED));
 
                Set_State_Event(SM_STATE_EVENT.ENTER, Knocked_StateEnter);  
                Set_State_Event(SM_STATE_EVENT.UPDATE, Knocked_StateUpdate);  
                // KNOCKED leaves for RECOVERY from both UPDATE and TIMER: the update reacts to
                // landing while falling, and the 0.5 s timer covers a body already resting on the
                // ground.
                Set_State_Event(SM_STATE_EVENT.TIMER, Knocked_StateTimer);  
                
        #endregion KNOCKED  
   
        #region ATTACK_WEAPON
        
            Edit_State((byte)(STATES.ATTACK_WEAPON));
 
                Set_State_Event(SM_STATE_EVENT.ENTER, AttackW_StateEnter);  
                Set_State_Event(SM_STATE_EVENT.UPDATE, AttackW_StateUpdate);  
                Set_State_Event(SM_STATE_EVENT.TIMER, AttackW_StateTimer); 
                
                // Passes Params.P1 to SetWeaponHand; bound only while in ATTACK_WEAPON.
                Register_State_Msg("Wset", ()=>{sc.SetWeaponHand(sc.Params.P1);});
                Register_State_Msg("Won", ()=>{sc.SetWeaponOn();});
                Register_State_Msg("Woff", ()=>{sc.SetWeaponOff();});
                Register_State_Msg("shoot", MSG_Shoot);
 
        #endregion ATTACK_WEAPON 
  
        #region FROZEN
        
            Edit_State((byte)(STATES.FROZEN));
 
                Set_State_Event(SM_STATE_EVENT.ENTER, Frozen_StateEnter);  
                Set_State_Event(SM_STATE_EVENT.UPDATE, Frozen_StateUpdate);  
                Set_State_Event(SM_STATE_EVENT.EXIT, Frozen_StateExit);  
                // Of the states set up here, only FROZEN has an EXIT callback, so animation speeds
                // are restored however it is left.
                Set_State_Event(SM_STATE_EVENT.TIMER, Frozen_StateTimer);  
                
        #endregion FROZEN                    
                
                #region LAUNCHED
        
            Edit_State((byte)(STATES.LAUNCHED));
            
                // LAUNCHED has no timer; it lasts until Launched_StateUpdate sees ground.
                Set_State_Event(SM_STATE_EVENT.ENTER, Launched_StateEnter);  
                Set_State_Event(SM_STATE_EVENT.UPDATE, Launched_StateUpdate);  
                #endregion LAUNCHED          
        
    }
    
    #region MACHINE MESSAGES CALLBACKS
	
	
		
	private void MSG_Act()
    {
        // The `as` cast leaves currentActivator null when the sender is not an Activator_SC.
        sc.currentActivator = sc.sender as Activator_SC;
    }
    
    /// <summary>
    /// The weapon is not shown while frozen or during RECOVERY.
    /// </summary>
    private void MSG_Won()
    {
        if(sc.frozen){
            return;
        }
        
        if(sc.current_state != (byte)STATES.RECOVERY){
            sc.SetWeaponOn();
        }
    }   
    
	/// <summary>
	/// Applies one hit described by Params: Params.F1 is scaled by the player's combo and, when
	/// frozen, by FREEZE_DAMAGE before ApplyDamage; Params.F2 &gt; 0 selects the knockback path
	/// ending in KNOCKED, otherwise a knock ends in HIT. Both paths share identical death handling.
	/// </summary>
	private void MSG_Hit()
    {
        // Zero by default, so a frozen hit, or a hit with no source or an ENERGY hit, pushes no
        // horizontal knockback.
        sc.Hitdirection = Vector3.zero;
        
        if(!sc.frozen){
            if(sc.Params.O1 != null && sc.Params.P1 != (int)DAMAGE_TYPE.ENERGY)
            {
                sc.Hitdirection = (sc.Params.O1 as Transform).position - sc._transform.position;
                // Atan2(x, z) gives the yaw in degrees from +Z towards +X, so the puppet turns to
                // face the source; e.g. a source along +X gives 90.
                sc._rootMove.SetOrientation(Mathf.Atan2(sc.Hitdirection.x,sc.Hitdirection.z) * Mathf.Rad2Deg) ;
            }
        }

        Charlie_SC.instance.lastPuppetHit = sc;
        
        // The clamp keeps the index within 0..15, so DamageComboMultiplier needs at least 16
        // entries; a combo of 20 uses index 15.
        sc.Params.F1 *= Charlie_SC.DamageComboMultiplier[Mathf.Clamp(Charlie_SC.instance.currentCombo,0,15)];
        
        sc._skin.SetSkin("Hit");
        // Every hit wakes the puppet, so a sleeping one joins the fight when struck.
        MSG_Wakeup();
        
        // Starts the 0.1 s hit flash that ExternalUpdate counts down before resetting the skin.
        sc.whiteFlashTime = 0.1f;
        
        if(sc.frozen)
        {
            sc.Params.F1*=Charlie_SC.FREEZE_DAMAGE;
        }
        
        bool knocked;
        
        // ENERGY and FIRE count as continuous damage, scaled by frame time, and never knock back;
        // e.g. 50 per second at 0.02 s deals 1.
        if(sc.Params.P1 >= (int)DAMAGE_TYPE.ENERGY)
        {
            sc.Properties.ApplyDamage(sc.Params.F1 * Time.deltaTime);
            knocked = false;
        }
        else
        {
            knocked = sc.Properties.ApplyDamage(sc.Params.F1);
        }
        
        // Frozen puppets are never knocked, whatever ApplyDamage returned.
        if(sc.frozen)
        {
            knocked = false;
        }
        
        sc.Properties.HitVFX((DAMAGE_TYPE)sc.Params.P1);
        
        sc.Properties.MeshRoot.localPosition = Vector3.zero;
        
        // Only BLUNT and CUT hits feed the game combo.
        switch((DAMAGE_TYPE)sc.Params.P1)
        {
            case DAMAGE_TYPE.BLUNT:
            case DAMAGE_TYPE.CUT:
                Game_SC.instance.TryCombo(sc._transform);
            break;
        }
        
        // Hitdirection is normalized, tilted down by one unit, renormalized and scaled by F2; e.g.
        // a source one unit away along +X with F2 = 4 gives (1,0,0), then (1,-1,0), then
        // (0.707,-0.707,0), then (2.83,-2.83,0). A zero direction stays zero on Normalize, so the
        // result is (0,-F2,0).
        if(sc.Params.F2 > 0.0f)
        {
            sc.Hitdirection.Normalize();

            sc.Hitdirection -= Vector3.up;
            sc.Hitdirection.Normalize();
            sc.Hitdirection *= sc.Params.F2;
            
            // Death bookkeeping runs before a death style is chosen: health bonus, combat count,
            // spawn flag, boss count and loot.
            if(sc.Properties.IsDead())
            {
                if(sc.Params.F3 > 0.0f) 
                {
                    Bonus.SpawnBonus(sc._transform,BONUS_TYPE.HEALTH);
                }
                
                // Decrements only if this puppet counted itself in, keeping
                // Player.CombatNotifications balanced.
                if(sc.HasNotifiedCombat)
                {
                    sc.HasNotifiedCombat = false;
                    Player.CombatNotifications--;
                }    
                
                sc.AlreadySpawned = false;
                
                if(sc.BossSpawned)
                {
                    // BossSpawned is set in Launched_StateEnter, so only launched puppets reduce
                    // the Ufo count.
                    Ufo_SC.instance.alivePuppets-=1;
                }    
                
                sc.DeployLoot();
                
                // A frozen puppet always shatters with DieFrozenFragged, whatever the damage type.
                if(sc.frozen)
                {
                    
                    sc.DieFrozenFragged();
                    
                }else{
                    
                    switch((DAMAGE_TYPE)sc.Params.P1)
                    {
                        // GUN and CUT fragment only when P2 > 0 and IsFragged holds; otherwise GUN
                        // ragdolls and CUT dies in pieces.
                        case DAMAGE_TYPE.GUN:
                        
                            if(sc.Params.P2 > 0 && sc.Properties.IsFragged()){
                                sc.DieFragged();
                            }else{
                                sc.DieWithRagdoll();
                            }
                        break;
                        
                        case DAMAGE_TYPE.BLUNT:
                            sc.DieWithRagdoll();
                        break;
                        
                        case DAMAGE_TYPE.CUT:
                            if(sc.Params.P2 > 0 && sc.Properties.IsFragged()){
                                sc.DieFragged();
                            }else{
                                sc.DieInPieces();
                            }
                        break;
                        
                        case DAMAGE_TYPE.FIRE:
                        case DAMAGE_TYPE.ENERGY:
                            sc.DieFragged();
                        break;
                    }
                }
            }
            else
            {
                // On this path a knock forces KNOCKED, which pushes along -Hitdirection.
                if(knocked)
                {
                    Force_Change_State ((byte)STATES.KNOCKED);
                }
            }
        }else{
         
            // Same death handling as the branch above; Hitdirection keeps its raw value here
            // because no knockback vector is built.
            if(sc.Properties.IsDead())
            {
                 if(sc.Params.F3 > 0.0f) 
                {
                    Bonus.SpawnBonus(sc._transform,BONUS_TYPE.HEALTH);
                }
                
                if(sc.HasNotifiedCombat)
                {
                    sc.HasNotifiedCombat = false;
                    Player.CombatNotifications--;
                }
                
                  
                sc.AlreadySpawned = false;
                
                if(sc.BossSpawned)
                {
                    Ufo_SC.instance.alivePuppets-=1;
                }
                
                sc.DeployLoot();
                
                if(sc.frozen)
                {
                    
                    sc.DieFrozenFragged();
                    
                }else{
                    
                    
                    switch((DAMAGE_TYPE)sc.Params.P1)
                    {
                        case DAMAGE_TYPE.GUN:
                        
                            if(sc.Params.P2 > 0 &&sc.Properties.IsFragged()){
                                sc.DieFragged();
                            }else{
                                sc.DieWithRagdoll();
                            }
                        break;
                        
                        case DAMAGE_TYPE.BLUNT:
                            sc.DieWithRagdoll();
                        break;
                        
                        case DAMAGE_TYPE.CUT:
                        
                            if(sc.Params.P2 > 0 && sc.Properties.IsFragged()){
                                sc.DieFragged();
                            }else{
                                sc.DieInPieces();
                            }
                        break;
                        
                        case DAMAGE_TYPE.FIRE:
                        case DAMAGE_TYPE.ENERGY:
                            sc.DieFragged();
                        break;
                    }
                    
                }
            }
            else
            {
                if(knocked)
                {
                    // Without F2 a knock only plays a hit reaction, with no push.
                    Force_Change_State ((byte)STATES.HIT);
                }
            }
        }
        
    }    
    
    void MSG_StopFire()
    {
        // Stops the fire that Properties.HandleFire runs from ExternalUpdate.
        sc.Properties.StopFire();
    }
    
    void MSG_Attack()
    {
        // Attack requests are ignored while frozen.
        if(sc.frozen)
        {
            return;
        }
        
        // Charlie's DEAD state is handled like a dead player: the puppet goes back to IDLE rather
        // than attack.
        if(!Charlie_SC.instance.Properties.IsDead() && Charlie_SC.instance.current_state != (byte)Charlie_SM.STATES.DEAD){
            Change_State ((byte)STATES.ATTACK_WEAPON);
        }else{
            Change_State ((byte)STATES.IDLE);
        }
        
    }
    
    void MSG_Shoot()
    {
       
        // The first sub-spawner creates AttackConfig.Missile at ShootSpot, and the spawned object
        // must carry a Bullet component; this is bound only during ATTACK_WEAPON.
        Bullet b = D_MainSpawner.SubSpawner[0].Spawn(sc.AttackConfig.Missile,sc.AttackConfig.ShootSpot).GetComponent<Bullet>();
        b.Wielder = sc._gameObject;
        
      
    }
    
    void MSG_Wakeup ()
    {     
        // Idle_StateUpdate does nothing until Awake is true; the sound plays only when the Awake
        // array has entries.
        sc.Awake = true;
        if(sc.Sounds.Awake != null && sc.Sounds.Awake.Length > 0){
            sc._audioM.PlayRandomSound(sc.Sounds.Awake,0);
        }

    }
    
    /// <summary>
    /// Clears Awake and returns to IDLE, where the update then waits for a wake-up.
    /// </summary>
    void MSG_Sleep ()
    {     
        sc.Awake = false;
        Change_State((byte)STATES.IDLE);
    }
    
    void MSG_Lost()
    {
        // Releases this puppet's share of CombatNotifications before idling.
        if(sc.HasNotifiedCombat)
        {
            sc.HasNotifiedCombat = false;
            Player.CombatNotifications--;
        }
        
        Change_State((byte)STATES.IDLE);
    }
 
     #endregion   MACHINE MESSAGES CALLBACKS
        
    #region STATES CALLBACKS
        
	// ------------------------------ FIRST -------------------------
	
	private void FirstBoot()
    {

        // Runs once. DrakkarNav must be on the same object, as the states below read it.
        sc._drakkarNav = sc.GetComponent<DrakkarNav>();
        // Squares StopAtDistance, e.g. 2.5 gives 6.25.
        sc.distanceToAttackSquared = sc._drakkarNav.StopAtDistance * sc._drakkarNav.StopAtDistance;
        sc.AlreadySpawned = true;
        sc.Properties.ResetEnergy();
        
        // Subscriptions to static Player events, left again in Puppet_SC.OnDestroy.
        Player.FreezeCommand+=sc.FreezeCommand;
        Player.CountTargetables+=sc.CountTargetables;
        Player.AirStrikeCommand+=sc.AirStrikeCommand;
        
        // Captured here as the end scale for FadeScale during LAUNCHED.
        sc.initialScale = sc._transform.localScale;
    }

 
//---------------------------- INIT --------------------------	
	private void Init_StateEnter()
    {
        // INIT clears the combat flag, hides the weapon of non-ranged puppets and goes straight to
        // IDLE.
        sc.HasNotifiedCombat = false;
        if(!sc.AttackConfig.RangedAttack){
            sc.AttackConfig.CurrentWeapon.TurnOnOff(false);
        }
        
        Change_State ((byte)STATES.IDLE );
    }
    
//---------------------------- IDLE --------------------------	
	private void Idle_StateEnter()
    {
        sc.SetWeaponOff();
        
        // Root motion, zero velocity and gravity are restored here, undoing KNOCKED and LAUNCHED,
        // which turn root motion off.
        sc._rootMove.enabled = true;
        sc._rigidbody.velocity = Vector3.zero;
        sc._rigidbody.useGravity = true;
        
        if(sc.AttackConfig.Armed)
        {
            sc._animation.CrossFade (sc.AttackConfig.IdleAnim, 0.08f);
        }else{
            sc._animation.CrossFade ("Idle", 0.08f);    
        }
      
    }
    
    /// <summary>
    /// Checks in order: asleep or frozen means nothing happens; the combat count is registered
    /// once; off the ground leads to FALL; with the player alive, an out-of-range player is chased
    /// and an in-range one attacked once CouldAttack allows.
    /// </summary>
    private void Idle_StateUpdate()
    {
        if(!sc.Awake || sc.frozen)
        {
            return;
        }
        
        if(!sc.HasNotifiedCombat)
        {
            sc.HasNotifiedCombat = true;
            Player.CombatNotifications++;
        }
        
        if(!sc.GroundCollision.IsOnGround(sc._transform))
        {
            Change_State ((byte)STATES.FALL );
            return;
        }
        
        if(Charlie_SC.instance.Properties.CurrentEnergy>0.0f)
        {
            if(!sc.CanAttackPlayer())
            {
                
                if(Game_SC.GameplayOn){
                    // The chase starts only if the player is at most LostTargetHeight above; with
                    // a limit of 3, a player 2 above is chased and one 4 above is not.
                    if((Charlie_SC.instance._transform.position.y - sc._transform.position.y) <= sc._drakkarNav.LostTargetHeight)
                    {
                        Change_State ((byte)STATES.APROACHING);
                    }
                }
                
            }else{
                    
                if(sc.AttackConfig.CouldAttack())
                {
                    Change_State ((byte)STATES.ATTACK_WEAPON);
                }
               
            }
        }
        
        
    }

//---------------------------- ATTACKING --------------------------	
	private void Aproaching_StateEnter()
    {
        sc.SetWeaponOff();
        
        if(sc.AttackConfig.Armed)
        {
            sc._animation.CrossFade (sc.AttackConfig.RunAnim, 0.08f);
        }else{
            sc._animation.CrossFade ("Run", 0.08f);    
        }
        
        // Navigation is restarted towards the player on every entry.
        sc._drakkarNav.StartNavigation(Charlie_SC.instance._transform);
    }
    
    
    private void Aproaching_StateUpdate()
    {
        if(sc.frozen)
        {
            return;
        }
        
        // Asks for IDLE when gameplay stops, but the rest of this update still runs this frame.
        if(!Game_SC.GameplayOn)
        {
            Change_State ((byte)STATES.IDLE);
        }
        
        // The facing follows the navigation direction each frame.
        sc._rootMove.SetOrientation (sc._drakkarNav.NavigationDir);
        
        if(!sc.HasNotifiedCombat)
        {
            sc.HasNotifiedCombat = true;
            Player.CombatNotifications++;
        }
        
    }
    
    
//---------------------------- FALL --------------------------	
	
    private void Fall_StateEnter()
    {
        // Navigation is switched off while airborne; landing returns to IDLE.
        sc._drakkarNav.Navigation = false;
        sc._animation.CrossFade ("JumpC", 0.08f );    
    }
    
    private void Fall_StateUpdate()
    {
        if(sc.frozen)
        {
            return;
        }
        
        if(sc.GroundCollision.IsOnGround(sc._transform))
        {
            Change_State ((byte)STATES.IDLE );
        }
    }
    	
    
//---------------------------- HIT --------------------------	
	
    private void Hit_StateEnter()
    {
       
        // Unity's bool test skips navigation when the component is missing.
        if(sc._drakkarNav)
        {
            sc._drakkarNav.Navigation = false;
        }

       
        // Random.Range with ints excludes the upper bound, so indices 0..4 are picked and HitAnims
        // needs five entries.
        string anim = Puppet_SC.HitAnims[UnityEngine.Random.Range(0,5)];
        
        if(!sc.frozen)
        {
            sc._animation.Play (anim );    
        }
      
        // Moves to RECOVERY 0.08 s before the clip ends, matching the cross-fade time; a 0.6 s
        // clip gives 0.52 s. While frozen the clip is not played, but the timer still uses its
        // length.
        Set_Timer_ChangeState(sc._animation[anim].length - 0.08f,(byte)STATES.RECOVERY);
        
        if(sc.AttackConfig.Armed && sc.AttackConfig.CurrentWeapon != null){
            sc.AttackConfig.CurrentWeapon.TurnOnOff(false);
        }
        
        if(!sc.frozen && sc.Sounds.Hit != null && sc.Sounds.Hit.Length > 0){
            sc._audioM.PlayRandomSound(sc.Sounds.Hit,0);
        }
    }
    
//---------------------------- RECOVERY --------------------------	
	
    private void Recovery_StateEnter()
    {
        sc.SetWeaponOff();
        
        sc._rootMove.enabled = true;
        sc._rigidbody.velocity = Vector3.zero;
        sc._rigidbody.useGravity = true;
        
        if(sc.AttackConfig.Armed)
        {
            sc._animation.CrossFade (sc.AttackConfig.IdleAnim, 0.08f );
        }else{
            sc._animation.CrossFade ("Idle", 0.08f );    
        }

        // After the same reset as IDLE, returns to IDLE once RecoveryTime has passed.
        Set_Timer_ChangeState(sc.Properties.RecoveryTime ,(byte)STATES.IDLE );
    }		
    
//---------------------------- KNOCKED --------------------------	
	
    private void Knocked_StateEnter()
    {
        if(sc._drakkarNav)
        {
            sc._drakkarNav.Navigation = false;
        }

        sc._animation.Play ("Knockback");
        // Root motion is off so the impulse, not animation, moves the body; the body is raised 0.1
        // before the push.
        sc._rootMove.enabled = false;
        sc._rigidbody.MovePosition(sc._transform.position+Vector3.up*0.1f);
        
        // Pushes opposite the vector built in MSG_Hit; with (2.83,-2.83,0) the impulse is
        // (-5.66,5.66,0), away from the source and upwards.
        sc._rigidbody.AddForce(-sc.Hitdirection*2.0f,ForceMode.Impulse);
        
        Set_Timer(0.5f);
        
        if(sc.AttackConfig.Armed && sc.AttackConfig.CurrentWeapon != null){
            sc.AttackConfig.CurrentWeapon.TurnOnOff(false);
        }
        
        
        if(sc.Sounds.Hit != null && sc.Sounds.Hit.Length > 0){
            sc._audioM.PlayRandomSound(sc.Sounds.Hit,0);
        }
    }
    
    private void Knocked_StateUpdate()
    {
        // Exits only while descending, so the upward start of the knock does not end the state.
        if(sc._rigidbody.velocity.y < 0.0f &&  sc.GroundCollision.IsOnRealGround(sc._transform))
        {
            Change_State((byte)STATES.RECOVERY);
        }
    }
    
    private void Knocked_StateTimer()
    {
        // Fires 0.5 s after entry and exits only if grounded by then; otherwise the update waits
        // for landing.
        if(sc.GroundCollision.IsOnRealGround(sc._transform))
        {
            Change_State((byte)STATES.RECOVERY);
        }
    }
    
//---------------------------- ATTACK_WEAPON --------------------------	
	
	
    private void AttackW_StateEnter()
    {
        // Each combo step re-enters this state; currentCombo indexes the attack arrays, and when
        // it reaches ComboLength it resets to 0 and forces RECOVERY. With ComboLength 3, steps 0,
        // 1 and 2 play before RECOVERY, so the arrays need ComboLength entries.
        if(!Game_SC.GameplayOn)
        {
            Change_State ((byte)STATES.IDLE);
            return;
        }

        sc.SetWeaponOff();
        
        if(sc.currentCombo >= sc.AttackConfig.ComboLength)
        {
            sc.currentCombo = 0;
            Force_Change_State((byte)STATES.RECOVERY);
            return;
        }
        
        if(sc.Sounds.Attack != null && sc.Sounds.Attack.Length > 0){
            sc._audioM.PlayRandomSound(sc.Sounds.Attack,0);
        }
        
        Vector3 toPlayer = Charlie_SC.instance._transform.position - sc._transform.position;
        // Turns to face the player before each attack step, using the same yaw formula as MSG_Hit.
        sc._rootMove.SetOrientation (Mathf.Atan2(toPlayer.x,toPlayer.z) * Mathf.Rad2Deg);
        
        if(sc.AttackConfig.RangedAttack)
        {
            anim = "Push";
            sc.currentAttack = sc._animation[anim];
            sc._animation.Play(anim );
            sc.currentAttack.time = 0;
            sc.currentAttack.speed = 1.0f;
            
            // A ranged attack plays "Push" at normal speed and waits 0.5 s beyond the clip.
            Set_Timer(sc.currentAttack.length+0.5f);
            
        }else if(sc.AttackConfig.Armed){
            
            anim = sc.AttacksWeapon[sc.currentCombo];
            sc.currentAttack = sc._animation[anim];
            sc._animation.Play(anim );
            sc.currentAttack.time = 0;
            sc.currentAttack.speed = sc.AttackConfig.CurrentWeapon.Speed;
            
            // The timer spans the clip at weapon speed; a 1.2 s clip at speed 1.5 gives 0.8 s.
            Set_Timer(sc.currentAttack.length/sc.currentAttack.speed);
            
        }else{
            
            anim = sc.AttacksUnarmed[sc.currentCombo];
            sc.currentAttack = sc._animation[anim];
            sc._animation.Play(anim );
            sc.currentAttack.time = 0;
            
            // The unarmed attack keeps the clip's current speed.
            Set_Timer(sc.currentAttack.length/sc.currentAttack.speed);
        }
    }
    
    private void AttackW_StateUpdate()
    {
        if(sc.frozen)
        {
            return;
        }
        
        if(!Game_SC.GameplayOn)
        {
            Change_State ((byte)STATES.IDLE);
        }
        
        // attackTime accumulates while in this state and is not reset here.
        sc.attackTime += DrakkarTime.DeltaTime();
        
        
        if(!sc.HasNotifiedCombat)
        {
            sc.HasNotifiedCombat = true;
            Player.CombatNotifications++;
        }
    }
    
    private void AttackW_StateTimer()
    {
        // The combo ends when the player is out of reach or has no energy; otherwise the next step
        // is forced.
        if(!sc.CanAttackPlayer() || Charlie_SC.instance.Properties.CurrentEnergy <= 0.0f)
        {
            sc.currentCombo = 0;
            sc.SetWeaponOff();
            
            Change_State((byte)STATES.IDLE);
        }else{
            sc.currentCombo++;
            Force_Change_State ((byte)STATES.ATTACK_WEAPON);
        }
    }
    	
//---------------------------- FROZEN --------------------------	
	
    private void Frozen_StateEnter()
    {
        sc.SetWeaponOff();
       
        // The chase ends, so a hero who rises out of reach cannot make it "lost" and thaw it.
        sc._drakkarNav.Navigation = false;
        sc._skin.SetSkin("Freeze");
        sc.frozen = true;
        // Current animation speeds are saved before being zeroed, and Frozen_StateExit restores
        // them.
        sc._animConfig.BackupStatesSpeed();
        sc._animConfig.SetStatesSpeed(0.0f);
        Set_Timer(Charlie_SC.FREEZE_TIME);
        
        sc.Properties.PlayIce();
        
        
        if(sc.Properties.FreezeOn != null)
        {
            D_MainSpawner.spawn(sc.Properties.FreezeOn,sc._transform);
        }
    }
    
    private void Frozen_StateUpdate()
    {
        if(sc.frozen)
        {
            // Speeds are zeroed again on every update while frozen, not only on entry.
            sc._animConfig.SetStatesSpeed(0.0f);
        }
    }
    
    /// <summary>
    /// Ends the freeze visuals and clears frozen, then goes to IDLE after another 0.5 s; the rumble
    /// plays only with a FreezeOff effect.
    /// </summary>
    private void Frozen_StateTimer()
    {
        sc.Properties.StopIce();
        
        if(sc.Properties.FreezeOff != null)
        {
            D_MainSpawner.spawn(sc.Properties.FreezeOff,sc._transform);
            Sequencer.Sequences["Rumble"].Play();
        }
        
        sc._skin.Reset();
        sc.frozen = false; 
        
        Set_Timer_ChangeState(0.5f,(byte)STATES.IDLE);
    }
    
    private void Frozen_StateExit()
    {
        // Runs on any exit, so a state forced during the freeze also clears frozen and gets its
        // speeds back.
        sc.frozen = false;
        sc._animConfig.RestoreStatesSpeed();
    }   
    
    //---------------------------- PLAYER LAUNCHED --------------------------	
	
    private void Launched_StateEnter()
    {
        sc.BossSpawned = true;

        MSG_Wakeup();
        sc._rootMove.enabled = false;
        
        if(sc.LaunchLeft)
        {
             // The force (0,3,0)+(-1,0,0) times 500 gives an acceleration of (-500,1500,0); the
             // right side mirrors it along X.
             sc._rigidbody.AddForce((Vector3.up * 3.0f + Vector3.left) * 500.0f,ForceMode.Acceleration);
        }else{
             sc._rigidbody.AddForce((Vector3.up * 3.0f + Vector3.right) * 500.0f,ForceMode.Acceleration);
        }
        
        // Both flags are cleared so ExternalUpdate stops forcing LAUNCHED.
        sc.LaunchLeft = false;
        sc.LaunchRight = false;
        
        Tweener.LerpTransformCall(sc,FadeScale,null,0.6f,null,sc._transform);
        
        sc._animation.Play("Launch");
    }
    
    void FadeScale(float t,Transform tr)
    {
        // At t = 0 the scale is half of one, and at t = 1 it is the scale captured in FirstBoot.
        tr.localScale = Vector3.Lerp(Vector3.one*0.5f, sc.initialScale,t);
    }
    
    private void Launched_StateUpdate()
    {
        // Root motion is held off every frame until landing sends the puppet to IDLE.
        sc._rootMove.enabled = false;
        
        if(sc.GroundCollision.IsOnGround(sc._transform)){
            Change_State((byte)STATES.IDLE);
        }
    }	
    
    private void Launched_StateExit()
    {
        MSG_Wakeup();
    }
    
    #endregion STATES CALLBACKS
    
    

  // ------------------------------ EXTERNAL UPDATE -------------------------  
    
    private void ExternalUpdate ()
    {
        // whiteFlashTime counts down while positive; on the first frame at or below zero the skin
        // is restored, or the freeze skin reapplied while frozen, then -10 marks the flash as done
        // so this runs once per hit. A 0.1 s flash lasts 5 frames of 0.02 s.
        if(sc.whiteFlashTime > -10.0f)
        {
            if(sc.whiteFlashTime > 0.0f)
            {
                sc.whiteFlashTime -=DrakkarTime.DeltaTime();
            }else{
               
                if(!sc.frozen)
                {
                    sc._skin.Reset();
                }else{
                    sc._skin.SetSkin("Freeze");    
                }
                
                sc.whiteFlashTime =-10.0f; 
                    
            }
        }
        
        sc.Properties.HandleFire();
        
        // A launch request from either side forces LAUNCHED on the next external update.
        if(sc.LaunchLeft || sc.LaunchRight)
        {
            Force_Change_State ((byte)STATES.LAUNCHED);
        }
    }
    
}

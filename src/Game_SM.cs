/*
 * Runs the in-level game flow as a state machine over Game_SC: a running state, a pause menu with
 * restart and quit confirmations, an achievements view, a survival results screen and two
 * controller help screens. Setup_States binds the machine events, global message names and
 * per-state enter, update and exit handlers. Pickup messages write to Player.SaveGame and push
 * each change into Charlie_SC's weapon or trap GUI, while the timeScale message starts bullet time
 * and schedules its own reset. FirstBoot must run before anything else, because it caches the HUD
 * sprites and the physics step that later handlers read from sc. Game_SC.GameplayOn and
 * DrakkarTime's pause flag are switched on and off as states change.
 */
using UnityEngine;
using Drakkar;

public class Game_SM : StateMachine<Game_SC> {
	/// <summary>
	/// Each value is cast to byte and used as a state index, so NUM_STATES must stay last: Awake
	/// passes it as the number of states.
	/// </summary>
	public enum STATES {
		INIT = 0,
		RUN,
		PAUSE,
		CONFIRM_RESTART,
        CONFIRM_QUIT,
		SHOW_ACHIEVEMENTS,
        SURVIVAL_RESUME,
        MOGA_SCREEN,
        SHIELD_SCREEN,
		
		NUM_STATES,
	}
	/// <summary>
	/// A public field, so the Unity inspector can set it; Awake casts it to byte as the starting
	/// state.
	/// </summary>
	public STATES InitialState;
	
	// Use this for initialization
	void Awake () {
		// Both arguments are byte casts, so STATES must keep fewer than 256 values for the count
		// and the index to stay correct.
		Init_StateMachine((byte)STATES.NUM_STATES, (byte)InitialState);
	}
	
	/// <summary>
	/// Order of setup: machine-wide events first, then messages that are registered outside any
	/// Edit_State, then each state selected by Edit_State followed by the handlers that belong to
	/// it.
	/// </summary>
	protected override void Setup_States() {
		//INIT STATE
		Set_Event(SM_MACHINE_EVENT.FIRST_BOOT,  FirstBoot);
		Set_Event(SM_MACHINE_EVENT.EXTERNAL_UPDATE,  ExternalUpdate);

		//MSGS

		Register_Msg("Coin++", MSG_Coin);
		Register_Msg("Health++", MSG_Health);
		Register_Msg("Gun++", MSG_Gun);
		Register_Msg("Energy++", MSG_Energy);
		Register_Msg("Add_Bat", MSG_BaseballBat);
		Register_Msg("Add_Knife", MSG_Knife);
		Register_Msg("Add_Katana", MSG_Katana);
		Register_Msg("Add_Axe", MSG_Axe);
		Register_Msg("Add_LSword", MSG_LaserSword);
		Register_Msg("Add_Pistol", MSG_Pistol);
		Register_Msg("Add_Uzi", MSG_Uzi);
		Register_Msg("Add_Shotgun", MSG_Shotgun);
		Register_Msg("Add_Bazooka", MSG_Bazooka);
		Register_Msg("Add_Shock", MSG_EnergyShock);
		Register_Msg("Add_Plasma", MSG_EnergyPlasma);
		Register_Msg("Add_Laser", MSG_EnergyLaser);
		Register_Msg("Add_Dark", MSG_EnergyDark);
		Register_Msg("Leghold++", MSG_Leghold);
		Register_Msg("Saw++", MSG_Saw);
		Register_Msg("Freeze++", MSG_Freeze);
		Register_Msg("Mine++", MSG_Mine);
		Register_Msg("Vamp++", MSG_VampireBomb);
		Register_Msg("AirStrike++", MSG_AirStrike);
		Register_Msg("Laser++", MSG_Laser);
		
        // Sent from outside; MSG_Joy_YES also receives it from Run_StateEnter when an NVIDIA
        // Shield is the active controller.
        Register_Msg("Joy_YES", MSG_Joy_YES);
        Register_Msg("Joy_NO", MSG_Joy_NO);
        
		Register_Msg("GUIPause", MSG_GUIPause);
		
		// Starts bullet time; ResetBulletTime, scheduled from inside MSG_TimeScale, undoes it.
		Register_Msg("timeScale", MSG_TimeScale);
		Register_Msg("wave", ShowWaveNumber);
		Register_Msg("survDead", MSG_SurvivalDead);
		
		
		Register_Msg("pause", MSG_Pause);
		
		//RUN STATE
		Edit_State((byte)STATES.RUN);
		// RUN has only an enter handler. Gameplay, the pause button and music volume are restored
		// by the pause resume branch or the confirm handlers, not here.
		Set_State_Event(SM_STATE_EVENT.ENTER, Run_StateEnter);
		
		
		//PAUSE STATE
		Edit_State((byte)STATES.PAUSE);
		// PAUSE polls its menu buttons in the update handler, and every way out of the menu begins
		// there.
		Set_State_Event(SM_STATE_EVENT.ENTER, Pause_StateEnter);
		Set_State_Event(SM_STATE_EVENT.UPDATE, Pause_StateUpdate);
		
		//CONFIRM RESTART
		Edit_State((byte)STATES.CONFIRM_RESTART);
		// Both confirmation states register the same "Yes" name, which is the answer
		// Confirm_SC.Show is given in Pause_StateUpdate. The current state therefore decides
		// whether a yes restarts or quits. "NO" goes back to PAUSE, whose enter handler shows the
		// pause GUI again.
		Register_State_Msg("Yes", Restart_Yes);
		Register_State_Msg("NO", () =>{
			Change_State((byte)STATES.PAUSE);
		});
		
		//CONFIRM QUIT
		Edit_State((byte)STATES.CONFIRM_QUIT);
		Register_State_Msg("Yes", Quit_Yes);
		Register_State_Msg("NO", () => {
			Change_State((byte)STATES.PAUSE);
		});
		
		//SHOW_ACHIEVEMENTS STATE
		Edit_State((byte)STATES.SHOW_ACHIEVEMENTS);
		// Even when this state was entered from RUN by the O key in ExternalUpdate, closing it
		// lands in PAUSE, not RUN.
		Register_State_Msg("CloseAchievements", () => {
			Change_State((byte)STATES.PAUSE);
		});
		
		
		//SURVIVAL RESUME
		Edit_State((byte)STATES.SURVIVAL_RESUME);
		// Entered from MSG_SurvivalDead; the enter handler scores the run and saves it, and the
		// update handler waits for Retry or Quit.
		Set_State_Event(SM_STATE_EVENT.ENTER, Survival_StateEnter);
		Set_State_Event(SM_STATE_EVENT.UPDATE, Survival_StateUpdate);
		
		//MOGA SCREEN
		Edit_State((byte)STATES.MOGA_SCREEN);
		// Only the controller screens have an exit handler, and it turns GameplayOn back on when
		// the screen is left through sc.prev_state.
		Set_State_Event(SM_STATE_EVENT.ENTER, MOGA_StateEnter);
		Set_State_Event(SM_STATE_EVENT.UPDATE, MOGA_StateUpdate);
		Set_State_Event(SM_STATE_EVENT.EXIT, MOGA_StateExit);
		
		//SHIELD SCREEN
		Edit_State((byte)STATES.SHIELD_SCREEN);
		Set_State_Event(SM_STATE_EVENT.ENTER, SHIELD_StateEnter);
		Set_State_Event(SM_STATE_EVENT.UPDATE, SHIELD_StateUpdate);
		Set_State_Event(SM_STATE_EVENT.EXIT, SHIELD_StateExit);
	}
	
	/// <summary>
	/// Shows the controls screen for the active controller only while DrakkarJoypad.Controls_Shown
	/// is false. Both enter handlers set that flag, so each run shows the screen at most once. Any
	/// other controller value does nothing.
	/// </summary>
	void MSG_Joy_YES() {
        switch(DrakkarJoypad.CurrentController)
        {
        case DrakkarJoypad.CONTROLLERS.MOGA:
	        if(!DrakkarJoypad.Controls_Shown)
	        {
	            Change_State((byte)STATES.MOGA_SCREEN);
	        }
            break;
        case DrakkarJoypad.CONTROLLERS.NVIDIA_SHIELD:
			if(!DrakkarJoypad.Controls_Shown)
            {
	            Change_State((byte)STATES.SHIELD_SCREEN);
            }
        	break;
        }
	}
	
	void MSG_Joy_NO() {
		// Reacts only when a MOGA is the active controller and the machine is in RUN, so the
		// message is ignored during pause, menus or survival results.
		if(DrakkarJoypad.CurrentController == DrakkarJoypad.CONTROLLERS.MOGA && sc.current_state == (byte)STATES.RUN)
		{
			D_DrakkarGUI.Show("Joy_NO_GUI");
		}
	}
	
	void MSG_SurvivalDead() {
		// Gameplay is turned off before the change, so it is already off when Survival_StateEnter
		// builds the results screen.
		Game_SC.GameplayOn = false;
		Change_State((byte)STATES.SURVIVAL_RESUME);
	}
	
	/// <summary>
	/// Bullet time: saves the player's position, freezes the rigidbody, slows Time.timeScale and
	/// shrinks the physics step to 0.003 so physics keeps stepping finely at the slower speed. Root
	/// motion and the combo flag are cleared, and a reset is scheduled.
	/// </summary>
	void MSG_TimeScale(){
		sc.tempPlayerPosition = Charlie_SC.instance._transform.position;
		Charlie_SC.instance._rigidbody.useGravity = false;
		Charlie_SC.instance._rigidbody.velocity = Vector3.zero;
		sc.bulletTime = true;
		Time.timeScale = Game_SC.BULLET_TIME_SCALE;
		Time.fixedDeltaTime = 0.003f;
		
		Charlie_SC.instance._rootMove.MoveScale = 0;
		Charlie_SC.instance.isInCombo = false;
		
		// The delay is sc.Params.F1 × 0.1; for example F1 = 5 gives 0.5. The reset is scheduled
		// before the camera spawn, so it is queued even when no camera is created.
		Tweener.DelayCall(sc, ResetBulletTime, sc.Params.F1 * 0.1f);
		// A cinematic camera is spawned only if Charlie_SC recorded a last puppet hit, and it is
		// placed at that puppet's transform.
		if(Charlie_SC.instance.lastPuppetHit)
		{
			sc.bulletTimeCamera = D_MainSpawner.spawn("BulletTimeCamera", Charlie_SC.instance.lastPuppetHit._transform);
		}
		
		// The main camera is disabled only when a bullet-time camera exists; otherwise the
		// slowdown plays through the normal view.
		if(sc.bulletTimeCamera)
		{
			Camera_SC.instance.maincamera.enabled = false;
			D_MainSpawner.instance.tr.LookAt(Charlie_SC.instance._transform.position);
		}
	}
	/// <summary>
	/// Undoes MSG_TimeScale. Time.fixedDeltaTime goes back to sc.fixedTime, which FirstBoot
	/// captured, so bullet time before FirstBoot would restore an unset step.
	/// </summary>
	void ResetBulletTime(float t){
		sc.bulletTime = false;
		Charlie_SC.instance._rootMove.MoveScale = 1;
		Time.timeScale = 1f;
		Time.fixedDeltaTime = sc.fixedTime;
		Camera_SC.instance.maincamera.enabled = true;
		// The bullet-time camera is hidden, not destroyed, and the field is cleared, so a later
		// kill shot with no puppet hit keeps the main camera on.
		if(sc.bulletTimeCamera)
		{
			sc.bulletTimeCamera.SetActive(false);
			sc.bulletTimeCamera = null;
		}
		// Gravity comes back and velocity is zeroed again, so the player does not keep momentum
		// gathered during the slow phase.
		Charlie_SC.instance._rigidbody.useGravity = true;
		Charlie_SC.instance._rigidbody.velocity = Vector3.zero;
		// Over 0.3 the lerp callback ignores its parameter and sets the player back to the
		// position saved when bullet time began on every step, so the player cannot drift away
		// from that spot.
		Tweener.LerpCall(sc,
					(s) => {
    		Charlie_SC.instance._transform.position = sc.tempPlayerPosition;
    		
    	}, null, 0.3f);
	}
	
	void MSG_GUIPause(){
		// Params.P1 equal to 1 pauses; any other value, 0 included, unpauses.
		DrakkarTime.SetPause(sc.Params.P1 == 1);
	}
	
	void MSG_Pause() {
		Change_State((byte)STATES.PAUSE);
	}
	
	/// <summary>
	/// Each coin adds exactly one to the saved total, plays the coin sound and rewrites the HUD
	/// counter as coins over the gold medal target, for example "12/40".
	/// </summary>
	void MSG_Coin(){
		sc.coinPulse = Game_SC.ICONS_PULSE_SIZE;
		Player.SaveGame.Coins ++;
		Player.Notify_Coin();
		sc._audioM.AddSound(sc.Sounds.Coin, 1);
		sc.s_CoinTarget.SetText(Player.SaveGame.Coins.ToString()+"/"+Game_SC.instance.GoldMedalCoins.ToString());
	}
	void MSG_Health(){
		Player.Notify_Heart();
		sc.healthPulse = Game_SC.ICONS_PULSE_SIZE;
		// Energy is clamped to 0–100: with 90 energy and a bonus of 20 the result is 100, not 110.
		Charlie_SC.instance.Properties.CurrentEnergy = Mathf.Clamp(Charlie_SC.instance.Properties.CurrentEnergy + Game_SC.HEALTH_BONUS_HEALING, 0.0f, 100.0f);
		sc._audioM.AddSound(sc.Sounds.Health, 1);
	}
	void MSG_Gun(){
		// A negative gun slot means no gun is equipped, so the refill and its sound are skipped.
		if(Player.SaveGame.WeaponSlots[TYPES.GUN] < 0)
			return;
		
		// The equipped gun's ammo is set to its DefaultAmmo, not added to, so a refill never goes
		// above the default.
		Player.SaveGame.GunsInfo[Player.SaveGame.WeaponSlots[TYPES.GUN]].Ammo = Charlie_SC.instance.Weapons.Guns[Player.SaveGame.WeaponSlots[TYPES.GUN]].DefaultAmmo;
		sc._audioM.AddSound(sc.Sounds.Recharge, 1);
	}
	void MSG_Energy(){
		// As with guns, a negative slot means nothing is equipped and the pickup is ignored.
		if(Player.SaveGame.WeaponSlots[TYPES.ENERGY] < 0)
			return;
		
		Player.SaveGame.EnergyInfo[Player.SaveGame.WeaponSlots[TYPES.ENERGY]].Ammo = Charlie_SC.instance.Weapons.Energy[Player.SaveGame.WeaponSlots[TYPES.ENERGY]].DefaultAmmo;
		sc._audioM.AddSound(sc.Sounds.Recharge, 1);
	}
	
	/// <summary>
	/// Melee pickups mark the weapon possessed and unlocked, put it in the CUT slot, select GUI
	/// item 0 and return Charlie to RUN. The five melee handlers differ only in the weapon index
	/// and the name key.
	/// </summary>
	void MSG_BaseballBat(){
		Player.SaveGame.WeaponsInfo[Game_SC.WEAPONS.BASEBALLBAT].Possessed = true;
		Player.SaveGame.WeaponsInfo[Game_SC.WEAPONS.BASEBALLBAT].Unlocked = true;
		Player.SaveGame.WeaponSlots[TYPES.CUT] = Game_SC.WEAPONS.BASEBALLBAT;
		Charlie_SC.instance.SetWeaponType(WeaponType.CUT);
		sc._audioM.PlaySound(sc.Sounds.Recharge, 1);
		Charlie_SC.instance.WeaponGUIControl.ItemsPresent[0] = true;
		Charlie_SC.instance.WeaponGUIControl.SwitchTo(0);
		Charlie_SC.instance.Change_State((byte)Charlie_SM.STATES.RUN);
		
		// The angle-bracketed key has the same form as the DrakkarText keys used elsewhere in this
		// class.
		sc.WeaponNames("<baseballbat>");
	}
	void MSG_Knife(){
		Player.SaveGame.WeaponsInfo[Game_SC.WEAPONS.KNIFE].Possessed = true;
		Player.SaveGame.WeaponsInfo[Game_SC.WEAPONS.KNIFE].Unlocked = true;
		Player.SaveGame.WeaponSlots[TYPES.CUT] = Game_SC.WEAPONS.KNIFE;
		Charlie_SC.instance.SetWeaponType(WeaponType.CUT);
		sc._audioM.PlaySound(sc.Sounds.Recharge, 1);
		Charlie_SC.instance.WeaponGUIControl.SwitchTo(0);
		Charlie_SC.instance.WeaponGUIControl.ItemsPresent[0] = true;
		Charlie_SC.instance.Change_State((byte)Charlie_SM.STATES.RUN);
		
		sc.WeaponNames("<knife>");
	}
	void MSG_Katana(){
		Player.SaveGame.WeaponsInfo[Game_SC.WEAPONS.KATANA].Possessed = true;
		Player.SaveGame.WeaponsInfo[Game_SC.WEAPONS.KATANA].Unlocked = true;
		Player.SaveGame.WeaponSlots[TYPES.CUT] = Game_SC.WEAPONS.KATANA;
		Charlie_SC.instance.SetWeaponType(WeaponType.CUT);
		sc._audioM.PlaySound(sc.Sounds.Recharge, 1);
		Charlie_SC.instance.WeaponGUIControl.SwitchTo(0);
		Charlie_SC.instance.WeaponGUIControl.ItemsPresent[0] = true;
		Charlie_SC.instance.Change_State((byte)Charlie_SM.STATES.RUN);
		
		sc.WeaponNames("<katana>");
	}
	void MSG_Axe(){
		Player.SaveGame.WeaponsInfo[Game_SC.WEAPONS.AXE].Possessed = true;
		Player.SaveGame.WeaponsInfo[Game_SC.WEAPONS.AXE].Unlocked = true;
		Player.SaveGame.WeaponSlots[TYPES.CUT] = Game_SC.WEAPONS.AXE;
		Charlie_SC.instance.SetWeaponType(WeaponType.CUT);
		sc._audioM.PlaySound(sc.Sounds.Recharge, 1);
		Charlie_SC.instance.WeaponGUIControl.SwitchTo(0);
		Charlie_SC.instance.WeaponGUIControl.ItemsPresent[0] = true;
		Charlie_SC.instance.Change_State((byte)Charlie_SM.STATES.RUN);
		
		sc.WeaponNames("<axe>");
	}
	void MSG_LaserSword(){
		Player.SaveGame.WeaponsInfo[Game_SC.WEAPONS.LASERSWORD].Possessed = true;
		Player.SaveGame.WeaponsInfo[Game_SC.WEAPONS.LASERSWORD].Unlocked = true;
		Player.SaveGame.WeaponSlots[TYPES.CUT] = Game_SC.WEAPONS.LASERSWORD;
		Charlie_SC.instance.SetWeaponType(WeaponType.CUT);
		sc._audioM.PlaySound(sc.Sounds.Recharge, 1);
		Charlie_SC.instance.WeaponGUIControl.SwitchTo(0);
		Charlie_SC.instance.WeaponGUIControl.ItemsPresent[0] = true;
		Charlie_SC.instance.Change_State((byte)Charlie_SM.STATES.RUN);
		
		sc.WeaponNames("<lasersword>");
	}
	
	/// <summary>
	/// Gun pickups fill ammo to DefaultAmmo and equip the gun in the GUN slot. ItemsNumber is
	/// raised to at least 2 so that GUI index 1 exists: with 1 it becomes 2, and with 3 it stays 3.
	/// </summary>
	void MSG_Pistol(){
		Player.SaveGame.GunsInfo[Game_SC.GUNS.PISTOL].Possessed = true;
		Player.SaveGame.GunsInfo[Game_SC.GUNS.PISTOL].Unlocked = true;
		Player.SaveGame.GunsInfo[Game_SC.GUNS.PISTOL].Ammo = Charlie_SC.instance.Weapons.Guns[Game_SC.GUNS.PISTOL].DefaultAmmo;
		Player.SaveGame.WeaponSlots[TYPES.GUN] = Game_SC.GUNS.PISTOL;
		Charlie_SC.instance.SetWeaponType(WeaponType.GUN);
		sc._audioM.PlaySound(sc.Sounds.Recharge, 1);
		Charlie_SC.instance.WeaponGUIControl.ItemsNumber = Mathf.Max(2, Charlie_SC.instance.WeaponGUIControl.ItemsNumber);
		Charlie_SC.instance.WeaponGUIControl.ItemsPresent[1] = true;
		Charlie_SC.instance.WeaponGUIControl.SwitchTo(1);
		sc.WeaponNames("<pistol>");
		// P1 is set to READY before SetWeapon is sent to Charlie_SC, and the state change to RUN
		// comes after both.
		Charlie_SC.instance.Params.P1 = Charlie_SM.GUNSTATES.READY;
		Charlie_SC.instance.Get_Msg("SetWeapon", sc);
		Charlie_SC.instance.Change_State((byte)Charlie_SM.STATES.RUN);
	}
	void MSG_Uzi(){
		Player.SaveGame.GunsInfo[Game_SC.GUNS.UZI].Possessed = true;
		Player.SaveGame.GunsInfo[Game_SC.GUNS.UZI].Unlocked = true;
		Player.SaveGame.GunsInfo[Game_SC.GUNS.UZI].Ammo = Charlie_SC.instance.Weapons.Guns[Game_SC.GUNS.UZI].DefaultAmmo;
		Player.SaveGame.WeaponSlots[TYPES.GUN] = Game_SC.GUNS.UZI;
		Charlie_SC.instance.SetWeaponType(WeaponType.GUN);
		sc._audioM.PlaySound(sc.Sounds.Recharge, 1);
		Charlie_SC.instance.WeaponGUIControl.ItemsNumber = Mathf.Max(2, Charlie_SC.instance.WeaponGUIControl.ItemsNumber);
		Charlie_SC.instance.WeaponGUIControl.ItemsPresent[1] = true;
		Charlie_SC.instance.WeaponGUIControl.SwitchTo(1);
		sc.WeaponNames("<uzi>");
		Charlie_SC.instance.Params.P1 = Charlie_SM.GUNSTATES.READY;
		Charlie_SC.instance.Get_Msg("SetWeapon", sc);
		Charlie_SC.instance.Change_State((byte)Charlie_SM.STATES.RUN);
	}
	void MSG_Shotgun(){
		Player.SaveGame.GunsInfo[Game_SC.GUNS.SHOTGUN].Possessed = true;
		Player.SaveGame.GunsInfo[Game_SC.GUNS.SHOTGUN].Unlocked = true;
		Player.SaveGame.GunsInfo[Game_SC.GUNS.SHOTGUN].Ammo = Charlie_SC.instance.Weapons.Guns[Game_SC.GUNS.SHOTGUN].DefaultAmmo;
		Player.SaveGame.WeaponSlots[TYPES.GUN] = Game_SC.GUNS.SHOTGUN;
		Charlie_SC.instance.SetWeaponType(WeaponType.GUN);
		sc._audioM.PlaySound(sc.Sounds.Recharge, 1);
		Charlie_SC.instance.WeaponGUIControl.ItemsNumber = Mathf.Max(2, Charlie_SC.instance.WeaponGUIControl.ItemsNumber);
		Charlie_SC.instance.WeaponGUIControl.ItemsPresent[1] = true;
		Charlie_SC.instance.WeaponGUIControl.SwitchTo(1);
		sc.WeaponNames("<shotgun>");
		Charlie_SC.instance.Params.P1 = Charlie_SM.GUNSTATES.READY;
		Charlie_SC.instance.Get_Msg("SetWeapon", sc);		
		Charlie_SC.instance.Change_State((byte)Charlie_SM.STATES.RUN);
	}
	void MSG_Bazooka(){
		Player.SaveGame.GunsInfo[Game_SC.GUNS.BAZOOKA].Possessed = true;
		Player.SaveGame.GunsInfo[Game_SC.GUNS.BAZOOKA].Unlocked = true;
		Player.SaveGame.GunsInfo[Game_SC.GUNS.BAZOOKA].Ammo = Charlie_SC.instance.Weapons.Guns[Game_SC.GUNS.BAZOOKA].DefaultAmmo;
		Player.SaveGame.WeaponSlots[TYPES.GUN] = Game_SC.GUNS.BAZOOKA;
		Charlie_SC.instance.SetWeaponType(WeaponType.GUN);
		sc._audioM.PlaySound(sc.Sounds.Recharge, 1);
		Charlie_SC.instance.WeaponGUIControl.ItemsNumber = Mathf.Max(2, Charlie_SC.instance.WeaponGUIControl.ItemsNumber);
		Charlie_SC.instance.WeaponGUIControl.ItemsPresent[1] = true;
		Charlie_SC.instance.WeaponGUIControl.SwitchTo(1);
		sc.WeaponNames("<bazooka>");
		Charlie_SC.instance.Params.P1 = Charlie_SM.GUNSTATES.READY;
		Charlie_SC.instance.Get_Msg("SetWeapon", sc);
		Charlie_SC.instance.Change_State((byte)Charlie_SM.STATES.RUN);
	}

	
	/// <summary>
	/// Energy pickups follow the gun pattern on GUI index 2, so ItemsNumber is raised to at least
	/// 3; READY is taken from ENERGIESTATES instead of GUNSTATES.
	/// </summary>
	void MSG_EnergyShock(){
		Player.SaveGame.EnergyInfo[Game_SC.ENERGIES.SHOCK].Possessed = true;
		Player.SaveGame.EnergyInfo[Game_SC.ENERGIES.SHOCK].Unlocked = true;
		Player.SaveGame.EnergyInfo[Game_SC.ENERGIES.SHOCK].Ammo = Charlie_SC.instance.Weapons.Energy[Game_SC.ENERGIES.SHOCK].DefaultAmmo;
		Player.SaveGame.WeaponSlots[TYPES.ENERGY] = Game_SC.ENERGIES.SHOCK;
		Charlie_SC.instance.SetWeaponType(WeaponType.ENERGY);
		sc._audioM.PlaySound(sc.Sounds.Recharge, 1);
		Charlie_SC.instance.WeaponGUIControl.ItemsNumber = Mathf.Max(3, Charlie_SC.instance.WeaponGUIControl.ItemsNumber);
		Charlie_SC.instance.WeaponGUIControl.ItemsPresent[2] = true;
		Charlie_SC.instance.WeaponGUIControl.SwitchTo(2);
		sc.WeaponNames("<shock>");
		Charlie_SC.instance.Params.P1 = Charlie_SM.ENERGIESTATES.READY;
		Charlie_SC.instance.Get_Msg("SetWeapon", sc);
		Charlie_SC.instance.Change_State((byte)Charlie_SM.STATES.RUN);
	}
	void MSG_EnergyPlasma(){
		Player.SaveGame.EnergyInfo[Game_SC.ENERGIES.PLASMA].Possessed = true;
		Player.SaveGame.EnergyInfo[Game_SC.ENERGIES.PLASMA].Unlocked = true;
		Player.SaveGame.EnergyInfo[Game_SC.ENERGIES.PLASMA].Ammo = Charlie_SC.instance.Weapons.Energy[Game_SC.ENERGIES.PLASMA].DefaultAmmo;
		Player.SaveGame.WeaponSlots[TYPES.ENERGY] = Game_SC.ENERGIES.PLASMA;
		Charlie_SC.instance.SetWeaponType(WeaponType.ENERGY);
		sc._audioM.PlaySound(sc.Sounds.Recharge, 1);
		Charlie_SC.instance.WeaponGUIControl.ItemsNumber = Mathf.Max(3, Charlie_SC.instance.WeaponGUIControl.ItemsNumber);
		Charlie_SC.instance.WeaponGUIControl.ItemsPresent[2] = true;
		Charlie_SC.instance.WeaponGUIControl.SwitchTo(2);
		sc.WeaponNames("<plasma>");
		Charlie_SC.instance.Params.P1 = Charlie_SM.ENERGIESTATES.READY;
		Charlie_SC.instance.Get_Msg("SetWeapon", sc);
		Charlie_SC.instance.Change_State((byte)Charlie_SM.STATES.RUN);
	}
	void MSG_EnergyLaser(){
		Player.SaveGame.EnergyInfo[Game_SC.ENERGIES.LASER].Possessed = true;
		Player.SaveGame.EnergyInfo[Game_SC.ENERGIES.LASER].Unlocked = true;
		Player.SaveGame.EnergyInfo[Game_SC.ENERGIES.LASER].Ammo = Charlie_SC.instance.Weapons.Energy[Game_SC.ENERGIES.LASER].DefaultAmmo;
		Player.SaveGame.WeaponSlots[TYPES.ENERGY] = Game_SC.ENERGIES.LASER;
		Charlie_SC.instance.SetWeaponType(WeaponType.ENERGY);
		sc._audioM.PlaySound(sc.Sounds.Recharge, 1);
		Charlie_SC.instance.WeaponGUIControl.ItemsNumber = Mathf.Max(3, Charlie_SC.instance.WeaponGUIControl.ItemsNumber);
		Charlie_SC.instance.WeaponGUIControl.ItemsPresent[2] = true;
		Charlie_SC.instance.WeaponGUIControl.SwitchTo(2);
		sc.WeaponNames("<laser>");
		Charlie_SC.instance.Params.P1 = Charlie_SM.ENERGIESTATES.READY;
		Charlie_SC.instance.Get_Msg("SetWeapon", sc);
		Charlie_SC.instance.Change_State((byte)Charlie_SM.STATES.RUN);
	}
	void MSG_EnergyDark(){
		Player.SaveGame.EnergyInfo[Game_SC.ENERGIES.DARK].Possessed = true;
		Player.SaveGame.EnergyInfo[Game_SC.ENERGIES.DARK].Unlocked = true;
		Player.SaveGame.EnergyInfo[Game_SC.ENERGIES.DARK].Ammo = Charlie_SC.instance.Weapons.Energy[Game_SC.ENERGIES.DARK].DefaultAmmo;
		Player.SaveGame.WeaponSlots[TYPES.ENERGY] = Game_SC.ENERGIES.DARK;
		Charlie_SC.instance.SetWeaponType(WeaponType.ENERGY);
		sc._audioM.PlaySound(sc.Sounds.Recharge, 1);
		Charlie_SC.instance.WeaponGUIControl.ItemsNumber = Mathf.Max(3, Charlie_SC.instance.WeaponGUIControl.ItemsNumber);
		Charlie_SC.instance.WeaponGUIControl.ItemsPresent[2] = true;
		Charlie_SC.instance.WeaponGUIControl.SwitchTo(2);
		sc.WeaponNames("<dark>");
		Charlie_SC.instance.Params.P1 = Charlie_SM.ENERGIESTATES.READY;
		Charlie_SC.instance.Get_Msg("SetWeapon", sc);
		Charlie_SC.instance.Change_State((byte)Charlie_SM.STATES.RUN);
	}

	
	
	/// <summary>
	/// Trap pickups add DefaultAmmo to the stored count, so they stack: 2 left plus a default of 3
	/// gives 5. Leghold, Mine and VampireBomb all use trap slot 0, so each replaces the one before
	/// it there.
	/// </summary>
	void MSG_Leghold(){
		Player.SaveGame.TrapsInfo[(int)TRAPS.Leghold].Possessed = true;
		Player.SaveGame.TrapsInfo[(int)TRAPS.Leghold].Unlocked = true;
		Player.SaveGame.TrapsInfo[(int)TRAPS.Leghold].Ammo += Charlie_SC.instance.Weapons.Traps[(int)TRAPS.Leghold].DefaultAmmo;
		Player.SaveGame.TrapSlots[0] = (int)TRAPS.Leghold;
		sc._audioM.AddSound(sc.Sounds.Recharge, 1);
		// The HUD ammo entry and the slot's sprite frame are taken from the same trap, so the icon
		// and the count match.
		Charlie_SC.instance.TrapGUIControl.ammos[0] = Player.SaveGame.TrapsInfo[(int)TRAPS.Leghold];
		Charlie_SC.instance.trapsFrame[0] = Charlie_SC.instance.Weapons.Traps[(int)TRAPS.Leghold].SpriteFrame;
		// Slot 0 does not touch ItemsNumber; only the slot 1 and slot 2 traps raise it.
		Charlie_SC.instance.TrapGUIControl.ItemsPresent[0] = true;
		Charlie_SC.instance.TrapGUIControl.SwitchTo(0);
		sc.WeaponNames("<leghold>");
	}
	
	void MSG_Mine(){
		Player.SaveGame.TrapsInfo[(int)TRAPS.Mine].Possessed = true;
		Player.SaveGame.TrapsInfo[(int)TRAPS.Mine].Unlocked = true;
		Player.SaveGame.TrapsInfo[(int)TRAPS.Mine].Ammo += Charlie_SC.instance.Weapons.Traps[(int)TRAPS.Mine].DefaultAmmo;
		Player.SaveGame.TrapSlots[0] = (int)TRAPS.Mine;
		sc._audioM.AddSound(sc.Sounds.Recharge, 1);
		Charlie_SC.instance.TrapGUIControl.ammos[0] = Player.SaveGame.TrapsInfo[(int)TRAPS.Mine];
		Charlie_SC.instance.trapsFrame[0] = Charlie_SC.instance.Weapons.Traps[(int)TRAPS.Mine].SpriteFrame;
		Charlie_SC.instance.TrapGUIControl.ItemsPresent[0] = true;
		Charlie_SC.instance.TrapGUIControl.SwitchTo(0);
		sc.WeaponNames("<mine>");
	}
	
	void MSG_VampireBomb(){
		Player.SaveGame.TrapsInfo[(int)TRAPS.VampireBomb].Possessed = true;
		Player.SaveGame.TrapsInfo[(int)TRAPS.VampireBomb].Unlocked = true;
		Player.SaveGame.TrapsInfo[(int)TRAPS.VampireBomb].Ammo += Charlie_SC.instance.Weapons.Traps[(int)TRAPS.VampireBomb].DefaultAmmo;
		Player.SaveGame.TrapSlots[0] = (int)TRAPS.VampireBomb;
		sc._audioM.AddSound(sc.Sounds.Recharge, 1);
		Charlie_SC.instance.TrapGUIControl.ammos[0] = Player.SaveGame.TrapsInfo[(int)TRAPS.VampireBomb];
		Charlie_SC.instance.trapsFrame[0] = Charlie_SC.instance.Weapons.Traps[(int)TRAPS.VampireBomb].SpriteFrame;
		Charlie_SC.instance.TrapGUIControl.ItemsPresent[0] = true;
		Charlie_SC.instance.TrapGUIControl.SwitchTo(0);
		sc.WeaponNames("<vampire>");
	}
	
	/// <summary>
	/// Saw and Laser share trap slot 1, so ItemsNumber is raised to at least 2 before index 1 is
	/// selected.
	/// </summary>
	void MSG_Saw(){
		Player.SaveGame.TrapsInfo[(int)TRAPS.Saw].Possessed = true;
		Player.SaveGame.TrapsInfo[(int)TRAPS.Saw].Unlocked = true;
		Player.SaveGame.TrapsInfo[(int)TRAPS.Saw].Ammo += Charlie_SC.instance.Weapons.Traps[(int)TRAPS.Saw].DefaultAmmo;
		Player.SaveGame.TrapSlots[1] = (int)TRAPS.Saw;
		sc._audioM.AddSound(sc.Sounds.Recharge, 1);
		Charlie_SC.instance.TrapGUIControl.ammos[1] = Player.SaveGame.TrapsInfo[(int)TRAPS.Saw];
		Charlie_SC.instance.trapsFrame[1] = Charlie_SC.instance.Weapons.Traps[(int)TRAPS.Saw].SpriteFrame;
		Charlie_SC.instance.TrapGUIControl.ItemsNumber = Mathf.Max(2, Charlie_SC.instance.TrapGUIControl.ItemsNumber);
		Charlie_SC.instance.TrapGUIControl.ItemsPresent[1] = true;
		Charlie_SC.instance.TrapGUIControl.SwitchTo(1);
		sc.WeaponNames("<saw>");
	}
	
	void MSG_Laser(){
		Player.SaveGame.TrapsInfo[(int)TRAPS.Laser].Possessed = true;
		Player.SaveGame.TrapsInfo[(int)TRAPS.Laser].Unlocked = true;
		Player.SaveGame.TrapsInfo[(int)TRAPS.Laser].Ammo += Charlie_SC.instance.Weapons.Traps[(int)TRAPS.Laser].DefaultAmmo;
		Player.SaveGame.TrapSlots[1] = (int)TRAPS.Laser;
		sc._audioM.AddSound(sc.Sounds.Recharge, 1);
		Charlie_SC.instance.TrapGUIControl.ammos[1] = Player.SaveGame.TrapsInfo[(int)TRAPS.Laser];
		Charlie_SC.instance.trapsFrame[1] = Charlie_SC.instance.Weapons.Traps[(int)TRAPS.Laser].SpriteFrame;
		Charlie_SC.instance.TrapGUIControl.ItemsNumber = Mathf.Max(2, Charlie_SC.instance.TrapGUIControl.ItemsNumber);
		Charlie_SC.instance.TrapGUIControl.ItemsPresent[1] = true;
		Charlie_SC.instance.TrapGUIControl.SwitchTo(1);
		sc.WeaponNames("<lasers>");
	}
	
	/// <summary>
	/// Freeze and AirStrike share trap slot 2, so ItemsNumber is raised to at least 3.
	/// </summary>
	void MSG_Freeze(){
		Player.SaveGame.TrapsInfo[(int)TRAPS.Freeze].Possessed = true;
		Player.SaveGame.TrapsInfo[(int)TRAPS.Freeze].Unlocked = true;
		Player.SaveGame.TrapsInfo[(int)TRAPS.Freeze].Ammo += Charlie_SC.instance.Weapons.Traps[(int)TRAPS.Freeze].DefaultAmmo;
		Player.SaveGame.TrapSlots[2] = (int)TRAPS.Freeze;
		sc._audioM.AddSound(sc.Sounds.Recharge, 1);
		Charlie_SC.instance.TrapGUIControl.ammos[2] = Player.SaveGame.TrapsInfo[(int)TRAPS.Freeze];
		Charlie_SC.instance.trapsFrame[2] = Charlie_SC.instance.Weapons.Traps[(int)TRAPS.Freeze].SpriteFrame;
		Charlie_SC.instance.TrapGUIControl.ItemsNumber = Mathf.Max(3, Charlie_SC.instance.TrapGUIControl.ItemsNumber);
		Charlie_SC.instance.TrapGUIControl.ItemsPresent[2] = true;
		Charlie_SC.instance.TrapGUIControl.SwitchTo(2);
		sc.WeaponNames("<freeze>");
	}
	
	void MSG_AirStrike(){
		Player.SaveGame.TrapsInfo[(int)TRAPS.AirStrike].Possessed = true;
		Player.SaveGame.TrapsInfo[(int)TRAPS.AirStrike].Unlocked = true;
		// Unlike the other traps, AirStrike ammo is set to DefaultAmmo instead of being added, so
		// repeat pickups do not stack.
		Player.SaveGame.TrapsInfo[(int)TRAPS.AirStrike].Ammo = Charlie_SC.instance.Weapons.Traps[(int)TRAPS.AirStrike].DefaultAmmo;
		Player.SaveGame.TrapSlots[2] = (int)TRAPS.AirStrike;
		sc._audioM.AddSound(sc.Sounds.Recharge, 1);
		Charlie_SC.instance.TrapGUIControl.ammos[2] = Player.SaveGame.TrapsInfo[(int)TRAPS.AirStrike];
		Charlie_SC.instance.trapsFrame[2] = Charlie_SC.instance.Weapons.Traps[(int)TRAPS.AirStrike].SpriteFrame;
		Charlie_SC.instance.TrapGUIControl.ItemsNumber = Mathf.Max(3, Charlie_SC.instance.TrapGUIControl.ItemsNumber);
		Charlie_SC.instance.TrapGUIControl.ItemsPresent[2] = true;
		Charlie_SC.instance.TrapGUIControl.SwitchTo(2);
		sc.WeaponNames("<airstrike>");
	}
	
	/// <summary>
	/// Runs once at boot. It looks up the HUD sprites by name and stores them on sc before the
	/// change to RUN, because Run_StateEnter writes to s_CoinTarget straight away.
	/// </summary>
	void FirstBoot(){
		Application.targetFrameRate = 60;
		sc.s_CoinTarget = D_DrakkarGUI.MainGUI.GetSprite("CoinsTarget");
		sc.s_HealthTarget = D_DrakkarGUI.MainGUI.GetSprite("HealthTarget");
		sc.s_WeaponTarget = D_DrakkarGUI.MainGUI.GetSprite("WeaponTarget");
		sc.s_TrapTarget = D_DrakkarGUI.MainGUI.GetSprite("TrapTarget");
		sc.s_Key = D_DrakkarGUI.MainGUI.GetSprite("Key");
		sc.s_EnergyBar = D_DrakkarGUI.MainGUI.GetSprite("EnergyBar");
		sc.s_EnergyCap = D_DrakkarGUI.MainGUI.GetSprite("EnergyCap");
		sc.s_Combo = D_DrakkarGUI.MainGUI.GetSprite("Combo");
		// The combo sprite starts hidden at unit scale, and its initial colour is kept in
		// ComboColor.
		sc.s_Combo.SetScale(1, 1);
		sc.s_Combo.SetEnable(false);
		sc.ComboColor = sc.s_Combo.color;
		sc.s_Pause = D_DrakkarGUI.MainGUI.GetSprite("Pause");
		sc.s_Title = D_DrakkarGUI.MainGUI.GetSprite("Title");
		sc.s_WeaponNotify = D_DrakkarGUI.MainGUI.GetSprite("WeaponNotify");
		sc.s_Fumetto = D_DrakkarGUI.MainGUI.GetSprite("Fumetto");
		sc.s_NoKey = D_DrakkarGUI.MainGUI.GetSprite("NoKey");
		sc.s_UseKey = D_DrakkarGUI.MainGUI.GetSprite("UseKey");
		sc.g_Pause = D_DrakkarGUI.Table["Pause_GUI"];
		sc.s_LS = D_DrakkarGUI.MainGUI.GetSprite("LS");
		sc.s_RS = D_DrakkarGUI.MainGUI.GetSprite("RS");
		sc.s_RB = D_DrakkarGUI.MainGUI.GetSprite("RB");
		sc.s_LB = D_DrakkarGUI.MainGUI.GetSprite("LB");
    	sc.s_A = D_DrakkarGUI.MainGUI.GetSprite("A");
    	sc.s_X = D_DrakkarGUI.MainGUI.GetSprite("X");
    	sc.s_Y = D_DrakkarGUI.MainGUI.GetSprite("Y");
    	sc.s_B = D_DrakkarGUI.MainGUI.GetSprite("B");
		// The pause menu takes the four "Achie" sprites, wraps selection and starts on element 3,
		// the same element Pause_StateEnter resets to on each pause.
		sc.Pause.AssumeSprites(D_DrakkarGUI.Table["Pause_GUI"].GetSpriteArray("Achie", 4));
		sc.Pause.SetSound(sc._audioM, sc.Sounds.GUIButton);
		sc.Pause.WrapSelection = true;
		sc.Pause.CurrentElement = 3;
		
		// The survival menu has two entries, starting at "Retry", and selection does not wrap.
		sc.SurvivalResume.AssumeSprites(D_DrakkarGUI.Table["Survival_GUI"].GetSpriteArray("Retry", 2));
		sc.SurvivalResume.SetSound(sc._audioM, sc.Sounds.GUIButton);
		sc.SurvivalResume.WrapSelection = false;
		sc.SurvivalResume.CurrentElement = 0;
        
        // The in-game GUI texture is chosen once here: the Shield texture for an NVIDIA Shield,
        // the Moga texture for any other controller.
        sc.GUI_Ingame.mainTexture = ((DrakkarJoypad.CurrentController == DrakkarJoypad.CONTROLLERS.NVIDIA_SHIELD) ? sc.GUI_Shield:sc.GUI_Moga);
		
		Change_State((byte)STATES.RUN);
		
		// The previous notification count is copied before Player.CombatNotifications is reset to
		// 0 below, so that order must be kept.
		sc.lastCombatNotification = Player.CombatNotifications;
		
		// The normal physics step is saved here for ResetBulletTime to restore.
		sc.fixedTime = Time.fixedDeltaTime;
		sc.gameCamera = GameObject.Find("Main Camera").camera;
		
		Player.CombatNotifications = 0;
		Player.CommandResponses = 0;
		
		MusicManager.PlayMusic();
		// Only normal mode shows the level title; survival titles come from the "wave" message.
		if(Player.GameMode == GAMEMODE.NORMAL)
			ShowLevelTitle();
		
		return;
	}
	void ShowWaveNumber() {
		// Shows the next wave's number, Wave + 1, so Wave 0 displays as 1. The title then fades
		// over 4 and is hidden when the fade ends.
		sc.s_Title.SetText(DrakkarText.Tables["Menu"][0]["<wave>"] + " " + (Player.Wave + 1).ToString());
		sc.s_Title.SetEnable(true);
		Tweener.LerpCall(sc, fadeWave, turnOffTitle, 4, null);
	}
	void ShowLevelTitle(){
		// The scene name is split on spaces, and only its second word is read as a level number.
		string [] x = Application.loadedLevelName.Split(' ');
		
		
		// A one-word name is shown as it is, with no "/10" suffix.
		if(x.Length < 2)
		{
			x[0] = Application.loadedLevelName;
		} else {
			x[1] = x[1].Trim();
			// Convert.ToInt32 throws FormatException if the second word is not numeric.
			int N = System.Convert.ToInt32(x[1]);
			// Levels 1–10, 11–20 and 21–30 map to three world names, with N made relative to its
			// world: "Level 14" gives the far_east text plus " 4/10". Above 30 the first word is
			// kept and N is not reduced, so "Level 35" shows "Level 35/10".
			if(N <= 10)
			{
				x[0] = DrakkarText.Tables["Menu"][0]["<transylvania>"];
			} else if (N <= 20) {
				x[0] = DrakkarText.Tables["Menu"][0]["<far_east>"];
				N -= 10;
			} else if (N <= 30) {
				x[0] = DrakkarText.Tables["Menu"][0]["<fantasy>"];
				N -= 20;
			}
			x[0] += " " + N.ToString() + "/10";
			
			System.GC.Collect();
		}
		
		sc.s_Title.SetText(x[0]);
		sc.s_Title.SetEnable(true);
		Tweener.LerpCall(sc, fadeTitle, turnOffTitle, 7, null);
	}
	/// <summary>
	/// As t goes from 0 to 1 the scale shrinks from 1.5 to 1 (1.25 at t = 0.5), while alpha follows
	/// the TitleFade curve.
	/// </summary>
	void fadeTitle(float t){
		float scale = 1 + (1-t)*0.5f;
		sc.s_Title.SetScale(scale, scale);
		sc.s_Title.SetAlpha(sc.TitleFade.Evaluate(t));
	}
	/// <summary>
	/// The same shrink as fadeTitle, with alpha taken from the WaveFade curve instead.
	/// </summary>
	void fadeWave(float t){
		float scale = 1 + (1 - t)*0.5f;
		sc.s_Title.SetScale(scale, scale);
		sc.s_Title.SetAlpha(sc.WaveFade.Evaluate(t));
	}
	/// <summary>
	/// Completion callback for both title fades; it hides the sprite whatever the value of t.
	/// </summary>
	void turnOffTitle(float t){sc.s_Title.SetEnable(false);}
	
	void Run_StateEnter() {
		// Unpauses again even when the caller already did, so every way into RUN ends up unpaused.
		DrakkarTime.SetPause(false);
		
		sc.s_CoinTarget.SetText(Player.SaveGame.Coins.ToString()+"/"+Game_SC.instance.GoldMedalCoins.ToString());
		//resume moga.
		if(DrakkarJoypad.JoyPad)
		{
			// With a joypad connected the MOGA manager is resumed. For a Shield, Joy_YES is sent
			// through sc, which opens SHIELD_SCREEN the first time.
			Moga_ControllerManager.instance.mogaControllerManager.onResume();
			if(DrakkarJoypad.CurrentController == DrakkarJoypad.CONTROLLERS.NVIDIA_SHIELD)
			sc.Get_Msg("Joy_YES",sc);
		}
	}
	
	/// <summary>
	/// Pauses time, turns gameplay off, disables the HUD pause button, shows the pause GUI, lowers
	/// music to 0.3 and resets the selection to element 3.
	/// </summary>
	void Pause_StateEnter() {
		DrakkarTime.SetPause(true);
		Game_SC.GameplayOn = false;
		sc.s_Pause.SetEnableButton(false);
		sc.g_Pause.Show();
		Charlie_SC.instance._audioM.PlaySound(sc.Sounds.GUIButton, 0);
		MusicManager.SetMusicVolume(0.3f);
		sc.Pause.CurrentElement = 3;
	}
	void Pause_StateUpdate() {
		// When DrakkarInput reports that a GUI driver is needed, the pause menu takes up/down
		// navigation; otherwise the driver is cleared.
		if(DrakkarInput.NeedsGUIDriver())
		{
			DrakkarInput.SetGUIDriver(sc.Pause);
			DrakkarInput.GUIDriver_Up_Down(sc.Pause);
		} else {
			DrakkarInput.SetGUIDriver(null);
		}
		
		// Resume, a back key, the joypad pause or the joypad back all return to RUN. This branch
		// also undoes what Pause_StateEnter set: gameplay, the pause button, the GUI and music
		// volume.
		if(DrakkarInput.Button(sc.g_Pause.SpriteTable["Resume"]) || DrakkarInput.GetBack() || DrakkarJoypad.GetPause() || DrakkarJoypad.GetBack()) 
		{
			Charlie_SC.instance._audioM.PlaySound(sc.Sounds.GUIBack, 0);
			sc.State_Machine.Change_State((byte)STATES.RUN);
			DrakkarTime.SetPause(false);
			Player.SaveAchievements();
			
			Game_SC.GameplayOn = true;
			sc.s_Pause.SetEnableButton(true);
			sc.g_Pause.Hide();
			
			MusicManager.SetMusicVolume(1f);
			DrakkarInput.SetGUIDriver(null);
		}
		// Opens the achievements view; its CloseAchievements message later returns to PAUSE.
		if(DrakkarInput.Button(sc.g_Pause.SpriteTable["Achie"])) 
		{
			Charlie_SC.instance._audioM.PlaySound(sc.Sounds.GUIButton, 0);
			sc.State_Machine.Change_State((byte)STATES.SHOW_ACHIEVEMENTS);
			sc.g_Pause.Hide();
			
			Player.SaveAchievements();
			
			AchieView.Show(sc);
			DrakkarInput.SetGUIDriver(null);
		}
		// The change to the confirmation state comes before Confirm_SC.Show, so its "Yes" reply is
		// handled by that state's Restart_Yes.
		if(DrakkarInput.Button(sc.g_Pause.SpriteTable["Restart"])) 
		{
			Charlie_SC.instance._audioM.PlaySound(sc.Sounds.GUIButton, 0);
			
			sc.State_Machine.Change_State((byte)STATES.CONFIRM_RESTART);
			Confirm_SC.Show(DrakkarText.Tables["Menu"][0]["<restart?>"], sc, "Yes");
			
			sc.g_Pause.Hide();
			
			Player.SaveAchievements();
			
			DrakkarInput.SetGUIDriver(null);
		}
		// Same flow as Restart, but the "Yes" reply is handled by Quit_Yes.
		if(DrakkarInput.Button(sc.g_Pause.SpriteTable["Quit"])) 
		{
			Charlie_SC.instance._audioM.PlaySound(sc.Sounds.GUIButton, 0);
			
			sc.State_Machine.Change_State((byte)STATES.CONFIRM_QUIT);
			Confirm_SC.Show(DrakkarText.Tables["Menu"][0]["<quit?>"], sc, "Yes");
			
			sc.g_Pause.Hide();
			
			Player.SaveAchievements();
			
			DrakkarInput.SetGUIDriver(null);
		}
	}
	/// <summary>
	/// Leaves the confirmation state and restores time and gameplay before the reload, since the
	/// pause menu's own resume branch is not run on this path.
	/// </summary>
	void Restart_Yes(){
			sc.State_Machine.Change_State((byte)STATES.RUN);
			DrakkarTime.SetPause(false);
			
			Game_SC.GameplayOn = true;
			
			NewLevel.ReloadLevel();
	}
	
	/// <summary>
	/// Same restoration as Restart_Yes, then control goes to the main menu.
	/// </summary>
	void Quit_Yes(){
		sc.State_Machine.Change_State((byte)STATES.RUN);
		DrakkarTime.SetPause(false);
		
		Game_SC.GameplayOn = true;
		
		NewLevel.GoToMainMenu();
	}
	
	void Survival_StateEnter() {
		// Makes the survival GUI current and resets its selection to Retry.
		D_DrakkarGUI.currentGUI = D_DrakkarGUI.Table["Survival_GUI"];
		D_DrakkarGUI.currentGUI.Show();
		
		sc.SurvivalResume.CurrentElement = 0;
		
		// The left column has one "X" count per row: wave, frags, cuts, max combo and the world
		// multiplier.
		string values = "X" + Player.Wave.ToString();
		values+="\nX" + Player.Frags.ToString();
		values+="\nX" + Player.Cuts.ToString();
		values+="\nX" + Player.MaxCombo.ToString();
		values+="\nX" + Game_SC.WorldMultipliers[Player.SaveGame.WorldSelected];
		D_DrakkarGUI.SPRITE("Xs").SetText(values);
		
		int w = Player.Wave;
		int total = 0;
		
		// The loop sums 1 through Wave, which is Wave × (Wave + 1) / 2: Wave 4 gives 4+3+2+1 = 10.
		// Wave 0 or less gives 0.
		while(w > 0)
		{
			total += w;
			w--;
		}
		
		
		total *= Game_SC.WAVESPOINT;
		
		values = total.ToString() + "\n";
		values += (Player.Frags * Game_SC.FRAGPOINT).ToString() + "\n";
		values += (Player.Cuts * Game_SC.CUTPOINT).ToString() + "\n";
		values += (Player.MaxCombo * Game_SC.MAXCOMBOPOINT).ToString();
		
		// The total adds the wave, frag, cut and combo points and is then scaled by the world's
		// multiplier; the per-row figures shown above are unscaled.
		total += Player.Frags * Game_SC.FRAGPOINT + Player.Cuts * Game_SC.CUTPOINT + Player.MaxCombo * Game_SC.MAXCOMBOPOINT;
		total *= Game_SC.WorldMultipliers[Player.SaveGame.WorldSelected];
		D_DrakkarGUI.SPRITE("Values").SetText(values);
		D_DrakkarGUI.SPRITE("Total").SetText(total.ToString());
		
		// Points keep the best run ever, waves always records this run, and the per-world wave
		// record keeps the higher of the two.
		Player.SurvivalSave.points = Mathf.Max(total, Player.SurvivalSave.points);
		Player.SurvivalSave.waves = Player.Wave;
		Player.SurvivalSave.wave[Player.SaveGame.WorldSelected] = Mathf.Max(Player.SurvivalSave.waves, Player.SurvivalSave.wave[Player.SaveGame.WorldSelected]);
		Player.SaveSurvival();
		
		
		Player.SaveAchievements();
		
		// The score sent is the multiplied total, which can be lower than the saved best points.
		Player.GCSendScore(total);
	}
	
	void Survival_StateUpdate() {
		if(DrakkarInput.NeedsGUIDriver())
		{
			DrakkarInput.SetGUIDriver(sc.SurvivalResume);
			DrakkarInput.GUIDriver_Up_Down(sc.SurvivalResume);
		} else {
			DrakkarInput.SetGUIDriver(null);
		}
		
		// Retry clears the survival counters before the reload, so the new run starts from zero.
		if(DrakkarInput.Button(D_DrakkarGUI.SPRITE("Retry"))) 
		{
			Player.ResetSurvivalValues();
			NewLevel.ReloadLevel();
			
			DrakkarInput.SetGUIDriver(null);
		}
		// Quit names "Main Menu" as the next level and then ends the current one.
		if(DrakkarInput.Button(D_DrakkarGUI.SPRITE("Quit"))) 
		{
			NewLevel.instance.LevelToLoad = "Main Menu";
			NewLevel.EndOfLevel();
			DrakkarInput.SetGUIDriver(null);
		}
	}
	
	/// <summary>
	/// Opens the MOGA help GUI with gameplay off and sets Controls_Shown, so MSG_Joy_YES will not
	/// reopen it. Sprite frame 1 is shown for a Pro controller, frame 0 otherwise.
	/// </summary>
	void MOGA_StateEnter() {
		D_DrakkarGUI.Show("GUI_MOGA");
		
		Game_SC.GameplayOn = false;
		
		DrakkarJoypad.Controls_Shown = true;
		D_DrakkarGUI.Table["GUI_MOGA"].Sprites[0].SetFrame(DrakkarJoypad.Pro_Controller ? 1:0);
	}
	
	/// <summary>
	/// On confirm the machine returns to the state held in sc.prev_state, and MOGA_StateExit then
	/// turns gameplay back on.
	/// </summary>
	void MOGA_StateUpdate() {
		if(DrakkarJoypad.GetConfirm()) {
			Change_State(sc.prev_state);
		}
	}
	
	void MOGA_StateExit() {
		Game_SC.GameplayOn = true;
		D_DrakkarGUI.Hide("GUI_MOGA");
	}
	//SHIELD functions
	void SHIELD_StateEnter() {
		D_DrakkarGUI.Show("GUI_SHIELD");
		
		Game_SC.GameplayOn = false;
		
		DrakkarJoypad.Controls_Shown = true;
		
	}
	
	void SHIELD_StateUpdate() {
		if(DrakkarJoypad.GetConfirm()) {
			Change_State(sc.prev_state);
		}
	}
	
	void SHIELD_StateExit() {
		Game_SC.GameplayOn = true;
		D_DrakkarGUI.Hide("GUI_SHIELD");
	}
	
	/// <summary>
	/// Updates the HUD pulses and the shader globals, then runs sc's pause, key and
	/// combat-notification handlers.
	/// </summary>
	void ExternalUpdate(){
		sc.HandleIconsPulse();
		// _pulse swings between 0.5 and 1.5. Because the phase is multiplied by Time.timeScale, it
		// stays at 1 when timeScale is 0 and slows during bullet time.
		Shader.SetGlobalFloat("_pulse", 1 + 0.5f * Mathf.Sin(Time.realtimeSinceStartup * 10 * Time.timeScale));
		// The value swings between 0.9 and 1.1, is kept on Game_SC.sIll_Pulse and is sent to
		// shaders as _sillPulse.
		Game_SC.sIll_Pulse = 1 + 0.1f*Mathf.Sin(Time.realtimeSinceStartup * 40 * Time.timeScale);
		Shader.SetGlobalFloat("_sillPulse", Game_SC.sIll_Pulse);
		
		// The halo alpha is not multiplied by timeScale, so it keeps moving between 0.5 and 1.5
		// during pause and bullet time.
		sc.LightHaloMaterial.SetFloat("_Alpha", 1 + 0.5f* Mathf.Sin(Time.realtimeSinceStartup * 100));	
		
		sc.HandlePause();
		sc.HandleCharliePossessesKey();
		sc.HandleCombatNotification();
		
		// Pressing O opens the achievements view from whatever state is current; closing it goes
		// to PAUSE.
		if(Input.GetKeyDown(KeyCode.O)){
			Change_State((byte)STATES.SHOW_ACHIEVEMENTS);
			AchieView.Show(sc);
			return;
		}
	}
}

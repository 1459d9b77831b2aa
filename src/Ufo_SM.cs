using UnityEngine;
using Drakkar;

/// <summary>
/// State machine for the ice boss: it rises from under the ice, chases and beams the player, sheds
/// legs when hit, and every AttackCycles counted attacks shields itself to launch minion waves.
/// </summary>
public class Ufo_SM : StateMachine<Ufo_SC>
{
	public enum STATES
	{
		INIT = 0,
		INTRO,
		IDLE,
		APROACHING,
		PRE_ATTACK,
		ATTACK,
		PRE_SPAWN,
		SPAWN,
		SPAWN_END,

		DESTROY_LEG,
		FROZEN,
		DEAD,
		OUTRO,
		
		NUM_STATES,
	}
	
	public STATES InitialState;
	Vector3 pos;
	Vector3 v3;
	
	
	
	
	
	
	
	void Awake()
	{
		// The state count and initial state are passed as bytes, so STATES must stay below 256
		// entries with NUM_STATES last.
		Init_StateMachine((byte)STATES.NUM_STATES, (byte)InitialState);
	}
	
	
	protected override void Setup_States()
	{
		Set_Event(SM_MACHINE_EVENT.FIRST_BOOT, FirstBoot);
		Set_Event(SM_MACHINE_EVENT.EXTERNAL_UPDATE, ExternalUpdate);
		
		Register_Msg("leg--", 			MSG_DestroyLeg);
		Register_Msg("hit",			MSG_Hit);
		// Freezing is forced from any state, so it interrupts attacks and spawns; the exit handler
		// of the interrupted state still runs.
		Register_Msg("Frozen",			delegate{Force_Change_State((byte)STATES.FROZEN);});
		
		
		
		Edit_State((byte)STATES.INIT);
		Set_State_Event(SM_STATE_EVENT.ENTER, 	Init_StateEnter);
		Register_State_Msg("on", MSG_Wakeup);
		
		
		Edit_State((byte)STATES.INTRO);
		Set_State_Event(SM_STATE_EVENT.ENTER,	Intro_StateEnter);
		
		
		
		Edit_State((byte)STATES.IDLE);
		Set_State_Event(SM_STATE_EVENT.ENTER, 	Idle_StateEnter);
		Set_State_Event(SM_STATE_EVENT.UPDATE, 	Idle_StateUpdate);
		
		
		
		Edit_State((byte)STATES.DESTROY_LEG);
		Set_State_Event(SM_STATE_EVENT.ENTER, 	DestroyLeg_StateEnter);
		
		
		Edit_State((byte)STATES.FROZEN);
		Set_State_Event(SM_STATE_EVENT.ENTER, 	Frozen_StateEnter);
		Set_State_Event(SM_STATE_EVENT.TIMER, 	Frozen_StateTimer);
		Set_State_Event(SM_STATE_EVENT.EXIT, 	Frozen_StateExit);
		
		
		Edit_State((byte)STATES.DEAD);
		Set_State_Event(SM_STATE_EVENT.ENTER,   Dead_StateEnter);
		
		Edit_State((byte)STATES.OUTRO);
		Set_State_Event(SM_STATE_EVENT.ENTER, 	Outro_StateEnter);
		
		
		
		
		
		Edit_State((byte)STATES.APROACHING);
		Set_State_Event(SM_STATE_EVENT.ENTER, 	Aproaching_StateEnter);
		Set_State_Event(SM_STATE_EVENT.UPDATE, 	Aproaching_StateUpdate);
		
		
		
		
		
		Edit_State((byte)STATES.PRE_ATTACK);
		Set_State_Event(SM_STATE_EVENT.ENTER, 	PreAttack_StateEnter);
		
		
		
		
		
		Edit_State((byte)STATES.ATTACK);
		Set_State_Event(SM_STATE_EVENT.ENTER, 	Attack_StateEnter);
		Set_State_Event(SM_STATE_EVENT.UPDATE, 	Attack_StateUpdate);
		Set_State_Event(SM_STATE_EVENT.EXIT, 	Attack_StateExit);
		
		
		
		
		
		Edit_State((byte)STATES.PRE_SPAWN);
		Set_State_Event(SM_STATE_EVENT.ENTER, 	PreSpawn_StateEnter);
		
		Edit_State((byte)STATES.SPAWN);
		Set_State_Event(SM_STATE_EVENT.ENTER, 	Spawn_StateEnter);
		Set_State_Event(SM_STATE_EVENT.TIMER, 	Spawn_StateTimer);
		
		Edit_State((byte)STATES.SPAWN_END);
		Set_State_Event(SM_STATE_EVENT.ENTER, 	SpawnEnd_StateEnter);
		Set_State_Event(SM_STATE_EVENT.EXIT, 	SpawnEnd_StateExit);
		
	}
	
	
	void MSG_Hit()
	{
		
		// While canBeHit is false every hit is ignored; it only turns true one second after the
		// third leg is destroyed.
		if (!sc.canBeHit)					//Ha teller, o'k'ége nem tüzelhetik rá
			return;
		
		// Hits are ignored while the shield is up during spawn waves.
		if (sc.Shield.activeInHierarchy)
			return;
		
		sc._skin.SetSkin("Hit");						//Setting her colors to the hit one...
		sc.whiteFlashTime = 0.1f;
		
		if (sc.frozen)									//If she is frozen she takes more damage, because, you know, she is frozen
			sc.Params.F1 *= Charlie_SC.FREEZE_DAMAGE;
		
		if (sc.HitSound)								//Hit Sound... Good to hear...
			sc._audioM.AddSound(sc.HitSound,0);
		
		// Damage types at or above ENERGY fire continuously, so their damage is scaled by frame time;
		// for example F1 = 50 at 0.02 s per frame gives 1 damage per frame.
		if (sc.Params.P1 >= (int)DAMAGE_TYPE.ENERGY)						//If the player hits her with the hiper-dull-horrible laser BLAZE...
			sc.Properties.ApplyDamage(sc.Params.F1 * Time.deltaTime);			//Let's make her extremely sad...
		else
			sc.Properties.ApplyDamage(sc.Params.F1);							//Else, a little slower...
		
		if (sc.HitSound)										//Making her suffer a little more, ha ha ha!
			sc._audioM.AddSound(sc.HitSound,0);
		
		
		if (sc.Properties.IsDead())								//If the player does a very good job at cutting her to peaces and breaking her bones, she dies... ok?
			Force_Change_State((byte)STATES.DEAD);
	}
	
	void MSG_DestroyLeg()
	{
		// P1 indexes the leg arrays here, so it must be a valid index into LegsDamage, Legs and
		// LegsParticles.
		D_MainSpawner.spawn(sc.LegExplosion, sc.LegsDamage[sc.Params.P1]);			//BOOM shakalaka...
		sc.Legs[sc.Params.P1].SetActive(false);
		sc.LegsParticles[sc.Params.P1].enableEmission = true;						//Leaving a trail of sparks, little on much smaller...
		
		sc.DestroyedLegs++;

		// After three legs the body moves to layer 10 and becomes hittable one second later;
		// before that only the legs take damage.
		if (sc.DestroyedLegs >= 3)
		{
			sc._gameObject.layer = 10;
			Tweener.DelayCall(sc, delegate(float t){sc.canBeHit = true;}, 1);
		}
		

		// A frozen boss stays frozen and skips the leg hit animation.
		if (!sc.frozen)
			Force_Change_State((byte)STATES.DESTROY_LEG);
	}
	
	
	void MSG_Wakeup()				//Time to do your job, girl...
	{
		sc.Awake = true;
		Change_State((byte)STATES.INTRO);
	}
	
	
	void FirstBoot()
	{
		Ufo_SC.instance = sc;									//She set herself for who she really is...
		sc._drakkarNav = sc.Navigator;							//Here is the one that is going to move you silly ass...
		sc.NavigatorTransform = sc.Navigator.transform;
		
		Player.FreezeCommand += sc.FreezeCommand;				//Its good to know she cares about you guys...
		Player.CountTargetables += sc.CountTargetables;			//Here she gets ready to play with you guys
		Player.AirStrikeCommand += sc.AirStrikeCommand;
		// Squared once here so range checks can compare against sqrMagnitude without a square
		// root.
		sc.distanceToAttackSquared = sc._drakkarNav.StopAtDistance * sc._drakkarNav.StopAtDistance;
		
		
		sc.Glow.renderer.enabled = false;						//Turning that glow thing off...
		
		sc.EnergyLayers = Weapon.floorLayer | Weapon.dynamicsLayer | Weapon.destroyableLayer | Weapon.pushableLayer;
		
		sc._rigidbody.velocity = Vector3.zero;					//so there is no problem...
	}
	
	void Init_StateEnter()
	{
		pos = sc._transform.position;
		// Y = 20 is the hidden height below the ice; the intro lerps from 20 to 2.5.
		pos.y = 20;
		sc._transform.position = pos;							//Under the ice...
		
		sc.DestroyedLegs = 0;									//First leg and still no leg...
		// Layer 25 keeps the body out of reach until the legs are gone.
		sc._gameObject.layer = 25;								//You can't hit me... You can't hit me...
		
		sc.Properties.ResetEnergy();
		
		foreach (ParticleSystem p in sc.LegsParticles)
			p.enableEmission = false;
		
		
		sc.rotator.enabled = true;
		
		
		sc.Shield.SetActive(false);								//Deactivating that forcefield thing... I haven't activated the ice yet
		sc.ShieldMaterial.SetColor("_Volume", Color.black);
		
		sc.AttackNum = 0;										//0, 1, 2, 3, 4, 5, 6, 7, 8, 9 ...
		
		Game_SC.instance.ufoLevel = true;
		
	}
	
	void Intro_StateEnter()
	{
		sc.spawnWaves = 0;
		// Collisions stay off while she rises through the floor and turn back on in Idle.
		sc._rigidbody.detectCollisions = false;			  //Ignoring the floor

		if (sc.UfoSound)
			sc._audioM.PlaySound(sc.UfoSound,1);
		
		

		
		
		
		Game_SC.GameplayOn = false;						//No playing allow... Just looking...
		
		pos = sc._transform.position;
		pos.y = 20;										//SHE IS FULLY UNDER THE ICE...
		sc._transform.position = pos;
		
		sc._animation.Play("Close");
		
		// The rise takes 2.5 s, shaped by the IntroMovement curve, then Idle starts.
		Tweener.LerpCall(sc, PlayIntro, delegate{Change_State((byte)STATES.IDLE);}, 2.5f, sc.IntroMovement);
		
		
	}
	
	void PlayIntro(float t)
	{
		pos = sc._transform.position;		//She is coming out...
		pos.y = Mathf.Lerp(20, 2.5f, t);
		sc._transform.position = pos;
	}
	
	void Idle_StateEnter()
	{
		sc._rigidbody.detectCollisions = true;
		sc._rigidbody.velocity = Vector3.zero;								//No movement...
		
		Game_SC.GameplayOn = true;											//Time to play...
		Player.CombatNotifications = (int)Player.CombatNotificationsType.BOSS;
		
		sc._animation.CrossFade("Idle",0.5f);								//When not moving... Is all relaxing...
		
		// Once AttackNum reaches AttackCycles the next idle becomes a spawn wave, and
		// SpawnEnd_StateExit resets the count. The wave's counters start here, once: every pair
		// comes back through PRE_SPAWN.
		if (sc.AttackNum >= sc.AttackCycles)								//After a couple of attacks... The cycle restart...
		{
			sc.spawned = 0;
			sc.alivePuppets = 0;
			Force_Change_State((byte)STATES.PRE_SPAWN);
		}

	}
	
	void Idle_StateUpdate()
	{
		if (!sc.CanAttackPlayer())							//If the little fcker is too far away...
		{
			// Chasing waits while gameplay is paused, for example during the intro.
			if (Game_SC.GameplayOn)							//Some delays in the game wont allow to be in idle...
				Change_State((byte)STATES.APROACHING);		//Then she goes after the player...
		}
		else
		{
			Change_State((byte)STATES.PRE_ATTACK);			//HA HA, GOT YOU FUKCER... IM GOING TO KILL YOOOOOOOOOOU...
		}
		
		sc._rigidbody.velocity = Vector3.zero;				//Stay still on its place... ahhmmm, except in movies...
	}
	
	
	void DestroyLeg_StateEnter()
	{
		sc.TurnOffRay();													//No glow, no shadow, no attacks...
		
		sc.Glow.renderer.enabled = false;
		
		sc.Shadow.ColorOffset = 0;
		
		if (sc.LegExplosionSound)
			sc._audioM.AddSound(sc.LegExplosionSound,0);
		
		sc._animation.Play("Hit");		//Hey, hey, it hurts, it hurts...
		
		// Stays in DESTROY_LEG exactly as long as the hit clip, then returns to idle.
		Set_Timer_ChangeState(sc._animation["Hit"].length,(byte)STATES.IDLE);
	}
	
	void Frozen_StateEnter()
	{
		sc.rotator.enabled = false;			//No movement, no rotation and no messages...
		
		sc._skin.SetSkin("Freeze");			//Here is all shiny again...
		
		sc.frozen = true;					//Hey, yet again.. Playing with that fridge...
		
		// The animation speeds are backed up before being zeroed so Frozen_StateExit can restore
		// them.
		sc._animConfig.BackupStatesSpeed();
		sc._animConfig.SetStatesSpeed(0);	//Can't move, my feet hurt... Are they cold? of course they are...
		
		// The freeze lasts 10 s, then the timer thaws her and leaves 0.5 s before Idle.
		Set_Timer(Charlie_SC.FREEZE_TIME);						//The ice thaws very fast...
		
		sc.Properties.PlayIce();			//Ice message go, go, go...
		
		if (sc.Properties.FreezeOn)			//Here is some fx of course... For the show...
			D_MainSpawner.spawn(sc.Properties.FreezeOn, sc._transform);
		
		
		
		// Assumes exactly three leg controllers; the same count is used for Unfreeze and
		// canBeHarmed.
		for (int i = 0; i < 3; ++i)
			sc.LegsController[i].Get_Msg("Frozen", sc);
	}
	
	void Frozen_StateTimer()			//The ice thaws easily... Why don't we taste it?
	{
		sc.Properties.StopIce();
		
		if (sc.Properties.FreezeOff)		//Send some sparks, we are going outside!!! (Happy happy happy, yeah yeah yeah, yabbaydabbadoo!!)
		{
			D_MainSpawner.spawn(sc.Properties.FreezeOff, sc._transform);
			Sequencer.Sequences["Rumble"].Play();
		}
		
		sc._skin.Reset();					//You are no longer shiny anymore...
	
		Set_Timer_ChangeState(0.5f,(byte)STATES.IDLE);		//Smoothly like a kiss... Awwwww!!
	}
	
	
	void Frozen_StateExit()					//Move?? you say? why not?
	{
		sc.frozen = false;
		sc._animConfig.RestoreStatesSpeed();	//Now I can...
		sc.rotator.enabled = true;
		
		for (int i = 0; i < 3; ++i)
			sc.LegsController[i].Get_Msg("Unfreeze", sc);
	}
	
	
	void Dead_StateEnter()		//I'm dying darling, so what?
	{
		Player.Notify_BossDefeated();
		sc.canBeHit = false;					//For not being Hit, no more...
		
		sc.TurnOffRay();
		sc.Glow.renderer.enabled = false;		//No more glowing things, and burning things, and shiny things s'il vous plaît
		sc.Shadow.ColorOffset = 0;
		
		
		Game_SC.GameplayOn = false;				//Playing terminated...
		
		if (sc.LegExplosionSound)				//Lovely sounds of dying people...
			sc._audioM.AddSound(sc.LegExplosionSound, 0);
		
		sc._animation.Play("Hit");				//Just the last hit... But this one hurts...
		
		Set_Timer_ChangeState(sc._animation["Hit"].length,(byte)STATES.OUTRO);		//Let this show end!
		
		if (sc.ExplosionSound)
		{
			sc._audioM.AddSound(sc.ExplosionSound, 0);//Kaboooommmmmmmm
			sc._audioM.AddSound(sc.ExplosionSound, 1);
		}
		
	}
	
	void Outro_StateEnter()
	{
		if (sc.LeaveSound)
			sc._audioM.PlaySound(sc.LeaveSound,1);
		
		sc._animation.Play("Close");
		
		// The last boss skips the spin, fly-away, camera and world advance and goes straight to
		// the end-of-game menu.
		if (!sc.IsTheLastBoss)
		{
			// She first spins up over 1 s, then sinks from 2.5 back to 20 over 2.5 s before the
			// level ends.
			Tweener.LerpCall(sc, SpeedRotator, delegate{Tweener.LerpCall(sc, PlayOutro, EndOfLevel, 2.5f, sc.OutroMovement);}, 1);
			NewLevel.instance.LevelToLoad = "Main Menu";
		}
		else 
		{
			MainMenu_SC.menu = (int)MainMenu_SC.MENU_STATE.END_OF_GAME;
			EndOfLevel(1);
			return;
		}
			
			
		
		
		Camera_SC.instance.TargetedObject = sc._transform;
		Camera_SC.instance.Get_Msg("LookAtThis",sc);
		
		
		DDebug.Log(Player.SaveGame.WorldSelected.ToString());
		
		// The world index only advances below LARGE_WORLD_THREE, so the last world is never
		// passed.
		if (Player.SaveGame.WorldSelected < (int)LEVEL_SELECTED.LARGE_WORLD_THREE)	//The last boss is in the last level, awww puff... Game over baby...
		{
			MainMenu_SC.menu = (int)MainMenu_SC.MENU_STATE.LEVEL_SELECT;
			Player.SaveGame.WorldSelected++;
		}
	}
	
	void SpeedRotator(float t)		//Wow you haven't noticed?? Its spinning like a TOP!!
	{
		sc.rotator.Rotation.x = Mathf.Lerp(200, 800, t);
	}
	
	void PlayOutro(float t)			//First you go a little down over there
	{
		pos = sc._transform.position;
		pos.y = Mathf.Lerp(20, 2.5f, 1-t);
		sc._transform.position = pos;
	}
	
	void EndOfLevel(float t)
	{
		Game_SC.GameplayOn = false;
		Resume_SC.Show(Game_SC.instance);
	}
	
	
	
	void Aproaching_StateEnter()
	{
		sc._drakkarNav.StartNavigation(Charlie_SC.instance._transform);
	}
	
	void Aproaching_StateUpdate()
	{
		if (sc.frozen)
			return;
		
		if (!Game_SC.GameplayOn)		//Ok I will see you later...
			Change_State((byte)STATES.IDLE);
		
		sc.NavigatorTransform.rotation = Quaternion.Euler(0, sc._drakkarNav.NavigationDir, 0);
		sc._rigidbody.velocity = sc.MovementSpeed * sc.NavigatorTransform.forward;
		
		// Stops within the navigator's StopAtDistance; Idle then decides whether she can attack.
		if ((Charlie_SC.instance._transform.position - sc._transform.position).sqrMagnitude <= sc.distanceToAttackSquared)
			Change_State((byte)STATES.IDLE);
		
		sc.currentIdleTime += Time.deltaTime;
	}
	
	
	void PreAttack_StateEnter()
	{
		if (sc.PreAttackSound)
			sc._audioM.PlaySound(sc.PreAttackSound,0);
		
		sc._animation.CrossFade("Close",0.1f);
		sc.Glow.renderer.enabled = true;						//The red light is shining, I know I wont be resisting...
		
		Tweener.LerpCall(sc, FadeShadowGlow, null, sc._animation["Close"].length);
		
		Set_Timer_ChangeState(sc._animation["Close"].length, (byte)STATES.ATTACK);		//Time to kill, time to kill, yeah, yeah, yeah...
	}
	
	void FadeShadowGlow(float t)
	{
		sc.Shadow.ColorOffset = t * 4.0f;
		sc.Glow.SetColor(Color.Lerp(Color.black, sc.GlowColor, t));
	}
	
	void Attack_StateEnter()
	{
		for (int i = 0; i < 3; ++i)
			sc.LegsController[i].canBeHarmed = false;
		
		Vector3 v3;
		
		v3 = (Charlie_SC.instance._transform.position - sc._transform.position).normalized;
		
		// Yaw in degrees from Atan2(x, z), so 0 points along +Z.
		sc.lastShootDir = Mathf.Atan2(v3.x, v3.z) * Mathf.Rad2Deg;
		sc.ShootSpot.rotation = Quaternion.Euler(0, sc.lastShootDir, 0);
		
		sc.Shoot();
		
		Set_Timer_ChangeState(sc.AttackTime, (byte)STATES.IDLE);
		
		
		
	}
	
	void Attack_StateUpdate()
	{
		v3 = (Charlie_SC.instance._transform.position - sc._transform.position).normalized;				//Seeing behind the mirror...
		sc.lastShootDir = Mathf.LerpAngle
		(
			sc.lastShootDir,
			Mathf.Atan2(v3.x, v3.z) * Mathf.Rad2Deg,
			sc.AimSpeed * Time.deltaTime
		);
		sc.ShootSpot.rotation = Quaternion.Euler(0, sc.lastShootDir, 0);
		
		sc.ShootUpdate();
	}
	
	void Attack_StateExit()
	{
		// An attack only counts toward the spawn cycle while no spawned minions are alive.
		if (sc.alivePuppets <= 0)
			sc.AttackNum ++;
		
		for (int i = 0; i < 3; ++i)
			sc.LegsController[i].canBeHarmed = true;
		
		sc.currentIdleTime = 0;
		sc.TurnOffRay();
		Tweener.LerpCall(sc, FadeGlowShadow, delegate(float t){sc.Glow.renderer.enabled = false;}, 0.5f);
	}
	
	void FadeGlowShadow(float t)
	{
		sc.Shadow.ColorOffset = (1f - t) * 4.0f;
		sc.Glow.SetColor(Color.Lerp(Color.black, sc.GlowColor, 1f - t));
	}
	
	void PreSpawn_StateEnter()
	{
		sc._animation.CrossFade("Close",0.1f);
		// This timer is set again at the end of the method; SPAWN follows after one Close clip
		// length.
		Set_Timer_ChangeState(sc._animation["Close"].length,(byte)STATES.SPAWN);
		
		sc.rotator.enabled = false;
		
		// The rotator's current yaw is saved so RotateSpawner can turn from it to 180 degrees.
		sc.rotatorAngle = sc.rotator._transform.rotation.eulerAngles.y;
		Tweener.LerpCall(sc, RotateSpawner, null, sc._animation["Close"].length);
		
		for (int i = 0; i < 3; ++i)
		{
			sc.LegsController[i].canBeHarmed = false;
			sc.LegsController[i]._rigidbody.detectCollisions = false;
		}
		
		sc._rigidbody.detectCollisions = false;
		
		
		sc.Shield.SetActive(true);
		Set_Timer_ChangeState(sc._animation["Close"].length,(byte)STATES.SPAWN);
	}
	
	void RotateSpawner(float t)
	{
		sc.rotator._transform.rotation = Quaternion.Euler
		(
			0,
			Mathf.Lerp(sc.rotatorAngle, 180, t),
			270
		);
		
		sc.Portelli[0].localRotation = Quaternion.Euler
		(
			Mathf.Lerp(270, 150, t),
			90,
			0
		);
		
		sc.Portelli[1].localRotation = Quaternion.Euler
		(
			Mathf.Lerp(90, -20, t),
			270,
			0
		);
		
		sc.ShieldMaterial.color = Color.Lerp(Color.black, Color.white, t);
	}
	
	void Spawn_StateEnter()
	{
		// Each visit to SPAWN launches up to two minions, left then right one second apart, and
		// comes back through PRE_SPAWN until SpawnPerWave is reached.
		if (sc.spawned >= sc.SpawnPerWave)
		{
			Change_State((byte)STATES.SPAWN_END);
			return;
		}
		
		
		D_MainSpawner.spawn(sc.SpawnFX, sc.SpawnPoints[0]);
		D_MainSpawner.SubSpawner[0].Spawn(EnemyPrefabs.Prefabs[ChooseSpawn()]);
		D_MainSpawner.SubSpawner[0].tr.position = sc.SpawnPoints[0].position;
		D_MainSpawner.SubSpawner[0].tr.rotation = Quaternion.Euler(0, 180, 0);
		(D_MainSpawner.SubSpawner[0].sc as Puppet_SC).LaunchLeft = true;
		
		sc.spawned ++;
		sc.alivePuppets ++;
		
		Tweener.DelayCall(sc, AlternateLaunch, 1);
		
		// The 2 s timer goes back to PRE_SPAWN to launch the next pair.
		Set_Timer(2); //Just to not leave it waiting forever...
		
	}
	
	void AlternateLaunch(float t)
	{
		if (sc.spawned >= sc.SpawnPerWave)
		{
			Change_State((byte)STATES.SPAWN_END);
			return;
		}
		
		D_MainSpawner.spawn(sc.SpawnFX, sc.SpawnPoints[1]);
		D_MainSpawner.SubSpawner[0].Spawn(EnemyPrefabs.Prefabs[ChooseSpawn()]);
		D_MainSpawner.SubSpawner[0].tr.position = sc.SpawnPoints[1].position;
		D_MainSpawner.SubSpawner[0].tr.rotation = Quaternion.Euler(0, 180, 0);
		(D_MainSpawner.SubSpawner[0].sc as Puppet_SC).LaunchRight = true;
	
		sc.spawned ++;
		sc.alivePuppets ++;
	}
	
	void Spawn_StateTimer()
	{
		Force_Change_State((byte)STATES.PRE_SPAWN); //This time is for enemies to spawn two by two, not one or three..
	}
	
	int ChooseSpawn() //Chooses which badass enemie to spawn...
	{
		// Random.Range with ints excludes its upper bound, so step is spawnWaves - 1 or
		// spawnWaves; it is clamped into range, so wave 0 always picks index 0.
		int step = Random.Range(sc.spawnWaves - 1, sc.spawnWaves + 1); //Defines a pethern of random spawns... Or not...
		return sc.Spawnables[Mathf.Clamp(step,0,sc.Spawnables.Length-1)];
	}
	
	void SpawnEnd_StateEnter()
	{
		Tweener.LerpCall(sc, fadeOutShield, delegate(float t){sc.Shield.SetActive(false);}, 1);
		Set_Timer_ChangeState(1,(byte)STATES.IDLE);
		
		// Later waves draw from higher Spawnables entries.
		sc.spawnWaves ++;
	}
	
	void fadeOutShield(float t)
	{
		sc.ShieldMaterial.color = Color.Lerp(Color.white, Color.black, t);
		sc.Portelli[0].localRotation = Quaternion.Euler
		(
			Mathf.Lerp(150, 270, t),
			90,
			0
		);
		
		sc.Portelli[1].localRotation = Quaternion.Euler
		(
			Mathf.Lerp(-20, 90, t),
			270,
			0
		);
		
	}
	
	void SpawnEnd_StateExit()
	{
		sc.AttackNum = 0;
		sc._rigidbody.detectCollisions = true;
		
		sc.rotator.enabled = true;
		
		sc.Shield.SetActive(false);
		
		
		for (int i = 0; i < 3; ++i)
		{
			sc.LegsController[i].canBeHarmed = true;
			sc.LegsController[i]._rigidbody.detectCollisions = true;
		}
		
	}
	
	void ExternalUpdate()				//Something very white...
	{
		// whiteFlashTime = -10 means idle; a hit sets 0.1 s, it counts down, then the skin goes
		// back to normal or frozen.
		if (sc.whiteFlashTime > -10)
		{
			if (sc.whiteFlashTime > 0)
				sc.whiteFlashTime -= DrakkarTime.DeltaTime(); //DeltaTime% counter...
			else
			{
				if (!sc.frozen)
					sc._skin.Reset();					//Returns her skin to normal...
				else
					sc._skin.SetSkin("Freeze");
				
				sc.whiteFlashTime = -10;
			}
		}
	}
}

/*
 * Spawns the enemy waves of its WaveSpawner_SC one enemy at a time. The "on" message enters ON.
 * ON's enter handler spawns the next enemy and re-enters ON after SpawnFrequency. ON's update ends
 * the wave once all its enemies are dead, then advances ListStep and re-enters ON. After the last
 * wave, every ActivateOnEnd controller gets "on"; normal mode then ends combat and goes OFF, while
 * survival replays one of the last waves. While gameplay is off, ON retries every 0.3 s.
 */
using UnityEngine;

public class WaveSpawner_SM : Drakkar.StateMachine<WaveSpawner_SC>
{   
	public enum STATES : int 
	{
		OFF,
		ON,
		NUM_STATES,
	}

	public STATES InitialState = STATES.OFF;	

	void Awake()
	{
		Init_StateMachine((byte)STATES.NUM_STATES,(byte)InitialState );
	}

	protected override void Setup_States()
	{
		// -- default
		Set_Event(Drakkar.SM_MACHINE_EVENT.FIRST_BOOT,	new Drakkar.StateMachine.Caller(FirstBoot));
		Register_Msg("on",	new Drakkar.StateMachine.Caller(MSG_On));
		Register_Msg("off",   new Drakkar.StateMachine.Caller(()=>{Change_State((byte)STATES.OFF);}));
		
		// -- single states
		Edit_State((byte)STATES.OFF);
		Set_State_Event(Drakkar.SM_STATE_EVENT.ENTER,		new Drakkar.StateMachine.Caller(Off_StateEnter));

		Edit_State((byte)STATES.ON);
		Set_State_Event(Drakkar.SM_STATE_EVENT.ENTER,		new Drakkar.StateMachine.Caller(On_StateEnter));
		Set_State_Event(Drakkar.SM_STATE_EVENT.UPDATE,		new Drakkar.StateMachine.Caller(On_StateUpdate));
	}

	void MSG_On ()
	{
		// In survival, Game_SC receives the "wave" message before spawning starts.
		if (sc.IsSurvival()) Game_SC.instance.Get_Msg("wave",sc);
		
		Change_State((byte)STATES.ON);
	}

	void FirstBoot ()
	{
		Transform intro = sc._transform.FindChild("_intro");
		if (intro)
		{
			sc._intro = intro.GetComponent<IntroCamera>();
		}
		// AliveList is indexed by position in the wave, so it is made as long as the longest wave.
		foreach (SpawnWave wave in sc.WaveList) if (wave.Wave.Length > sc.AliveList.Length) sc.AliveList = new Puppet_SC[wave.Wave.Length];
	}

	void On_StateEnter ()
	{
		Player.CurrentSpawner = sc;
		
		Transform sp = sc._transform;

		if(!Game_SC.GameplayOn)
		{
			Set_Timer(0.3f, new Drakkar.StateMachine.Caller(()=>{Force_Change_State((byte)STATES.ON);}));
			return;
		}

		if(sc.ListStep < sc.WaveList.Length)
		{
			// get spawn position
			// lo prendo prima dalle globali, che danno la priorità
			if(sc.SpawnPoints != null && sc.SpawnPoints.Length > 0)
			{
				// Spawn points override the spawner's own transform. CYCLE walks them in order and
				// wraps (with 3 points: 0, 1, 2, 0, …); RANDOM picks any one.
				switch(sc.WaveList[sc.ListStep].SpawnType)
				{
				case WaveSpawner_SC.SPAWN_CHOICE.CYCLE:
					sp = sc.SpawnPoints[sc.currentSpawnPoint];
					sc.currentSpawnPoint++;
					sc.currentSpawnPoint %= sc.SpawnPoints.Length;
					break;
					
				case WaveSpawner_SC.SPAWN_CHOICE.RANDOM:
					sp = sc.SpawnPoints[Random.Range(0, sc.SpawnPoints.Length)];
					break;
				}
			}
			
			if(sc.WaveList[sc.ListStep].step < sc.WaveList[sc.ListStep].Wave.Length)
			{	
				// -- spawn now!
				if(D_MainSpawner.SubSpawner[0].Spawn(EnemyPrefabs.Prefabs[sc.WaveList[sc.ListStep].Wave[sc.WaveList[sc.ListStep].step]], sp))
				{
					sc._gameObject.SetActive(true);
					sc.AliveList[sc.WaveList[sc.ListStep].step] = D_MainSpawner.SubSpawner[0].sc as Puppet_SC;				
					(D_MainSpawner.SubSpawner[0].sc as Puppet_SC).WakeUp();
					D_MainSpawner.SubSpawner[0].tr.parent = sc._transform.parent;
					(D_MainSpawner.SubSpawner[0].sc as Puppet_SC).Properties.ResetEnergy();
					
					sc.WaveList[sc.ListStep].step++;
				}
				else
				{
					Drakkar.DDebug.Log("problema con lo spawn dei nemici!");
				}
				// Re-entering ON after SpawnFrequency spawns the next enemy, or tries a failed
				// spawn again.
				Set_Timer(sc.WaveList[sc.ListStep].SpawnFrequency, new Drakkar.StateMachine.Caller(()=>{Force_Change_State((byte)STATES.ON);}));
				
				// The intro camera shows at most once per spawner: at the first spawn if
				// UseImmediateIntro is set, otherwise at the first wave marked UseIntroHere.
				if(!sc.didIntro && sc._intro)
				{
					if(sc.UseImmediateIntro || sc.WaveList[sc.ListStep].UseIntroHere)
					{
						sc.didIntro = true;
						sc._intro.Show();
					}
				}
			}
		}
		else 
		{
			foreach(Drakkar.State_Controller caller in sc.ActivateOnEnd)
			{
					caller.Get_Msg("on", sc);
			}


			switch(Player.GameMode)
			{	
			case GAMEMODE.NORMAL:
				Game_SC.instance.Params.F1 = 2f;
				Game_SC.instance.Get_Msg("timeScale",sc);
				MusicManager.EndCombat();
				Change_State((byte)STATES.OFF);
				break;
				
			case GAMEMODE.SURVIVAL:
				// survival uses only the last enemy list many times
				sc.ListStep = (sc.WaveList.Length-1) - Random.Range(0,Mathf.Min(sc.SurvivalMaxRepeat,sc.WaveList.Length));
				
				Force_Change_State((byte)STATES.ON);
				break;
			}
		}
	}

	void On_StateUpdate ()
	{
		if(!Game_SC.GameplayOn)
			return;

		if(sc.ListStep >= sc.WaveList.Length)
			return;

		// check if all puppets are dead
		int numalive = sc.WaveList[sc.ListStep].Wave.Length, i, len = sc.WaveList[sc.ListStep].Wave.Length;
		for(i=0; i<len; i++)
		{
			if(sc.AliveList[i] != null && sc.AliveList[i].Properties.IsDead())
				numalive--;
		}
		if(numalive <= 0)
		{
			// end wave delegated to listeners
			sc.WaveList[sc.ListStep].step = 0;
			// Cleared so the next wave's unspawned entries are null again, not this wave's dead.
			System.Array.Clear(sc.AliveList, 0, sc.AliveList.Length);
			if(sc.WaveList[sc.ListStep].ActivateOnEnd != null)
			{
				sc.WaveList[sc.ListStep].ActivateOnEnd.Get_Msg("on", sc);
			}
			sc.ListStep++;

			if(sc.IsSurvival())
			{	// try to increase wave number
				Player.Wave++;
				Game_SC.instance.Get_Msg("wave",sc);
			}
			Force_Change_State((byte)STATES.ON);
		}
	}

	void Off_StateEnter ()
	{
		// The next activation cycles spawn points starting from the first again.
		sc.currentSpawnPoint = 0;
		Player.CurrentSpawner = null;
	}
}

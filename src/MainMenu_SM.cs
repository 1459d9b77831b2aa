/*
 * Runs the main menu as a state machine. Awake creates it, Setup_States attaches handlers and
 * named messages to each state, and the FIRST_BOOT handler does one-time setup and then moves
 * through GPS_LOGIN to MAIN_MENU. Each UPDATE handler polls on-screen buttons, the back key and
 * the joypad every frame. Before switching, it hides its GUI and usually clears the GUI driver
 * with SetGUIDriver(null). The handlers share Player.SaveGame, the static MainMenu_SC.menu,
 * D_DrakkarGUI.currentGUI and the input driver. Picking a level or pressing Fight saves the player
 * and enters LOADING, which gets no handlers here.
 */
using UnityEngine;
using Drakkar;

public partial class MainMenu_SM : StateMachine<MainMenu_SC>
{
	/// <summary>
	/// NUM_STATES is a count, not a real state, and must stay last: Awake passes it as the number
	/// of states, so the ten real states (INIT..GPS_LOGIN, values 0..9) give NUM_STATES = 10.
	/// </summary>
	public enum STATES
	{
		INIT,
		MAIN_MENU,
		PLAY,
		LEVELS,
		SHOW_ACHIEVEMENTS,
		LOADING,
        CREDITS,
        SURVIVAL,
        QUIT_GAME,
        GPS_LOGIN,
		NUM_STATES
	}
	/// <summary>
	/// Passed to Init_StateMachine as the starting state; Setup_States attaches no ENTER or UPDATE
	/// handler to INIT.
	/// </summary>
	public STATES InitialState = STATES.INIT;

	///Stuff done in MAIN (not SETUP, because of current stack order)
	void Awake()
	{
		// Both values are cast to byte, so the state count and the initial index must stay within
		// 0..255.
		Init_StateMachine ((byte)STATES.NUM_STATES, (byte)InitialState);
	}
	/// <summary>
	/// Edit_State selects a state, and the Set_State_Event and Register_State_Msg calls that follow
	/// attach to it, so each block must stay below its own Edit_State.
	/// </summary>
	protected override void Setup_States ()
	{


		// A machine-level event, so it is set before any Edit_State.
		Set_Event(SM_MACHINE_EVENT.FIRST_BOOT, FirstBoot);                            

		Edit_State((byte)STATES.MAIN_MENU);
		Set_State_Event(SM_STATE_EVENT.ENTER, MainMenu_StateEnter);
		Set_State_Event(SM_STATE_EVENT.UPDATE, MainMenu_StateUpdate);

		Edit_State((byte)STATES.PLAY);
		Set_State_Event(SM_STATE_EVENT.ENTER, Play_StateEnter);
		Set_State_Event(SM_STATE_EVENT.UPDATE, Play_StateUpdate);

		Edit_State((byte)STATES.LEVELS);
		Set_State_Event(SM_STATE_EVENT.ENTER, Levels_StateEnter);
		Set_State_Event(SM_STATE_EVENT.UPDATE, Levels_StateUpdate);

        Edit_State((byte)STATES.SURVIVAL);
        Set_State_Event(SM_STATE_EVENT.ENTER, Survival_StateEnter);
        Set_State_Event(SM_STATE_EVENT.UPDATE, Survival_StateUpdate);

        Edit_State((byte)STATES.SHOW_ACHIEVEMENTS);
        // SHOW_ACHIEVEMENTS has no ENTER or UPDATE handler; the view is opened by
        // MainMenu_StateUpdate, and the state only waits for the "CloseAchievements" message to
        // return to MAIN_MENU.
        Register_State_Msg("CloseAchievements", ()=>{
            Change_State((byte)STATES.MAIN_MENU);
        });

        Edit_State((byte)STATES.CREDITS);
        Set_State_Event(SM_STATE_EVENT.ENTER, Credits_StateEnter);
        Set_State_Event(SM_STATE_EVENT.UPDATE, Credits_StateUpdate);

        // Entering shows a confirmation dialog; the "Quit" message ends the application and "NO"
        // goes back to MAIN_MENU.
        Edit_State((byte)STATES.QUIT_GAME);
        Set_State_Event(SM_STATE_EVENT.ENTER,QuitGame_StateEnter);
        Register_State_Msg("Quit", ()=>{
            Application.Quit();
        });
        Register_State_Msg("NO", ()=> {
            Change_State((byte)STATES.MAIN_MENU);
        });

        // GPS_LOGIN only has an ENTER handler, which leaves the state immediately.
        Edit_State((byte)STATES.GPS_LOGIN);
        Set_State_Event(SM_STATE_EVENT.ENTER, GPS_Login_StateEnter);
	}
	///Call when initializing all the values.
	void FirstBoot()
	{
        // Sets up the menu GUI and loads the player data before anything reads Player.SaveGame.
        sc.GUI_Setup();
        Player.Load();

        //INTRO!
        if(!MainMenu_SC.PlayedIntro)
        {
            Handheld.PlayFullScreenMovie("Intro.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
            // PlayedIntro is read and written through the class, so the intro plays only on the
            // first FirstBoot of the process and is skipped on later menu loads.
            MainMenu_SC.PlayedIntro = true;
        }

        //Play music....
        MusicManager.PlayMusic();
        // Registers the Moga controller; if a joypad is already flagged, its manager is resumed
        // before polling for controllers starts with this machine as host.
        Moga_Input.RegisterMogaController();
        if(DrakkarJoypad.JoyPad) Moga_ControllerManager.instance.mogaControllerManager.onResume();
        //Start joypad script.
        DrakkarJoypad.StartCheckingForController(this);

        // Leaves the boot phase by way of the login state, which then hands over to MAIN_MENU.
        Change_State((byte)STATES.GPS_LOGIN);
	}

    void GPS_Login_StateEnter()
    {
        PlayGameServices.setWelcomeBackToastSettings(GPGToastPlacement.TOP, 0);
        // The state changes right after authenticate is called; this method does not wait for the
        // login result.
        PlayGameServices.authenticate();
        Change_State((byte)STATES.MAIN_MENU);
    }

	void MainMenu_StateEnter()
	{
        // Resets the mode on each return to the menu, so the SURVIVAL mode set in
        // Survival_StateEnter does not carry over.
        Player.GameMode = GAMEMODE.NORMAL;

		// menu == LEVEL_SELECT makes the main menu jump straight to level select, and LEVELS resets it to 0.
		// Force_Change_State is used because a plain change from inside an ENTER handler may not
		// take effect.
		if (MainMenu_SC.menu == (int)MainMenu_SC.MENU_STATE.LEVEL_SELECT) 
		{
			Force_Change_State((byte)STATES.LEVELS);
			return;
		}
		D_DrakkarGUI.Table["GUI_Menu"].Show();
	}
	//This state makes the main menu options active. And watch the GUI
	void MainMenu_StateUpdate()
	{
        // Moves focus up and down through sc.Main each frame.
        DrakkarInput.DriveGUI_Up_Down(sc.Main);
		// The button checks are separate ifs, not else-ifs, so each is tested on every frame.
		if (DrakkarInput.Button(D_DrakkarGUI.Table["GUI_Menu"].SpriteTable["Play"]))
		{
            sc.PlayButton();
			D_DrakkarGUI.Table["GUI_Menu"].Hide();
			Force_Change_State((byte)STATES.PLAY);
            DrakkarInput.SetGUIDriver(null);
		}
        //Show achievements GUI.
		if (DrakkarInput.Button(D_DrakkarGUI.Table["GUI_Menu"].SpriteTable["Achievements"]))
		{
            sc.PlayButton();
			// Unlike Play and Credits, this uses Change_State; the achievements view is then shown
			// and returns through the "CloseAchievements" message.
			Change_State((byte)STATES.SHOW_ACHIEVEMENTS);
			D_DrakkarGUI.Table["GUI_Menu"].Hide();
            AchieView.Show(sc);
            DrakkarInput.SetGUIDriver(null);
		}
        if(DrakkarInput.Button(D_DrakkarGUI.Table["GUI_Menu"].SpriteTable["Credits"]))
        {
            sc.PlayButton();
            D_DrakkarGUI.Table["GUI_Menu"].Hide();
            Force_Change_State((byte)STATES.CREDITS);
            DrakkarInput.SetGUIDriver(null);
        }
        // Opens an external page in the browser and stays in MAIN_MENU.
        if(DrakkarInput.Button(D_DrakkarGUI.Table["GUI_Menu"].SpriteTable["More"]))
        {
            sc.PlayButton();
            Application.OpenURL("http://studio.example/wordpress/other-games");
        }
        // Either back source leads to the quit confirmation rather than quitting directly.
        if(DrakkarInput.GetBack() || DrakkarJoypad.GetBack())
        {
            sc.PlayButton();
            Change_State((byte)STATES.QUIT_GAME);
            DrakkarInput.SetGUIDriver(null);
        }
    }

    //////PLAY////////////////////////////////

    void Play_StateEnter()
    {
        Player.GameMode = GAMEMODE.NORMAL;
        D_DrakkarGUI.Table["GUI_Play"].Show();
        D_DrakkarGUI.currentGUI = D_DrakkarGUI.Table["GUI_Play"];
    }

    void Play_StateUpdate()
    {
        // While a GUI driver is needed, sc.Play is installed and driven up and down each frame;
        // otherwise the driver is cleared on every frame.
        if(DrakkarInput.NeedsGUIDriver())
        {
            DrakkarInput.SetGUIDriver(sc.Play);
            DrakkarInput.GUIDriver_Up_Down(sc.Play);
        }
        else
        {
            DrakkarInput.SetGUIDriver(null);
        }
        //Next state.
        if (DrakkarInput.Button(D_DrakkarGUI.SPRITE("Story")))
        {
            sc.PlayButton();
            D_DrakkarGUI.currentGUI.Hide();
            Change_State((byte)STATES.LEVELS);
            DrakkarInput.SetGUIDriver(null);
        }
        //Next state.
        if (DrakkarInput.Button(D_DrakkarGUI.SPRITE("Survival")))
        {
            sc.PlayButton();
            D_DrakkarGUI.currentGUI.Hide();
            Change_State((byte)STATES.SURVIVAL);
            DrakkarInput.SetGUIDriver(null);
        }
        ///Watch "New" GUI
        if (Player.SaveGame.NewSurvival)
        {
            sc.New.SetEnable(true);
            sc.New.SetScale(1+0.1f*Mathf.Sin(Time.realtimeSinceStartup*10), 1+0.1f*Mathf.Sin(Time.realtimeSinceStartup*10));
            DrakkarInput.SetGUIDriver(null);
        }
        else
        {
            sc.New.SetEnable(false);
        }
        // Replays the intro in place, with no state change.
        if (DrakkarInput.Button(D_DrakkarGUI.SPRITE("Intro")))
        {
            //INTRO!
            Handheld.PlayFullScreenMovie("Intro.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
        }
        //Previous state.
        if (DrakkarInput.Button(D_DrakkarGUI.SPRITE("Back")) || DrakkarInput.GetBack() || DrakkarJoypad.GetBack())
        {
            sc.PlayBack();
            Change_State((byte)STATES.MAIN_MENU);
            D_DrakkarGUI.currentGUI.Hide();
            DrakkarInput.SetGUIDriver(null);
        }
    }

    void Credits_StateEnter()
    {
        D_DrakkarGUI.Table["GUI_Credits"].Show();
        D_DrakkarGUI.currentGUI = D_DrakkarGUI.Table["GUI_Credits"];
    }
    //Exit credits.
    void Credits_StateUpdate()
    {
        // Joypad confirm also closes credits, since the screen has nothing else to confirm.
        if(DrakkarInput.Button(D_DrakkarGUI.SPRITE("Back")) || DrakkarInput.GetBack() || DrakkarJoypad.GetBack() || DrakkarJoypad.GetConfirm())
        {
            sc.PlayBack();
            Change_State((byte)STATES.MAIN_MENU);
            D_DrakkarGUI.currentGUI.Hide();
        }
    }

	/////LEVELS///////////////////////////////
	void Levels_StateEnter()
	{
        sc.HideOpenClik();
        Player.GameMode = GAMEMODE.NORMAL;
		// Clearing menu keeps the next MAIN_MENU entry from jumping straight back here.
		MainMenu_SC.menu = 0;
		//Find current level
		int offset = Player.SaveGame.WorldSelected*10;

		D_DrakkarGUI.Table["GUI_Levels"].Show();
        D_DrakkarGUI.currentGUI = D_DrakkarGUI.Table["GUI_Levels"];
        D_DrakkarGUI.Table["GUI_Menu"].Hide();
		D_DrakkarGUI.Table["GUI_Back"].Hide();
		D_DrakkarGUI.Table["GUI_Back_Trans"].Hide();
		D_DrakkarGUI.Table["GUI_Back_FarEast"].Hide();
		D_DrakkarGUI.Table["GUI_Back_Fantasy"].Hide();

		//Update level data
		switch (Player.SaveGame.WorldSelected)
		{
		case 0: D_DrakkarGUI.SPRITE("World").SetText(DrakkarText.Tables["Menu"][0]["<transylvania>"]);
			D_DrakkarGUI.Table["GUI_Back_Trans"].Show();
			break;
		case 1: D_DrakkarGUI.SPRITE("World").SetText(DrakkarText.Tables["Menu"][0]["<far_east>"]);
			D_DrakkarGUI.Table["GUI_Back_FarEast"].Show();
			break;
		case 2: D_DrakkarGUI.SPRITE("World").SetText(DrakkarText.Tables["Menu"][0]["<fantasy>"]);
			D_DrakkarGUI.Table["GUI_Back_Fantasy"].Show();
			break;
		}
		switch (Player.SaveGame.Difficulty)
		{
		case DIFFICULTY.EASY: D_DrakkarGUI.SPRITE("Difficulty").SetText(DrakkarText.Tables["Menu"][0]["<easy>"]);
			break;
		case DIFFICULTY.NORMAL: D_DrakkarGUI.SPRITE("Difficulty").SetText(DrakkarText.Tables["Menu"][0]["<normal>"]);
			break;
		case DIFFICULTY.HARD: D_DrakkarGUI.SPRITE("Difficulty").SetText(DrakkarText.Tables["Menu"][0]["<hard>"]);
			break;
		}
		// A slot is unlocked (state 0) when its absolute level ≤ MaxLevel, otherwise locked (state
		// 2). For example, with MaxLevel 13 in world 1, slots 0..3 are open. Only slots 0..8 get a
		// number, offset+i+1, so world 1 shows 11..19, and slot 9 keeps its own text.
		for (int i = 0; i < 10; ++i)
		{
			SetMedals(i);
			SetHardDifficulty(i);
			//Check level number
			if(i+offset <= Player.SaveGame.MaxLevel)
				sc.LevelButtons[i].SetState(0);
			else
				sc.LevelButtons[i].SetState(2);
			if (i < 9)
                sc.LevelButtons[i].SetText((offset+i +1).ToString());
		}
        // Resets navigation focus to element index 1 on every entry, including re-entries when the
        // world changes.
        sc.Levels.CurrentElement = 1;
	}
	void SetMedals(int x)
	{
		// Prizes use the same world*10+slot index as the buttons. A value of 10 hides the medal,
		// 0..2 pick the medal frame, and any other value leaves the medal as it was.
		switch (Player.SaveGame.LevelsPrizes[x + Player.SaveGame.WorldSelected * 10])
		{
		case 10: sc.LevelMedals[x].SetEnable(false);
			break;
		case 0: sc.LevelMedals[x].SetEnable(true);
			sc.LevelMedals[x].SetFrame(0);
			break;
		case 1: sc.LevelMedals[x].SetEnable(true);
			sc.LevelMedals[x].SetFrame(1);
			break;
		case 2: sc.LevelMedals[x].SetEnable(true);
			sc.LevelMedals[x].SetFrame(2);
			break;
		}
	}
	/// <summary>
	/// Uses the same world*10+slot index as SetMedals.
	/// </summary>
	void SetHardDifficulty(int x)
	{
		// The hard marker shows only when the stored difficulty for that level is HARD.
		sc.LevelDifficulty[x].SetEnable(Player.SaveGame.LevelsDifficulty[x + Player.SaveGame.WorldSelected * 10] == (byte)DIFFICULTY.HARD);
	}
	void Levels_StateUpdate()
	{
        DrakkarInput.DriveGUI_Left_Right(sc.Levels);
        // The controller hint is shown only while a joypad is active.
        D_DrakkarGUI.SPRITE("Y").SetEnable(DrakkarJoypad.JoyPad);
		int offset = Player.SaveGame.WorldSelected*10;

        //hack who cares.
        if(DrakkarInput.Button(D_DrakkarGUI.SPRITE("Back")) || DrakkarInput.GetBack() || DrakkarJoypad.GetBack())
		{
            sc.PlayBack();
			D_DrakkarGUI.Table["GUI_Back_Trans"].Hide();
			D_DrakkarGUI.Table["GUI_Back_FarEast"].Hide();
			D_DrakkarGUI.Table["GUI_Back_Fantasy"].Hide();
			D_DrakkarGUI.Table["GUI_Back"].Show();
			D_DrakkarGUI.currentGUI.Hide();
			Change_State((byte)STATES.PLAY);
            DrakkarInput.SetGUIDriver(null);
            // The rest reads the level select's sprites, which the Play screen does not have.
            return;
        }

        // prev is enabled only above world 0 and next only below LARGE_WORLD_THREE. The L1/R1
        // hints also need a joypad and use frame 1 for a Pro controller.
        D_DrakkarGUI.SPRITE("prev").SetEnableButton(Player.SaveGame.WorldSelected > 0);
        D_DrakkarGUI.SPRITE("L1").SetEnable(DrakkarJoypad.JoyPad && Player.SaveGame.WorldSelected > 0);
        D_DrakkarGUI.SPRITE("L1").SetFrame(DrakkarJoypad.Pro_Controller ? 1 : 0);
        D_DrakkarGUI.SPRITE("next").SetEnableButton(Player.SaveGame.WorldSelected < (int)LEVEL_SELECTED.LARGE_WORLD_THREE);
        D_DrakkarGUI.SPRITE("R1").SetEnable(DrakkarJoypad.JoyPad && Player.SaveGame.WorldSelected < (int)LEVEL_SELECTED.LARGE_WORLD_THREE);
        D_DrakkarGUI.SPRITE("R1").SetFrame(DrakkarJoypad.Pro_Controller ? 1 : 0);

		// Page input counts only while R1 is enabled, so it cannot move past the last world.
		// Re-entering LEVELS with Force_Change_State runs Levels_StateEnter again to redraw for
		// the new world, and return skips the rest of this frame.
		if (DrakkarInput.Button(D_DrakkarGUI.SPRITE("next")) 
            || (DrakkarInput.GUI_Driver_NextPage() && D_DrakkarGUI.SPRITE("R1").enable))
        {
            sc.PlayButton();
			Player.SaveGame.WorldSelected++;
			D_DrakkarGUI.currentGUI.Hide();
			Force_Change_State((byte)STATES.LEVELS);
			return;
		}
        if (DrakkarInput.Button(D_DrakkarGUI.SPRITE("prev")) 
            || (DrakkarInput.GUI_Driver_PrevPage() && D_DrakkarGUI.SPRITE("L1").enable))
        {
            sc.PlayButton();
            Player.SaveGame.WorldSelected--;
            D_DrakkarGUI.currentGUI.Hide();
            Force_Change_State((byte)STATES.LEVELS);
            return;
        }
		// Cycles EASY → NORMAL → HARD → EASY and updates the label. The return keeps the same
		// press from also picking a level this frame.
		if (DrakkarInput.Button(D_DrakkarGUI.SPRITE("Difficulty")) || DrakkarInput.GUI_Driver_Selectable())
		{
            sc.PlayButton();
			switch (Player.SaveGame.Difficulty)
			{
			case DIFFICULTY.EASY: Player.SaveGame.Difficulty = DIFFICULTY.NORMAL;
				D_DrakkarGUI.SPRITE("Difficulty").SetText(DrakkarText.Tables["Menu"][0]["<normal>"]);
				break;
            case DIFFICULTY.NORMAL: Player.SaveGame.Difficulty = DIFFICULTY.HARD;
                D_DrakkarGUI.SPRITE("Difficulty").SetText(DrakkarText.Tables["Menu"][0]["<hard>"]);
				break;
            case DIFFICULTY.HARD: Player.SaveGame.Difficulty = DIFFICULTY.EASY;
                D_DrakkarGUI.SPRITE("Difficulty").SetText(DrakkarText.Tables["Menu"][0]["<easy>"]);
				break;
			}
            return;
		}
		for (int i = 0; i < 10; ++i)
		{
			//Select level
			if (i+offset <= Player.SaveGame.MaxLevel && DrakkarInput.Button(sc.LevelButtons[i]))
			{
                sc.PlayButton();
                //Set new Game Level
                offset += i;
                Player.SaveGame.CurrentLevel = offset;
                NewLevel.instance.LevelToLoad = Player.LevelNames[offset];

				// The order is: enter LOADING, save the new CurrentLevel and difficulty, call
				// NewLevel.EndOfLevel, drop the Moga manager reference, and clear the GUI driver.
				Change_State((byte)STATES.LOADING);
                Player.Save();

                NewLevel.EndOfLevel();
                Moga_ControllerManager.instance.mogaControllerManager = null;
                DrakkarInput.SetGUIDriver(null);
                return;
			}
		}


	}
    ///////////!Survival

    void Survival_StateEnter()
    {
        sc.HideOpenClik();
        // Clears the flag that drives the pulsing "New" marker on the Play screen.
        Player.SaveGame.NewSurvival = false;
        Player.GameMode = GAMEMODE.SURVIVAL;
        // Survival values are reset on every entry, including the re-entries caused by switching
        // worlds.
        Player.ResetSurvivalValues();

        MainMenu_SC.menu = 0;

        D_DrakkarGUI.Table["GUI_Survival"].Show();
        D_DrakkarGUI.currentGUI = D_DrakkarGUI.Table["GUI_Survival"];
        D_DrakkarGUI.Table["GUI_Menu"].Hide();
        D_DrakkarGUI.Table["GUI_Back"].Hide();
        D_DrakkarGUI.Table["GUI_Back_Trans"].Hide();
        D_DrakkarGUI.Table["GUI_Back_FarEast"].Hide();
        D_DrakkarGUI.Table["GUI_Back_Fantasy"].Hide();
        //Update level data
        switch (Player.SaveGame.WorldSelected)
        {
            case 0:
                D_DrakkarGUI.SPRITE("World").SetText(DrakkarText.Tables["Menu"][0]["<transylvania>"]);
                D_DrakkarGUI.SPRITE("Locked").SetText(DrakkarText.Tables["Menu"][0]["<unlock1>"]);
                D_DrakkarGUI.SPRITE("Locked").SetEnable((Player.SaveGame.MaxLevel < 10));
                D_DrakkarGUI.SPRITE("Fight").SetEnableButton((Player.SaveGame.MaxLevel >= 10));
                D_DrakkarGUI.Table["GUI_Back_Trans"].Show();
                break;
            case 1:
                D_DrakkarGUI.SPRITE("World").SetText(DrakkarText.Tables["Menu"][0]["<far_east>"]);
                D_DrakkarGUI.SPRITE("Locked").SetText(DrakkarText.Tables["Menu"][0]["<unlock2>"]);
                D_DrakkarGUI.SPRITE("Locked").SetEnable((Player.SaveGame.MaxLevel < 20));
                D_DrakkarGUI.SPRITE("Fight").SetEnableButton((Player.SaveGame.MaxLevel >= 20));
                D_DrakkarGUI.Table["GUI_Back_FarEast"].Show();
                break;
            case 2:
                D_DrakkarGUI.SPRITE("World").SetText(DrakkarText.Tables["Menu"][0]["<fantasy>"]);
                D_DrakkarGUI.SPRITE("Locked").SetText(DrakkarText.Tables["Menu"][0]["<unlock3>"]);
                D_DrakkarGUI.SPRITE("Locked").SetEnable((Player.SaveGame.MaxLevel < 30));
                D_DrakkarGUI.SPRITE("Fight").SetEnableButton((Player.SaveGame.MaxLevel >= 30));
                D_DrakkarGUI.Table["GUI_Back_Fantasy"].Show();
                break;
        }
        // The score is one value across all worlds, while the wave count is indexed by world.
        D_DrakkarGUI.SPRITE("Multiplier").SetText("X"+Game_SC.WorldMultipliers[Player.SaveGame.WorldSelected].ToString());
        D_DrakkarGUI.SPRITE("Score").SetText(Player.SurvivalSave.points.ToString());
        D_DrakkarGUI.SPRITE("Wave").SetText(Player.SurvivalSave.wave[Player.SaveGame.WorldSelected].ToString());

        sc.Survival.CurrentElement = 1;
    }
    void Survival_StateUpdate()
    {
        DrakkarInput.DriveGUI_Left_Right(sc.Survival);

        //hack who cares.
        if (DrakkarInput.Button(D_DrakkarGUI.SPRITE("Back")) || DrakkarInput.GetBack() || DrakkarJoypad.GetBack())
        {
            sc.PlayBack();
            D_DrakkarGUI.Table["GUI_Back_Trans"].Hide();
            D_DrakkarGUI.Table["GUI_Back_FarEast"].Hide();
            D_DrakkarGUI.Table["GUI_Back_Fantasy"].Hide();
            D_DrakkarGUI.Table["GUI_Back"].Show();
            D_DrakkarGUI.currentGUI.Hide();
            Change_State((byte)STATES.PLAY);
            DrakkarInput.SetGUIDriver(null);
            return;
        }
        // Same world bounds and L1/R1 hint rules as in Levels_StateUpdate.
        D_DrakkarGUI.SPRITE("prev").SetEnableButton(Player.SaveGame.WorldSelected > 0);
        D_DrakkarGUI.SPRITE("L1").SetEnable(DrakkarJoypad.JoyPad && Player.SaveGame.WorldSelected > 0);
        D_DrakkarGUI.SPRITE("L1").SetFrame(DrakkarJoypad.Pro_Controller ? 1 : 0);
        D_DrakkarGUI.SPRITE("next").SetEnableButton(Player.SaveGame.WorldSelected < (int)LEVEL_SELECTED.LARGE_WORLD_THREE);
        D_DrakkarGUI.SPRITE("R1").SetEnable(DrakkarJoypad.JoyPad && Player.SaveGame.WorldSelected < (int)LEVEL_SELECTED.LARGE_WORLD_THREE);
        D_DrakkarGUI.SPRITE("R1").SetFrame(DrakkarJoypad.Pro_Controller ? 1 : 0);
        
        // Changing world re-enters SURVIVAL with Force_Change_State so Survival_StateEnter redraws
        // the lock, score and wave for the new world.
        if (DrakkarInput.Button(D_DrakkarGUI.SPRITE("next")) 
            || (DrakkarInput.GUI_Driver_NextPage() && D_DrakkarGUI.SPRITE("R1").enable))
        {
            sc.PlayButton();
            Player.SaveGame.WorldSelected++;
            D_DrakkarGUI.currentGUI.Hide();
            Force_Change_State((byte)STATES.SURVIVAL);
            return;
        }
        if (DrakkarInput.Button(D_DrakkarGUI.SPRITE("prev")) 
            || (DrakkarInput.GUI_Driver_PrevPage() && D_DrakkarGUI.SPRITE("L1").enable))
        {
            sc.PlayButton();
            Player.SaveGame.WorldSelected--;
            D_DrakkarGUI.currentGUI.Hide();
            Force_Change_State((byte)STATES.SURVIVAL);
            return;
        }

        if(DrakkarInput.Button(D_DrakkarGUI.SPRITE("Fight")))
        {
            sc.PlayButton();
            //Set new Game Level
            switch(Player.SaveGame.WorldSelected)
            {
                case 0: NewLevel.instance.LevelToLoad = "Surv_Transylvania";
                    break;
                case 1: NewLevel.instance.LevelToLoad = "Surv_FarEast";
                    break;
                case 2: NewLevel.instance.LevelToLoad = "Surv_Fantasy";
                    break;
            }
            // Survival always runs at NORMAL, and this overwrites the story difficulty before it
            // is saved.
            Player.SaveGame.Difficulty = DIFFICULTY.NORMAL;
            Change_State((byte)STATES.LOADING);
            Player.Save();
            
            NewLevel.EndOfLevel();
            Moga_ControllerManager.instance.mogaControllerManager = null;
            DrakkarInput.SetGUIDriver(null);
            return;

        }
    }
    ///////// Quit game.
    void QuitGame_StateEnter()
    {
        // Shows the localized quit question, passing sc and "Quit", the message name registered
        // for this state in Setup_States.
        Confirm_SC.Show(DrakkarText.Tables["Menu"][0]["<quit?>"], sc, "Quit");
    }
}

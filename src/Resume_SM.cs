/*
 * Drives the end-of-level results panel as a state machine with three states: HIDE, SHOW and
 * CONFIRM_RESTART. First boot caches the panel's sprites and sets up the Resume selector. Entering
 * SHOW reveals the panel and, once per lifetime of the sc.showed flag, records difficulty and the
 * medal earned from the coin count, then animates the medal in. While SHOW runs, Continue moves
 * the save to the next level, and Restart opens a confirmation whose "Restart" or "NO" message is
 * handled in CONFIRM_RESTART. The handlers share their data through the controller sc.
 */
using UnityEngine;
using Drakkar;

public class Resume_SM : StateMachine<Resume_SC>
{
    /// <summary>
    /// NUM_STATES is not a real state. It is the count passed to Init_StateMachine, so any new
    /// state must be added before it.
    /// </summary>
    public enum STATES : int
	{
		HIDE = 0,
        SHOW,
        CONFIRM_RESTART,
		NUM_STATES
	} 
	
	public STATES InitialState;
	
	
	
    void Awake()
    {
        Init_StateMachine((int)STATES.NUM_STATES, (byte)InitialState);
    }
    

    protected override void Setup_States()
    {
        /* Init the state machine States and State events*/
        Set_Event(SM_MACHINE_EVENT.FIRST_BOOT, FirstBoot);
        
        // HIDE
        Edit_State((int)STATES.HIDE);
        Set_State_Event(SM_STATE_EVENT.ENTER, Hide_StateEnter);
        
        // SHOW
        Edit_State((int)STATES.SHOW);
        Set_State_Event(SM_STATE_EVENT.ENTER, Show_StateEnter);
        Set_State_Event(SM_STATE_EVENT.UPDATE, Show_StateUpdate);
        
        // CONFIRM RESTART
        Edit_State((int)STATES.CONFIRM_RESTART);
        // Both messages are registered only on CONFIRM_RESTART, so they act only while the
        // confirmation is open. "NO" goes back to SHOW, where the sc.showed guard stops the medal
        // award from running again.
        Register_State_Msg("Restart", delegate { Restart_Yes(); } );
        Register_State_Msg("NO", delegate
        {
            Change_State((int)STATES.SHOW);
        });
		
	}
	
	void FirstBoot()
	{
        sc.gui = sc.GetComponent<DrakkarGUI>();
        
        sc.s_Continue = sc.gui.GetSprite("Continue");
        sc.s_Restart = sc.gui.GetSprite("Restart");
        
        sc.s_Medaglia = sc.gui.GetSprite("Medaglia");
        sc.s_Monete = sc.gui.GetSprite("Monete");
        
        // The Resume selector takes two sprites starting at "Restart". Element 1 is the default
        // selection, and it is set again in Show_StateEnter and in EndMedal.
        sc.Resume.AssumeSprites(sc.gui.GetSpriteArray("Restart", 2));
        sc.Resume.SetSound(Game_SC.instance._audioM, Game_SC.instance.Sounds.GUIButton);
        sc.Resume.CurrentElement = 1;
        
        // The panel stays hidden after boot and appears only when SHOW is entered.
        sc.gui.Hide();
	}
    
    void Hide_StateEnter()
    {
        
    }
    
    void Show_StateEnter()
	{
        sc.gui.Show();
        sc.gui.SetRender(true);
        
        // SHOW is entered again when the restart dialog answers NO. Without this guard that
        // re-entry would rewrite the saved prize, replay the level-complete sound and restart the
        // medal animation.
        if (!sc.showed)
        {
            // frame default for restart
            sc.Resume.CurrentElement = 1;
            
            sc.s_Medaglia.SetEnable(true);
            sc.s_Monete.SetText(Player.SaveGame.Coins.ToString() + "/" + Game_SC.instance.GoldMedalCoins.ToString());
            
            // Keeps the highest difficulty ever completed on this level. For example, stored 1 and
            // current 2 becomes 2, while stored 2 and current 1 stays 2.
            Player.SaveGame.LevelsDifficulty[Player.SaveGame.CurrentLevel] = (byte)Mathf.Max((byte)Player.SaveGame.Difficulty, Player.SaveGame.LevelsDifficulty[Player.SaveGame.CurrentLevel]);
            
            Player.Notify_Difficulty();
            
            
            // Lower prize values are better: 0 goes with coins at or above GoldMedalCoins, 1 with
            // silver, 2 with less. The stored prize is only ever lowered, except in the gold case,
            // which sets it to 0, so a worse replay keeps the earlier result while the frame shows
            // this run. Example: stored 1 and coins below SilverMedalCoins leave the stored value
            // at 1, and frame 2 is drawn.
            if (Player.SaveGame.Coins < Game_SC.instance.SilverMedalCoins)
            {
                if (Player.SaveGame.LevelsPrizes[Player.SaveGame.CurrentLevel] > 2)
                {
                    Player.SaveGame.LevelsPrizes[Player.SaveGame.CurrentLevel] = 2;
                }
                sc.s_Medaglia.SetFrame(2);
            }
            else if (Player.SaveGame.Coins < Game_SC.instance.GoldMedalCoins)
            {
                if (Player.SaveGame.LevelsPrizes[Player.SaveGame.CurrentLevel] > 1)
                {
                    Player.SaveGame.LevelsPrizes[Player.SaveGame.CurrentLevel] = 1;
                }
                sc.s_Medaglia.SetFrame(1);
            }
            else
            {
                Player.SaveGame.LevelsPrizes[Player.SaveGame.CurrentLevel] = 0;
                sc.s_Medaglia.SetFrame(0);
            }
            
            Player.Notify_GoldMedals();
            
            Charlie_SC.instance._audioM.PlaySound(Game_SC.instance.Sounds.LevelComplete);
            
            // FadeMedal receives the progress value over 0.8 seconds, and EndMedal is named as the
            // follow-up call.
            Tweener.LerpCall(this, FadeMedal, EndMedal, 0.8f);
            
            sc.showed = true;
        }
        
	}
	
	void Show_StateUpdate()
	{
        // The Resume selector is made the GUI driver only while input asks for one; otherwise the
        // driver is cleared.
        if (DrakkarInput.NeedsGUIDriver())
            {
                DrakkarInput.SetGUIDriver(sc.Resume);
                DrakkarInput.GUIDriver_Up_Down(sc.Resume);
            } else
        {
            DrakkarInput.SetGUIDriver(null);
        }
            
            if (DrakkarInput.Button(sc.s_Continue, 1))
            {
                Charlie_SC.instance._audioM.PlaySound(Game_SC.instance.Sounds.GUIButton);
                
                // Ritorno alla mappa !
                sc.gui.Hide();
                
                Change_State((int)STATES.HIDE);
                
                // CurrentLevel is a byte. It is advanced before the survival checks so that they
                // test the level just reached.
                Player.SaveGame.CurrentLevel = (byte)(Player.SaveGame.CurrentLevel + 1);
                
                // NewSurvival is flagged only the first time level 10, 20 or 30 is reached. These
                // checks must run before MaxLevel is raised below, or MaxLevel would already equal
                // the level and the condition would fail.
                if (Player.SaveGame.CurrentLevel == 10 && Player.SaveGame.MaxLevel < 10)
                {
                    Player.SaveGame.NewSurvival = true;
                }
                if (Player.SaveGame.CurrentLevel == 20 && Player.SaveGame.MaxLevel < 20)
                {
                    Player.SaveGame.NewSurvival = true;
                }
                if (Player.SaveGame.CurrentLevel == 30 && Player.SaveGame.MaxLevel < 30)
                {
                    Player.SaveGame.NewSurvival = true;
                }
                
                Player.SaveGame.MaxLevel = Mathf.Max(Player.SaveGame.CurrentLevel, Player.SaveGame.MaxLevel);
                
                // Saving happens after the level, survival flag and MaxLevel are all updated, so
                // one save holds the whole result.
                Player.Save();
                
                NewLevel.EndOfLevel();
                
                DrakkarInput.SetGUIDriver(null);
            }
            
            if (DrakkarInput.Button(sc.s_Restart, 1))
            {
                Charlie_SC.instance._audioM.PlaySound(Game_SC.instance.Sounds.GUIButton);
                sc.gui.SetRender(false);
                Change_State((int)STATES.CONFIRM_RESTART);
                // The "Restart" message name matches the one registered for CONFIRM_RESTART in
                // Setup_States. SetRender(false) above hides the panel while the dialog is up.
                Confirm_SC.Show("Restart?", sc, "Restart");
                
                DrakkarInput.SetGUIDriver(null);
            }
	}
    
    void FadeMedal(float t)
    {
        sc.s_Medaglia.SetAlpha(t);
        // At t=0 the medal is invisible and five times its size, at t=0.5 its scale is 3, and at
        // t=1 it is opaque at scale 1.
        sc.s_Medaglia.SetScale((1f-t)*4f+1f, (1f-t)*4f+1f);
    }
    
    void EndMedal(float t)
    {
        Charlie_SC.instance._audioM.PlaySound(Game_SC.instance.Sounds.FinalMedal, 1);
        MusicManager.instance.Audio.SetVolume(0, 0.4f);
        Tweener.LerpCall(this, ShineMedal, null, 1.0f);
        // Restores the default selection once the medal animation has finished.
        sc.Resume.CurrentElement = 1;
    }
    
    void ShineMedal(float t)
    {
        // Fades the medal colour from white toward grey as t goes from 0 to 1.
        sc.s_Medaglia.SetColor(Color.Lerp(Color.white, Color.grey, t));
    }
    
    void Restart_Yes()
    {
        // Reloading is the last step, done after pause is cleared and GameplayOn is set again.
        Player.SaveAchievements();
        Change_State((int)STATES.HIDE);
        DrakkarTime.SetPause(false);
        Game_SC.GameplayOn = true;
        
        NewLevel.ReloadLevel();
    }
}

/*
 * Holds main-menu data for a state machine: static flags that persist between instances, four
 * GUIDriver button groups and the click and back sounds. GUI_Setup fills the level sprite arrays
 * and gives each driver its sprites from named GUI tables. It also passes each driver the audio
 * manager and click sound.
 */
using UnityEngine;
using Drakkar;

public class MainMenu_SC : State_Controller {

    /// <summary>
    /// Static, so one value is shared by every instance and survives after any single instance is
    /// gone.
    /// </summary>
    public static bool PlayedIntro = false;
	public static int menu = 0;

    /// <summary>
    /// Values of menu: LEVEL_SELECT makes the main menu open on the level select.
    /// </summary>
    public enum MENU_STATE
    {
        LEVEL_SELECT = 1,
        /// <summary>
        /// Implicitly 2, one past LEVEL_SELECT.
        /// </summary>
        END_OF_GAME
    }
	
	internal GUIDriver Main= new GUIDriver();
	internal GUIDriver Play= new GUIDriver();
	internal GUIDriver Levels= new GUIDriver();
	internal GUIDriver Survival= new GUIDriver();
	
	public SoundFX ButtonClick;
	public SoundFX ButtonBack;
	
	internal Sprite[] LevelButtons;
	internal Sprite[] LevelMedals;
	internal Sprite[] LevelDifficulty;
	
	internal Sprite New;

	public void GUI_Setup()
	{
		LevelButtons= D_DrakkarGUI.Table["GUI_Levels"].GetSpriteArray("1", 10);
		LevelMedals= D_DrakkarGUI.Table["GUI_Levels"].GetSpriteArray("Medal1", 10);
		LevelDifficulty= D_DrakkarGUI.Table["GUI_Levels"].GetSpriteArray("CoP1", 10);

		New = D_DrakkarGUI.Table["GUI_Play"].GetSprite("New");
		
		Main.AssumeSprites(D_DrakkarGUI.Table["GUI_Menu"].GetSpriteArray("Play", 4));
		// Each driver is given the _audioM value held at the time GUI_Setup runs.
		Main.SetSound(_audioM, ButtonClick);
		
		Play.AssumeSprites(D_DrakkarGUI.Table["GUI_Play"].GetSpriteArray("Story", 4));
		Play.SetSound(_audioM, ButtonClick);
		
		Levels.AssumeSprites(D_DrakkarGUI.Table["GUI_Levels"].GetSpriteArray("Back", 11));
		Levels.SetSound(_audioM, ButtonClick);

        Survival.AssumeSprites(D_DrakkarGUI.Table["GUI_Survival"].GetSpriteArray("Back", 2));
        Survival.SetSound(_audioM, ButtonClick);
	}

    public void PlayButton()
    {
        _audioM.PlaySound(ButtonClick, 0);
    }

    public void PlayBack()
    {
        _audioM.PlaySound(ButtonBack, 0);
    }
	
	//--

	public void HandleOpenClik()
	{
	}

	//--

	public void HideOpenClik()
	{
	}	
}

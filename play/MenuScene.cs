using UnityEngine;
using Drakkar;
using static Scenes;

/// <summary>
/// The "Main Menu" scene: the menu's controller and machine, its GUIs (backdrops, menu, play,
/// level and survival select, credits, the confirm dialog and the achievements view), the music,
/// the scene loader (NewLevel, told the level by the menu), the Play Games listener and the camera.
/// </summary>
public static class MenuScene
{
    static readonly string[] guis =
    {
        "GUI_Back", "GUI_Back_Trans", "GUI_Back_FarEast", "GUI_Back_Fantasy", "GUI_Menu", "GUI_Play",
        "GUI_Levels", "GUI_Survival", "GUI_Credits", "GUI_Confirm", "GUI_Achievements"
    };

    public static void Build()
    {
        With<Camera>(Make("Main Camera")).tag = "MainCamera";
        foreach (string g in guis) Gui(g);
        Make("Confirm", typeof(Confirm_SC));
        Make("Achievements", typeof(AchieView));
        With<MusicManager>(Make("Music"), m => m.Music = Sound("MenuMusic", 60f, true, SoundFX.TYPE.MUSIC));
        Make("NewLevel", typeof(NewLevel));
        Make("GPGS", typeof(GPGSEventListener));
        GameObject menu = Make("MainMenu");
        With<MainMenu_SC>(menu, sc =>
        {
            sc.ButtonClick = Sound("ButtonClick");
            sc.ButtonBack = Sound("ButtonBack");
        });
        With<MainMenu_SM>(menu);
    }
}

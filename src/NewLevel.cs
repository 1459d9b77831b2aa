using UnityEngine;
using Drakkar;

/// <summary>
/// The scene's loader: LevelToLoad is the scene that follows this one (set per scene, or by the
/// menus before they call EndOfLevel). In a story level it is also the exit: the hero entering
/// its trigger ends the level and shows the results.
/// </summary>
public class NewLevel : DrakkarTrigger
{
    public static NewLevel instance;

    public string LevelToLoad;

    private bool reached;

    public override void TriggerAwake()
    {
        instance = this;
        // Every scene starts in play and with no coins: the ends of a level (the results, a death
        // in survival) leave gameplay off, and coins count per level (the results' medal).
        Game_SC.GameplayOn = true;
        Player.SaveGame.Coins = 0;
    }

    public override void TriggerEnter(Collider coll)
    {
        if (reached) return;
        reached = true;
        Game_SC.GameplayOn = false;
        Resume_SC.Show(Game_SC.instance);
    }

    public static void EndOfLevel()
    {
        Application.LoadLevel(instance.LevelToLoad);
    }

    public static void ReloadLevel()
    {
        Application.LoadLevel(Application.loadedLevelName);
    }

    public static void GoToMainMenu()
    {
        Application.LoadLevel("Main Menu");
    }
}

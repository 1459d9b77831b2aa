using UnityEngine;
using Drakkar;

/// <summary>
/// The achievements overlay on the GUI "GUI_Achievements": one sprite per achievement, "Achi0" to
/// "Achi59" in a row, in state 0 when unlocked and 2 when locked; "Close" hides it and sends
/// "CloseAchievements" to the owner.
/// </summary>
public class AchieView : MonoBehaviour
{
    public static bool Open;

    private static AchieView instance;

    private DrakkarGUI gui;
    private GUIDriver driver = new GUIDriver();
    private State_Controller owner;

    void Awake()
    {
        instance = this;
        Open = false;
    }

    public static void Show(State_Controller owner)
    {
        instance.owner = owner;
        instance.gui = D_DrakkarGUI.Table["GUI_Achievements"];
        Drakkar.Sprite[] icons = instance.gui.GetSpriteArray("Achi0", (int)ACHIEVEMENTS.ACHIEVEMENT_NUM);
        for (int i = 0; i < icons.Length; i++)
        {
            icons[i].SetState(Achievements.achievements[i] ? 0 : 2);
        }
        instance.driver.AssumeSprites(instance.gui.GetSpriteArray("Close", 1));
        instance.gui.Show();
        Open = true;
    }

    void Update()
    {
        if (!Open) return;

        DrakkarInput.DriveGUI_Up_Down(driver);

        if (DrakkarInput.Button(gui.SpriteTable["Close"]))
        {
            Open = false;
            gui.Hide();
            DrakkarInput.SetGUIDriver(null);
            owner.Get_Msg("CloseAchievements");
        }
    }
}

using UnityEngine;
using Drakkar;

/// <summary>
/// The yes/no dialog on the GUI "GUI_Confirm" (sprites "ConfirmText", then the buttons "Yes" and
/// "No" in a row). Yes sends the message given to Show to the owner, No sends "NO"; either answer
/// hides the dialog.
/// </summary>
public class Confirm_SC : MonoBehaviour
{
    public static bool visible;

    private static Confirm_SC instance;

    private DrakkarGUI gui;
    private GUIDriver driver = new GUIDriver();
    private State_Controller owner;
    private string yesMessage;

    void Awake()
    {
        instance = this;
        visible = false;
    }

    public static void Show(string text, State_Controller owner, string yesMessage)
    {
        instance.owner = owner;
        instance.yesMessage = yesMessage;
        instance.gui = D_DrakkarGUI.Table["GUI_Confirm"];
        instance.gui.GetSprite("ConfirmText").SetText(text);
        instance.driver.AssumeSprites(instance.gui.GetSpriteArray("Yes", 2));
        // The pad starts on "No", so a stray confirm does not quit or restart.
        instance.driver.CurrentElement = 1;
        instance.gui.Show();
        visible = true;
    }

    void Update()
    {
        if (!visible) return;

        DrakkarInput.DriveGUI_Left_Right(driver);

        if (DrakkarInput.Button(gui.SpriteTable["Yes"])) Answer(yesMessage);
        else if (DrakkarInput.Button(gui.SpriteTable["No"])) Answer("NO");
    }

    private void Answer(string message)
    {
        visible = false;
        gui.Hide();
        DrakkarInput.SetGUIDriver(null);
        owner.Get_Msg(message);
    }
}

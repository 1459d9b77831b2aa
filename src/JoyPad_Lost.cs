/*
 * Pauses gameplay while enabled and resumes it when disabled. Each frame, Joy_NO_GUI is hidden
 * once a joypad is present, or when Continue or confirm is pressed.
 */
using UnityEngine;
using Drakkar;

public class JoyPad_Lost : MonoBehaviour
{
    private DrakkarGUI          gui;

    #region Monobehaviour functions
    private void OnEnable()
    {
        gui = this.GetComponent<DrakkarGUI>();

        Game_SC.GameplayOn  = false;
    }
    private void OnDisable()
    {
        Game_SC.GameplayOn  = true;
    }
    private void Update()
    {
        if (DrakkarJoypad.JoyPad)   D_DrakkarGUI.Hide("Joy_NO_GUI");
        if (DrakkarInput.Button(this.gui.SpriteTable["Continue"], 1) || DrakkarJoypad.GetConfirm())
            D_DrakkarGUI.Hide("Joy_NO_GUI");
    }
    #endregion
}

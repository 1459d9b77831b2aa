/*
 * Runs a three-slot item drawer on the HUD: slot 0 shows the selected item type while closed, and
 * dragging the drawer opens it so another type can be picked. HandleDrawer is the per-call entry
 * point; it refreshes the ammo labels, detects the opening drag, and handles taps on icons while
 * the drawer is open. Opening and closing are animated by the tweener, and Controllable stays
 * false until the Opened or Closed callback runs. The slot-to-type mapping lives in
 * selectionOrder, which SwitchTo, the icon pick and UpdateFrames all share.
 */
using Drakkar;
using UnityEngine;

[System.Serializable]
public class GUIDrawerControl
{
    internal bool Controllable = true;
    /// <summary>
    /// Maps each on-screen slot to an item type. SwitchTo and the icon pick only swap entries, so
    /// it stays a permutation of 0, 1 and 2.
    /// </summary>
    internal int[] selectionOrder = new int[] { 0, 1, 2 };
    /// <summary>
    /// Indexed by item type, not slot; UpdateFrames uses it to pick each icon's frame.
    /// </summary>
    internal int[] spriteFrames = new int[3];
    internal WeaponInfo[] ammos = new WeaponInfo[3];
    public bool NoType0Ammo = true;

    internal int ItemsNumber = 3;
    /// <summary>
    /// Indexed by item type; ItemsNumber is recounted from it on every UpdateFrames call.
    /// </summary>
    internal bool[] ItemsPresent = new bool[3];

    /// <summary>
    /// Fraction of screen height that drag.y must exceed to open the drawer; on a 1080-pixel screen
    /// that is 27 pixels.
    /// </summary>
    public const float DRAG_THRESHOLD = 0.025f;

    public Drakkar.Sprite s_Drawer;
    public Drakkar.Sprite[] s_Icons;

    /// <summary>
    /// Holds the drawer's touch while it is pressed and is reset to -1 when it is not.
    /// </summary>
    private int TouchID = -1;

    public bool HasBeenTouched;

    public bool CanBeOpened;
    internal int Selected;
    internal bool Open;
    internal bool opening;

    public string ClickMSG = string.Empty;
    public string ActionMSG;

    /// <summary>
    /// Swaps sel into slot 0 and moves the old slot-0 type into sel's former slot; for example,
    /// {0,1,2} with SwitchTo(2) becomes {2,1,0}.
    /// </summary>
    public void SwitchTo(int sel)
    {
        if (selectionOrder[0] != sel)
        {
            tempValue = selectionOrder[0];
            if (sel == selectionOrder[1])
                selectionOrder[1] = tempValue;
            else
                selectionOrder[2] = tempValue;

            selectionOrder[0] = sel;
        }

        Selected = sel;

        UpdateFrames(true);
    }

    public bool busy
    {
        get
        {
            // True from the start of the opening animation until the drawer has fully closed.
            return Open || opening;
        }
    }

    public void HandleDrawer()
    {
        HasBeenTouched = false;
        // Runs before the Controllable check, so the labels keep updating during the animations.
        UpdateFrames(false);

        if (!Controllable) return;
        // Only the slot-0 label is refreshed here, from the ammo of whichever type it currently
        // shows.
        switch (selectionOrder[0])
        {
            case 0:
                if (NoType0Ammo)
                    s_Icons[0].SetText(string.Empty);
                else if (ammos[0] != null && ammos[0].Ammo != ammos[0].lastAmmo)
                {
                    ammos[0].lastAmmo = Mathf.FloorToInt(ammos[0].Ammo);
                    s_Icons[0].SetText(ammos[0].lastAmmo.ToString());
                }
                break;
            case 1:
                if (ammos[1] != null && ammos[1].Ammo != ammos[1].lastAmmo)
                {
                    ammos[1].lastAmmo = Mathf.FloorToInt(ammos[1].Ammo);
                    s_Icons[0].SetText(ammos[1].lastAmmo.ToString());
                }
                break;
            case 2:
                if (ammos[2] != null && ammos[2].Ammo != ammos[2].lastAmmo)
                {
                    ammos[2].lastAmmo = Mathf.FloorToInt(ammos[2].Ammo);
                    s_Icons[0].SetText(ammos[2].lastAmmo.ToString());
                }
                break;
        }

        if (DrakkarInput.ButtonDown(s_Drawer))
        {
            HasBeenTouched = true;
            TouchID = s_Drawer.touchID;
            // Opens only on a drag by the same touch that pressed the drawer, and only while the
            // drawer is closed and CanBeOpened is set.
            if (!Open && CanBeOpened && DrakkarInput.IsDragging(DrakkarInput.TouchNByID(TouchID)) && DrakkarInput.drag.y > Screen.height * DRAG_THRESHOLD)
            {
                // Blocks input until the Opened callback sets Controllable back to true.
                Controllable = false;
                Charlie_SC.instance.EndAttackState();
                opening = true;

                Charlie_SC.instance._audioM.PlaySound(Game_SC.instance.Sounds.GUIButton);
 
                // Opening is passed as the per-step callback over 0.3 seconds and Opened as the
                // finishing one.
                Drakkar.Tweener.LerpCallGUI(Game_SC.instance, Opening, Opened, 0.3f, Game_SC.instance.DrawerSlide);
                Game_SC.instance.Params.P1 = 1;
                Game_SC.instance.Get_Msg("GUIPause");

                // Enables icons 1 and 2 only when the type they show is present; slot 0 is left as
                // is.
                for (i = 1; i < 3; i++)
                    if (ItemsPresent[selectionOrder[i]])
                    {
                        if (!s_Icons[i].enable) s_Icons[i].SetEnableButton(true);
                    }
                    else
                    {
                        if (s_Icons[i].enable) s_Icons[i].SetEnableButton(false);
                    }

                UpdateFrames(true);
                
            }

        }
        else TouchID = -1;

        if (Open)
        {
            // Only the first pressed icon is handled, because of the break.
            for (i = 0; i < 3; i++)
                if (DrakkarInput.Button(s_Icons[i]))
                {
                    Controllable = false;
                    Charlie_SC.instance._audioM.PlaySound(Game_SC.instance.Sounds.GUIBack);


                    Selected = selectionOrder[i];

                    Drakkar.Tweener.LerpCallGUI(Game_SC.instance, Closing, Closed, 0.3f, Game_SC.instance.DrawerSlide);
                    // Swaps the frames and the types of slot 0 and the tapped slot, so the chosen
                    // type lands in slot 0; tapping slot 0 swaps it with itself.
                    tempValue = s_Icons[0].FrameSettings.CurrentFrame;
                    s_Icons[0].SetFrame(s_Icons[i].FrameSettings.CurrentFrame);
                    s_Icons[i].SetFrame(tempValue);

                    tempValue = selectionOrder[0];
                    selectionOrder[0] = selectionOrder[i];
                    selectionOrder[i] = tempValue;

                    UpdateFrames(true);

                    if (ActionMSG != string.Empty)
                    {
                        Charlie_SC.instance.Params.P1 = Selected;
                        Charlie_SC.instance.Get_Msg(ActionMSG);
                    }

                    Game_SC.instance.Params.P1 = 0;
                    // After 0.1 seconds the finishing callback sends GUIPause again, this time
                    // with P1 set to 0.
                    Drakkar.Tweener.LerpCallGUI(Game_SC.instance, null, delegate( float t)
                    {
                        Game_SC.instance.Get_Msg("GUIPause");
                    }, 0.1f, null);
                    break;
                }
        }
        else
        {
            // While closed, a tap on the drawer sends ClickMSG with the current slot-0 type in P1.
            if (ClickMSG != string.Empty && DrakkarInput.Button(s_Drawer))
            {
                Selected = selectionOrder[0];
                Charlie_SC.instance.Params.P1 = Selected;
                Charlie_SC.instance.Get_Msg(ClickMSG);
                Charlie_SC.instance._audioM.PlaySound(Game_SC.instance.Sounds.GUIButton);
            }
        }
    }

    private void Opening(float t)
    {
        // Moves the drawer from CustomTransforms[0] toward CustomTransforms[1]; for example, t =
        // 0.5 places it halfway.
        s_Drawer.DrivenBy.Driver.localPosition = Vector3.Lerp(s_Drawer.gui.CustomTransforms[0].localPosition, s_Drawer.gui.CustomTransforms[1].localPosition, t);
    }

    private void Opened(float t)
    {
        Open = true;
        opening = false;
        Controllable = true;
    }

    private void Closing(float t)
    {
        // Runs the same path as Opening in reverse.
        s_Drawer.DrivenBy.Driver.localPosition = Vector3.Lerp(s_Drawer.gui.CustomTransforms[1].localPosition, s_Drawer.gui.CustomTransforms[0].localPosition, t);
    }

    private void Closed(float t)
    {
        Open = false;
        Controllable = true;
    }



    /// <summary>
    /// Loop index shared by HandleDrawer and UpdateFrames.
    /// </summary>
    int i;

    /// <summary>
    /// Scratch value for the swaps in SwitchTo and the icon pick.
    /// </summary>
    int tempValue;

    /// <summary>
    /// Recounts the present items, then refreshes each slot's label and frame for the type it
    /// shows. When force is false, a label is rewritten only if the ammo changed. Ammo is floored,
    /// so 3.7 shows as 3.
    /// </summary>
    internal void UpdateFrames(bool force)
    {
        ItemsNumber = 0;
            for (i = 0; i < 3; i++)
                if (ItemsPresent[i]) ItemsNumber++;

        for (i = 0; i < 3; i++)
        {
            switch (selectionOrder[i])
            {
                case 0:
                    // Type 0 shows no count while NoType0Ammo is set and always stays fully
                    // opaque.
                    if (NoType0Ammo)
                    {
                        s_Icons[i].SetText(string.Empty);
                        s_Icons[i].SetAlpha(1);
                    }
                    else if (ammos[0] != null && (ammos[0].Ammo != ammos[0].lastAmmo || force))
                    {
                        ammos[0].lastAmmo = Mathf.FloorToInt(ammos[0].Ammo);
                        s_Icons[i].SetText(ammos[0].lastAmmo.ToString());
                        // Dims the icon to half alpha when the floored ammo is 0 or less.
                        s_Icons[i].SetAlpha(ammos[0].lastAmmo>0 ? 1 : 0.5f);
                    }
                    break;
                case 1:
                    if (ammos[1] != null && (ammos[1].Ammo != ammos[1].lastAmmo || force))
                    {
                        ammos[1].lastAmmo = Mathf.FloorToInt(ammos[1].Ammo);
                        s_Icons[i].SetText(ammos[1].lastAmmo.ToString());
                        s_Icons[i].SetAlpha(ammos[1].lastAmmo > 0 ? 1 : 0.5f);
                    }
                    break;
                case 2:
                    if (ammos[2] != null && (ammos[2].Ammo != ammos[2].lastAmmo || force))
                    {
                        ammos[2].lastAmmo = Mathf.FloorToInt(ammos[2].Ammo);
                        s_Icons[i].SetText(ammos[2].lastAmmo.ToString());
                        s_Icons[i].SetAlpha(ammos[2].lastAmmo > 0 ? 1 : 0.5f);
                    }
                    break;
            }
            // The frame is set on every call, even when the label does not change.
            s_Icons[i].SetFrame(spriteFrames[selectionOrder[i]]);
        }
    }
   
}

/*
 * A trigger zone that shows a tutorial's text and an input hint while the player is inside it.
 * TriggerAwake caches the text objects and their authored alphas, and the first OnEnable hides the
 * texts and extra renderers. Entering fades the texts in over 0.5 s. Shortly after,
 * ChooseSelectorAction either highlights a joypad button sprite, kept in marker, or moves the
 * touch Selector sprite over the matching on-screen control. Exiting fades the texts out, hides
 * them and disables all hints, while Update pulses the Selector's alpha and the marker's scale.
 */
using UnityEngine;
using Drakkar;
using Drakkar.TextBox;

public class Tutorial : DrakkarTrigger
{
    public TUTORIALS tutorial;

    public Renderer[] Others;
    internal Drakkar.Sprite s_Selector;
    internal Drakkar.Sprite marker;
    public CCText[] Texts;

    internal GameObject[] TextsGO, OthersGO;

    /// <summary>
    /// The authored alpha of each text, read once in TriggerAwake, so fades scale toward it rather
    /// than to 1.
    /// </summary>
    internal float[] alphas;
    /// <summary>
    /// Shared loop index and colour scratch value used by the fade callbacks.
    /// </summary>
    int i;
    Color col;

    public override void TriggerAwake()
    {
        TextsGO = new GameObject[Texts.Length];
        alphas = new float[Texts.Length];
        for (i = 0; i < Texts.Length; i++)
        {
            TextsGO[i] = Texts[i].gameObject;
            alphas[i] = Texts[i].Color.a;
        }

        OthersGO = new GameObject[Others.Length];
        for (i = 0; i < Others.Length; i++)
        {
            OthersGO[i] = Others[i].gameObject;
        }
    }

    private bool firstboot = false;
    void OnEnable()
    {
        if (!Player.SaveGame.ShowTutorials) gameObject.SetActive(false);

        // Hiding happens only on the first enable; later enables leave the texts as they are.
        if (!firstboot)
        {
            firstboot = true;
            foreach (GameObject go in TextsGO)
            {
                go.SetActive(false);
            }

            foreach (GameObject go in OthersGO)
            {
                go.SetActive(false);
            }
        }
    }

    public override void TriggerEnter(Collider coll)
    {
        // Stops any coroutine still running on this component before starting a new fade.
        StopAllCoroutines();
        if (DrakkarJoypad.JoyPad)
        {
            // With a joypad, GAUNTLET and SELECT_TRAP show no text, only the button hint chosen
            // afterwards.
            if (tutorial != TUTORIALS.GAUNTLET && tutorial != TUTORIALS.SELECT_TRAP)
            {
                Tweener.LerpCall(this, FadeIn, null, 0.5f);
                foreach (GameObject go in TextsGO)
                {
                    go.SetActive(true);
                }
            }
        }
        else
        {
            Tweener.LerpCall(this, FadeIn, null, 0.5f);
            foreach (GameObject go in TextsGO)
            {
                go.SetActive(true);
            }
        }

        Tweener.DelayCall(this, ChooseSelectorAction, 0.06f);
    }

    public override void TriggerExit(Collider coll)
    {
        StopAllCoroutines();
        if (DrakkarJoypad.JoyPad)
        {
            if (tutorial != TUTORIALS.GAUNTLET && tutorial != TUTORIALS.SELECT_TRAP)
            {
                foreach (GameObject go in TextsGO)
                {
                    go.SetActive(true);
                }
                // Texts are re-enabled before fading out because an earlier TurnOff may have
                // deactivated them. TurnOff hides them again once the 0.5 s fade completes.
                Tweener.LerpCall(this, FadeOut, TurnOff, 0.5f);
            }
        }
        else
        {
            foreach (GameObject go in TextsGO)
            {
                go.SetActive(true);
            }
            Tweener.LerpCall(this, FadeOut, TurnOff, 0.5f);
        }

        // Hints are turned off on every exit, including the joypad-only types that showed no text.
        TurnOffHints();
    }

    private void TurnOffHints()
    {
        s_Selector.SetEnable(false);
        if (Game_SC.instance)
        {
            Game_SC.instance.s_LS.SetEnable(false);
            Game_SC.instance.s_RS.SetEnable(false);
            Game_SC.instance.s_A.SetEnable(false);
            Game_SC.instance.s_X.SetEnable(false);
            Game_SC.instance.s_Y.SetEnable(false);
            Game_SC.instance.s_RB.SetEnable(false);
            Game_SC.instance.s_LB.SetEnable(false);
            // marker is cleared only when Game_SC.instance exists; clearing it also stops Update's
            // scale pulse.
            marker = null;
        }
    }

    private void FadeIn(float t)
    {
        for (i = 0; i < Texts.Length; i++)
        {
            col = Texts[i].Color;
            // t runs from 0 to 1. For example, with an authored alpha of 0.8, t = 0.5 gives 0.4.
            col.a = t * alphas[i];
            Texts[i].Color = col;
        }
    }

    private void FadeOut(float t)
    {
        for (i = 0; i < Texts.Length; i++)
        {
            col = Texts[i].Color;
            // The mirror of FadeIn: alpha goes from alphas[i] at t = 0 down to 0 at t = 1.
            col.a = (1f - t) * alphas[i];
            Texts[i].Color = col;
        }
    }

    /// <summary>
    /// Completion callback of the fade-out; its t argument is unused.
    /// </summary>
    private void TurnOff(float t)
    {
        foreach (GameObject go in TextsGO)
        {
            go.SetActive(false);
        }
    }

    void Update()
    {
        // The Selector is looked up every frame until the GUI returns it.
        if (s_Selector == null) s_Selector = D_DrakkarGUI.MainGUI.GetSprite("Selector");

        if (s_Selector != null && s_Selector.enable)
            s_Selector.SetAlpha(0.7f + 0.3f * Mathf.Sin(Time.realtimeSinceStartup * 50f));

        if ((marker != null) && (marker.enable))
        {
            // Scale oscillates between 0.95 and 1.05 on both axes, about once every 0.9 s (2π/7).
            marker.SetScale(1f + 0.05f * Mathf.Sin(Time.realtimeSinceStartup * 7f), 1f + 0.05f * Mathf.Sin(Time.realtimeSinceStartup * 7f));
        }
    }

    private void ChooseSelectorAction(float t)
    {
        if (s_Selector == null) s_Selector = D_DrakkarGUI.MainGUI.GetSprite("Selector");
        switch (tutorial)
        {
            // With a joypad, each case enables a Game_SC button sprite and keeps it as marker.
            // Otherwise it sets the Selector's state and position; since those else branches run
            // only without a joypad, SetEnable(!JoyPad) there always enables.
            case TUTORIALS.MOVE: s_Selector.SetState(0); // Analogico sinistro
                if (DrakkarJoypad.JoyPad)
                {
                    marker = Game_SC.instance.s_LS;
                    Game_SC.instance.s_LS.SetEnable(true);
                }
                else
                {
                    s_Selector.SetEnable(!DrakkarJoypad.JoyPad);
                    s_Selector.SetPosition(Charlie_SC.instance.s_PadBase);
                }
                break;
            case TUTORIALS.JUMP: //jump
            case TUTORIALS.DOUBLE_JUMP:
                if (DrakkarJoypad.JoyPad)
                {
                    marker = Game_SC.instance.s_A;
                    Game_SC.instance.s_A.SetEnable(true);
                }
                else
                {
                    s_Selector.SetState(0);
                    s_Selector.SetEnable(!DrakkarJoypad.JoyPad);
                    s_Selector.SetPosition(Charlie_SC.instance.s_Jump);
                }
                break;
            case TUTORIALS.BASEBALL_BAT: //melee
                if (DrakkarJoypad.JoyPad)
                {
                    marker = Game_SC.instance.s_X;
                    Game_SC.instance.s_X.SetEnable(true);
                }
                else
                {
                    s_Selector.SetState(0);
                    s_Selector.SetEnable(!DrakkarJoypad.JoyPad);
                    s_Selector.SetPosition(Charlie_SC.instance.s_Cut);
                }
                break;
            case TUTORIALS.SHOOT: //gun
                if (DrakkarJoypad.JoyPad)
                {
                    marker = Game_SC.instance.s_RS;
                    Game_SC.instance.s_RS.SetEnable(true);
                }
                else
                {
                    s_Selector.SetEnable(!DrakkarJoypad.JoyPad);
                    s_Selector.SetState(0);
                    s_Selector.SetPosition(Charlie_SC.instance.s_AttackBase);
                }
                break;
            case TUTORIALS.GAUNTLET: //BLASTER
                if (DrakkarJoypad.JoyPad)
                {
                    // GAUNTLET pulses the RS sprite but also shows RB, whose frame depends on
                    // Pro_Controller.
                    marker = Game_SC.instance.s_RS;
                    Game_SC.instance.s_RB.SetEnable(true);
                    Game_SC.instance.s_RB.SetFrame(DrakkarJoypad.Pro_Controller ? 1 : 0);
                    Game_SC.instance.s_RS.SetEnable(true);
                }
                else
                {
                    // On touch, GAUNTLET and SELECT_TRAP change only the Selector state (1 and 2)
                    // and keep its last position.
                    s_Selector.SetEnable(!DrakkarJoypad.JoyPad);
                    s_Selector.SetState(1);
                }
                break;
            case TUTORIALS.TRAP:  //traps
                if (DrakkarJoypad.JoyPad)
                {
                    marker = Game_SC.instance.s_Y;
                    Game_SC.instance.s_Y.SetEnable(true);
                }
                else
                {
                    s_Selector.SetState(0);
                    s_Selector.SetEnable(!DrakkarJoypad.JoyPad);
                    s_Selector.SetPosition(Charlie_SC.instance.trapSpot);
                }
                break;
            case TUTORIALS.SELECT_TRAP: // prendo traps
                if (DrakkarJoypad.JoyPad)
                {
                    marker = Game_SC.instance.s_LB;
                    Game_SC.instance.s_LB.SetEnable(true);
                    Game_SC.instance.s_LB.SetFrame(DrakkarJoypad.Pro_Controller ? 1 : 0);
                }
                else
                {
                    s_Selector.SetEnable(!DrakkarJoypad.JoyPad);
                    s_Selector.SetState(2);
                }
                break;
        }
    }
}

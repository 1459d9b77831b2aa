using UnityEngine;
using Drakkar;

public class Activator_SM : StateMachine<Activator_SC>
{
    public enum STATES
    {
        IDLE,
        READY,
        CINEMATIC,
        DONE,

        NUM_STATES
    }

    void Awake()
    {
        Init_StateMachine((byte)STATES.NUM_STATES, (byte)STATES.IDLE);
    }

    protected override void Setup_States()
    {
        Set_Event(SM_MACHINE_EVENT.FIRST_BOOT, FirstBoot);
        Register_Msg("free", () => { sc.guards--; });

        // IDLE: the hero is away.
        Edit_State((byte)STATES.IDLE);
        Register_State_Msg("in", () => { Change_State((byte)STATES.READY); });

        // READY: the hero is inside and sees the balloon.
        Edit_State((byte)STATES.READY);
        Set_State_Event(SM_STATE_EVENT.ENTER, () =>
        {
            Charlie_SC.instance.CurrentActivator = sc;
        });
        Set_State_Event(SM_STATE_EVENT.UPDATE, Ready_StateUpdate);
        // The hero's machine sends "UseKey" when the balloon's button (or the pad's) is pressed.
        Register_State_Msg("UseKey", () =>
        {
            if (sc.guards <= 0 && sc.HasKey) Change_State((byte)STATES.CINEMATIC);
        });
        Register_State_Msg("out", () =>
        {
            Game_SC.instance.HideGearBalloon();
            Charlie_SC.instance.CurrentActivator = null;
            Change_State((byte)STATES.IDLE);
        });

        Edit_State((byte)STATES.CINEMATIC);
        Set_State_Event(SM_STATE_EVENT.ENTER, Cinematic_StateEnter);
        Set_State_Event(SM_STATE_EVENT.EXIT, () =>
        {
            sc.InCinematic = false;
            Game_SC.GameplayOn = true;
        });

        // DONE: used for good.
        Edit_State((byte)STATES.DONE);
        Set_State_Event(SM_STATE_EVENT.ENTER, Done_StateEnter);
    }

    void FirstBoot()
    {
        foreach (State_Controller guard in sc.Guards) guard.Get_Msg("act", sc);
        sc.guards = sc.Guards.Length;
    }

    void Ready_StateUpdate()
    {
        // Guarded, or paused (a pause hides the HUD): no balloon, and it is shown again after.
        if (sc.guards > 0 || !Game_SC.GameplayOn) return;

        // Every frame, so the balloon follows the hero's head as the camera moves.
        Game_SC.instance.ShowGearBalloon(sc.HasKey);
    }

    void Cinematic_StateEnter()
    {
        Game_SC.instance.HideGearBalloon();
        if (sc.NeedsKey)
        {
            Charlie_SC.instance.CurrentKey = string.Empty;
            Player.Notify_Gear();
        }
        sc.InCinematic = true;
        Game_SC.GameplayOn = false;

        float length = 0;
        if (sc.UseAnim != string.Empty)
        {
            sc._animation.Play(sc.UseAnim);
            length = sc._animation[sc.UseAnim].length;
        }
        Set_Timer_ChangeState(length, (byte)STATES.DONE);
    }

    void Done_StateEnter()
    {
        Charlie_SC.instance.CurrentActivator = null;
        foreach (State_Controller target in sc.Targets) target.Get_Msg("on", sc);
    }
}

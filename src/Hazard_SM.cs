using UnityEngine;
using Drakkar;

/// <summary>
/// Hazard_SM
/// Custom state machine, derived from Drakkar.StateMachine
/// The state controller derived from Drakkar.StateController base stores per instance commonly used shared data so overall code size is reduced
/// </summary>
public class Hazard_SM : StateMachine<Hazard_SC>
{
	public enum STATES
	{
		SLEEP,
		ACTIVE,
		
		NUM_STATES,
	}
	
	public Hazard_SM.STATES InitialState;

    void Awake()
    {
        Init_StateMachine((byte)STATES.NUM_STATES, (byte)InitialState);
    }

    protected override void Setup_States()
    {
        Set_Event(SM_MACHINE_EVENT.FIRST_BOOT, First_Boot);

        Register_Msg("revert", delegate
        {
            // Forces a re-entry of the current state, so its ENTER handler plays the animation
            // and sound again.
            Force_Change_State(sc.current_state);
        });

        Edit_State((int)STATES.SLEEP);
        Set_State_Event(SM_STATE_EVENT.ENTER, Sleep_StateEnter);
        // "on" is registered only in SLEEP, so a repeated trigger entry while already ACTIVE does
        // nothing.
        Register_State_Msg("on", delegate() { Change_State((int)STATES.ACTIVE); });	// message coming from a trigger event

        Edit_State((int)STATES.ACTIVE);
        Set_State_Event(SM_STATE_EVENT.ENTER, Active_StateEnter);
        // "off" is registered only in ACTIVE, so leaving the area while asleep does nothing.
        Register_State_Msg("off", DeactivationProcess); // message coming from a trigger event
    }

    //--

    void First_Boot()
    {
        sc._sequencerActivate = Sequencer.Find(sc, "Activate");
        sc._sequencerDeactivate = Sequencer.Find(sc, "Deactivate");

        if (sc._sequencerActivate != null) sc._sequencerActivate.Init();
        if (sc._sequencerDeactivate != null) sc._sequencerDeactivate.Init();

        if (sc.Activation == Hazard_Activation.Always_Active)
        {
            // An always-active hazard starts ACTIVE at boot; a one-shot activation sound is suppressed for
            // that first entry, while a looping one still plays.
            if (sc.ActivateSound.Clip != null
                && sc.ActivateSound.Loop == false
                ) sc.skipsound = true;
            Change_State((int)STATES.ACTIVE);
        }
        else
        {
            // Set only when booting asleep, so the initial SLEEP entry plays no deactivation
            // animation while a hazard booted ACTIVE plays it on its first real sleep.
            sc.FirstSleep = true;
            Change_State((int)STATES.SLEEP);
        }

        if (sc.ActivateSound.Clip != null
            || sc.DeactivateSound.Clip != null
            )
        {
            // The audio manager is created after the first state change, so the first
            // Active_StateEnter may find it null; skipsound prevents PlaySound on it for
            // non-looping sounds.
            if (sc._audioM == null) sc._audioM = new AudioManager(sc._gameObject, 1);
        }
    }

    //--
    // Sleep
    //

    void Sleep_StateEnter()
    {
        if (sc.FirstSleep)
        {
            sc.FirstSleep = false;
            // Only the very first sleep is silent; every later entry plays the deactivation
            // animation.
            return;
        }

        if (sc.DeactivateAnim != string.Empty)
        {
            if (sc.DeactivationBlend > 0) sc._animation.CrossFade(sc.DeactivateAnim);
            else sc._animation.Play(sc.DeactivateAnim);
        }
    }

    //--
    // Active
    //

    void Active_StateEnter()
    {
        if (sc.ActivateAnim != string.Empty)
        {
            if (sc.ActivationBlend > 0) sc._animation.CrossFade(sc.ActivateAnim);
            else sc._animation.Play(sc.ActivateAnim);
        }

        if (sc._audioM != null) sc._audioM.StopSound(0); // stop anything in the slot
        if (sc.skipsound == false && sc.ActivateSound.Clip != null)
        {
            sc._audioM.PlaySound(sc.ActivateSound);
        }
        else sc.skipsound = false;

        if (sc._sequencerActivate != null) sc._sequencerActivate.Play();

        if (sc.behaviour == Hazard_Behaviour.Activate_and_Deactivate && sc.DeactivationTimeout > 0.0f)
        {
            // The timer drives the same deactivation path as the "off" message, ending in SLEEP.
            Set_Timer(sc.DeactivationTimeout, DeactivationProcess);
        }

        if (sc.ActivateOnActivation != null) sc.ActivateOnActivation.SetActive(true);
    }

    //--

    void DeactivationProcess()
    {
        if (sc._audioM != null) sc._audioM.StopSound(0); // stop anything in the slot
        if (sc.DeactivateSound.Clip != null)
        {
            sc._audioM.PlaySound(sc.DeactivateSound);
        }

        if (sc._sequencerDeactivate != null) sc._sequencerDeactivate.Play();

        Change_State((int)STATES.SLEEP);
    }
}

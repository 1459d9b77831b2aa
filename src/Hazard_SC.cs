using UnityEngine;
using Drakkar;

/// <summary>
/// State Controller base class used by all 'Hazards'
/// Custom state controller script, derived from Drakkar.StateController.
/// Essentially this is a normal monobehaviour script, where the sole purpose is to provide a per instance shared memory data space for a state
/// machine, seen in the next script as Hazard_SM. Ideally, built into this data should be an initialisation function and any commonly used functions that
/// cannot be categorised as a state behaviour. This will aid the state machine in staying clean.
/// </summary>
public class Hazard_SC : State_Controller {
	
	public Hazard_Activation Activation= Hazard_Activation.Always_Active;// What method can be used to activate the object
	public Hazard_Behaviour behaviour;// What kind of behaviour this hazard has
    public bool RestoreStateOnEnable;
	public float DeactivationTimeout=1f;// Timeout before deactivation in the Activate_and_ Behaviour
	
	public float ActivationBlend;
	public SoundFX ActivateSound;
	public float DeactivationBlend;
	public SoundFX DeactivateSound;

    public bool SleepWhenInvisible = true;
    public GameObject ActivateOnActivation;

    [AnimSelector]
    public string ActivateAnim = string.Empty;
    [AnimSelector]
    public string DeactivateAnim = string.Empty;
    [AnimSelector]
    public string SleepAnim = string.Empty;

	//--
	
	internal bool FirstSleep;// We don't play any de-activation when the hazard is sleeping
	internal Sequencer _sequencerActivate= null;
	internal Sequencer _sequencerDeactivate= null;
	
	internal bool skipsound= false;
	
	//--

	void OnBecameVisible()
	{
		// Becoming visible always re-enables the script, even when SleepWhenInvisible is off.
		enabled= true;
	}

	void OnBecameInvisible()
	{
		// With SleepWhenInvisible off the hazard keeps running while off screen.
		if(SleepWhenInvisible) enabled= false;
	}

    //------

    void OnTriggerEnter(Collider coll)
    {
        // Only hazards set to Triggered react to trigger entry; every other activation mode
        // returns here.
        switch (Activation)
        {
            default: return;
            case Hazard_Activation.Triggered: break;
        }

        int layer = coll.gameObject.layer;

        // Only colliders on layers 9 and 10 can send "on"; anything else entering the area is
        // ignored.
        if (layer != 9 && layer != 10) return;

        switch (behaviour)
        {
            default: break;
            case Hazard_Behaviour.Activate:
            case Hazard_Behaviour.Activate_and_Deactivate:
            case Hazard_Behaviour.Trigger_Area_Activation:
                Get_Msg("on", this);
            break;
        }
    }

    void OnTriggerExit()
    {
        // Only Trigger_Area_Activation switches off on leaving; the other behaviours rely on the
        // timeout or stay active.
        if (behaviour != Hazard_Behaviour.Trigger_Area_Activation) return;

        Get_Msg("off", this);
    }

	void OnEnable()
	{
        // Re-sends the current state so its enter handler runs again after the object is
        // re-enabled.
        if (RestoreStateOnEnable)
        {
            Get_Msg("revert", this);
        }
	}
}

/*
 * Moves a camera rig (sc._transform) and its child dolly (sc.Config.Dolly) around the player
 * character, Charlie_SC.instance, as a byte-indexed state machine. Setup_States binds enter,
 * update and exit callbacks to each state and registers named messages that other objects send to
 * switch modes; Revive, for example, sends "SnapToThis" and then "LastMode". The follow states
 * ease the rig position, the pitch and the dolly offset toward per-mode config values on every
 * update. The custom, pivot and stop states instead turn the dolly itself, and their exits put it
 * back. Awake must build the machine before any message is handled.
 */
using UnityEngine;
using Drakkar;

public class Camera_SM : StateMachine<Camera_SC>
{
	//INITIAL SETTINGS
	public enum STATES
	{
		INIT = 0,
		FOLLOW_CHARLIE,
		FOLLOW_CHARLIE_VERTICAL,
		FOLLOW_CHARLIE_CUSTOM,
		FOLLOW_CHARLIE_CORPSE,
		LOOK_AT_THIS,
		SNAP_TO_THIS,
		BACK_TO_CHARLIE,
		STOP,
		BACKWARD,
		NO_CAM_MOVEMENT,
		PIVOT,
		NUM_STATES,
	};

	/// <summary>
	/// Starting state, set in the inspector; normally INIT so that Init_StateEnter places the rig
	/// on the character and picks the follow mode.
	/// </summary>
	public STATES InitialState;

	/// <summary>
	/// Runs in Awake, so the state table and the starting state exist before this object's Start or
	/// first update.
	/// </summary>
	private void Awake()
	{
		base.Init_StateMachine((byte)(STATES.NUM_STATES), (byte)InitialState);
    }

	//STATES METHODS
	protected override void Setup_States()
	{
		/*******************/
		Edit_State((byte)STATES.INIT);
		Set_State_Event(Drakkar.SM_STATE_EVENT.ENTER, Init_StateEnter);

        // The follow-mode messages and "LastMode" are ignored while DrakkarTime.Pause is set,
        // while "Stop", "NoMove", "CharlieIsDead", "LookAtThis", "SnapToThis" and "BackToCharlie"
        // switch even during pause.
        Register_Msg("Normal", () => { if (!DrakkarTime.Pause) Change_State((byte)(STATES.FOLLOW_CHARLIE)); });
        Register_Msg("Vertical", () => { if (!DrakkarTime.Pause) Change_State((byte)(STATES.FOLLOW_CHARLIE_VERTICAL)); });
        Register_Msg("Custom", () => { if (!DrakkarTime.Pause) Change_State((byte)(STATES.FOLLOW_CHARLIE_CUSTOM)); });
        Register_Msg("Pivot", () => { if(!DrakkarTime.Pause) Change_State((byte)(STATES.PIVOT)); });
        Register_Msg("Backward", () => { if (!DrakkarTime.Pause) Change_State((byte)(STATES.BACKWARD)); });
        Register_Msg("Stop", () => { Change_State((byte)(STATES.STOP)); });
        // NO_CAM_MOVEMENT gets no callbacks below, so while in it the rig and dolly stay wherever
        // the previous state left them.
        Register_Msg("NoMove", () => { Change_State((byte)(STATES.NO_CAM_MOVEMENT)); });
        Register_Msg("CharlieIsDead", () => { Change_State((byte)(STATES.FOLLOW_CHARLIE_CORPSE)); });
        Register_Msg("LookAtThis", () => { Change_State((byte)(STATES.LOOK_AT_THIS)); });
        // The only message that goes through Force_Change_State; its enter reads
        // sc.TargetedObject, so the sender must set that first, as Revive does.
        Register_Msg("SnapToThis", () => { Force_Change_State((byte)(STATES.SNAP_TO_THIS)); });
        Register_Msg("BackToCharlie", () => { Change_State((byte)(STATES.BACK_TO_CHARLIE)); });
        // sc.LastMode is passed straight to Change_State, so whatever it holds is used as a state
        // index.
        Register_Msg("LastMode", () => { if (!DrakkarTime.Pause) Change_State(sc.LastMode); });
        /*******************/		
		Edit_State((byte)(STATES.FOLLOW_CHARLIE));
		Set_State_Event(Drakkar.SM_STATE_EVENT.UPDATE, FollowCharlie_StateUpdate);
		
		/*******************/
		Edit_State((byte)(STATES.FOLLOW_CHARLIE_VERTICAL));
		Set_State_Event(Drakkar.SM_STATE_EVENT.UPDATE, FollowCharlieVertical_StateUpdate);
		
		/*******************/
		Edit_State((byte)(STATES.FOLLOW_CHARLIE_CUSTOM));
		Set_State_Event(Drakkar.SM_STATE_EVENT.ENTER, FollowCharlieCustom_StateEnter);
		Set_State_Event(Drakkar.SM_STATE_EVENT.UPDATE, FollowCharlieCustom_StateUpdate);
		Set_State_Event(Drakkar.SM_STATE_EVENT.EXIT, FollowCharlieCustom_StateExit);

        /*******************/
        Edit_State((byte)(STATES.FOLLOW_CHARLIE_CORPSE));
        Set_State_Event(Drakkar.SM_STATE_EVENT.ENTER, FollowCharlieCorpse_StateEnter);
        Set_State_Event(Drakkar.SM_STATE_EVENT.UPDATE, FollowCharlieCorpse_StateUpdate);

        /*******************/
        Edit_State((byte)(STATES.LOOK_AT_THIS));
		Set_State_Event(Drakkar.SM_STATE_EVENT.ENTER, LookAtThis_StateEnter);
		
		/*******************/
		Edit_State((byte)(STATES.SNAP_TO_THIS));
		Set_State_Event(Drakkar.SM_STATE_EVENT.ENTER, SnapToThis_StateEnter);
		
		/*******************/
		Edit_State((byte)(STATES.BACK_TO_CHARLIE));
		Set_State_Event(Drakkar.SM_STATE_EVENT.ENTER, BackToCharlie_StateEnter);
		
		/*******************/
		Edit_State((byte)(STATES.STOP));
		Set_State_Event(Drakkar.SM_STATE_EVENT.UPDATE, StopView_StateUpdate);
		Set_State_Event(Drakkar.SM_STATE_EVENT.EXIT, StopView_StateExit);
		
		/*******************/
		Edit_State((byte)(STATES.BACKWARD));
		Set_State_Event(Drakkar.SM_STATE_EVENT.UPDATE, Backward_StateUpdate);
		
		/*******************/
		Edit_State((byte)(STATES.PIVOT));
		Set_State_Event(Drakkar.SM_STATE_EVENT.ENTER, Pivot_StateEnter);
		Set_State_Event(Drakkar.SM_STATE_EVENT.EXIT, Pivot_StateExit);
	}
	
	/// <summary>
	/// Snaps the rig onto the character, then moves on to the mode chosen by sc.InitialMode; any
	/// InitialMode without a case here leaves the machine in INIT.
	/// </summary>
	void Init_StateEnter()
	{
		sc._transform.position = Charlie_SC.instance._transform.position;

        switch (sc.InitialMode)
        {
            case CAMERA_MODE.Normal: Change_State((byte)(STATES.FOLLOW_CHARLIE)); break;
            case CAMERA_MODE.Vertical: Change_State((byte)(STATES.FOLLOW_CHARLIE_VERTICAL)); break;
            case CAMERA_MODE.Backward: Change_State((byte)(STATES.BACKWARD)); break;
        }
	}

    //----
	//STATES
	private void FollowCharlie_StateUpdate()
	{
		float _angleV = 0f;
        Vector3 _dollyV = Vector3.zero;
		
		// The lerp fraction is Time.deltaTime / FollowDampening. At 60 fps with FollowDampening
		// 0.2, each frame closes about 0.0167 / 0.2 ≈ 8% of the remaining gap, so the result is an
		// exponential ease whose speed depends on frame time.
		sc._transform.position = Vector3.Lerp(sc._transform.position, Charlie_SC.instance._transform.position, Time.deltaTime / sc.FollowDampening);

        // Only the pitch is eased toward PlayAngle; yaw and roll are forced to 0 on every frame.
        sc._transform.rotation = Quaternion.Euler(Mathf.SmoothDampAngle(sc._transform.rotation.eulerAngles.x, sc.Config.PlayAngle, ref _angleV, sc.AngleDampening), 0, 0);

        sc.Config.Dolly.localPosition = Vector3.SmoothDamp(sc.Config.Dolly.localPosition, sc.Config.PlayDolly, ref _dollyV, sc.FollowDampening);
	}
	
	//----
	private void FollowCharlieVertical_StateUpdate()
	{
		float _angleV = 0f;
        Vector3 _dollyV = Vector3.zero;
		
		// Here FollowDampening itself is the lerp fraction, with no frame-time term.
		sc._transform.position = Vector3.Lerp(sc._transform.position, Charlie_SC.instance._transform.position, sc.FollowDampening);
		
		sc._transform.rotation = Quaternion.Euler(Mathf.SmoothDampAngle(sc._transform.rotation.eulerAngles.x, sc.Config.PlayAngleVertical, ref _angleV, sc.AngleDampening), 0, 0);

        sc.Config.Dolly.localPosition = Vector3.SmoothDamp(sc.Config.Dolly.localPosition, sc.Config.PlayVerticalDolly, ref _dollyV, sc.FollowDampening);
    }

    //----
    private void Backward_StateUpdate()
    {
        float _angleV = 0f;
        Vector3 _dollyV = Vector3.zero;

        // The lerp starts from the rig position pushed BackwardOffset units along world -Z on
        // every frame, so the rig settles behind the character. With fraction t = 0.5 and offset
        // 2, the rest point p solves p = (p - 2)(1 - t) + c·t, which gives p = c - 2 on Z.
        sc._transform.position = Vector3.Lerp(sc._transform.position - Vector3.forward * sc.Config.BackwardOffset, Charlie_SC.instance._transform.position, sc.FollowDampening);

        // The backward mode reuses the vertical mode's pitch and dolly targets.
        sc._transform.rotation = Quaternion.Euler(Mathf.SmoothDampAngle(sc._transform.rotation.eulerAngles.x, sc.Config.PlayAngleVertical, ref _angleV, sc.AngleDampening), 0, 0);

        sc.Config.Dolly.localPosition = Vector3.SmoothDamp(sc.Config.Dolly.localPosition, sc.Config.PlayVerticalDolly, ref _dollyV, sc.FollowDampening);
    }

    //----
    private void FollowCharlieCustom_StateEnter()
    {
        // The sender of "Custom" must put a Transform in sc.Params.O1; the rig is moved onto it.
        sc._transform.position = (sc.Params.O1 as Transform).position;

        // Aims the dolly at the character, lifted by the dolly's current local height. The aim is
        // taken before the next line zeroes that offset, so later updates see a height of 0 and
        // aim at the character's own pivot.
        sc.Config.Dolly.rotation = Quaternion.LookRotation((Charlie_SC.instance._transform.position + (Vector3.up * sc.Config.Dolly.localPosition.y) - sc.Config.Dolly.position).normalized, Vector3.up);
        sc.Config.Dolly.localPosition = Vector3.zero;
    }

    //----
    private void FollowCharlieCustom_StateUpdate()
    {
        sc.Config.Dolly.rotation = Quaternion.LookRotation((Charlie_SC.instance._transform.position + (Vector3.up * sc.Config.Dolly.localPosition.y) - sc.Config.Dolly.position).normalized, Vector3.up);
    }

    //----
    private void FollowCharlieCustom_StateExit()
    {
        // Puts the rig back on the character and restores the dolly's local rotation and PlayDolly
        // offset, so the next follow state starts from the standard framing.
        sc._transform.position = Charlie_SC.instance._transform.position;

        sc.Config.Dolly.localRotation = Quaternion.identity;
        sc.Config.Dolly.localPosition = sc.Config.PlayDolly;
    }

    //----
    private void FollowCharlieCorpse_StateEnter()
    {
        // Relies on ragdollHelper having been spawned by DieWithRagdoll before "CharlieIsDead" is
        // sent.
        sc._transform.position = Charlie_SC.instance.ragdollHelper._transform.position;
    }

    //----
    private void FollowCharlieCorpse_StateUpdate()
    {
        float _angleV = 0f;
        Vector3 _dollyV = Vector3.zero;

        // Follows the ragdoll root rather than the character, which has its meshes hidden after
        // death, and eases toward the dead-sequence pitch and dolly values.
        sc._transform.position = Vector3.SmoothDamp(sc._transform.position, Charlie_SC.instance.ragdollHelper._transform.position, ref _dollyV, sc.FollowDampening);

        sc._transform.rotation = Quaternion.Euler(Mathf.SmoothDampAngle(sc._transform.rotation.eulerAngles.x, sc.Config.DeadSequenceAngle, ref _angleV, sc.AngleDampening), 0, 0);

        sc.Config.Dolly.localPosition = Vector3.SmoothDamp(sc.Config.Dolly.localPosition, sc.Config.DeadSequenceDolly, ref _dollyV, sc.FollowDampening);
    }

    //----
    private void LookAtThis_StateEnter()
	{
		// Tweens the rig onto sc.TargetedObject over CinematicTransitionTime with the
		// CinematicTransition setting. The state has no update, so the rig stays there until
		// another message arrives.
		Tweener.LerpTransform(sc, sc._transform, sc.TargetedObject, true, sc.Config.CinematicTransitionTime, sc.Config.CinematicTransition, false, false);
	}

    //----
	private void SnapToThis_StateEnter()
	{
		sc._transform.position = sc.TargetedObject.position;
	}

    //----
	private void BackToCharlie_StateEnter()
	{
        // Tweens back to the character, and the timer below switches to sc.LastMode after the same
        // duration, so the follow mode resumes as the tween ends.
        Tweener.LerpTransform(sc, sc._transform, Charlie_SC.instance._transform, true, sc.Config.CinematicTransitionTime, sc.Config.CinematicTransition, false, false);

        Set_Timer_ChangeState(sc.Config.CinematicTransitionTime, sc.LastMode);
    }

    //----
	private void StopView_StateUpdate()
	{
		// Aims at the character lifted by the dolly's local height, as in the custom mode, while
		// the rig itself stays put.
		Quaternion _target = Quaternion.LookRotation((Charlie_SC.instance._transform.position + (Vector3.up * sc.Config.Dolly.localPosition.y) - sc.Config.Dolly.position).normalized, Vector3.up);

        // Fraction 3·deltaTime: at 60 fps each frame turns about 5% of the remaining angle.
        sc.Config.Dolly.rotation = Quaternion.Lerp(sc.Config.Dolly.rotation, _target, 3f * Time.deltaTime);
	}

    //----
    private void StopView_StateExit()
    {
        // Leaving stop returns the rig to the character and clears the dolly's turn; the dolly
        // offset is left as it was.
        sc._transform.position = Charlie_SC.instance._transform.position;
        sc.Config.Dolly.localRotation = Quaternion.identity;
    }

    //----
    private void Pivot_StateEnter()
    {
        // Unlike the custom mode, pivot copies the rotation from the O1 transform as well as its
        // position, and it has no update, so the view stays fixed.
        sc._transform.position = (sc.Params.O1 as Transform).position;
        sc.Config.Dolly.rotation = (sc.Params.O1 as Transform).rotation;
        sc.Config.Dolly.localPosition = Vector3.zero;
    }

    //----
    private void Pivot_StateExit()
    {
        // The dolly's rotation is reset too, as the custom and stop exits do, so the follow modes
        // do not keep the pivot's angle.
        sc.Config.Dolly.localRotation = Quaternion.identity;
        sc.Config.Dolly.localPosition = sc.Config.PlayDolly;
    }
}

/*
 * Holds camera setup and remembers which camera mode to return to. CameraConfig groups the angles,
 * dolly offsets and cinematic transition settings. Camera_SC stores itself as a static instance
 * when it wakes. SaveMode copies the current state into LastMode unless that state is one of four
 * temporary modes.
 */
using System;
using Drakkar;
using UnityEngine;

[Serializable]
public class CameraConfig
{
    public Transform Dolly;
    public AnimationCurve CinematicTransition;
    public float PlayAngle = 23;
    public float PlayAngleVertical = 36;
    public Vector3 PlayDolly = new Vector3(0, 1, -8);
    public Vector3 PlayVerticalDolly = new Vector3(0, 1, -8);

    public float DeadSequenceAngle = 36;
    public float BackwardOffset = 1f;
    public Vector3 DeadSequenceDolly = new Vector3(0, 0, -6);

    public float CinematicTransitionTime = 1;
}

public class Camera_SC : State_Controller_L
{
    public static Camera_SC instance;
    public Camera maincamera;

    public float FollowDampening;
    public float AngleDampening;
    public CAMERA_MODE InitialMode;

    public CameraConfig Config;

    internal Transform TargetedObject;
    internal byte LastMode;

    protected override void SC_Awake()
    {
        // Each Camera_SC that wakes replaces this static reference, so the last one to wake is the
        // one used.
        instance = this;
    }

    public void SaveMode()
    {
        // If the current state is LOOK_AT_THIS, for example, LastMode keeps its earlier value, so
        // a temporary mode is never saved as the one to restore.
        switch ((Camera_SM.STATES) current_state)
        {
            case Camera_SM.STATES.FOLLOW_CHARLIE_CORPSE:
            case Camera_SM.STATES.LOOK_AT_THIS:
            case Camera_SM.STATES.SNAP_TO_THIS:
            case Camera_SM.STATES.NO_CAM_MOVEMENT:
                break;
            default:
                LastMode = current_state;
                break;
        }
    }
}

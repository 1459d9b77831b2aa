/*
 * On trigger entry, hands the child named Camera to Charlie_SC and sends it the CamC message; O1
 * is set first so the message handler can read it.
 */
using UnityEngine;
using Drakkar;

public class CustomCameraTrigger : DrakkarTrigger
{
	private Transform _customCam;

	void Start()
	{
		_customCam = transform.FindChild("Camera");	
	}
	
	public override void TriggerEnter(Collider Coll)
	{	
		Charlie_SC.instance.Params.O1 = _customCam;
		Charlie_SC.instance.Get_Msg("CamC", null);
		
	}
	
	public override void OtherGizmos ()
	{
		Gizmos.DrawIcon(transform.FindChild("Camera").position, "CameraPoint");
	}
}

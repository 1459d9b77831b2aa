using UnityEngine;
using Drakkar;

/// <summary>
/// Sends its camera mode ("Normal", "Vertical", "Backward", "Pivot") to the camera when the hero
/// enters. A pivot's point is a child named "Camera", stored in the params before the message.
/// </summary>
public class CameraModeTrigger : DrakkarTrigger
{
	public string Mode = "Normal";

	public override void TriggerEnter(Collider Coll)
	{
		Transform point = transform.FindChild("Camera");
		if (point) Camera_SC.instance.Params.O1 = point;
		Camera_SC.instance.Get_Msg(Mode, Charlie_SC.instance);
	}
}

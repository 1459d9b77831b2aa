/*
 * Animates a model of a gamepad so that it mirrors a player-one controller: buttons sink in, the
 * d-pad tilts, sticks and triggers rotate, and a light shows whether the controller is connected.
 * Start registers the controller, copies the player-one axis names and key codes from the
 * Moga_ControllerManager found in the scene, and finds the model parts among the direct children
 * by name. Update sets the light, blinking it while no controller is connected. It calls
 * MogaControls only while one is connected, and every frame it eases the arm toward one of two
 * target rotations. Each press move is undone by an equal and opposite release move, so a part is
 * back at rest only when every down event has a matching up event.
 */
using UnityEngine;

public class ExampleScene_MogaPro : MonoBehaviour {

	GameObject aButtonPro;
	GameObject bButtonPro;
	GameObject xButtonPro;
	GameObject yButtonPro;
	GameObject startButton;
	GameObject selectButton;
	GameObject leftNub;
	GameObject rightNub;
	GameObject l1button;
	GameObject r1button;
	GameObject l2button;
	GameObject r2button;
	GameObject dPadBaseX;
	GameObject dPadBaseY;
	GameObject armRotatePoint;
	GameObject armRotateFrom;
	GameObject armPivot;
	GameObject nubStartRot;
	GameObject powerLight;
	GameObject mogaControllerObject;
	
	public Material powerOn;
	public Material powerOff;
	
	Moga_ControllerManager mogaControllerManager;
	
	/// <summary>
	/// Flipped when L1 and R1 go down on the same frame. It chooses which of the two targets the
	/// arm eases toward.
	/// </summary>
	bool moveArmUp = false;
	bool blinkPower = false;
	/// <summary>
	/// Counts frames while no controller is connected. On every 40th such frame the light toggles.
	/// </summary>
	int frameDelay = 0;
	Quaternion startRotation;

	/// <summary>
	/// Stick tilt in degrees, built up across frames and kept within -20 to 20. It is not cleared
	/// when the stick centres, so the next push starts from the old angle.
	/// </summary>
	float Nub1Vertical = 0;
	float Nub1Horizontal = 0;
	float Nub2Vertical = 0;
	float Nub2Horizontal = 0;
	/// <summary>
	/// The trigger angle last applied to the model. Each frame only the difference from this value
	/// is rotated.
	/// </summary>
	float oldR2Value = 0;
	float r2Trigger;
	float oldL2Value = 0;
	float l2Trigger;
	Color greenColour;
	Color blueColour;
	
	/// <summary>
	/// Filled from the manager in Start. These keep their default values if the manager object or
	/// its component is not found.
	/// </summary>
	string controllerHorizontal;
	string controllerVertical;
	string controllerLookHorizontal;
	string controllerLookVertical;
	string controllerL2;
	string controllerR2;
	KeyCode aButtonKeyCode;
	KeyCode bButtonKeyCode;
	KeyCode xButtonKeyCode;
	KeyCode yButtonKeyCode;
	KeyCode l1ButtonKeyCode;
	KeyCode r1ButtonKeyCode;
	KeyCode selectButtonKeyCode;
	KeyCode startButtonKeyCode;
	KeyCode l3ButtonKeyCode;
	KeyCode r3ButtonKeyCode;
	KeyCode l2ButtonKeyCode;
	KeyCode r2ButtonKeyCode;
	KeyCode upButtonKeyCode;
	KeyCode downButtonKeyCode;
	KeyCode leftButtonKeyCode;
	KeyCode rightButtonKeyCode;
	
	// Use this for initialization
	void Start () 
	{
		Moga_Input.RegisterMogaController();
		
		// The manager is found by its object name.
		mogaControllerObject = GameObject.Find("MogaControllerManager");
		if(mogaControllerObject != null)
		{
			mogaControllerManager = mogaControllerObject.GetComponent<Moga_ControllerManager>();
			if(mogaControllerManager != null)
			{
				controllerHorizontal = mogaControllerManager.p1AxisHorizontal;
				controllerVertical = mogaControllerManager.p1AxisVertical;
				controllerLookHorizontal = mogaControllerManager.p1AxisLookHorizontal;
				controllerLookVertical = mogaControllerManager.p1AxisLookVertical;
				controllerL2 = mogaControllerManager.p1AxisL2;
				controllerR2 = mogaControllerManager.p1AxisR2;
				aButtonKeyCode = mogaControllerManager.p1ButtonA;
				bButtonKeyCode = mogaControllerManager.p1ButtonB;
				xButtonKeyCode = mogaControllerManager.p1ButtonX;
				yButtonKeyCode = mogaControllerManager.p1ButtonY;
				l1ButtonKeyCode = mogaControllerManager.p1ButtonL1;
				r1ButtonKeyCode = mogaControllerManager.p1ButtonR1;
				upButtonKeyCode = mogaControllerManager.p1ButtonDPadUp;
				downButtonKeyCode = mogaControllerManager.p1ButtonDPadDown;
				leftButtonKeyCode = mogaControllerManager.p1ButtonDPadLeft;
				rightButtonKeyCode = mogaControllerManager.p1ButtonDPadRight;
				selectButtonKeyCode = mogaControllerManager.p1ButtonSelect;
				startButtonKeyCode = mogaControllerManager.p1ButtonStart;
				l3ButtonKeyCode = mogaControllerManager.p1ButtonL3;
				r3ButtonKeyCode = mogaControllerManager.p1ButtonR3;
				l2ButtonKeyCode = mogaControllerManager.p1ButtonL2;
				r2ButtonKeyCode = mogaControllerManager.p1ButtonR2;
			}
		}
		
		greenColour = new Color(69f,255f,124f,255f);
		blueColour = new Color(8f,103f,253f,255f);
		
		startRotation = transform.rotation;
		
		Transform objTransform = GetComponent<Transform>();
		// Looping over a Transform visits only its direct children. Every part must therefore sit
		// directly under this object, and a name that is not found leaves its field null.
		foreach (Transform grandchildTransform in objTransform)
		{
			if (grandchildTransform.gameObject.name == "A_Pro")
			{
				aButtonPro = grandchildTransform.gameObject;
			}
			
			if (grandchildTransform.gameObject.name == "B_Pro")
			{
				bButtonPro = grandchildTransform.gameObject;
			}
			
			if (grandchildTransform.gameObject.name == "X_Pro")
			{
				xButtonPro = grandchildTransform.gameObject;
			}
			
			if (grandchildTransform.gameObject.name == "Y_Pro")
			{
				yButtonPro = grandchildTransform.gameObject;
			}
			
			if (grandchildTransform.gameObject.name == "Nub_StartRot")
			{
				nubStartRot = grandchildTransform.gameObject;
			}
			
			if (grandchildTransform.gameObject.name == "Left_Stick_Pro")
			{
				leftNub = grandchildTransform.gameObject;
			}
			
			if (grandchildTransform.gameObject.name == "Start_Pro")
			{
				startButton = grandchildTransform.gameObject;
			}
			
			if (grandchildTransform.gameObject.name == "Select_Pro")
			{
				selectButton = grandchildTransform.gameObject;
			}
			
			if (grandchildTransform.gameObject.name == "Right_Stick_Pro")
			{
				rightNub = grandchildTransform.gameObject;
			}
			
			if (grandchildTransform.gameObject.name == "L1_Pro")
			{
				l1button = grandchildTransform.gameObject;
			}
			
			if (grandchildTransform.gameObject.name == "L2_Pro")
			{
				l2button = grandchildTransform.gameObject;
			}
			
			if (grandchildTransform.gameObject.name == "R1_Pro")
			{
				r1button = grandchildTransform.gameObject;
			}
			
			if (grandchildTransform.gameObject.name == "R2_Pro")
			{
				r2button = grandchildTransform.gameObject;
			}
			
			if (grandchildTransform.gameObject.name == "Arm_Pivot")
			{
				armPivot = grandchildTransform.gameObject;
			}
			
			if(grandchildTransform.gameObject.name == "ControllerPowerLight")
			{
				powerLight = grandchildTransform.gameObject;
			}
			
			if(grandchildTransform.gameObject.name == "Arm_RotateFrom")
			{
				armRotateFrom = grandchildTransform.gameObject;
			}
			
			if(grandchildTransform.gameObject.name == "Arm_RotateTo")
			{
				armRotatePoint = grandchildTransform.gameObject;
			}
			
			if(grandchildTransform.gameObject.name == "DPadX")
			{
				dPadBaseX = grandchildTransform.gameObject;
			}
		}
        
		// DPadY is searched for only among DPadX's children, so it inherits DPadX's tilt. A child
		// named DPadX must exist for this line to work.
		Transform objTransformSub = dPadBaseX.GetComponent<Transform>();
		foreach (Transform grandchildTransform in objTransformSub)
		{	
			if(grandchildTransform.gameObject.name == "DPadY")
			{
				dPadBaseY = grandchildTransform.gameObject;
			}
			
		}
    }
	
	// Update is called once per frame
	void Update () {
		// With no ControllerPowerLight child, neither the light nor MogaControls runs, but the arm
		// below still eases.
		if(powerLight != null)
		{
			if(mogaControllerManager.isControllerConnected())
			{
				powerLight.GetComponent<Renderer>().material = powerOn;
				powerLight.GetComponent<Renderer>().enabled = true;
				MogaControls();
			}
			else
			{
				// The powerOff material is set on every disconnected frame. The renderer toggles
				// and the counter resets at 40, so the light shows for 40 frames and hides for 40.
				frameDelay = frameDelay + 1;
				powerLight.GetComponent<Renderer>().material = powerOff;
				if(frameDelay >= 40)
				{
					blinkPowerLight();
					frameDelay = 0;
				}
			}
		}
	
		if(moveArmUp == true)
		{
			// A Lerp factor of deltaTime × 2 covers a fixed share of the remaining angle each
			// frame, about 3.3% at 60 fps. The motion is fast at first and then slows near the
			// target.
			armPivot.transform.rotation = Quaternion.Lerp(armPivot.transform.rotation, armRotatePoint.transform.rotation, Time.deltaTime * 2.0f);
		}
		if(moveArmUp == false)
		{
			armPivot.transform.rotation = Quaternion.Lerp(armPivot.transform.rotation, armRotateFrom.transform.rotation, Time.deltaTime * 2.0f);
		}
        
	}
    
    void MogaControls()
    {     
        // Pressing a face button moves it 0.02 along its local -Z, and releasing it moves it back.
        if (Moga_Input.GetKeyDown(aButtonKeyCode))
        {
            aButtonPro.transform.Translate(0,0,-0.02f);
        }
        if (Moga_Input.GetKeyUp(aButtonKeyCode))
        {
            aButtonPro.transform.Translate(0,0,0.02f);
        }
		if (Moga_Input.GetKeyDown(bButtonKeyCode))
        {
            bButtonPro.transform.Translate(0,0,-0.02f);
        }
        if (Moga_Input.GetKeyUp(bButtonKeyCode))
        {
            bButtonPro.transform.Translate(0,0,0.02f);
        }
		if (Moga_Input.GetKeyDown(xButtonKeyCode))
        {
            xButtonPro.transform.Translate(0,0,-0.02f);
        }
        if (Moga_Input.GetKeyUp(xButtonKeyCode))
        {
            xButtonPro.transform.Translate(0,0,0.02f);
        }
		if (Moga_Input.GetKeyDown(yButtonKeyCode))
        {
            yButtonPro.transform.Translate(0,0,-0.02f);
        }
        if (Moga_Input.GetKeyUp(yButtonKeyCode))
        {
            yButtonPro.transform.Translate(0,0,0.02f);
        }
		if (Moga_Input.GetKeyDown(upButtonKeyCode))
        {
            // Up and down tilt DPadX 7.5 degrees about its local X in opposite directions. Left
            // and right tilt DPadY about its local Z.
            dPadBaseX.transform.Rotate(-7.5f, 0 ,0,Space.Self);
        }
		if (Moga_Input.GetKeyUp(upButtonKeyCode))
        {
            dPadBaseX.transform.Rotate(7.5f, 0 ,0,Space.Self);
        }
		if (Moga_Input.GetKeyDown(downButtonKeyCode))
        {
            dPadBaseX.transform.Rotate(7.5f, 0 ,0,Space.Self);
        }
		if (Moga_Input.GetKeyUp(downButtonKeyCode))
        {
            dPadBaseX.transform.Rotate(-7.5f, 0 ,0,Space.Self);
        }
		if (Moga_Input.GetKeyDown(leftButtonKeyCode))
        {
            dPadBaseY.transform.Rotate(0, 0 ,-7.5f,Space.Self);
        }
		if (Moga_Input.GetKeyUp(leftButtonKeyCode))
        {
            dPadBaseY.transform.Rotate(0, 0 ,7.5f,Space.Self);
        }
		if (Moga_Input.GetKeyDown(rightButtonKeyCode))
        {
            dPadBaseY.transform.Rotate(0, 0 ,7.5f,Space.Self);
        }
		if (Moga_Input.GetKeyUp(rightButtonKeyCode))
        {
            dPadBaseY.transform.Rotate(0, 0 ,-7.5f,Space.Self);
        }
		// Shoulder buttons sink along local Y instead of Z.
		if (Moga_Input.GetKeyDown(l1ButtonKeyCode))
        {
            l1button.transform.Translate(0,-0.02f,0);
        }
        if (Moga_Input.GetKeyUp(l1ButtonKeyCode))
        {
            l1button.transform.Translate(0,0.02f,0);
        }
		if (Moga_Input.GetKeyDown(r1ButtonKeyCode))
        {
            r1button.transform.Translate(0,-0.02f,0);
        }
        if (Moga_Input.GetKeyUp(r1ButtonKeyCode))
        {
            r1button.transform.Translate(0,0.02f,0);
        }
		// Clicking a stick (L3 or R3) pushes the stick model itself in along local Z.
		if (Moga_Input.GetKeyDown(l3ButtonKeyCode))
        {
            leftNub.transform.Translate(0,0,-0.02f);
        }
        if (Moga_Input.GetKeyUp(l3ButtonKeyCode))
        {
            leftNub.transform.Translate(0,0,0.02f);
        }
		if (Moga_Input.GetKeyDown(r3ButtonKeyCode))
        {
            rightNub.transform.Translate(0,0,-0.02f);
        }
        if (Moga_Input.GetKeyUp(r3ButtonKeyCode))
        {
            rightNub.transform.Translate(0,0,0.02f);
        }
		if (Moga_Input.GetKeyDown(selectButtonKeyCode))
        {
            selectButton.transform.Translate(0,0,-0.02f);
        }
        if (Moga_Input.GetKeyUp(selectButtonKeyCode))
        {
            selectButton.transform.Translate(0,0,0.02f);
        }
		if (Moga_Input.GetKeyDown(startButtonKeyCode))
        {
            startButton.transform.Translate(0,0,-0.02f);
        }
        if (Moga_Input.GetKeyUp(startButtonKeyCode))
        {
            startButton.transform.Translate(0,0,0.02f);
        }
		// If both axes read exactly zero, the stick snaps to its rest rotation. Otherwise, axis ×
		// 2.9 is subtracted each frame. For example, holding the axis at 0.5 subtracts 1.45 per
		// frame and reaches the 20-degree limit after 14 frames.
		if(Moga_Input.GetAxis(controllerHorizontal) == 0f && Moga_Input.GetAxis(controllerVertical) == 0f)
		{
			leftNub.transform.rotation = nubStartRot.transform.rotation;
		}
		else
		{
			Nub1Horizontal -= Moga_Input.GetAxis(controllerHorizontal) * 2.9f;
			Nub1Vertical -= Moga_Input.GetAxis(controllerVertical) * 2.9f;
			Nub1Vertical = ClampAngle(Nub1Vertical, -20, 20);
			Nub1Horizontal = ClampAngle(Nub1Horizontal, -20,20);
			// The vertical angle becomes the X rotation and the horizontal angle the Y rotation.
			// Both are applied in the local frame of Nub_StartRot's rotation.
			Quaternion rotation = Quaternion.Euler(Nub1Vertical, Nub1Horizontal, 0);
			leftNub.transform.rotation = nubStartRot.transform.rotation * rotation;
		}
		if(Moga_Input.GetAxis(controllerLookHorizontal) == 0f && Moga_Input.GetAxis(controllerLookVertical) == 0f)
		{
			// Both sticks use nubStartRot as their shared rest rotation.
			rightNub.transform.rotation = nubStartRot.transform.rotation;
		}
		else
		{
			Nub2Horizontal -= Moga_Input.GetAxis(controllerLookHorizontal) * 2.9f;
			Nub2Vertical -= Moga_Input.GetAxis(controllerLookVertical) * 2.9f;
			Nub2Vertical = ClampAngle(Nub2Vertical, -20, 20);
			Nub2Horizontal = ClampAngle(Nub2Horizontal, -20,20);
			Quaternion rotate = Quaternion.Euler(Nub2Vertical, Nub2Horizontal, 0);
			rightNub.transform.rotation = nubStartRot.transform.rotation * rotate;
		}
		// The trigger maps to 0–12.5 degrees, with negative readings clamped to 0. Only the change
		// is rotated, so the model's angle follows the trigger: going from 5 to 8 rotates by -3,
		// and going back to 2 rotates by +6.
		l2Trigger = Moga_Input.GetAxis(controllerL2) * 12.5f;
		l2Trigger = Mathf.Clamp(l2Trigger, 0, 12.5f);
		if(l2Trigger != oldL2Value)
		{
			if(l2Trigger > oldL2Value)
			{
				float newOldL2Value = l2Trigger - oldL2Value;
				l2button.transform.Rotate(-newOldL2Value, 0 ,0,Space.Self);
				oldL2Value = l2Trigger;
			}
			else if(l2Trigger < oldL2Value)
			{
				float oldNewL2Value = oldL2Value - l2Trigger;
				l2button.transform.Rotate(oldNewL2Value, 0 ,0,Space.Self);
				oldL2Value = l2Trigger;
			}
		}
		r2Trigger = Moga_Input.GetAxis(controllerR2) * 12.5f;
		r2Trigger = Mathf.Clamp(r2Trigger, 0, 12.5f);
		if(r2Trigger != oldR2Value)
		{
			if(r2Trigger > oldR2Value)
			{
				float newOldR2Value = r2Trigger - oldR2Value;
				r2button.transform.Rotate(-newOldR2Value, 0 ,0,Space.Self);
				oldR2Value = r2Trigger;
			}
			else if(r2Trigger < oldR2Value)
			{
				float oldNewR2Value = oldR2Value - r2Trigger;
				r2button.transform.Rotate(oldNewR2Value, 0 ,0,Space.Self);
				oldR2Value = r2Trigger;
			}
		}
		// GetKeyDown is true only on the frame a key goes down. A and B must therefore go down
		// together for this to zero the attached Rigidbody's velocities.
		if(Moga_Input.GetKeyDown(aButtonKeyCode) && Moga_Input.GetKeyDown(bButtonKeyCode))
		{
			rigidbody.angularVelocity = Vector3.zero;
			rigidbody.velocity = Vector3.zero;
		}
		if(Moga_Input.GetKeyDown(l1ButtonKeyCode) && Moga_Input.GetKeyDown(r1ButtonKeyCode))
		{
			if(moveArmUp == true)
			{
				moveArmUp = false;
			}
			else
			{
				moveArmUp = true;
			}	
		}
    }
	
	/// <summary>
	/// Shifts the angle by one turn only if it lies beyond ±360, then clamps it. For example, 370
	/// becomes 10 and stays 10 with a -20..20 range, while 100 clamps to 20.
	/// </summary>
	public static float ClampAngle(float angle, float min, float max)
	{
		if (angle < -360F)
			angle += 360F;
		if (angle > 360F)
			angle -= 360F;
		return Mathf.Clamp(angle, min, max);
	}
	
	/// <summary>
	/// Flips the stored visibility on each call, so two calls bring the light back to its earlier
	/// state.
	/// </summary>
	public void blinkPowerLight()
	{
		blinkPower = !blinkPower;
		powerLight.GetComponent<Renderer>().enabled = blinkPower;
	}
}

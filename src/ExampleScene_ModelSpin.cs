/*
 * Spins this object in world space when a single finger drags across it, and lets the spin carry
 * on after release while it fades. Each frame Update calls runTouches, which reads the touch only
 * while a ray from the pointer hits this object's own collider, and then applies and damps the
 * current speed. A touch that stays still for two frames, or that ends after being still, stops
 * the spin.
 */
using UnityEngine;

public class ExampleScene_ModelSpin : MonoBehaviour {

	Vector2 lastTouchPos;
	int staticTouchCount = 0;
	float rotationSpeedX;
	float rotationSpeedY;
	bool touchSpinActive = false;
	public float rotationRate = 0.2f;
	/// <summary>
	/// Both speeds are multiplied by this on every active frame. For example, a speed of 2 falls
	/// below the stop threshold (|speed| under about 0.224) after about 43 frames.
	/// </summary>
	float rotationDampening = 0.95f;
	int counter = 0;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		runTouches();
	}
	
	void runTouches() {
		// The hit test uses Input.mousePosition, not the touch position. New speeds are read only
		// while the ray hits this collider and exactly one finger is down.
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hitInfo;
		if(Physics.Raycast(ray,out hitInfo) &&
			hitInfo.collider == gameObject.collider &&
			Input.touchCount == 1 )
		{
			Touch touch = Input.touches[0]; 				//look only at single touch
			
			touchSpinActive = true;
			
			if(touch.phase == TouchPhase.Moved) {
				staticTouchCount = 0;
				// Speed is the pixel change since the last stored position, times rotationRate.
				// For example, a 10-pixel horizontal drag at 0.2 gives 2 degrees per frame.
				rotationSpeedX = (touch.position.x - lastTouchPos.x)*rotationRate;
				rotationSpeedY = (touch.position.y - lastTouchPos.y)*rotationRate;
				
				lastTouchPos.x = touch.position.x;
				lastTouchPos.y = touch.position.y;
				
			} else if (touch.phase == TouchPhase.Began) {			//reset drag when they touch screen
				lastTouchPos.x = touch.position.x;
				lastTouchPos.y = touch.position.y;	
				
			} else if (touch.phase == TouchPhase.Stationary) {
				staticTouchCount ++;

                // One still frame is allowed. A second one before any movement ends the spin.
                if (staticTouchCount > 1) {					
					touchSpinActive = false;					//if they static hold stop spin					
				}
				
			} else if(touch.phase == TouchPhase.Ended) {
				if(staticTouchCount > 0) {						//if touch ends after a static hold, stop spin
					staticTouchCount = 0;
					touchSpinActive = false;
				}
			}
			
			
		}
		
		
		if(touchSpinActive) {
			// A vertical drag turns the object about world X, and a horizontal drag turns it about
			// world Y. This keeps running after the finger lifts, until damping pushes both speeds
			// below the threshold.
			transform.Rotate(-rotationSpeedY, rotationSpeedX, 0.0f, Space.World);
			rotationSpeedX = rotationSpeedX * rotationDampening;
			rotationSpeedY = rotationSpeedY * rotationDampening;
			
			if(rotationSpeedX*rotationSpeedX < 0.05 &&
			    rotationSpeedY*rotationSpeedY < 0.05) {
				touchSpinActive = false;							//if they move slowly, stop the spin.
			}
		}

	}
	
	void runMouse() {	
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hitInfo;
		
		if(Physics.Raycast(ray,out hitInfo) &&
			hitInfo.collider == gameObject.collider &&
			Input.GetMouseButton(0)) {
				
				Debug.Log("HIT" + counter);
				counter ++;

				transform.Rotate (Input.GetAxis("Mouse X")*500*Time.deltaTime, Input.GetAxis("Mouse Y")*500*Time.deltaTime, 0, Space.Self);
		}
		
	}
}

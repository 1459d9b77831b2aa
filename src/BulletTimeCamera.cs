/*
 * On each enable, plays one of three camera clips from its start and, when Camera_SC.instance
 * exists, copies the main camera's background colour and far clip plane to localCamera.
 */
using UnityEngine;
using Drakkar;

public class BulletTimeCamera : MonoBehaviour 
{
	public Camera localCamera;
	
	private Animation _animation;
	private string chosen;
	
	private string[] anims = new string[] {"BulletT1", "BulletT2", "BulletT3"};
	
	void Awake()
	{
		_animation = animation;
	} 
	
	void OnEnable()
	{
		// The integer Random.Range excludes 3, so the index is 0 to 2.
		chosen = anims[Random.Range(0, 3)];
		_animation[chosen].time = 0;
		_animation.Play(chosen);
		
		if(Camera_SC.instance)
		{
			localCamera.backgroundColor = Camera_SC.instance.maincamera.backgroundColor;
			localCamera.farClipPlane = Camera_SC.instance.maincamera.farClipPlane;
		}
	}
}

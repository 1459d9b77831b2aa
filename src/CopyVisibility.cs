/*
 * Each LateUpdate, makes this object's renderer enabled exactly when Source is.
 */
using UnityEngine;

public class CopyVisibility : MonoBehaviour {
	
	public Renderer Source;
	
	private Renderer myself;
	
	void Awake()
	{
		myself = renderer;
	}
	
	void LateUpdate()
	{
		myself.enabled = Source.enabled;	
	}
}

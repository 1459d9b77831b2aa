/*
 * Fades a halo quad by camera distance while its renderer is visible, and only in high quality.
 * Between MinRange and MaxRange the halo fades in; beyond MaxRange it fades out between ClipFade
 * and ClipRange; closer than MinRange the quad is rebuilt at scale zero until the camera backs
 * off.
 */
using UnityEngine;
using Drakkar;

[RequireComponent (typeof(QuadMapper))]
public class DrawHalo : MonoBehaviour
{
	public float MinRange;
	public float MaxRange;
	
	public float ClipRange;
	public float ClipFade;
	
	public Transform Pivot;
	
	
	private bool calculate;
	
	private Transform _transform;
	private Color quadColor;
	private QuadMapper quad;
	
	private float cameraDistance;
	private Transform cameraTransform;
	
	private float haloFade;
	private float haloScale;
	
	private bool haloVisible = true;
	
	void OnBecameVisible()
	{
		calculate = true;
	}
	
	void OnBecameInvisible()
	{
		calculate = false;
	}
	
	void Start()
	{
		if(!Player.SaveGame.HighQuality)
		{	gameObject.SetActive(false);
			return;
		}
			
		// These overwrite any Inspector values for the far fade band.
		ClipRange = 19.9f;
		ClipFade = 17;
		
		_transform = transform;
		if(Camera_SC.instance)
			cameraTransform = Camera_SC.instance.maincamera.transform;
		else
		{
			enabled = false;		
			return;
		}
		
		quad = GetComponent<QuadMapper>();
		haloScale = quad.scale;
		quadColor = quad.col;
	}
	
	void LateUpdate()
	{
		if (!calculate)
			return;
		
		
		cameraDistance = Vector3.Distance(_transform.position, cameraTransform.position);
		if(haloVisible)
		{
			if(cameraDistance < MinRange)
			{
				quad.RebuildQuad(0, 1);
				haloVisible = false;
			}
			
			// Example: MinRange 2, MaxRange 10 and distance 6 give a fade of 0.5; distance 18.45
			// gives 1 - InverseLerp(17, 19.9, 18.45) = 0.5.
			if(cameraDistance > MaxRange)
				haloFade = 1.0f - Mathf.InverseLerp(ClipFade, ClipRange, cameraDistance);
			else
				haloFade = Mathf.InverseLerp(MinRange, MaxRange, cameraDistance);
			
			quad.SetColor(quadColor * Game_SC.sIll_Pulse * haloFade);
			
			Pivot.rotation = Quaternion.LookRotation(Pivot.position - cameraTransform.position);
		}
		else
		{
			if(cameraDistance >= MinRange)
			{
				quad.RebuildQuad(haloScale, 1);
				haloVisible = true;
			}
		}		
	}
}

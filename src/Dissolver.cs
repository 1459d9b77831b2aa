/*
 * Runs a timed dissolve on enable: it resets the material, rigidbody and particles, then schedules
 * particle playback, a spread fade, a collider layer switch with a balance fade, and finally its
 * own deactivation. With the defaults, particles start at 0.6 s, the spread fade runs from 1.0 s
 * for 0.3 s, the balance fade then runs for 1.5 s, and the object deactivates at 3.0 s.
 */
using UnityEngine;
using Drakkar;

public class Dissolver : MonoBehaviour 
{
	public Renderer meshRenderer;
	public Renderer LeftEye;
	public Renderer RightEye;
	public ParticleSystem particle;
	public float TimeToFade = 1.0f;
	public float FadeLength = 1.5f;
	public ShadowBlob Shadow;
	public GameObject[] Colliders;
	
	private Material _material;
	private GameObject _gameObject;
	
	private int DynLayer, DynToStaticLayer;

	private Rigidbody _rigidbody;
	
	void Awake()
	{
		_gameObject = gameObject;
		_rigidbody = rigidbody;
		_material = meshRenderer.material;
		
		// The eyes share the body's material instance, so the fade parameters set on it apply to
		// them too.
		if(LeftEye && RightEye)
		{	LeftEye.sharedMaterial = _material;		
			RightEye.sharedMaterial = _material;		}
		
		DynLayer = LayerMask.NameToLayer("Dynamics");
		DynToStaticLayer = LayerMask.NameToLayer("DynamicToStatic");
	}

	void OnEnable()
	{
		_material.SetFloat("_Balance", 0);	
		_material.SetFloat("_Spread", 0);	
		_rigidbody.isKinematic = false;
		_rigidbody.velocity = Vector3.zero;
		_rigidbody.angularVelocity = Vector3.zero;
		_rigidbody.useGravity = true;
		
		particle.Stop();
		particle.Clear();
		
		Tweener.DelayCall(this, (t)=>{particle.Play ();}, TimeToFade - 0.4f);
		Tweener.DelayCall(this, (t)=>{
			Tweener.LerpCall(this, FadeSpread, (x)=>
			{
				TurnColliders(DynToStaticLayer);
				Tweener.LerpCall(this, FadeBalance, null, FadeLength, null);
			}, 0.3f, null);
		
			}, TimeToFade);
		Tweener.DelayCall(this, (t)=>{_gameObject.SetActive(false);}, TimeToFade + FadeLength + 0.5f);
		
		Shadow.ColorOffset = 0;
		TurnColliders(DynLayer);
	}
	
	void OnDisable()
	{
		StopAllCoroutines();
	}
	
	private void FadeSpread(float t)
	{
		// At t = 1 the shadow offset reaches 1.5 and _Spread reaches 0.2.
		Shadow.ColorOffset = t * 1.5f;
		_material.SetFloat("_Spread", t * 0.2f);
	}
	
	private void FadeBalance(float t)
	{
		_material.SetFloat("_Balance", t);
	}
	
	private void TurnColliders(int layer)
	{
		foreach(var c in Colliders)
		{
			if(c)
			{	c.layer = layer;}
		}
	}
}

/*
 * Flies a projectile along its forward axis at Speed, optionally steering at Target, and explodes
 * it on timeout, when the target object goes inactive, or on touching an object in one of the
 * listed layers. Exploding deactivates the bullet rather than destroying it, and OnEnable resets
 * its lifetime and trail so it can be enabled again.
 */
using UnityEngine;
using Drakkar;

public class Bullet : MonoBehaviour
{
	
	public float Speed;
	
	public GameObject Wielder;
	public Transform Target;
	[SubSpawnable(0)]
	public GameObject Explosion;
	
	public float MaxTime = 1.5f;
	
	internal GameObject target;
	
	private Transform _transform;
	private Rigidbody _rigidbody;
	private GameObject _gameObject;
	private TrailRenderer _trail;
	private GameObject go; //collision go
	private float TrailTime;
	private float life;

	void Awake()
	{
		_gameObject = gameObject;
		_rigidbody = rigidbody;
		_transform = transform;
		_trail = GetComponent<TrailRenderer>();
		
		if(_trail)
		{	TrailTime = _trail.time;}
	}
	
	void OnEnable()
	{	life = 0;
		if(_trail)
		{	_trail.time = TrailTime;}
	}
	
	/// <summary>
	/// Zeroing the trail time clears the trail; OnEnable restores the value cached in Awake.
	/// </summary>
	void OnDisable()
	{
		if(_trail)
		{	_trail.time = 0;}
	}

	//Apply movement to the bullet waiting for out of range
	void FixedUpdate()
	{	
		//Heat Seeking
		if(Target)
		{
			_transform.LookAt(Target, Vector3.up);	
			if(!target.activeInHierarchy)
				Explode();
		}
		
		_rigidbody.velocity = _transform.forward * Speed; 
		
		// Lifetime counts physics steps: with MaxTime 1.5 and a 0.02 s step, the bullet explodes
		// on the 75th step.
		life += Time.fixedDeltaTime;
		if(life >= MaxTime)
		{
			Explode ();	
		}
		
		
	}
	
	void OnTriggerEnter(Collider coll)
	{
		go = coll.gameObject;
		
		//ignore Wielder
		 if(Wielder != null && go == Wielder)
			return;
		
		switch (go.layer)
		{
			case 10:
			case 11:
			case 8:
			case 9:
			case 15:
			case 18:
			case 19:
			case 26:
				Explode ();
				break;
		}
	}
	
	public void Explode()
	{
		D_MainSpawner.SubSpawner[0].Spawn(Explosion, _transform);
		_gameObject.SetActive(false);
	}
}

/*
 * Drives a beam drawn by a LineRenderer: SetLength stretches the line and its trigger box,
 * LateUpdate scrolls and tiles the beam texture, and each collider with a State_Controller staying
 * in the box is hit with damage, which must be assigned first.
 */
using UnityEngine;
using Drakkar;

public class EnergyBeamHandler : MonoBehaviour {
	
	public float Speed = 15.0f;
	public float UVStretch = 3.0f;
	public GameObject flare;
	
	internal Damage damage;
	internal Transform flareTransform;
	internal LineRenderer _lineRenderer;
	internal Transform _transform;
	
	private Renderer flareRenderer;
	private BoxCollider coll;
	private GameObject _gameObject;

	private Vector2 frame;
	private Vector2 scale;
	
	private float currTime;
	private float length;
	
	private Vector3 v3;

	void Awake()
	{
		_gameObject = gameObject;
		
		_transform = transform;
		
		flareRenderer = flare.renderer;
		flareTransform = flare.transform;
		
		coll = GetComponent<BoxCollider>();
		
		scale = Vector2.one;
		scale.y = 0.25f;
		
		_lineRenderer = GetComponent<LineRenderer>();
	}

	void LateUpdate()
	{
		flareRenderer.enabled = Player.SaveGame.HighQuality;

		// Every Speed seconds the offset steps a quarter of the texture height, cycling through
		// four rows; the y scale of 0.25 shows one row at a time.
		if(currTime >= Speed)
		{	currTime = 0;
			frame.y = (frame.y + 0.25f) % 1.0f;}
		currTime += Time.deltaTime;
		
		_lineRenderer.material.SetTextureOffset("_MainTex", frame);
		
		// The texture repeats once per UVStretch units, so length 9 with UVStretch 3 gives three
		// repeats.
		scale.x = length / UVStretch;
		_lineRenderer.material.SetTextureScale("_MainTex", scale);

	}
	
	public void SetLength(float len)
	{
		_lineRenderer.SetPosition(1, Vector3.forward * len);
		length = len;
		
		v3 = coll.center;
		v3.z = len * 0.5f;
		coll.center = v3;
		
		v3 = coll.size;
		// The box is centred at half the length and made 0.5 longer, so along z it spans from
		// -0.25 to len + 0.25.
		v3.z = len + 0.5f;
		coll.size = v3;
	}

	public void ShutDown()
	{
		_gameObject.SetActive(false);
	}
	
	void OnTriggerStay(Collider coll)
	{
		State_Controller sc = coll.GetComponent<State_Controller>();
		
		if(sc)
		{
			damage.SendHit(sc, Charlie_SC.instance, _transform);
		}
	}

}

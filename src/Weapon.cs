/*
 * Turns a weapon collider's trigger contacts into hits. Awake stores layer bit masks in static
 * fields that all weapons share, and it sets up the audio player. OnEnable and SetWielder choose
 * which layers this weapon reacts to, based on the wielder's controller type. TurnOnOff switches
 * the collider and trail on for a swing. OnTriggerEnter then plays a sound and sends damage when
 * the touched object's layer is in the mask.
 */
using UnityEngine;
using Drakkar;

public class Weapon : MonoBehaviour {
	public static int playerLayer;
	public static int puppetsLayer;
	public static int destroyableLayer;
	public static int dynamicsLayer;
	public static int floorLayer;
	public static int hazardLayer;
	public static int pushableLayer;
	public static int bossPartLayer;

	public GameObject Wielder;
	public Damage damage;
	public SoundFX[] HitSound;
	public SoundFX[] HissSound;
	[Spawnable]
	public GameObject Impact;
	public Trail_Generator Trail;
	public bool ActiveAtStart;

	internal GameObject lastGameObjectHit;
	internal Transform _transform;
	internal GameObject _gameObject;
	internal bool Active;

    public float Speed = 1.0f;

	Collider weaponCollider;
	State_Controller Controller;
    State_Controller hit_sc;
	bool isStateController = true;
	int responseToLayer;
	AudioManager Audio;
	bool isPuppetWielder = false;
	
	// Use this for initialization
	void Awake () {
		_gameObject = gameObject;
		_transform = transform;
        weaponCollider = collider;
		// Each mask is 1 shifted left by the layer index, so masks can be ORed and tested with
		// AND. For example, layer 9 gives 512.
		puppetsLayer = 1 << LayerMask.NameToLayer("Puppets");
		playerLayer = 1 << LayerMask.NameToLayer("Player");
		destroyableLayer = 1 << LayerMask.NameToLayer("Destroyable");
		dynamicsLayer = 1 << LayerMask.NameToLayer("Dynamics");
		floorLayer = 1 << LayerMask.NameToLayer("Floor");
		hazardLayer = 1 << LayerMask.NameToLayer("Hazards");
		pushableLayer = 1 << LayerMask.NameToLayer("Pushable");
		bossPartLayer = 1 << LayerMask.NameToLayer("BossPart");

		if(HitSound != null)
		{
			Audio = new AudioManager(_gameObject,1);
		}
	}

	void OnEnable () {
        weaponCollider.enabled = ActiveAtStart;		

		if(Wielder)
		{			
			Controller = Wielder.GetComponent<Charlie_SC>();
		}

		// isStateController is set to true again before the choice below, and only the
		// no-controller branch clears it.
		isStateController = true;

        if (Controller != null)
        {            
            // A Charlie_SC wielder hits puppets, destroyables and boss parts. A Puppet_SC wielder
            // hits the player and destroyables. Any other wielder hits the player, puppets and
            // destroyables.
            responseToLayer = puppetsLayer | destroyableLayer | bossPartLayer;
        }
        else
        {			
			if(Wielder)
			{
				Controller = Wielder.GetComponent<Puppet_SC>();
			}
			
            if(Controller != null)
            {
				isPuppetWielder = true;
                responseToLayer = playerLayer | destroyableLayer;
            }
            else
            {                
                responseToLayer = playerLayer | puppetsLayer | destroyableLayer;				
				isStateController = false;
            }
        }

		Active = true;
	}
	
	public void SetWielder(GameObject wielder) {
		
		Wielder = wielder;
		Controller = Wielder.GetComponent<Charlie_SC>();
		
		if(Controller != null) {
			responseToLayer = puppetsLayer | destroyableLayer | bossPartLayer;
		} else {			
			if(Wielder) {
				Controller = Wielder.GetComponent<Puppet_SC>();
			}
			
			if(Controller != null) {
				isPuppetWielder = true;
				responseToLayer = playerLayer | destroyableLayer;
			} else {                
				responseToLayer = playerLayer | puppetsLayer | destroyableLayer | bossPartLayer;				
				isStateController = false;
			}
		}
		
	}

	public void Show(bool b) {
        _gameObject.SetActive(b);

		if(Trail)
			Trail.Stop();

		Active = b;
        
		if(b)
			SetWielder(Charlie_SC.instance._gameObject);
	}

	public void TurnOnOff(bool b) {
		// Forgetting the last target at each toggle means every swing starts fresh.
		lastGameObjectHit = null;
        weaponCollider.enabled = b;

        if (Trail)
        {
            if (b)
            {
                Audio.PlayRandomSound(HissSound);
                Trail.Start();
            }
            else
            {
                Trail.Stop();
            }
        }
	}

	void OnTriggerEnter(Collider c) 
	{
        lastGameObjectHit = c.gameObject;

        // Tests the touched object's layer bit against the mask. For example, layer 9 yields 512,
        // which is nonzero only if that layer was included.
        if((1 << lastGameObjectHit.layer & responseToLayer) != 0) {
			// A frozen puppet wielder's weapon deals no hit.
			if(isPuppetWielder && (Controller as Puppet_SC).frozen)
				return;
			
			if(HitSound != null) {
				Audio.PlayRandomSound(HitSound);
			}
			
			damage.SendHit(
				lastGameObjectHit.GetComponent<State_Controller>(),
				Controller,
				isStateController ? Controller._transform : _transform
			);
		}		
	}
	
	void OnDrawGizmos() {
	}
}

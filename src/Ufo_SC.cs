/*
 * Holds the settings and runtime state of a UFO boss, and implements its bouncing energy beam and
 * its answers to the player's global commands. Shoot spawns the first beam segment under
 * ShootSpot. ShootUpdate then raycasts up to three times per call, reflecting off surfaces and
 * spawning, moving or shutting down the later segments and an end effect, and TurnOffRay tears the
 * chain down. The Rays and Lines arrays are the state these three methods share. The command
 * handlers act only while the boss is alive and report through Player.CommandResponses.
 */
using UnityEngine;
using Drakkar;

public class Ufo_SC : State_Controller
   
{
	public const float LANDING_TIME = 2.5f;
	
	public static Ufo_SC instance;
	
    public float MovementSpeed = 2.0f;
    public int SpawnPerWave = 2;
    
    public float AimSpeed = 0.5f;
    
    public float IdleTime = 2.0f;
    public float AttackTime = 5.0f;
    public int AttackCycles = 2;
	
	public bool Awake;
	
	public bool IsTheLastBoss;
	
    public AnimationCurve IntroMovement;
    public AnimationCurve OutroMovement;
    
    public PuppetProperties Properties;
    
    public GameObject[] Legs;
    public Transform[] LegsDamage;
	public ParticleSystem[] LegsParticles;
	
	public BossPart_SC[] LegsController;
	
    public Rotator rotator;
    
    public Transform[] Portelli;
    
    public Transform[] SpawnPoints;
    
    public int[] Spawnables;
    
    [Spawnable] public GameObject SpawnFX;
    
    public GameObject Shield;
    public Material ShieldMaterial;
    
    public DrakkarNav Navigator;
    
    internal DrakkarNav _drakkarNav;
    
    public ShadowBlob Shadow;
    
    
    
    public Transform ShootSpot;
    public Damage damage;
    
    [Spawnable] public GameObject EnergyRay;
    [Spawnable] public GameObject EnergyEnd;
    
	/// <summary>
	/// There are four ray slots but only three lines. Rays[0] to Rays[2] are beam segments whose
	/// EnergyBeamHandler sits at the same index in Lines, and Rays[3] is the EnergyEnd effect,
	/// which has no line.
	/// </summary>
	GameObject[] Rays = new GameObject[4];
	EnergyBeamHandler[] Lines = new EnergyBeamHandler[3];
	
	/// <summary>
	/// Reused on every ShootUpdate call, one field per bounce.
	/// </summary>
	RaycastHit hit;
	RaycastHit hit2;
	RaycastHit hit3;
	
	Vector3 v3;
	
    
    public QuadMapper Glow;
    public Color GlowColor;
    
    
    [Spawnable] public GameObject LegExplosion;
    
    public SoundFX UfoSound;
    public SoundFX LegExplosionSound;
    public SoundFX ExplosionSound;
    public SoundFX HitSound;
    public SoundFX LeaveSound;
    public SoundFX PreAttackSound;
    
    
#region AI
    
    /// <summary>
    /// Kept squared so CanAttackPlayer can compare it with sqrMagnitude without a square root. For
    /// a range of 6 units it holds 36.
    /// </summary>
    internal float distanceToAttackSquared;
    
    internal Transform NavigatorTransform;
    
    
    /// <summary>
    /// Once this reaches 3, AirStrikeCommand aims at the hull instead of the legs.
    /// </summary>
    internal int DestroyedLegs;
    
    internal bool frozen;
   
    internal float whiteFlashTime;
    
    internal bool canBeHit;
    
    /// <summary>
    /// Used as the layer mask for every beam raycast in ShootUpdate.
    /// </summary>
    internal int EnergyLayers;

    internal float currentIdleTime;
    internal float lastShootDir;
    
    internal int AttackNum;

    internal int spawned;
    internal int spawnWaves;
    internal int alivePuppets;
    
#endregion
    
    
    public bool CanAttackPlayer()
    {
        // All three conditions must hold: the player is alive, within range, and currentIdleTime
        // has reached IdleTime. For example, with IdleTime 2.0 and 1.5 seconds idle, the result is
        // false.
        return (!Charlie_SC.instance.Properties.IsDead() &&
		(Charlie_SC.instance._transform.position - _transform.position).sqrMagnitude <= distanceToAttackSquared &&
        currentIdleTime >= IdleTime);
    }
    
    
    internal void Shoot()
    {
        Rays[0] = D_MainSpawner.spawn(EnergyRay, ShootSpot);

        // The spawner's tr is used, here and elsewhere, as the transform of the object just
        // spawned. Parenting it to ShootSpot makes the first segment follow the emitter.
        D_MainSpawner.instance.tr.parent = ShootSpot;
		
		Lines[0] = Rays[0].GetComponent<EnergyBeamHandler>();
		Lines[0].damage = damage;
		// The first segment starts at the emitter, so its flare stays off; bounce segments turn
		// theirs on.
		Lines[0].flare.SetActive(false);
    }

    internal float rotatorAngle;
    
	internal void ShootUpdate()
	{		

		// Each hop casts 50 units. On a miss, that segment is drawn 50 units long, fading from
		// white to clear, and every piece after it is removed.
		if (Physics.Raycast(ShootSpot.position, ShootSpot.forward, out hit, 50f, EnergyLayers))
		{			
			Lines[0].SetLength(hit.distance);
			Lines[0]._lineRenderer.SetColors(Color.white, Color.white);
			
			// The reflected direction becomes the heading of the next segment, which starts at the
			// hit point.
			v3 = Vector3.Reflect(ShootSpot.forward, hit.normal);
			
			// A segment is spawned the first time it is needed and afterwards only moved, so a
			// steady beam does not spawn new objects on each call.
			if (!Rays[1])
			{
				Rays[1] = D_MainSpawner.spawn(EnergyRay);
				
				D_MainSpawner.instance.tr.position = hit.point;
				D_MainSpawner.instance.tr.rotation = Quaternion.LookRotation(v3, Vector3.up);
				
				Lines[1] = Rays[1].GetComponent<EnergyBeamHandler>();
				Lines[1].damage = damage;
				
				Lines[1].flare.SetActive(true);
			}
			else
			{
				Lines[1]._transform.position = hit.point;
				Lines[1]._transform.rotation = Quaternion.LookRotation(v3, Vector3.up);
			}
			
			// The flare faces the surface it bounced from, taken from the hit normal.
			Lines[1].flareTransform.rotation = Quaternion.LookRotation(Vector3.up, -hit.normal);
			
			// 2nd raycast
			if (Physics.Raycast(hit.point, v3, out hit2, 50f, EnergyLayers))
			{		
				Lines[1]._lineRenderer.SetColors(Color.white, Color.white);
				
				Lines[1].SetLength(hit2.distance);
				v3 = Vector3.Reflect(v3, hit2.normal);
				
				if (!Rays[2])
				{
					Rays[2] = D_MainSpawner.spawn(EnergyRay);
				
					D_MainSpawner.instance.tr.position = hit2.point;
					D_MainSpawner.instance.tr.rotation = Quaternion.LookRotation(v3, Vector3.up);
					
					Lines[2] = Rays[2].GetComponent<EnergyBeamHandler>();
					Lines[2].damage = damage;
					
					Lines[2].flare.SetActive(true);
				}
				else
				{
					Lines[2]._transform.position = hit2.point;
					Lines[2]._transform.rotation = Quaternion.LookRotation(v3, Vector3.up);
				}
				
				Lines[2].flareTransform.rotation = Quaternion.LookRotation(Vector3.up, -hit2.normal);
				
				// 3rd raycast
				if (Physics.Raycast(hit2.point, v3, out hit3, 50f, EnergyLayers))
				{	
					Lines[2]._lineRenderer.SetColors(Color.white, Color.white);
					
					if (!Rays[3])
					{
						Rays[3] = D_MainSpawner.spawn(EnergyEnd);
						D_MainSpawner.instance.tr.position = hit3.point;
					}
					else
					{
						Rays[3].transform.position = hit3.point;
					}
					
					Lines[2].SetLength(hit3.distance);
				}
					else 
				{
					Lines[2]._lineRenderer.SetColors(Color.white, Color.clear);
					Lines[2].SetLength(50f);
					
					if (Rays[3])
					{
						Rays[3].SetActive(false);
						Rays[3] = null;
					}
				}
					
			}
			else
				{
					// The second cast missed, so the end effect and the third segment go, and the
					// second segment runs its full 50 units.
					if (Rays[3])
					{
						Rays[3].SetActive(false);
						Rays[3] = null;
					}
					
					Lines[1]._lineRenderer.SetColors(Color.white, Color.clear);
					Lines[1].SetLength(50f);
					
					if (Rays[2])
					{
						Lines[2].ShutDown();
						Lines[2] = null;
						
						Rays[2] = null;
					}
				}
		}
			else
			{
				// The first cast missed, so every later piece is removed, since none of them has a
				// start point.
				Lines[0].SetLength(50f);
				Lines[0]._lineRenderer.SetColors(Color.white, Color.clear);
				
				if (Rays[1])
				{
					Lines[1].ShutDown();
					Lines[1] = null;
					
					Rays[1] = null;
				}
				if (Rays[2])
				{
					Lines[2].ShutDown();
					Lines[2] = null;
					
					Rays[2] = null;
				}
				if (Rays[3])
				{
					Rays[3].SetActive(false);
					Rays[3] = null;
				}
			}
	}
	
	internal void TurnOffRay()
	{
		// Later pieces are checked only inside the Rays[1] block. ShootUpdate never keeps Rays[2]
		// or Rays[3] without Rays[1], so the nesting covers them. Lines[0] is left set, and the
		// next Shoot overwrites it.
		if (Rays[0])
		{
			Rays[0].SetActive(false);
			Rays[0] = null;
			
			if (Rays[1])
			{
				Lines[1].ShutDown();
				Rays[1] = null;
				Lines[1] = null;
				
				if (Rays[2])
				{
					Lines[2].ShutDown();
					Rays[2] = null;
					Lines[2] = null;
				}
				
				if (Rays[3])
				{
					Rays[3].SetActive(false);
					Rays[3] = null;
				}
			}
		}
	}
	
    
    #region Commands Information
	// The commands subscribed at first boot are static: a boss unloaded with its scene must leave
	// them, or a later freeze, count or air strike would reach it.
	void OnDestroy()
	{
		Player.FreezeCommand -= FreezeCommand;
		Player.CountTargetables -= CountTargetables;
		Player.AirStrikeCommand -= AirStrikeCommand;
	}

	public void FreezeCommand()
	{
		if (!Properties.IsDead())
		{
			// Freezing goes through the boss's own message handling, with the player as sender.
			Get_Msg("Frozen", Charlie_SC.instance);
		}
	}

    public void CountTargetables()
    {
        if (!Properties.IsDead())
        {
            // Each live responder adds one, so the caller can count how many targets answered.
            Player.CommandResponses++;
        }
    }
    
    public void AirStrikeCommand()
    {
        if (!Properties.IsDead())
        {
			// With three or more legs destroyed, one strike aims at the hull, starting 8 up and 10
			// back from the player. Otherwise there is one strike per leg with energy left,
			// starting 6 up and 10 to the left, back or right according to the leg's part.
			// Example: two live legs give two strikes and add 2 to CommandResponses.
			if (DestroyedLegs >= 3)
			{
				if (D_MainSpawner.spawn(Game_SC.instance.AirStrikePrefab))
				{
					Bullet b = D_MainSpawner.instance.tr.GetComponent<Bullet>();
					b.Target = _transform;
					b.target = _gameObject;
					b.Wielder = Charlie_SC.instance._gameObject;
					
					D_MainSpawner.instance.tr.position = 
						Charlie_SC.instance._transform.position + 
						Vector3.up*8 +
						Vector3.back*10;
				}
				// The count rises even when the spawn returns nothing, so it counts targets rather
				// than strikes actually launched.
				Player.CommandResponses++;
			} else {
					foreach (BossPart_SC leg in LegsController)
					{
						
						if (leg.Properties.CurrentEnergy > 0)
						{
							if (D_MainSpawner.spawn(Game_SC.instance.AirStrikePrefab))
							{
								Bullet b = D_MainSpawner.instance.tr.GetComponent<Bullet>();
								b.Target = leg._transform;
								b.target = leg._gameObject;
								b.Wielder = Charlie_SC.instance._gameObject;
								
								switch (leg.BossPart)
								{
									case (byte)BossPart_SC.UFO_PARTS.L_LEG:
										D_MainSpawner.instance.tr.position = 
											Charlie_SC.instance._transform.position + 
											(Vector3.up*6) +
											(Vector3.left*10);
									break;
									
									case (byte)BossPart_SC.UFO_PARTS.C_LEG:
										D_MainSpawner.instance.tr.position = 
											Charlie_SC.instance._transform.position + 
											(Vector3.up*6) +
											(Vector3.back*10);
									break;
									
									case (byte)BossPart_SC.UFO_PARTS.R_LEG:
										D_MainSpawner.instance.tr.position = 
											Charlie_SC.instance._transform.position + 
											(Vector3.up*6) +
											(Vector3.right*10);
									break;
								}
							}
							
							
							Player.CommandResponses++;
						}
					}
				}
        }
    }
    #endregion
}

/*
 * Runs one enemy puppet: it checks whether the player is in attack range, moves the weapon between
 * hands, and handles four kinds of death. It also answers the player's broadcast commands. Each
 * death path reports to Player, spawns effects through D_MainSpawner and clears the parent. It
 * then sends "free" to the current activator, if there is one, and deactivates the object.
 * OnEnable restores energy, ice, collisions and frozen animation so a pooled puppet can be reused.
 * OnDisable undoes the combat count.
 */
using UnityEngine;
using P31RestKit;
using Drakkar;

public class Puppet_SC : State_Controller
{

	public bool Awake;
	public const float RAGDOLL_HIT = 50f;
	public const float RAGDOLL_KNOCK = 7f;
	public static string[] HitAnims = new string[] { "Hit1_A", "Hit1_B", "Hit1_C", "Hit2_A", "Hit2_B" };
	internal string[] AttacksWeapon = new string[] { "Att1", "Att2", "Att3", "Att4" };
	internal string[] AttacksUnarmed = new string[] { "Fist1", "Fist2" };
	public PUPPET_TYPE Type;
	public PuppetProperties Properties;

	public GroundColl GroundCollision;
	public PuppetDeathConfig DeathConfig;
	public PuppetAttackConfig AttackConfig;
	public PuppetAudio Sounds;


	public ShadowBlob shadowBlob;

	internal DrakkarNav _drakkarNav;
	/// <summary>
	/// Holds the squared range so the check needs no square root. A range of 3 units is stored as
	/// 9.
	/// </summary>
	internal float distanceToAttackSquared;

	internal Activator_SC currentActivator;
	internal RagdollHelper ragdollHelper;
	internal Vector3 Hitdirection;

	internal int currentCombo;
	internal float attackTime;
	internal AnimationState currentAttack;
	internal bool isInCombo;
	internal bool AlreadySpawned;
	internal bool HasNotifiedCombat;
	internal bool frozen;
	internal bool LaunchLeft, LaunchRight, BossSpawned;

	internal float whiteFlashTime = -10f;
	internal Vector3 initialScale = Vector3.one;


	/// <summary>
	/// With the player offset by (3,0,4), sqrMagnitude is 25, so this returns true only if
	/// distanceToAttackSquared is at least 25.
	/// </summary>
	public bool CanAttackPlayer()
	{
		return ((Charlie_SC.instance._transform.position - _transform.position).sqrMagnitude <= distanceToAttackSquared);
	}

	public void DeployLoot()
	{
		if (DeathConfig.Loot)
		{
			// The next two lines read SubSpawner[0].tr as the loot just spawned, so no other spawn
			// may run in between.
			D_MainSpawner.SubSpawner [0].Spawn (DeathConfig.Loot, _transform);
			D_MainSpawner.SubSpawner [0].tr.parent = _transform.parent;
			D_MainSpawner.SubSpawner[0].tr.GetComponent<Bonus>().PopUp(_transform.position);
		}
	}

	public void DieWithRagdoll()
	{
		Player.Notify_EnemyType (Type);
		Player.Notify_Kill ();
		GameObject ragdoll = D_MainSpawner.SubSpawner [0].Spawn (DeathConfig.RagDollType, _transform);
		// If the ragdoll spawn returns nothing, none of the steps below run: the puppet stays
		// active and the activator gets no "free" message.
		if (ragdoll)
		{
			ragdollHelper = ragdoll.GetComponent<RagdollHelper> ();
			ragdollHelper._transform.localScale = _transform.localScale;

			// When F2 is above zero, the knock uses the raw hit direction times 7. A direction of
			// (0,0,2) gives a force of (0,0,-14). Otherwise the direction is first normalised, so
			// the same hit gives (0,0,-50).
			if (Params.F2 > 0)
			{
				if (ragdollHelper)
				{
					ragdollHelper.impact.AddForce (-Hitdirection * Puppet_SC.RAGDOLL_KNOCK, ForceMode.VelocityChange);
				}
				_transform.parent = null;

				if (currentActivator)
					currentActivator.Get_Msg ("free", this);

				_gameObject.SetActive (false);
			}
			else
			{	
				Hitdirection.Normalize ();
				if (ragdollHelper)
				{
					ragdollHelper.impact.AddForce (-Hitdirection * Puppet_SC.RAGDOLL_HIT, ForceMode.VelocityChange);
				}
				_transform.parent = null;
				
				if (currentActivator)
					currentActivator.Get_Msg ("free", this);
				
				_gameObject.SetActive (false);
			}
		}
	}

	public void DieInPieces()
	{
		Player.Notify_EnemyType (Type);
		Player.Notify_Kill ();
		Player.Notify_Cut ();
		
		GameObject pc = D_MainSpawner.SubSpawner [0].Spawn (DeathConfig.Piece1, DeathConfig.Piece1Anchor);
		// Copies the puppet's scale onto the piece that was just spawned, so shrunk or grown
		// puppets break into pieces of matching size.
		D_MainSpawner.SubSpawner [0].tr.localScale = _transform.localScale;
		// Sets the hit direction to length 5 when F2 is above zero, otherwise length 2. For a hit
		// along (1,0,0) with F2 above zero, piece one is pushed by -(5,1,0) times a random 10 to
		// 15, and piece two by -(5,0,0) times a random 15 to 30.5.
		Hitdirection = Hitdirection.normalized * ((Params.F2 > 0)?5:2);
		if (pc)
		{
			pc.rigidbody.AddForce (-(Hitdirection + Vector3.up) * Random.Range (10, 15f), ForceMode.VelocityChange);
		}

		pc = D_MainSpawner.SubSpawner [0].Spawn (DeathConfig.Piece2, DeathConfig.Piece2Anchor);
		D_MainSpawner.SubSpawner [0].tr.localScale = _transform.localScale;
		if (pc)
		{
			pc.rigidbody.AddForce (-Hitdirection * Random.Range (15, 30.5f), ForceMode.VelocityChange);
		}

		D_MainSpawner.spawn ("CutFlash", DeathConfig.CutPoint);

		_transform.parent = null;

		if (currentActivator)
			currentActivator.Get_Msg ("free", this);

		_gameObject.SetActive (false);
	}

	public void DieFragged()
	{
		Player.Notify_EnemyType (Type);
		Player.Notify_Kill ();
		Player.Notify_Frag ();
		D_MainSpawner.spawn ("Frag", DeathConfig.Piece1Anchor);

		_transform.parent = null;
		// OnEnable turns collisions back on when the puppet is reused.
		_rigidbody.detectCollisions = false;

		if (currentActivator)
			currentActivator.Get_Msg ("free", this);

		_gameObject.SetActive (false);
	}

	public void DieFrozenFragged()
	{
		Player.Notify_EnemyType (Type);
		Player.Notify_Kill ();
		D_MainSpawner.spawn (Properties.FreezeFrag, DeathConfig.Piece1Anchor);
		
		_transform.parent = null;
		
		// Ice is stopped and cleared before deactivation, and OnEnable clears it again.
		Properties.StopIce ();
		Properties.ClearIce ();
		
		Sequencer.Sequences ["Rumble"].Play ();
		
		if (currentActivator)
			currentActivator.Get_Msg ("free", this);
		
		_gameObject.SetActive (false);
	}

	public void SetWeaponHand(int h)
	{
		if (AttackConfig.CurrentWeapon)
		{
			AttackConfig.CurrentWeapon._transform.parent = AttackConfig.Hands[h];
			AttackConfig.CurrentWeapon._transform.localPosition = Vector3.zero;
			AttackConfig.CurrentWeapon._transform.localRotation = Quaternion.identity;
		}
	}

	public void SetWeaponOn()
	{
		if (AttackConfig.CurrentWeapon)
			AttackConfig.CurrentWeapon.TurnOnOff (true);
	}

	public void SetWeaponOff()
	{
		if (AttackConfig.CurrentWeapon)
			AttackConfig.CurrentWeapon.TurnOnOff (false);
	}

	void OnEnable()
	{
		// A puppet re-enabled with no energy left after a spawn switches itself straight off
		// instead of resetting.
		if (AlreadySpawned && Properties.CurrentEnergy<=0)
		{
			Debug.Log("problema con "+name);
			_gameObject.SetActive(false);
			return;
		}


		HasNotifiedCombat = false;
		Reset ();
		_rigidbody.detectCollisions = true;
		Properties.ResetEnergy ();
		Properties.StopIce ();
		Properties.ClearIce ();

		// Undoes the freeze effects on animation speeds and the skin, which are otherwise left in
		// place.
		if (frozen)
		{
			frozen = false;
			_animConfig.RestoreStatesSpeed ();
			_skin.Reset ();
		}


	}

	void OnDisable()
	{
		// The flag makes sure each puppet lowers CombatNotifications at most once per activation.
		if (HasNotifiedCombat)
		{
			HasNotifiedCombat = false;
			Player.CombatNotifications--;
		}
	}

	// The commands subscribed at first boot are static: a puppet unloaded with its scene must leave
	// them, or a later freeze would reach it.
	void OnDestroy()
	{
		Player.FreezeCommand -= FreezeCommand;
		Player.CountTargetables -= CountTargetables;
		Player.AirStrikeCommand -= AirStrikeCommand;
	}

	void OnBecameVisible()
	{
		shadowBlob.calculate = true;
	}

	void OnBecameInvisible()
	{
		shadowBlob.calculate = false;
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.magenta;
		Gizmos.DrawWireSphere (transform.position+Vector3.up*GroundCollision.GroundCollisionOffset,GroundCollision.GroundCollisionRadius);
	}


	public void WakeUp()
	{
		// Sends "on" to itself 0.1 seconds later rather than at once.
		Tweener.DelayCall (this, (t) =>
		                         {
			Get_Msg("on",this);
		}, 0.1f);
	}

	/// <summary>
	/// Each active puppet that is not dead adds one to CommandResponses, so the caller can count
	/// targets.
	/// </summary>
	public void CountTargetables()
	{
		if (_gameObject.activeInHierarchy && !Properties.IsDead())
			Player.CommandResponses++;
	}


	/// <summary>
	/// Unlike the other two commands, this one does not check whether the object is active.
	/// </summary>
	public void FreezeCommand()
	{
		if (!Properties.IsDead())
		{
			Get_Msg("Frozen", Charlie_SC.instance);
			Player.CommandResponses++;
		}
	}

	public void AirStrikeCommand()
	{
		// The && order means the air strike is spawned only for an active, living puppet.
		// D_MainSpawner.instance.tr then points to that bullet, which is aimed at this puppet and
		// starts 10 units above the player.
		if (_gameObject.activeInHierarchy && !Properties.IsDead() && D_MainSpawner.spawn (Game_SC.instance.AirStrikePrefab))
		{
			Bullet b = D_MainSpawner.instance.tr.GetComponent<Bullet>();
			b.Target = _transform;
			b.target = _gameObject;
			b.Wielder = Charlie_SC.instance._gameObject;
			D_MainSpawner.instance.tr.position = Charlie_SC.instance._transform.position + Vector3.up * 10;

			Player.CommandResponses++;
		}
	}

}

/*
 * Runs the player character's input, weapons, touch pads, checkpoints and death/revive on top of
 * State_Controller, and publishes itself as a static instance that the camera machine and others
 * read. ShowPad and ShowAttackPad turn touches on the left and right screen halves, or joypad
 * sticks, into PadScale/PadDir and AttackScale/AttackDir. GetMotionInput turns the pad values into
 * root-motion speed and facing, while CTRL_Jump, CTRL_Attack and CTRL_Melee report this frame's
 * intent to whatever polls them. Gun and energy attacks run as small ENTER/UPDATE sub-states,
 * which EndAttackState resets and SetWeaponType switches between. Weapon and trap choices live in
 * Player.SaveGame slot arrays, where -1 marks an empty slot.
 */
using UnityEngine;
using System;
using Drakkar;

[Serializable]
public class GroundColl
{
    public LayerMask CollisionLayers;
    public LayerMask GroundCollisionLayers;
    public LayerMask UnstableGround;
    public float GroundCollisionOffset;
    public float GroundCollisionRadius = 0.4f;

    public bool IsOnGround(Transform t)
    {
        return Physics.CheckSphere(t.position + (Vector3.up * GroundCollisionOffset), GroundCollisionRadius, CollisionLayers);
    }

    public bool IsOnRealGround(Transform t)
    {
        return Physics.CheckSphere(t.position + (Vector3.up * GroundCollisionOffset), GroundCollisionRadius, GroundCollisionLayers);
    }

    public bool IsOnUnstableGround(Transform t)
    {
        return Physics.CheckSphere(t.position + (Vector3.up * GroundCollisionOffset), GroundCollisionRadius, UnstableGround);
    }
}

[Serializable]
public class CharlieSounds
{
    public SoundFX[] Steps;
    public SoundFX[] AttacksSmall;
    public SoundFX[] AttacksMed;
    public SoundFX[] AttacksBig;
    public SoundFX[] Jumps;
    public SoundFX[] Hits;
    public SoundFX[] Deaths;
    public SoundFX[] Falls;
}


public class Charlie_SC : State_Controller {
	
	// CharlieSC in the whole game is a singleton
	public static Charlie_SC instance;
	
	// external references
	public AnimationCurve PadVelocityCurve;
	public PuppetProperties Properties;
	public PuppetDeathConfig DeathConfig;
	public GameObject LeftGauntlet;
	public GameObject RightGauntlet;
	public ShadowBlob shadowBlob;
	
	public Transform ImpactWavePoint;
	public Transform ShootPoint;
	public Transform MeshRoot;
	public Transform Head;
	
	public Material CharlieMaterial;
	public Material GauntletMaterial;
	public Renderer[] Meshes;
	
	public GroundColl GroundCollision;
	public Weaponry Weapons;
	
	public CharlieSounds Sounds;
	
	internal Vector3 LastCheckPoint;
	
	/// <summary>
	/// Crossfade length in seconds used when the energy animation is blended in.
	/// </summary>
	public const float ANIMCROSSFADE = 0.08f;
	
	/// <summary>
	/// Touch IDs owning the move pad and the attack pad, with -1 meaning none; each pad's scan
	/// skips the other pad's ID, so one finger never drives both.
	/// </summary>
	private int LeftTouch = -1;
	private int RightTouch = -1;
	
	internal float MoveScale = 0f;
	internal float MoveDir = 0f;
	
	internal float lastMoveDir;
	internal bool shouldDoubleJump;
	
	internal bool InputActive = true;
	
	internal string CurrentKey = string.Empty;
	
	internal Transform gameCameraTransform;
	
	internal float hitFX;
	
	internal bool Attacking;
	
	internal int currentCombo;
	
	internal float attackTime;
	
	internal bool shouldAttackJump;
	
	internal AnimationState currentAttack;
	
	internal bool isInCombo;
	
	internal Vector3 Hitdirection;
	
	internal bool lastGamePlayStatus = true;
	
	internal bool canShoot = true;

	internal string lastAttackAnim;
		
	internal Puppet_SC lastPuppetHit;
		
	internal string[] AttacksWeapon = {"Att1","Att2","Att3","Att4","Att5"};
	
	public static string[] HitAnims = {"Hit1_A","Hit1_B","Hit1_C","Hit2_A","Hit2_B"};
	
	public static float[] DamageComboMultiplier = {
		1f,1f,1f,
		1.2f,1.2f,
		1.5f,1.5f,1.5f,
		2f,2f,
		2.2f,2.3f,2.4f,2.6f,2.8f,3f
		};
	
	[Range(0f,2f)]
	public float JumpMultiplier = 1f;
		
	internal float AttackDir = 0f;
	
	internal float AttackScale = 0f;
	
	internal Attack_State AttackState;
	
	internal int EnergyLayers;
	
	internal RagdollHelper ragdollHelper;

	internal bool CanControlGUI = true;
	internal GUIDrawerControl WeaponGUIControl = new GUIDrawerControl();
	internal GUIDrawerControl TrapGUIControl = new GUIDrawerControl();
	/// <summary>
	/// weaponsFrame is filled by SetWeaponType from the slotted weapons; the trap frames start at
	/// 32, 33 and 34 and are overwritten by RestoreWeapons for filled slots.
	/// </summary>
	internal int[] weaponsFrame = new int[3];
	internal int[] trapsFrame = {32,33,34};
	
	internal LidsDriver lidsDriver;
	
	internal Transform Pushable;
	
	internal bool OnStairs = false;
	
	internal Activator_SC CurrentActivator;
	
	internal Vector3 MasterCheckPointPosition;
	internal Quaternion MasterCheckPointRotation;

	internal Vector3 CheckPointPosition;
	internal Quaternion CheckPointRotation;
	
	internal WeaponType lastShootableType;
	
	internal Drakkar.Sprite s_Selector;
	internal Drakkar.Sprite s_Hit;
	internal Drakkar.Sprite s_PadBase;
	internal Drakkar.Sprite s_Pad;
	internal Drakkar.Sprite s_Jump;
	internal Drakkar.Sprite s_Attack;
	internal Drakkar.Sprite s_AttackBase;
	internal Drakkar.Sprite s_Cut;
	internal Drakkar.Sprite s_NoZone;
	internal Drakkar.Sprite trapSpot;
	
	internal bool isFiring;
	
	internal float postHitInvulnerability;
	
	/// <summary>
	/// Must run before ShowPad, ShowAttackPad or ShowHideGUI, which use the sprites and pad sizes
	/// looked up here.
	/// </summary>
	internal void GUI_Setup () {
		s_Hit = D_DrakkarGUI.MainGUI.GetSprite("Hit");
		s_PadBase = D_DrakkarGUI.MainGUI.GetSprite("PadBase");
		s_Pad = D_DrakkarGUI.MainGUI.GetSprite("Pad");
		s_Jump = D_DrakkarGUI.MainGUI.GetSprite("Jump");
		s_Attack = D_DrakkarGUI.MainGUI.GetSprite("Attack");
		s_AttackBase = D_DrakkarGUI.MainGUI.GetSprite("AttackBase");
		s_Cut = D_DrakkarGUI.MainGUI.GetSprite("Cut");
		s_Selector = D_DrakkarGUI.MainGUI.GetSprite("Selector");
		s_NoZone = D_DrakkarGUI.MainGUI.GetSprite("NoZone");
		
		WeaponGUIControl.s_Drawer = D_DrakkarGUI.MainGUI.GetSprite("WeaponDrawer");
		WeaponGUIControl.s_Icons = D_DrakkarGUI.Table["!GUI_WeaponTraps"].GetSpriteArray("SelectedWeapon",3);
		WeaponGUIControl.ActionMSG = "SetWeapon";
		WeaponGUIControl.ClickMSG = string.Empty;
		WeaponGUIControl.NoType0Ammo = true;
		WeaponGUIControl.CanBeOpened = false;
		WeaponGUIControl.spriteFrames = weaponsFrame;
		// Starts the drawers on entry 0 of each save list; SetWeaponType and RestoreWeapons later
		// replace these with the entries of the slotted items.
		WeaponGUIControl.ammos[0] = Player.SaveGame.WeaponsInfo[0];
		WeaponGUIControl.ammos[1] = Player.SaveGame.GunsInfo[0];
		WeaponGUIControl.ammos[2] = Player.SaveGame.EnergyInfo[0];
		// Clamped to at least 1, so the drawer has one item even when the save holds none.
		WeaponGUIControl.ItemsNumber = Mathf.Max(1, Player.SaveGame.WeaponNumber);
		
		TrapGUIControl.s_Drawer = D_DrakkarGUI.MainGUI.GetSprite("TrapDrawer");
		TrapGUIControl.s_Icons = D_DrakkarGUI.Table["!GUI_WeaponTraps"].GetSpriteArray("SelectedTrap",3);
		trapSpot = D_DrakkarGUI.Table["!GUI_WeaponTraps"].GetSprite("trapSpot");
		TrapGUIControl.ActionMSG = string.Empty;
		TrapGUIControl.ClickMSG = "SetTrap";
		TrapGUIControl.NoType0Ammo = false;
		TrapGUIControl.CanBeOpened = true;
		TrapGUIControl.spriteFrames = trapsFrame;
		TrapGUIControl.ammos[0] = Player.SaveGame.TrapsInfo[0];
		TrapGUIControl.ammos[1] = Player.SaveGame.TrapsInfo[1];
		TrapGUIControl.ammos[2] = Player.SaveGame.TrapsInfo[2];
		TrapGUIControl.ItemsNumber = Mathf.Max(1, Player.SaveGame.TrapNumber);
		
		// Half the screen width by shift: with 1280 pixels, touches with x below 640 go to the
		// move pad.
		halfscreenX = Screen.width>>1;
		
		// Half the pad sprite's pixel width is the radius the knob may travel; for example, a
		// 120-pixel base gives 60.
		PadBaseSize = s_PadBase.GetPixelSize().x*.5f;
		AttackBaseSize = s_AttackBase.GetPixelSize().x*.5f;
		
		s_Hit.SetEnable(false);
		}
		
	/// <summary>
	/// Sets the singleton and marks all six weapon and trap slots empty (-1), so they must be
	/// filled again before SetWeaponType or SetGunOn index arrays with them.
	/// </summary>
	protected override void SC_Awake () {
		// this singleton is activated once for all.
		instance = this;
		Player.SaveGame.WeaponSlots[0] = -1;
		Player.SaveGame.WeaponSlots[1] = -1;
		Player.SaveGame.WeaponSlots[2] = -1;
		Player.SaveGame.TrapSlots[0] = -1;
		Player.SaveGame.TrapSlots[1] = -1;
		Player.SaveGame.TrapSlots[2] = -1;
		}
	
	// after a general checkpoint store the checkpoint place
	public void StoreMasterCheckPoint (Transform checkpoint) {
		// A master checkpoint also becomes the current checkpoint, so LoadCheckPoint right after
		// it returns to the same place.
		MasterCheckPointPosition = checkpoint.position;
		MasterCheckPointRotation = checkpoint.rotation;
		StoreCheckPoint(checkpoint);
	}
	
	// after every checkpoint store the checkpoint place
	public void StoreCheckPoint (Transform checkpoint) {
		CheckPointPosition = checkpoint.position;
		CheckPointRotation = checkpoint.rotation;
	}
		
	// revive from death
	public void Revive () {
		
		Properties.FireFX.Clear(true);
		
		shadowBlob.enabled = true;
		     
		_gameObject.layer = 9;
		
		foreach (Renderer rend in Meshes) rend.enabled = true;
		
		_rigidbody.useGravity = true;
		
		if (ragdollHelper && ragdollHelper._gameObject.activeSelf) ragdollHelper._gameObject.SetActive(false);

		// TargetedObject must be set before "SnapToThis", whose enter reads it; "LastMode" then
		// returns the camera to its previous follow state.
		Camera_SC.instance.TargetedObject = _transform;
		Camera_SC.instance.Get_Msg("SnapToThis",this);
		Camera_SC.instance.Get_Msg("LastMode",this);
		
		D_MainSpawner.spawn(Game_SC.instance.EnterFX,_transform);
		
		MoveDir = 0f;
		MoveScale = 0f;
		PadDir = 0f;
		PadScale = 0f;
		
	}
	
	// back to checkpoint after a death
	public void LoadMasterCheckPoint () {
		_transform.position = MasterCheckPointPosition;
		_transform.rotation = MasterCheckPointRotation;
		Revive();
	}
	
	// back to checkpoint after a death
	public void LoadCheckPoint () {
		_transform.position = CheckPointPosition;
		_transform.rotation = CheckPointRotation;
		Revive();
	}

	// handles weapon change via keyboard
	public void HandleWeaponChange () {
		if (DrakkarJoypad.JoyPad) return;
		if (Properties.Energy <= 0) return;
		WeaponType wantedType = Weapons.CurrentWeaponType;
		if (Input.GetKeyDown(KeyCode.Space)) {
			switch (Weapons.CurrentWeaponType) {
				case WeaponType.CUT:
					if (Player.SaveGame.WeaponSlots[1]>=0) wantedType = WeaponType.GUN;
					else if (Player.SaveGame.WeaponSlots[2]>=0) wantedType = WeaponType.ENERGY;
					break;
				case WeaponType.GUN:
					if (Player.SaveGame.WeaponSlots[2]>=0) wantedType = WeaponType.ENERGY;
					else if (Player.SaveGame.WeaponSlots[0]>=0) wantedType = WeaponType.CUT;
					break;
				case WeaponType.ENERGY:
					if (Player.SaveGame.WeaponSlots[0]>=0) wantedType = WeaponType.CUT;
					else if (Player.SaveGame.WeaponSlots[1]>=0) wantedType = WeaponType.GUN;
					break;
				default:
					break;
				}
			if (wantedType != Weapons.CurrentWeaponType) {
				SetWeaponType(wantedType);
				Game_SC.instance._audioM.AddSound(Game_SC.instance.Sounds.Recharge);
				WeaponGUIControl.SwitchTo((int)wantedType);
				// Remembers the last non-melee weapon, which ShowAttackPad picks when a touch
				// attack starts.
				if (Weapons.CurrentWeaponType != WeaponType.CUT) Player.SaveGame.lastShootableType = Weapons.CurrentWeaponType;
				}
			}
		}
	
	// handles trap change via keyboard
	public void HandleTrapChange () {
		// Same cycle as the weapon switch, over trap indices 0–2 using TrapSlots, triggered by
		// DrakkarJoypad.ChangeTrap; Selected is updated only when another filled slot was found.
		if (Properties.Energy <= 0) return;
		int trap = TrapGUIControl.Selected;
		if (DrakkarJoypad.ChangeTrap()) {
			switch (TrapGUIControl.Selected) {
				case 0:
					if (Player.SaveGame.TrapSlots[1]>=0) trap = 1;
					else if (Player.SaveGame.TrapSlots[2]>=0) trap = 2;
					break;
				case 1:
					if (Player.SaveGame.TrapSlots[2]>=0) trap = 2;
					else if (Player.SaveGame.TrapSlots[0]>=0) trap = 0;
					break;
				case 2:
					if (Player.SaveGame.TrapSlots[0]>=0) trap = 0;
					else if (Player.SaveGame.TrapSlots[1]>=0) trap = 1;
					break;
			    default:
			        break;
				}
			if (trap != TrapGUIControl.Selected) {
				Game_SC.instance._audioM.AddSound(Game_SC.instance.Sounds.Recharge);
				TrapGUIControl.SwitchTo(trap);
				TrapGUIControl.Selected = trap;
				}
			}
		}
		
	// slide down unwalkable slopes	
	public void SlideOnEnemies () {
		// On unstable ground, pushes forward and down by (forward - up)·2·deltaTime; off it, the
		// offset is zeroed at once, so the slide stops on the first frame clear of that layer.
		if (GroundCollision.IsOnUnstableGround(_transform)) _rootMove.OffsetVelocity = (_transform.forward-_transform.up)*2*Time.deltaTime;
		else _rootMove.OffsetVelocity = Vector3.zero;
		}
			
	/// <summary>
	/// Scratch vector shared by the energy-beam update and AutoAim.
	/// </summary>
	private Vector3 v3;
	
	// manage input from whatever source for the movement
	public float GetMotionInput () {
		// Returns 0 without touching MoveScale when input or gameplay is off. Otherwise it maps
		// PadScale through PadVelocityCurve and uses the result as the root-motion forward scale.
		float tempDir = 0f;
		
		// cancels the control if input is not active
		if (!InputActive || !Game_SC.GameplayOn) return 0;
		
		// zero velocity for non-joystick controllers
		MoveScale = 0f;
		
		// gets scale and orientation from user input
			MoveScale = PadVelocityCurve.Evaluate(PadScale);

			
			MoveDir = PadDir;
		
		// scale the C.R.Move to apply the velocity
		_rootMove.MoveVectorScale.z = MoveScale;

		// if there is some move, make the char turn in the right direction
		if (MoveScale>0) {
			// filter the direction to smooth out turns
			lastMoveDir = Mathf.SmoothDampAngle(
				lastMoveDir, MoveDir + (gameCameraTransform.rotation.eulerAngles.y),
				ref tempDir, 0.03f);
			
			_rootMove.SetOrientation(lastMoveDir);
			}
		
		return MoveScale;
		}

	// positionates the joypad band at the right position
	public void ShowPad () {		
		
		// doesn't work with real pad because they work always
		Vector2 pos = Vector2.zero;

		// The drawer GUI is handled first, even on a joypad.
		GUI_Control();
		
		float sqrPos = 0;
		
		if (DrakkarJoypad.JoyPad) {
			
			// get the position
			DrakkarJoypad.GetMotion(ref pos);
			// The joypad stick drives MoveScale and MoveDir only above 0.5 after the curve, so
			// weaker pushes keep the previous direction.
			PadScale = PadVelocityCurve.Evaluate (pos.magnitude);

			if (PadScale > 0.5f) {
				MoveScale = PadScale;
				
				pos.Normalize();
				// Atan2(x, -y) in degrees: a stick at (0, -1) gives 0 and one at (1, 0) gives 90.
				MoveDir = Mathf.Atan2(pos.x,-pos.y)*180f/Mathf.PI;
				PadDir = MoveDir;
			}

			// hide the pad
			LeftTouch = -1;
			s_PadBase.SetEnable(false);
			s_Pad.SetEnable(false);
			return;
			}
			
		// Pause, gameplay off, or a finger on the pause button hides the pad and zeroes PadScale,
		// so the character stops.
		if (Drakkar.DrakkarTime.Pause || !Game_SC.GameplayOn ) {
			LeftTouch = -1;
			s_PadBase.SetEnable(false);
			s_Pad.SetEnable(false);
			PadScale = 0f;	
			return;
			}
		
		if (Game_SC.instance.s_Pause != null && DrakkarInput.IsInside(Game_SC.instance.s_Pause)) {
			LeftTouch = -1;
			s_PadBase.SetEnable(false);
			s_Pad.SetEnable(false);
			PadScale = 0f;	
			return;
			}
		
		// no GUI hit
		if (DrakkarInput.IsInside(s_NoZone)) return;
		
		// cerco link principale
		if (LeftTouch == -1) {			
			// non ho ancora trovato la posizione libera
			for (i = 0; i<DrakkarInput.GetTouchNum(); i ++) {
				// nuovo tocco, sulla metaa' sx dello screen, non a contrasto
				if(DrakkarInput.GetTouch(i) && DrakkarInput.GetTouchID(i) != RightTouch) {
					v2 = DrakkarInput.GetPosition(i);
					if (v2.x<halfscreenX) {
						LeftTouch = DrakkarInput.GetTouchID(i);
						s_PadBase.SetPixelPosition(v2);
						s_PadBase.SetEnable(true);
						s_Pad.SetEnable(true);
						PadScale = 0;
						LeftTouchPos = v2;
						}
					}
				}
		} else {
			// The owning finger was lifted: release the pad and stop.
			if (!DrakkarInput.GetTouchByID(LeftTouch)) {
				// esco
				LeftTouch = -1;
				s_PadBase.SetEnable(false);
				s_Pad.SetEnable(false);
				PadScale = 0f;
			} else {
				v2 = DrakkarInput.GetPositionByID(LeftTouch);
				// The knob is drawn clamped to the base radius, while pos keeps the raw drag. With
				// a radius of 60 and a drag of (90, 0), the knob sits at 60 and InverseLerp caps
				// PadScale at 1.
				vv2 = v2 - LeftTouchPos;
				pos = vv2;
				sqrPos = vv2.sqrMagnitude;
				if (sqrPos > PadBaseSize*PadBaseSize) {
					vv2.Normalize();
					v2 = LeftTouchPos + vv2*PadBaseSize;
					} 
				s_Pad.SetPixelPosition(v2);
	
				// Dead zone of 5 square pixels, about 2.2 pixels, so a resting finger does not
				// turn the character.
				if (sqrPos > 5f) {
					// Linear scale from 0 to the radius: a 30-pixel drag on a 60-pixel radius
					// gives 0.5, before the curve in GetMotionInput.
					PadScale = Mathf.InverseLerp(0,PadBaseSize,pos.magnitude);
					// Touch y runs up, as forward does.
					PadDir = Mathf.Atan2(vv2.x, vv2.y)*Mathf.Rad2Deg;
					
					}
				}
			}
		}
	
	// positionates the joypad band at the right position
	public void HidePad () {		
		// Clears the move pad and MoveScale, but leaves PadScale as it was.
		LeftTouch = -1;
		s_PadBase.SetEnable(false);
		s_Pad.SetEnable(false);
		MoveScale = 0;		
		}
	
	// positionates the joypad band at the right position
	public bool ShowAttackPad () {
		
		// Any touch on the weapon drawer, on the Cut or pause button, or during pause releases the
		// attack touch and hides its sprites.
		if ( WeaponGUIControl.HasBeenTouched || Drakkar.DrakkarTime.Pause || DrakkarInput.IsInside(s_Cut) || (Game_SC.instance.s_Pause!=null && DrakkarInput.IsInside(Game_SC.instance.s_Pause)) ) {
			s_AttackBase.SetEnable(false);
			s_Attack.SetEnable(false);
			RightTouch = -1;
			return false;
			}
		
		// no attack on usekey zone
		if ( Game_SC.instance && Game_SC.instance.s_UseKey!=null && Game_SC.instance.s_UseKey.enable &&  DrakkarInput.IsInside(Game_SC.instance.s_UseKey) ) return false;
		
		// no GUI hit
		if (DrakkarInput.IsInside(s_NoZone)) return false;
		
		float sqrAtt = 0f;
	
		if (RightTouch == -1) {			
			// non ho ancora trovato la posizione libera
			for (i = 0; i<DrakkarInput.GetTouchNum(); i ++) {
				// nuovo tocco, sulla metaa' dx dello screen, non a contrasto
				if(DrakkarInput.GetTouchDown(i) && DrakkarInput.GetTouchID(i) != LeftTouch) {
					v2 = DrakkarInput.GetPosition(i);
					// A new touch on the right half takes the last shootable weapon, set directly
					// rather than through SetWeaponType; only a stored CUT goes through
					// SetWeaponType, to switch to the gun.
					if (v2.x>=Screen.width>>1) {
						// attack with the last shootable weapon
						Weapons.CurrentWeaponType = Player.SaveGame.lastShootableType;
						// reset the GUI drawer
						if (Weapons.CurrentWeaponType == WeaponType.GUN) WeaponGUIControl.SwitchTo(1);
						else WeaponGUIControl.SwitchTo(2);
						
						// first shot only with gun
						if (Weapons.CurrentWeaponType == WeaponType.CUT) {
							SetWeaponType(WeaponType.GUN);
							WeaponGUIControl.SwitchTo(1);
							}
						// handle ammo emptyness
						switch (Weapons.CurrentWeaponType) {
							case WeaponType.GUN:
								if (Player.SaveGame.WeaponSlots[1]>=0)
								if (Player.SaveGame.GunsInfo[Player.SaveGame.WeaponSlots[1]].Ammo <=0) {
									OutOfAmmo();
									if (MoveScale>0f) _animation.Play(Weapons.Guns[Player.SaveGame.WeaponSlots[1]].RunAnimation);
									return false;
								}
								break;
							case WeaponType.ENERGY:
									if (Player.SaveGame.WeaponSlots[2]>=0)
										if (Player.SaveGame.EnergyInfo[Player.SaveGame.WeaponSlots[2]].Ammo <=0) { OutOfAmmo(); return false; }
							break;
						}
						
						// touch on icon

						RightTouch = DrakkarInput.GetTouchID(i);
						
						s_Attack.SetEnable(true);
						// The base ring is drawn only for ranged weapons, where dragging aims.
						if (Weapons.CurrentWeaponType != WeaponType.CUT) {
							s_AttackBase.SetPixelPosition(v2);
							s_AttackBase.SetEnable(true);
							}
						
						AttackScale = 0f;
						
						RightTouchPos = v2;
						
						return true;

						}
					}
				}
		} else {
			
			// handle ammo emptyness
			switch (Weapons.CurrentWeaponType) {
				// While the touch is held, running dry releases it at once.
				case WeaponType.GUN:
						if (Player.SaveGame.WeaponSlots[1]>=0) if (Player.SaveGame.GunsInfo[Player.SaveGame.WeaponSlots[1]].Ammo <=0) {
							OutOfAmmo();
							RightTouch = -1;
							s_AttackBase.SetEnable(false);
							s_Attack.SetEnable(false);
							return false;
							}
					break;
				case WeaponType.ENERGY:
								if (Player.SaveGame.WeaponSlots[2]>=0) 
									if (Player.SaveGame.EnergyInfo[Player.SaveGame.WeaponSlots[2]].Ammo <=0) {
										OutOfAmmo();
										s_AttackBase.SetEnable(false);
										s_Attack.SetEnable(false);
										RightTouch = -1;
										return false; 
									}
					break;
				default:
						break;
				}
			
			if (!DrakkarInput.GetTouchByID(RightTouch)) {
				// esco
				RightTouch = -1;
				s_AttackBase.SetEnable(false);
				s_Attack.SetEnable(false);
				AttackScale = 0f;
			} else {
				
				// Holding the attack touch sets the root-motion forward scale to 1.
				_rootMove.MoveVectorScale.z = 1f;
				
				
				if (Weapons.CurrentWeaponType != WeaponType.CUT) {

					v2 = DrakkarInput.GetPositionByID(RightTouch);
					
					vv2 = v2 - RightTouchPos;
					
					sqrAtt = vv2.sqrMagnitude;
					
					// Same clamp as the move pad, using AttackBaseSize as the radius.
					if (sqrAtt > AttackBaseSize*AttackBaseSize) {
						vv2.Normalize();
						v2 = RightTouchPos + vv2*AttackBaseSize;
						} 
						
					s_Attack.SetPixelPosition(v2);
	
					// Past a dead zone of 10 square pixels, AttackScale jumps to 1, so aiming is
					// on or off rather than proportional; the angle uses Atan2(x, y).
					if (sqrAtt > 10f) {
						AttackScale = 1f;
						AttackDir = Mathf.Atan2(vv2.x,vv2.y)*Mathf.Rad2Deg;
						}
						
					return true;
					
					} 	
									
				// A held touch while CUT is active returns false.
				return false;
				
			}
		}
			
		return false;
		}	
	
	// Touch or Space (SPACE DISABILITATO nel ShowAttackPad)
	public bool CTRL_Jump () {
		// A joypad takes over fully; otherwise the touch button is tested, then the keyboard
		// "Jump" button, which reads true on every frame it is held.
		if ( Drakkar.DrakkarTime.Pause || !Game_SC.GameplayOn ) return false;
		
		if (DrakkarJoypad.JoyPad) return DrakkarJoypad.GetJump();
		
		// Touch
		if (DrakkarInput.ButtonDown(s_Jump)) return true;
		
		// KeyCode.Space
		return Input.GetButton("Jump");

		}
	
	// ignora la canna, passa dal gun first shot, spara direttamente
	public bool CTRL_Attack () {
		// Drawer touches, pause, gameplay off, or an active combo all cancel the attack and clear
		// the combo count.
		if ( WeaponGUIControl.HasBeenTouched || TrapGUIControl.HasBeenTouched || Drakkar.DrakkarTime.Pause || !Game_SC.GameplayOn || isInCombo ) {
			isInCombo = false;
			currentCombo = 0;
			return false;
			}
		
		// solo su PC, elimina lo stato attacking, la logica di ammo emptyness e di cambio arma sono in ShowAttackPad
		if (!DrakkarJoypad.JoyPad && Attacking) {
			_rootMove.MoveVectorScale.z = 1f;
			return true;
			}
		
		// Any beam still out is switched off when energy is not the current weapon.
		if (Weapons.CurrentWeaponType != WeaponType.ENERGY && Player.SaveGame.WeaponSlots[2]>=0) TurnOffRay (Weapons.Energy[Player.SaveGame.WeaponSlots[2]]);
		// ================================ prendo l'attacco del Pad se c'e'==========================
		if (DrakkarJoypad.JoyPad) {
			// if joypad get infos
			DrakkarJoypad.GetAttack(ref joy);
	        // The joypad attack stick must pass 0.9 after the curve to fire; below that, Attacking
	        // is cleared.
	        AttackScale = PadVelocityCurve.Evaluate(joy.magnitude);

	        if (AttackScale > .9f)
	        {
	            joy.Normalize();
	            AttackDir = Mathf.Atan2(joy.x, -joy.y) * 180f / Mathf.PI;

	            // attack true
	            Attacking = true;

	            // The alternate button selects energy when it is slotted; without it, the gun is
	            // chosen when slotted and not already current.
	            if (DrakkarJoypad.AltWeapon())
	            {
	                // uso l'energia se presente
	                if (Weapons.CurrentWeaponType != WeaponType.ENERGY && Player.SaveGame.WeaponSlots[2] >= 0)
	                {
	                    SetWeaponType(WeaponType.ENERGY);
	                    EndAttackState();
	                    if (Weapons.CurrentWeaponType != WeaponType.ENERGY && Player.SaveGame.WeaponSlots[2] >= 0) TurnOffRay(Weapons.Energy[Player.SaveGame.WeaponSlots[2]]);
	                    instance.WeaponGUIControl.SwitchTo(2);
	                }
	                // altrimenti niente!!!
	            }
	            else if (Weapons.CurrentWeaponType != WeaponType.GUN && Player.SaveGame.WeaponSlots[1] >= 0)
	            {
	                SetWeaponType(WeaponType.GUN);
	                if (Player.SaveGame.WeaponSlots[2] >= 0) TurnOffRay(Weapons.Energy[Player.SaveGame.WeaponSlots[2]]);
	                EndAttackState();
	                if (Weapons.CurrentWeaponType != WeaponType.ENERGY && Player.SaveGame.WeaponSlots[2] >= 0) TurnOffRay(Weapons.Energy[Player.SaveGame.WeaponSlots[2]]);
	                instance.WeaponGUIControl.SwitchTo(1);
	            }

				// in base all'arma attiva
				switch (Weapons.CurrentWeaponType) {
					case WeaponType.GUN:
						// faccio la combo --> no
						isInCombo = false;
						currentCombo = 0;
						// Ammo standard on Toys
						if (Player.SaveGame.GunsInfo[Player.SaveGame.WeaponSlots[1]].Ammo <= 0) return false;
						// tengo lo scale ad 1 o CharlieFrezze =0
						_rootMove.MoveVectorScale.z = 1f;
						
						// se sei fermo o pieghi a destra e sinistra, posizione fissa o rotazione fissa+ quaternion identity. (anche usando il pad)
						AttackDir = AutoAim();
						// While moving, only the mesh turns toward the aim, so running keeps its
						// heading; while standing, the whole body turns to AttackDir.
						if (MoveScale > 0f) MeshRoot.rotation = Quaternion.Euler(0,AutoAim(),0);
						else _rootMove.SetOrientation(AttackDir);
						
						return true;
					case WeaponType.ENERGY:
						// faccio la combo --> no
						isInCombo = false;
						currentCombo = 0;
						// Ammo standard
						if (Player.SaveGame.EnergyInfo[Player.SaveGame.WeaponSlots[2]].Ammo <= 0) return false;
						// tengo lo scale ad 1
						_rootMove.MoveVectorScale.z = 1f;
						
						
						Attacking = true;
						
						return true;
					default:
						break;
					}
	        }
	        else Attacking = false;
		}
		
		if (Player.SaveGame.WeaponSlots[2]>=0) TurnOffRay (Weapons.Energy[Player.SaveGame.WeaponSlots[2]]);
		
		return false;
		
		}
			
	// comincio il taglio
	public bool CTRL_Melee () {
		// Melee is refused while a ranged attack is firing or held, and also clears the combo.
		if (isFiring || Attacking || WeaponGUIControl.HasBeenTouched  || TrapGUIControl.HasBeenTouched  || Drakkar.DrakkarTime.Pause || !Game_SC.GameplayOn) {
			isInCombo = false;
			currentCombo = 0;
			return false;
			}

		// se si scarica il GUN in auto, con mouse click per il melee, ripristino...
		if (!Attacking && DrakkarJoypad.Melee()) {
			// se sto cowl gun o cowl nrg equalizzo i valori (riporto attackdir al rootmv) poi se sono fermo curr weapon change if gun
			EndAttackState();
			// behaviour on Click
			Weapons.CurrentWeaponType = WeaponType.CUT;
			// Switches to CUT directly rather than through SetWeaponType, so the blade shown is
			// not changed here; only the gun and gauntlets are hidden.
			Weapons.CurrentWeapon = Player.SaveGame.WeaponSlots[0];
			SetGauntletOff();
			SetGunOff();
			WeaponGUIControl.SwitchTo(0);
			_rootMove.MoveVectorScale.z = 1f;

			return true;
			}
		
		if (Player.SaveGame.WeaponSlots[2]>=0) TurnOffRay (Weapons.Energy[Player.SaveGame.WeaponSlots[2]]);
		
		return false;
		
		}
																
	// perform the energy attack
	public void PerformEnergyAttack () {
		// Sets isFiring on every call; ENTER runs the enter and the first update in the same call,
		// so the beam is aimed on its first frame.
		if (Drakkar.DrakkarTime.Pause) return;
		isFiring = true;
		switch (AttackState) {
			case Attack_State.ENTER:
				AttackE_StateEnter();
				AttackState = Attack_State.UPDATE;
				AttackE_StateUpdate();
				break;
			case Attack_State.UPDATE:
				AttackE_StateUpdate();
				break;
			default:
				break;
			}
			
		}
	
	// enter state of energy attack
	void AttackE_StateEnter () {
		Weapons.CurrentWeapon = 0;
		EnergyConfig ener = Weapons.Energy[Player.SaveGame.WeaponSlots[2]];
		SetGauntletOn();
		SetGunOff();
		_animation.CrossFade(MoveScale>0? "Run":"Idle");
		_animation["Energy"].time = 0;
		_animation.CrossFade("Energy",ANIMCROSSFADE);

		// Spawns the first beam at EnergySpot and parents D_MainSpawner.instance.tr under
		// EnergySpot so it follows the hand; its flare stays off.
		ener.Rays[0] = D_MainSpawner.spawn(ener.EnergyRay, Weapons.EnergySpot);
		D_MainSpawner.instance.tr.parent = Weapons.EnergySpot;

		ener.Lines[0] = ener.Rays[0].GetComponent<EnergyBeamHandler>();
		
		ener.Lines[0].damage = ener.damagePerSecond;
		ener.Lines[0].flare.SetActive(false);
		}
	
	// update of energy attack state
	void AttackE_StateUpdate () {
		
		// if the player stops to attack, stop
		if (!CTRL_Attack()|| !Game_SC.GameplayOn) {
			// The state switches and the beam is off, so nothing of it is updated this frame.
			Change_State((byte)Charlie_SM.STATES.RUN);
			return;
		}
			
		// keep aiming while attacking
		if (AttackScale >0f) {
			MeshRoot.rotation = Attacking ? Quaternion.Euler(0,AttackDir+gameCameraTransform.rotation.eulerAngles.y,0) : Quaternion.identity;
			if (!_animation["Energy"].enabled) _animation.CrossFade("Energy",ANIMCROSSFADE);
		}
		
		EnergyConfig ener = Weapons.Energy[Player.SaveGame.WeaponSlots[2]];
		// ========= ammo emptyness ==================
		WeaponInfo info = Player.SaveGame.EnergyInfo[Player.SaveGame.WeaponSlots[2]];
		// Energy ammo is counted in seconds of beam: 3.0 ammo lasts 3 seconds, clamped at 0.
		info.Ammo = Mathf.Clamp(info.Ammo-Time.deltaTime,0,1000000);
		if (info.Ammo <= 0f) {
			OutOfAmmo();
			EndAttackState();
			return;
			}
		// ========= ammo emtyness ==================
		RaycastHit hit;
		// test a line forward
		if ( Physics.Raycast(Weapons.EnergySpot.position,MeshRoot.forward,out hit,ener.MaxDistance,EnergyLayers )) {
			// questo CONTROLLA se ce' spazio per un nuovo Beam
			if (ener.Lines[0] == null) return;
			ener.Lines[0].SetLength(hit.distance);
			ener.Lines[0]._lineRenderer.SetColors(Color.white,Color.white);
			v3 = Vector3.Reflect(MeshRoot.forward,hit.normal);
			// new beam
			if (ener.Rays[1] == null) {
				ener.Rays[1] = D_MainSpawner.spawn(ener.EnergyRay);
				
				D_MainSpawner.instance.tr.position = hit.point;
				D_MainSpawner.instance.tr.rotation = Quaternion.LookRotation(v3,Vector3.up);
				
				ener.Lines[1] = ener.Rays[1].GetComponent<EnergyBeamHandler>();
			
				ener.Lines[1].damage = ener.damagePerSecond;
				ener.Lines[1].flare.SetActive(true);
			} else  {
				ener.Lines[1]._transform.position = hit.point;
				ener.Lines[1]._transform.rotation = Quaternion.LookRotation(v3,Vector3.up);
				}
			
			// flare 1
			ener.Lines[1].flareTransform.rotation = Quaternion.LookRotation(Vector3.up,-hit.normal);
			// test the reflected beam
			RaycastHit hit2;
			// Bounce rays also test the player layer, which the first ray does not.
			if ( Physics.Raycast(hit.point,v3,out hit2,ener.MaxDistance,EnergyLayers | Weapon.playerLayer )) {
				ener.Lines[1]._lineRenderer.SetColors(Color.white,Color.white);
				ener.Lines[1].SetLength(hit2.distance);
				// A third segment is built only when maxReflections is above 2; otherwise the end
				// object is placed at the second hit.
				if (ener.maxReflections > 2) {
					v3 = Vector3.Reflect(v3,hit2.normal);
					if (ener.Rays[2] == null) {
						ener.Rays[2] = D_MainSpawner.spawn(ener.EnergyRay);
						D_MainSpawner.instance.tr.position = hit2.point;
						D_MainSpawner.instance.tr.rotation = Quaternion.LookRotation(v3,Vector3.up);
						ener.Lines[2] = ener.Rays[2].GetComponent<EnergyBeamHandler>();
			
						ener.Lines[2].damage = ener.damagePerSecond;
						ener.Lines[2].flare.SetActive(true);
						} else  {
							ener.Lines[2]._transform.position = hit2.point;
							ener.Lines[2]._transform.rotation = Quaternion.LookRotation(v3,Vector3.up);
							}
					// flare 2
					ener.Lines[2].flareTransform.rotation = Quaternion.LookRotation(Vector3.up,-hit2.normal);
					RaycastHit hit3;
					if ( Physics.Raycast(hit2.point,v3,out hit3,ener.MaxDistance,EnergyLayers|Weapon.playerLayer)) {
						ener.Lines[2]._lineRenderer.SetColors(Color.white,Color.white);
			
						// end object
						if (ener.Rays[3] == null) { ener.Rays[3] = D_MainSpawner.spawn(ener.EnergyEnd); D_MainSpawner.instance.tr.position = hit3.point; } else  ener.Rays[3].transform.position = hit3.point;
						// BEAM ARRIVA AL TARGET
						
	
						ener.Lines[2].SetLength(hit3.distance);
					}	else	{
						// A segment that hits nothing is drawn at full MaxDistance, fading to
						// clear, with no end object.
						ener.Lines[2]._lineRenderer.SetColors(Color.white,Color.clear);
						ener.Lines[2].SetLength(ener.MaxDistance);
						if (ener.Rays[3] != null) { ener.Rays[3].SetActive(false); ener.Rays[3] = null; }
						}
					} else {
						// if the bounce is after the last one, end it here
						if (ener.Rays[3] == null) { ener.Rays[3] = D_MainSpawner.spawn(ener.EnergyEnd); D_MainSpawner.instance.tr.position = hit2.point; } else  ener.Rays[3].transform.position = hit2.point;
						}
			} else	{
				// if there is not a reflection ends the beam here to the endobject
				if (ener.Rays[3] != null) { ener.Rays[3].SetActive(false); ener.Rays[3] = null; }
				// remove a possible third beam
				ener.Lines[1]._lineRenderer.SetColors(Color.white,Color.clear);
				ener.Lines[1].SetLength(ener.MaxDistance);
				if (ener.Rays[2] != null) { ener.Lines[2].ShutDown(); ener.Lines[2]=null; ener.Rays[2] = null; }
				}
		} else {
			// The first ray missed, so the beam is drawn at full length and every later segment is
			// shut down.
			if (ener.Lines[0]!= null) {
			ener.Lines[0].SetLength(ener.MaxDistance);
			ener.Lines[0]._lineRenderer.SetColors(Color.white,Color.clear);
			// remove secondary beams
			if (ener.Rays[1] != null) { ener.Lines[1].ShutDown(); ener.Lines[1]=null; ener.Rays[1] = null; }
			if (ener.Rays[2] != null) { ener.Lines[2].ShutDown(); ener.Lines[2]=null; ener.Rays[2] = null; }
			if (ener.Rays[3] != null) { ener.Rays[3].SetActive(false); ener.Rays[3] = null; }
			} else Drakkar.DDebug.Log("ERRORE: cerca di spegnere un raggio che non esiste!");
		}
		
		// A weapon change during the beam ends the attack.
		if (Weapons.CurrentWeaponType != WeaponType.ENERGY) {
			EndAttackState();
			}
		}
	
	// Perform the gun attack virtual call
	public void PerformGunAttack () {
		if (Drakkar.DrakkarTime.Pause) return;
		switch (AttackState) {
			case Attack_State.ENTER:
				AttackG_StateEnter();
				AttackState = Attack_State.UPDATE;
				AttackG_StateUpdate();
				break;
			case Attack_State.UPDATE:
				AttackG_StateUpdate();
				break;
			default:
				break;
			}
		}
	
	// Enter gun attack state
	void AttackG_StateEnter () {
		SetGauntletOff();
		SetGunOn();
		isFiring = true;
		// Restarts the gun's attack clip from time 0; the update re-enters here whenever its
		// weight drops to 0, so the clip repeats while firing.
		_animation[Weapons.Guns[Player.SaveGame.WeaponSlots[1]].AttackAnimation].time = 0;
		_animation.Play(Weapons.Guns[Player.SaveGame.WeaponSlots[1]].AttackAnimation);
	}
	
	// Update gun attack
	void AttackG_StateUpdate () {
		SetGauntletOff();
		// While running, the gun run animation is played over the attack.
		if (MoveScale>0f) {
			_animation.Play(Weapons.Guns[Player.SaveGame.WeaponSlots[1]].RunAnimation);
			}

		if (AttackScale>0f) {
			if (MoveScale> 0f) {
				MeshRoot.rotation = Attacking ? Quaternion.Euler(0,AutoAim(),0) : Quaternion.identity;
			} else {
				MoveDir = AutoAim();
				lastMoveDir = MoveDir;
				MeshRoot.localRotation = Quaternion.identity;
				_rootMove.SetOrientation(MoveDir);
				}
			}
		
		// se shoot anim finisce, lo ripeto
		if (_animation[Weapons.Guns[Player.SaveGame.WeaponSlots[1]].AttackAnimation].weight<=0) {
			AttackState = Attack_State.ENTER;
			}
		
		// se il player si ferma di sparare smetto
		if (!CTRL_Attack() || !Game_SC.GameplayOn) {
			Change_State((byte)Charlie_SM.STATES.RUN);
			}
		
		// finisce se cambia arma o se cade da un dirupo
		if (Weapons.CurrentWeaponType != WeaponType.GUN || !GroundCollision.IsOnRealGround(_transform)) {
			EndAttackState();
			}
			
		}

	// turn off running attack
	public void EndAttackState () {

		// Already in ENTER means no attack is running, so only the mesh rotation is reset.
		if (AttackState != Attack_State.ENTER) {

			switch (Weapons.CurrentWeaponType) {

				case WeaponType.GUN:
					lastMoveDir = _transform.rotation.eulerAngles.y;
					
					// wait for the attack to be far from its end
					if (_animation[Weapons.Guns[Player.SaveGame.WeaponSlots[1]].AttackAnimation].time >= MIN_MOVE_SCALE
					&&  _animation[Weapons.Guns[Player.SaveGame.WeaponSlots[1]].AttackAnimation].weight > 0f) {
					Tweener.LerpCall(this, (float t) => {
						_animation[Weapons.Guns[Player.SaveGame.WeaponSlots[1]].AttackAnimation].weight = 1f - t;
					}, (float t) => {
						_animation.Stop(Weapons.Guns[Player.SaveGame.WeaponSlots[1]].AttackAnimation);
					}, 0.1f);
					}

					AttackState = Attack_State.ENTER;

					isFiring = false;

				break;
			case WeaponType.ENERGY:
					// spengo la weapon:
					if (Player.SaveGame.WeaponSlots[2]>=0) {
						Tweener.LerpCall (this, (float t) => {
							_animation["Energy"].weight = 1f-t;
						}, (float t) => {
							_animation.Stop("Energy");
						}, 0.1f);
						TurnOffRay (Weapons.Energy[Player.SaveGame.WeaponSlots[2]]);
					}
					AttackState = Attack_State.ENTER;
					isFiring = false;
					break;
				default:
					break;
				}
		}
		// Runs in every case, so the mesh always ends facing along the body.
		MeshRoot.localRotation = Quaternion.identity;
		}

	
	// find the best direction where to shoot
	public float AutoAim () {
		
		// auto aim enabled
		if (Player.SaveGame.AutoAim>0) {
			
			RaycastHit hit;
			
			Vector3 pos = _transform.position;
			Vector3 dir = MoveScale > 0? MeshRoot.forward : _transform.forward;
	
			// Casts up to 10 units against puppets and boss parts, along the mesh's forward when
			// moving and the body's forward when still.
			if ( Physics.SphereCast( pos,Player.SaveGame.AutoAim,dir,out hit,10f,Weapon.puppetsLayer | Weapon.bossPartLayer )) {
				v3 = (hit.point-pos).normalized;
				// Yaw from Atan2(x, z): a hit straight along +X gives 90 degrees.
				return Mathf.Atan2(v3.x,v3.z)*Mathf.Rad2Deg;
			}
		}
		
		// Fallback is the stick angle plus the camera yaw, the same frame used for movement.
		return AttackDir+gameCameraTransform.rotation.eulerAngles.y;
	}
	
	// turn off beams
	void TurnOffRay (EnergyConfig ener) {
		// Clears nothing unless the first beam exists, and clears the third segment and the end
		// object only when the second segment exists.
		if (ener.Rays[0] != null) {
			ener.Rays[0].gameObject.SetActive(false);
			ener.Rays[0]=null;
			ener.Lines[0]=null;
			if (ener.Rays[1] != null) {
				ener.Lines[1].ShutDown();
				ener.Rays[1]=null;
				ener.Lines[1]=null;
				 if (ener.Rays[2] != null) {
				 	ener.Lines[2].ShutDown();
					ener.Rays[2]=null;
					ener.Lines[2]=null;
					}
				if (ener.Rays[3] != null) { ener.Rays[3].SetActive(false); ener.Rays[3]=null; }
				}
			}
		}
	
	public void ShowHideGUI () {
		// se status GUI e' uguale a prima, esce
		if (lastGamePlayStatus == Game_SC.GameplayOn) return;
		// se pause GUI
		if (!Game_SC.GameplayOn) {
			// hide GUI
			s_Pad.SetEnable(false);
			s_PadBase.SetEnable(false);
			s_Attack.SetEnable(false);
			s_AttackBase.SetEnable(false);
			s_Jump.SetEnable(false);
			s_Hit.SetEnable(false);
			s_Cut.SetEnable(false);
			Game_SC.instance.s_Key.SetEnable(false);
			Game_SC.instance.s_EnergyBar.SetEnable(false);
			Game_SC.instance.s_EnergyCap.SetEnable(false);
			Game_SC.instance.s_Fumetto.SetEnable(false);
			Game_SC.instance.s_NoKey.SetEnable(false);
			Game_SC.instance.s_HealthTarget.SetEnable(false);
			Game_SC.instance.s_CoinTarget.SetEnable(false);
			Game_SC.instance.s_UseKey.SetEnable(false);
			Game_SC.instance.s_Combo.SetEnable(false);
			Game_SC.instance.s_Pause.SetEnableButton(false);
			D_DrakkarGUI.GUILayers[0].Hide();
		} else {
			// show GUI
			Game_SC.instance.s_EnergyBar.SetEnable(true);
			Game_SC.instance.s_EnergyCap.SetEnable(true);
			Game_SC.instance.s_HealthTarget.SetEnable(true);
			Game_SC.instance.s_CoinTarget.SetEnable(true);
			D_DrakkarGUI.GUILayers[0].Show();
			Game_SC.instance.s_Key.SetEnable(CurrentKey != string.Empty);
			
			Game_SC.instance.s_Pause.SetEnableButton(true);
			
			// The jump and cut buttons are shown only without a joypad, and cut only when a melee
			// slot is filled.
			s_Jump.SetEnable(!DrakkarJoypad.JoyPad);
			if (Player.SaveGame.WeaponSlots[0]>=0) s_Cut.SetEnable(!DrakkarJoypad.JoyPad);
		}
		lastGamePlayStatus = Game_SC.GameplayOn;
	}
		
	/// <summary>
	/// The shadow blob computes only while the character is visible to some camera.
	/// </summary>
	void OnBecameVisible () {
	shadowBlob.calculate = true;
	}
	
	void OnBecameInvisible () {
	shadowBlob.calculate = false;
	}

	/// <summary>
	/// Loop index shared by both touch scans.
	/// </summary>
	private int i;
	
	private Vector2 LeftTouchPos;
	
	private Vector2 RightTouchPos;	
	
	private int halfscreenX;	
	
	private float PadBaseSize;
	
	private float AttackBaseSize;
	
	private float PadScale = 0;
	
	private float PadDir = 0f;
	
	private Vector2 v2;
	
	private Vector2 vv2;
	
	private Vector2 joy;
	
	public const float FREEZE_DAMAGE = 1.3f;
	public const float FREEZE_TIME = 10f;
	public const float AIRSTRIKE_TIME = 2f;
	public const int MAX_TRAPS = 10;
	public const float MIN_MOVE_SCALE = 0.4f;
	
	
	void OnDrawGizmos () {
	Gizmos.color = Color.magenta;
	// Draws the same sphere that GroundColl tests.
	Gizmos.DrawWireSphere(transform.position + Vector3.up*GroundCollision.GroundCollisionOffset,GroundCollision.GroundCollisionRadius);
	}
	
	public void GUI_Control () {
	
	// don't control anything while hiding/reopening the GUI
	if (Game_SC.instance.current_state != (byte)Game_SM.STATES.RUN) return;

	// don't control while a trap can't be dropped
	if (!CanControlGUI) return;
	
	// check weapon GUI
	if (!TrapGUIControl.busy && Player.HasWeapons()) WeaponGUIControl.HandleDrawer();
	
	// check trap GUI
	if (!WeaponGUIControl.busy && Player.HasTraps()) {
		TrapGUIControl.HandleDrawer();
		// drop trap
		if (DrakkarJoypad.GetTrapDrop()) Get_Msg("SetTrap",this);
		}
	}
	
	public void DieWithRagdoll () {
		
		shadowBlob.enabled = false;
		     
		SetGunOff();
		SetGauntletOff();
		
		// spawn ragdoll that will be activated at 0 energy
		ragdollHelper = D_MainSpawner.spawn(DeathConfig.RagDollType,_transform).GetComponent<RagdollHelper>();
		// With Params.F2 above 0, the hit vector is capped at a length of 200: (0, 0, 300) becomes
		// (0, 0, 200), and the impulse is -0.4 times that plus 50 up, or (0, 50, -80).
		if (Params.F2>0) {
			if (ragdollHelper) {
				if (Hitdirection.magnitude>200f) {
					Hitdirection.Normalize();
					Hitdirection *= 200f;
					}
				ragdollHelper.impact.AddForce(-Hitdirection*.4f+Vector3.up*50f,ForceMode.Impulse);
				}
		} else {
			// Otherwise the push is 50 along the reversed unit hit direction, and only when
			// Params.P3 is 0.
			Hitdirection.Normalize();
			if (Params.P3 == 0)	if (ragdollHelper) ragdollHelper.impact.AddForce(-Hitdirection*50,ForceMode.Impulse);		
			}	
		
		// Hides the meshes, drops gravity and moves to layer 24; Revive reverses each of these.
		foreach (Renderer rend in Meshes) rend.enabled = false;
		
		// turn off physx
		_rigidbody.useGravity = false;
		
		_gameObject.layer = 24;		
		}
	
	public void RestoreWeapons () {
		// restore useful colored and intense guantlet texture
		SetWeaponType(WeaponType.ENERGY);
		SetWeaponType(WeaponType.GUN);
		SetWeaponType(WeaponType.CUT);
		// restore the weapon gui	
		WeaponGUIControl.ItemsPresent[0] = Player.SaveGame.WeaponsPresent[0];
		WeaponGUIControl.ItemsPresent[1] = Player.SaveGame.WeaponsPresent[1];
		WeaponGUIControl.ItemsPresent[2] = Player.SaveGame.WeaponsPresent[2];
		// Counts present flags: {true, false, true} gives 2.
		WeaponGUIControl.ItemsNumber = (Player.SaveGame.WeaponsPresent[0]?1:0) + (Player.SaveGame.WeaponsPresent[1]?1:0) + (Player.SaveGame.WeaponsPresent[2]?1:0);
		// restore trap gui
		TrapGUIControl.ItemsPresent[0] = Player.SaveGame.TrapsPresent[0];
		TrapGUIControl.ItemsPresent[1] = Player.SaveGame.TrapsPresent[1];
		TrapGUIControl.ItemsPresent[2] = Player.SaveGame.TrapsPresent[2];
		// The trap count is rebuilt from filled slots only, with the frame and ammo of each taken
		// from its slotted trap.
		TrapGUIControl.ItemsNumber = 0;
		if (Player.SaveGame.TrapSlots[0]>=0) {
			TrapGUIControl.ammos[0] = Player.SaveGame.TrapsInfo[Player.SaveGame.TrapSlots[0]];
			trapsFrame[0] = Weapons.Traps[Player.SaveGame.TrapSlots[0]].SpriteFrame;
			TrapGUIControl.ItemsNumber ++;
			}
		if (Player.SaveGame.TrapSlots[1]>=0) {			
			TrapGUIControl.ammos[1] = Player.SaveGame.TrapsInfo[Player.SaveGame.TrapSlots[1]];
			trapsFrame[1] = Weapons.Traps[Player.SaveGame.TrapSlots[1]].SpriteFrame;
			TrapGUIControl.ItemsNumber ++;
			}
		if (Player.SaveGame.TrapSlots[2]>=0) {
			TrapGUIControl.ammos[2] = Player.SaveGame.TrapsInfo[Player.SaveGame.TrapSlots[2]];
			trapsFrame[2] = Weapons.Traps[Player.SaveGame.TrapSlots[2]].SpriteFrame;
			TrapGUIControl.ItemsNumber ++;
			}
		instance.TrapGUIControl.UpdateFrames(true);
	}
	
	/// <summary>
	/// Plays the out of ammo sound.
	/// </summary>
	public void OutOfAmmo () {
		Game_SC.instance._audioM.AddSound(Weapons.NoAmmoSound);
		}
	
	/// <summary>
	/// Sets the type of the weapon. Instantly hides an actives and shows the new one.
	/// </summary>
	/// <param name="type">Type.</param>
	public void SetWeaponType (WeaponType type) {
		// end any attack action
		EndAttackState();
		
		Attacking = false;
		
		Weapons.CurrentWeaponType = type;
		
		// CurrentWeapon takes the slot value, which may be -1 when the type has no slot.
		Weapons.CurrentWeapon = Player.SaveGame.WeaponSlots[(int)type];
		
		if (Player.SaveGame.WeaponSlots[0] >= 0) weaponsFrame[0] = Weapons.Weapons[Player.SaveGame.WeaponSlots[0]].SpriteFrame;
		if (Player.SaveGame.WeaponSlots[1] >= 0) weaponsFrame[1] = Weapons.Guns[Player.SaveGame.WeaponSlots[1]].SpriteFrame;
		if (Player.SaveGame.WeaponSlots[2] >= 0) weaponsFrame[2] = Weapons.Energy[Player.SaveGame.WeaponSlots[2]].SpriteFrame;
		
		// set correct settings
		switch (type) {
			case WeaponType.CUT:
					if (Player.SaveGame.WeaponSlots[0] >= 0) {
						if (Weapons.currentCut != null) Weapons.currentCut.Show(false);
						Weapons.currentCut = Weapons.WeaponsCut[Player.SaveGame.WeaponSlots[0]];
						Weapons.currentCut.Show(true);
						// Idle clips are not started during the FLIP state, so the flip animation
						// is not cut.
						if (current_state != (int)Charlie_SM.STATES.FLIP) animation.Play(Weapons.Weapons[Player.SaveGame.WeaponSlots[0]].IdleAnimation);
						SetGunOff();
						SetGauntletOff();
						WeaponGUIControl.ammos[0] = Player.SaveGame.WeaponsInfo[Player.SaveGame.WeaponSlots[0]];
						// The touch cut button shows once a melee weapon is slotted.
						s_Cut.SetEnable(!DrakkarJoypad.JoyPad && Game_SC.GameplayOn);
						}
				break;
			case WeaponType.GUN:
					if (Player.SaveGame.WeaponSlots[1] >= 0) {
						if (current_state != (int)Charlie_SM.STATES.FLIP) _animation.Play(Weapons.Guns[Player.SaveGame.WeaponSlots[1]].IdleAnimation);
						// Hiding every gun and then showing the slotted one leaves exactly that
						// gun visible.
						SetGunOff();
						SetGunOn();
						if (Weapons.currentCut != null) Weapons.currentCut.Show(false);
						SetGauntletOff();
						WeaponGUIControl.ammos[1] = Player.SaveGame.GunsInfo[Player.SaveGame.WeaponSlots[1]];
						}
				break;
			case WeaponType.ENERGY:
					if (Player.SaveGame.WeaponSlots[2] >= 0) {
						if (current_state != (int)Charlie_SM.STATES.FLIP) _animation.Play("Idle");
						SetGunOff();
						if (Weapons.currentCut != null) Weapons.currentCut.Show(false);
						SetGauntletOn();
						WeaponGUIControl.ammos[2] = Player.SaveGame.EnergyInfo[Player.SaveGame.WeaponSlots[2]];
						}
				break;
			default:
				break;
			}
		}
	
	/// <summary>
	/// Shows the actual weapon.
	/// </summary>
	public void SetWeaponOn () {
		if (Weapons.currentCut != null) Weapons.currentCut.TurnOnOff(true);
		}
	
	/// <summary>
	/// Hides the actual weapon.
	/// </summary>
	public void SetWeaponOff () {
		if (Weapons.currentCut != null) Weapons.currentCut.TurnOnOff(false);
		}
	
	public void SetGauntletOn () {
		LeftGauntlet.SetActive(true);
		RightGauntlet.SetActive(true);
		// Tints the gauntlet material's "_Inc" color with the slotted energy weapon's FlashColor,
		// which needs energy slot 2 to be filled.
		GauntletMaterial.SetColor("_Inc", Weapons.Energy[Player.SaveGame.WeaponSlots[2]].FlashColor);
		}
	
	public void SetGauntletOff () {
		LeftGauntlet.SetActive(false);
		RightGauntlet.SetActive(false);
		}

	public void SetGunOn() {
		Weapons.CurrentWeapon = Player.SaveGame.WeaponSlots[1];

		// The gun models are activated only when the slotted gun is possessed.
		if (Player.SaveGame.GunsInfo[Player.SaveGame.WeaponSlots[1]].Possessed) {
			// activate spawned gun
			if (Weapons.Guns[Player.SaveGame.WeaponSlots[1]].leftHandSpawned)
				Weapons.Guns[Player.SaveGame.WeaponSlots[1]].leftHandSpawned.SetActive(true);
			if (Weapons.Guns[Player.SaveGame.WeaponSlots[1]].rightHandSpawned)
				Weapons.Guns[Player.SaveGame.WeaponSlots[1]].rightHandSpawned.SetActive(true);
			}
		}

	public void SetGunOff() {
		// Hides the spawned models of every configured gun, not just the current one.
		foreach (GunConfig go in Weapons.Guns) {
			if (go.leftHandSpawned)
				go.leftHandSpawned.SetActive(false);
			if (go.rightHandSpawned)
				go.rightHandSpawned.SetActive(false);
		}
	}
	
	public void Freeze () {
		Player.FreezeCommand();
		}
}

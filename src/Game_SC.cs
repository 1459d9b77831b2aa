/*
 * Drives the in-game HUD and game-level reactions for the play state: weapon-name pop-ups, the key
 * balloon over the character, pulsing icons, the energy bar, the kill-combo counter, combat music
 * changes, pause input and app suspend/resume. The Handle* methods decay their pulses and timers
 * by Time.deltaTime on each call, so they advance with frame time. Gameplay code sets the shared
 * pulse fields coinPulse, healthPulse and ComboPulse, and HandleIconsPulse animates and decays
 * them. SC_Awake must run before anything reads the static instance, GameCamera or passableMask.
 */
using UnityEngine;
using Drakkar;
using Sprite = Drakkar.Sprite;



public class Game_SC : State_Controller  {
    
  public static System.Action RagDollSmooth;
		
  public const float ICONS_PULSE_SIZE = 0.5F;
  /// <summary>
  /// FadeWNotify also uses this as the notify's growth: scale is 1 + t × 0.2, so 1.2 at t = 1.
  /// </summary>
  public const float BULLET_TIME_SCALE = 0.2F;
  public const float HEALTH_BONUS_HEALING = 50;
  /// <summary>
  /// Maximum real-time gap in seconds between two TryCombo calls for the combo to keep counting. It
  /// is measured with realtimeSinceStartup, so bullet time's slowed time scale does not stretch it.
  /// </summary>
  public const float COMBO_TIME = 2;
	
	public const int WAVESPOINT = 100;
	public const int FRAGPOINT  = 80;
	public const int CUTPOINT   = 50;
  public const int MAXCOMBOPOINT = 150;
	
	public static int[] WorldMultipliers  = new  int[]  { 1, 5, 10};

    // Indices into the save's info arrays (WeaponsInfo, GunsInfo, EnergyInfo) and the hero's
    // Weaponry, in BONUS_TYPE's order.
    public static class WEAPONS
    {
        public const int BASEBALLBAT = 0, KNIFE = 1, KATANA = 2, AXE = 3, LASERSWORD = 4;
    }

    public static class GUNS
    {
        public const int PISTOL = 0, UZI = 1, SHOTGUN = 2, BAZOOKA = 3;
    }

    public static class ENERGIES
    {
        public const int SHOCK = 0, PLASMA = 1, LASER = 2, DARK = 3;
    }
  
	
	/// <summary>
	/// Every bit set except the navmesh "Default" layer's; SC_Awake builds it as ~(1 &lt;&lt;
	/// layer).
	/// </summary>
	public static int passableMask;
	
  public static bool GameplayOn = true;
      	
	
	
	
  public GameObject[] BonusTrailPrefabs;
	
  public GameSoundSet Sounds;	
	
	
	
	[Spawnable]
  public GameObject EnterFX;
	[Spawnable]
  public GameObject KeyTakenFX;
	[Spawnable]
  public GameObject AirStrikePrefab;
	
  public AnimationCurve BonusTrailsCurve;
	public AnimationCurve BonusPopUpCurve;
	public AnimationCurve DrawerSlide;
  public Camera gameCamera;
  public Material LightHaloMaterial;
  
  
  public AnimationCurve TitleFade;
  public AnimationCurve WaveFade;
  public AnimationCurve NotifyFade;
  public AnimationCurve NotifyScroll;
  public Material GUI_Ingame;
	public Texture2D GUI_Moga;
  public Texture2D GUI_Shield;
  public int GoldMedalCoins;
  public int SilverMedalCoins;
  
  public static float sIll_Pulse;
  

  // Internals -----
  
  internal bool GCEnable;
  
  internal float fixedTime;
  
  internal GameObject bulletTimeCamera;
  internal bool bulletTime = false;
  
  /// <summary>
  /// Extra scale added to the coin and health icons; HandleIconsPulse lowers each by one per
  /// second, so a pulse of 1 lasts about a second.
  /// </summary>
  internal float coinPulse;
  internal float healthPulse;
  
  /// <summary>
  /// Kill count of the running combo; lastComboTime is the realtimeSinceStartup of the most recent
  /// TryCombo call.
  /// </summary>
  internal int currentCombo;
  internal float lastComboTime;
  
  /// <summary>
  /// Displayed energy fraction (0–1), eased toward the real one. lastHealth holds the raw
  /// CurrentEnergy last seen, so any change, up or down, restarts the red flash.
  /// </summary>
  internal float currentHealth;
  internal float lastHealth;
  internal float ColorHealthPulse;
  
  internal float ComboPulse;
  internal Color ComboColor;
  
  internal Sprite s_Pause;
  internal Sprite s_CoinTarget;
  internal Sprite s_HealthTarget;
	internal Sprite s_WeaponTarget;
  internal Sprite s_TrapTarget;
  internal Sprite s_Key;
  internal Sprite s_EnergyBar;
  internal Sprite s_EnergyCap;
  internal Sprite s_Combo;
  internal Sprite s_Fumetto;
  internal Sprite s_NoKey;
  internal Sprite s_UseKey;
  internal Sprite s_Title;
  internal Sprite s_WeaponNotify;
  
	
  internal Sprite s_LS;
  internal Sprite s_RS;
  internal Sprite s_A;
  internal Sprite s_B;
  internal Sprite s_X;
  internal Sprite s_Y;
  internal Sprite s_RB;
  internal Sprite s_LB;
	
  internal DrakkarGUI g_Pause;
  
  internal bool WasNvidiaShield;
	
	internal GUIDriver Pause = new GUIDriver();
	
	internal GUIDriver SurvivalResume = new GUIDriver();
	
  internal bool ufoLevel = false;
  
  /// <summary>
  /// Player.CombatNotifications as last recorded: nonzero while in combat, back to 0 once combat
  /// has ended. endCombatTimer counts seconds since the count dropped to zero.
  /// </summary>
  internal int lastCombatNotification = 0;
  internal float endCombatTimer = 0;
  
  internal Vector3 tempPlayerPosition;
  
  
  #region Read-Only Properties
		
  public static Game_SC instance;
  
  // Standard values -----
  public static Camera GameCamera;
	#endregion


	

	protected override void SC_Awake()
	{
		// Set first so other controllers can reach this one through Game_SC.instance.
		instance = this;
		passableMask = ~(1<<NavMesh.GetNavMeshLayerFromName("Default"));
		GameCamera = gameCamera;
		
		_audioM = new AudioManager(_gameObject, 2);
		
		Moga_Input.RegisterMogaController();
		// Unless the controls screen has been shown, play starts with joypad mode off.
		if (!DrakkarJoypad.Controls_Shown) DrakkarJoypad.JoyPad = false;
		DrakkarJoypad.StartCheckingForController(this);
		}
  
  #region WEAPON NOTIFY
  /// <summary>
  /// Looks up the localized name by the trimmed tag in the "WeaponsTraps" table, shows it, then
  /// lets Tweener run FadeWNotify over 5 and call TurnOffNotify to hide it.
  /// </summary>
  public void WeaponNames(string tag)
  {
      s_WeaponNotify.SetEnable(true);
      s_WeaponNotify.SetText(DrakkarText.Tables["WeaponsTraps"][0][tag.Trim() ]);
      Tweener.LerpCall(this, FadeWNotify, TurnOffNotify, 5, null);      
      }
     
  private void FadeWNotify(float t)
  {
      float f_scale = 1.0F + t * BULLET_TIME_SCALE;  
      s_WeaponNotify.SetScale(f_scale, f_scale);
      s_WeaponNotify.SetAlpha(NotifyFade.Evaluate(t));
      
      // Offset is applied to the sprite's initial Y rather than its current one, so repeated
      // notifies do not drift; the scroll curve is scaled down to a tenth.
      s_WeaponNotify.SetPositionY(s_WeaponNotify.InitialState.Position.y + NotifyScroll.Evaluate(t) * 0.1F);
  }  

    private void TurnOffNotify(float t)
    {
        s_WeaponNotify.SetEnable(false);
    }
  #endregion


  #region GEAR BALLOON
  /// <summary>
  /// Shows "no key" without a key, or the use-key button with one; the B prompt appears only in
  /// joypad mode.
  /// </summary>
  public void ShowGearBalloon(bool HasKey)
  {
      s_Fumetto.SetEnable(true);
      s_NoKey.SetEnable(!HasKey);
      s_UseKey.SetEnableButton(HasKey);
      
      if (DrakkarJoypad.JoyPad)  s_B.SetEnable(HasKey);
      
      // Places the balloon over the character's head in GUI space; the activator calls this every
      // frame, so it follows the head.
      s_Fumetto.DrivenBy.Driver.localPosition = D_DrakkarGUI.MainGUI.ConvertToGUIPosition(Charlie_SC.instance.Head, Camera_SC.instance.maincamera );
      
      
  }
  
  public void HideGearBalloon()
  {
      s_Fumetto.SetEnable(false);
      s_NoKey.SetEnable(false);
      s_UseKey.SetEnableButton(false);
      s_B.SetEnable(false);
  }
  #endregion
  
  
  #region ICONS PULSE
  /// <summary>
  /// The combo badge's roll runs from 13° at pulse 1 to −12° at pulse 0 (25 × pulse − 12), and its
  /// color fades from white back to ComboColor. Each pulse can dip just below zero for one call
  /// before the next call clamps it.
  /// </summary>
  public void HandleIconsPulse()
  {
     s_CoinTarget.SetScale(1.0F + coinPulse, 1.0F + coinPulse);      
     s_HealthTarget.SetScale(1.0F + healthPulse, 1.0F + healthPulse);
     s_Combo.SetScale( 1.0F + ComboPulse, 1.0F + ComboPulse);
     s_Combo.SetRoll( Mathf.Deg2Rad * (25 * ComboPulse - 12));
     
     s_Combo.SetColor( Color.Lerp(ComboColor, Color.white, ComboPulse));
      
     if (coinPulse > 0) coinPulse -= Time.deltaTime; else coinPulse = 0;
     if (healthPulse > 0) healthPulse -= Time.deltaTime; else healthPulse = 0;  
     // The combo badge is visible only while its pulse is running, so it vanishes about a second
     // after the last combo hit.
     if (ComboPulse > 0) 
     {
            s_Combo.SetEnable(true);
            ComboPulse -= Time.deltaTime; 
            }     
     else 
     {
             ComboPulse = 0;
             s_Combo.SetEnable(false);
             }
  
  }
  #endregion


  #region KEY ENERGY
  /// <summary>
  /// Hides the key icon when no key is held, or during an activator cinematic or when gameplay is
  /// off, even if a key is held.
  /// </summary>
  public void HandleCharliePossessesKey()
        {
            if (Charlie_SC.instance)
            {
            
                if (Charlie_SC.instance.CurrentKey == string.Empty) s_Key.SetEnable(false);
                else s_Key.SetEnable(true);
                
                if (Charlie_SC.instance.CurrentActivator != null)
                {
                    if (Charlie_SC.instance.CurrentActivator.InCinematic
                    || !GameplayOn ) 
                        s_Key.SetEnable(false);
                }
                
                // Lerp factor 2 × deltaTime: at 60 fps the bar moves about 3.3% of the way each
                // frame. With 30 of 100 energy the bar's target X scale is 0.3.
                currentHealth = Mathf.Lerp(currentHealth, Charlie_SC.instance.Properties.CurrentEnergy / Charlie_SC.instance.Properties.Energy, 2.0F * Time.deltaTime );
        		
        		    	s_EnergyBar.SetScale(currentHealth, 1);
        		
                if (lastHealth != Charlie_SC.instance.Properties.CurrentEnergy) 
                {
                    ColorHealthPulse = 1;
                    lastHealth = Charlie_SC.instance.Properties.CurrentEnergy;
                }
        		
                // The flash fades from red to gray over about 0.83 s (1 / 1.2).
                if (ColorHealthPulse > 0) 
                {
            		    Color goodtobad = Color.Lerp(Color.gray, Color.red, ColorHealthPulse);
            		    
                    s_EnergyBar.SetColor(goodtobad);
                    s_EnergyCap.SetColor(goodtobad);
                    
                    ColorHealthPulse -= Time.deltaTime * 1.2F;
                }
                else ColorHealthPulse = 0;
		
            }
        }
  #endregion
  
  #region COMBO
  /// <summary>
  /// Kills at 0 s, 1.5 s and 4 s give combos 1, 2 and 1, since the last gap exceeds COMBO_TIME. The
  /// badge text and pulse appear only from 2 up, and a count above the saved best updates the save
  /// and fires its notification.
  /// </summary>
  public void TryCombo(Transform t)
  {
      float last = Time.realtimeSinceStartup - lastComboTime;
         
      Vector3 guipos = D_DrakkarGUI.MainGUI.ConvertToGUIPosition(t, Camera_SC.instance.maincamera);
      
      // The badge sits 0.6 GUI units above the hit transform's screen position.
      s_Combo.SetPosition(guipos.x, guipos.y + 0.6F);
      
      if (last <= Game_SC.COMBO_TIME) currentCombo++;
      
      else currentCombo = 1;
      
      lastComboTime = Time.realtimeSinceStartup;
      
      if (currentCombo >= 2) 
      {
            Player.MaxCombo = Mathf.Max(Player.MaxCombo, currentCombo);
            
            if (currentCombo > Player.SaveGame.MaxCombo)
            {
                Player.SaveGame.MaxCombo = currentCombo;
                Player.Notify_MaxCombo();
            }
         
            
            s_Combo.SetText("x" + currentCombo );
            
            ComboPulse = 1;
            
            }
  
  }
  #endregion


  #region COMBAT NOTIFICATION
  /// <summary>
  /// Combat starts when the notification count leaves zero: music switches and the timer resets.
  /// When the count returns to zero, combat ends after 2.5 s, and recording 0 stops that branch. On
  /// a UFO level it never ends here. endCombatTimer is reset only on entry.
  /// </summary>
  public void HandleCombatNotification()
  {
  
        if (lastCombatNotification != 0 && Player.CombatNotifications == 0)
        {
            Player.ActiveInstant = false;
            if (!instance.ufoLevel && endCombatTimer >= 2.5F)
            {
                Player.InCombat = false;
                
                lastCombatNotification = Player.CombatNotifications;
                
                if (!MusicManager.instance.mainMusicOn) MusicManager.EndCombat();
                
                
                }
            endCombatTimer += Time.deltaTime;
        }
        
        if (lastCombatNotification == 0 && Player.CombatNotifications != 0)
        {
            Player.InCombat = true;
            
            endCombatTimer = 0;
            
            lastCombatNotification = Player.CombatNotifications;
            
            MusicManager.PlayCombat();
        }
    
    
  
  }
  #endregion
  
  #region PAUSE
  public void HandlePause()
  {
    
    // While the weapon or trap drawer, a confirm dialog or the achievements view is open, pause
    // input is left to them.
    if (
       (Charlie_SC.instance.WeaponGUIControl.Open 
       || Charlie_SC.instance.TrapGUIControl.Open
       || Confirm_SC.visible
       || AchieView.Open
       ))
            return;
    
        if (DrakkarJoypad.GetPause()
        || DrakkarInput.GetBack()
        || DrakkarInput.Button(s_Pause)
        )
        {State_Machine.Change_State((byte)Game_SM.STATES.PAUSE);}
        
  }
  #endregion
  
  
  
  #region EVENTS
  
  #region APPLICATION EVENTS
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // Only a suspend during play pauses and silences the game. The resume branch has no
            // such guard: the "pause" sent here has left RUN by the time the game comes back.
            if (current_state != (byte)Game_SM.STATES.RUN) return;
            Get_Msg("pause", this);
            
            // In the first second after start-up, the volume changes are skipped on both suspend
            // and resume.
            if (Time.realtimeSinceStartup > 1.0F)
            {
                AudioManager.SetTypeVolume(SoundFX.TYPE.MUSIC, 0 );
                AudioManager.SetTypeVolume(SoundFX.TYPE.SOUND, 0 );
                AudioManager.SetTypeVolume(SoundFX.TYPE.AMBIENCE, 0 );
                
                // Channels 0 and 1 are muted and 2 and 3 stopped; on resume only 0 and 1 get their
                // volume back.
                _audioM.SetVolume(0, 0);
                _audioM.SetVolume(1, 0);
                _audioM.StopSound(2);
                _audioM.StopSound(3);
                }
            // Recorded so resume can restore joypad mode and the Shield controller settings.
            WasNvidiaShield = DrakkarJoypad.JoyPad && DrakkarJoypad.CurrentController == DrakkarJoypad.CONTROLLERS.NVIDIA_SHIELD;
        }
        else
        {
		
            if (Time.realtimeSinceStartup > 1.0F)
            {
                
                AudioManager.SetTypeVolume(SoundFX.TYPE.MUSIC, 1.0F );
                AudioManager.SetTypeVolume(SoundFX.TYPE.SOUND, 1.0F );
                AudioManager.SetTypeVolume(SoundFX.TYPE.AMBIENCE, 1.0F );
                _audioM.SetVolume(0, 1.0F);
                _audioM.SetVolume(1, 1.0F);
                }
                
            if (WasNvidiaShield)
            {
                DrakkarJoypad.JoyPad = true;
				DrakkarJoypad.Pro_Controller = true;
                DrakkarJoypad.CurrentController = DrakkarJoypad.CONTROLLERS.NVIDIA_SHIELD;
                DrakkarConsole.Log("NVIDIA SHIELD - RESTORED!");
				}
        }


    }
    #endregion
  #endregion
    
  }

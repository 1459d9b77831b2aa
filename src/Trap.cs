/*
 * Handles a placed trap in one of two ways. Instant traps of type FREEZE or AIRSTRIKE fire once
 * when re-enabled: they issue a command through Player, spawn ActivationFX on the player, set
 * Player.ActiveInstant for a fixed time and then disable themselves. Every other trap resets its
 * state on enable, hands its weapon to the player character and plays its idle animation. A timed
 * trap expires after LifeTime. An untimed trap waits for a Puppets or BossPart collider, then
 * plays ActivationAnim and disables when it ends. Destroy decrements Player.CurrentTrapsNum.
 */
using Drakkar;
using UnityEngine;

public class Trap : MonoBehaviour
{

    internal GameObject _gameObject;
    internal Transform _transform;
    internal Animation _animation;

    [PreferenceSpecific(450)] public bool Timed = true;
    [PreferenceSpecific(445)] public float LifeTime = 10f;
    private float life = 0;
    [PreferenceSpecific(440)] public Instant_Type Instant;
    [PreferenceSpecific(430)] public string IdleAnim = string.Empty;
    [PreferenceSpecific(420)] public string ActivationAnim = string.Empty;

    public Weapon weaponComponent;
    [Spawnable] public GameObject ActivationFX, DestroyFX;

    private int responseLayer, bossPartLayer;

    private bool activated = false;

    void Awake()
    {
        _gameObject = gameObject;
        _transform = transform;
        _animation = animation;
        responseLayer = LayerMask.NameToLayer("Puppets");
        bossPartLayer = LayerMask.NameToLayer("BossPart");
    }
    private bool firstBoot = true;

    void OnEnable()
    {
        // The first OnEnable is skipped, so setup and instant effects run only from the second
        // enable onward.
        if (firstBoot)
        {
            firstBoot = false;
            return;
        }
        switch (Instant)
        {
            case Instant_Type.FREEZE:
                // Freeze all enemies
                Player.CommandResponses = 0;
                Player.FreezeCommand();
                if (ActivationFX) D_MainSpawner.spawn(ActivationFX, Charlie_SC.instance._transform);
                Player.ActiveInstant = true;
                Tweener.DelayCall(Charlie_SC.instance, (t) => { Player.ActiveInstant = false; }, Charlie_SC.FREEZE_TIME);
                _gameObject.SetActive(false);
                break;
            case Instant_Type.AIRSTRIKE:
                // AIRSTRIKE needs targets: CountTargetables should raise CommandResponses from 0.
                // If no handler is registered, or the count stays at 0, the method returns with
                // the trap still active and nothing spawned.
                Player.CommandResponses = 0;
                if (Player.CountTargetables != null)
                {
                    Player.CountTargetables();
                    if (Player.CommandResponses <= 0) return;
                }
                else
                {
                    return;
                }
                if (Player.AirStrikeCommand != null) Player.AirStrikeCommand();

                if (ActivationFX) D_MainSpawner.spawn(ActivationFX, Charlie_SC.instance._transform);
                Player.ActiveInstant = true;
                Tweener.DelayCall(Charlie_SC.instance, (t) => { Player.ActiveInstant = false; }, Charlie_SC.AIRSTRIKE_TIME);
                _gameObject.SetActive(false);
                break;
            default:
                fadeFX = false;
                life = 0;
                activated = false;
                if (weaponComponent && Charlie_SC.instance) weaponComponent.SetWielder(Charlie_SC.instance._gameObject);
                if (IdleAnim != string.Empty)
                {
                    _animation.Play(IdleAnim);
                }
                break;
        }
    }

    void OnDisable()
    {
        if (Instant == Instant_Type.FREEZE) Player.CurrentTrapsNum--;
    }

    private bool fadeFX = false;
    void Update()
    {
        if (Timed)
        {
            life += Time.deltaTime;
            // DestroyFX is spawned 0.3 s before expiry. With LifeTime 10 it appears once life
            // passes 9.7, and the trap disables after 10. fadeFX limits it to one spawn per
            // enable.
            if (!fadeFX && life > (LifeTime - 0.3f))
            {
                fadeFX = true;
                FadeFX(0f);
            }
            if (life > LifeTime)
            {
                Destroy();
            }
        }
    }

    private void DelayedDestroy(float t)
    {
        Destroy();
    }

    void OnTriggerEnter(Collider coll)
    {
        // Only untimed traps react to contact, and only once per enable.
        if (!Timed && !activated)
        {
            if (coll.gameObject.layer == responseLayer)
            {
                Activate();
            }
            else if (coll.gameObject.layer == bossPartLayer)
            {
                Activate();
            }
        }
    }

    /// <summary>
    /// Activate the Trap
    /// </summary>    
    private void Activate()
    {
        activated = true;
        if (ActivationFX)
        {
            D_MainSpawner.spawn(ActivationFX, _transform);
        }
        if (ActivationAnim != string.Empty)
        {
            _animation.Play(ActivationAnim);
            // DelayedDestroy and FadeFX take a float so they can be passed as Tweener callbacks.
            // The FX fires 0.3 s before the activation animation ends, and the trap is disabled at
            // its end.
            Tweener.DelayCall(this, DelayedDestroy, _animation[ActivationAnim].length);
            Tweener.DelayCall(this, FadeFX, _animation[ActivationAnim].length - 0.3f);
        }
        else
        {
            Destroy();
        }
    }

    /// <summary>
    /// Trap Destroy
    /// </summary>
    private void Destroy()
    {
        _gameObject.SetActive(false);
        Player.CurrentTrapsNum--;
    }

    private void FadeFX(float t)
    {
        if (DestroyFX)
        {
            D_MainSpawner.spawn(DestroyFX, _transform);
        }
    }
}

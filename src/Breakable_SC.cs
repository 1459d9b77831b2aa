/*
 * Makes a scene object that breaks after enough damage. Breakable_SC holds the setup: energy,
 * effects, optional bonus spawns, a rumble target and a controller to wake on break. Breakable_SM
 * handles "hit" messages. While alive, a hit lowers the energy and flashes the "Hit" skin, with
 * hit effects for most damage types. On death the object marks itself destroyed, notifies the
 * player, pops a random bonus, spawns the destroy effect, hides, plays a sequence and sends "on"
 * to ActivateOnBreak. A destroyed object stays hidden even if it is enabled again.
 */
using Drakkar;
using UnityEngine;
using System;

public class Breakable_SC : State_Controller
{
    public PuppetProperties Properties;
    public Transform FxSpot;

    [Spawnable]
    public GameObject HitFX;

    [Spawnable]
    public GameObject DestroyFX;

    [Serializable]
    public class SpawnArray
    {
        [Spawnable]
        public GameObject spawnable;
    }

    public SpawnArray[] BonusObject;

    public Transform RumbleTarget;

    public State_Controller ActivateOnBreak;

    /// <summary>
    /// Set once the object breaks; later hits are ignored and OnEnable hides the object again.
    /// </summary>
    internal bool destroyed = false;

    public string SequencerFX = "Rumble";

    /// <summary>
    /// -10 marks no pending flash; a hit sets it to 0.1 seconds.
    /// </summary>
    internal float whiteFlashTime = -10;

    private void OnEnable()
    {
        if (destroyed)
            _gameObject.SetActive(false);
    }

    private void OnDrawGizmos()
    {
        if (Gizmo && ActivateOnBreak)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawLine(transform.position, ActivateOnBreak.transform.position);
            Gizmos.DrawSphere(ActivateOnBreak.transform.position, 0.3f);
        }
    }
}

public class Breakable_SM : Drakkar.StateMachine<Breakable_SC>
{
    public enum STATES
    {
        INIT,
        NUM_STATES
    }

    public STATES InitialState;

    private void Awake()
    {
        Init_StateMachine((byte)STATES.NUM_STATES, (byte) InitialState);
    }

    protected override void Setup_States()
    {
        Register_Msg("hit", MSG_Hit);
        Set_Event(Drakkar.SM_MACHINE_EVENT.EXTERNAL_UPDATE, ExternalUpdate);

        Edit_State((byte) STATES.INIT);
        Set_State_Event(Drakkar.SM_STATE_EVENT.ENTER, Init_StateEnter);
    }

    /// <summary>
    /// Damage is applied before the death check, so a single hit can break the object.
    /// </summary>
    private void MSG_Hit()
    {
        if (sc.destroyed) return;

        int i = 0;

        // ENERGY is damage per second, so it is scaled by the frame time.
        if (sc.Params.P1 == (int)DAMAGE_TYPE.ENERGY)
            sc.Properties.ApplyDamage(sc.Params.F1 * Time.deltaTime);
        else sc.Properties.ApplyDamage(sc.Params.F1);

        if (sc.Properties.IsDead())
        {
            sc.destroyed = true;
            Player.Notify_Box();
            if (sc.BonusObject != null && sc.BonusObject.Length > 0)
            {
                // The integer Random.Range leaves out its upper bound, so three entries give an
                // index of 0, 1 or 2.
                i = UnityEngine.Random.Range(0, sc.BonusObject.Length);
                GameObject go = sc.BonusObject[i].spawnable;
                if (go)
                    if (D_MainSpawner.spawn(go))
                    {
                        // After a successful spawn, the transform read from
                        // D_MainSpawner.instance.tr is moved under this object's parent, and its
                        // Bonus pops up at this object's position.
                        D_MainSpawner.instance.tr.parent = sc._transform.parent;
                        D_MainSpawner.instance.tr.GetComponent<Bonus>().PopUp(sc._transform.position);
                    }
            }

            D_MainSpawner.spawn(sc.DestroyFX, sc.FxSpot);
            sc._gameObject.SetActive(false);
            // An empty SequencerFX skips the sequence; otherwise it is looked up by name, "Rumble"
            // by default.
            if (sc.SequencerFX != string.Empty)
                Sequencer.Sequences[sc.SequencerFX].Play();
            if (sc.ActivateOnBreak) //enable guard
                sc.ActivateOnBreak.Get_Msg("on", sc);
        }
        else
        {
            if (sc.HitFX)
                if (sc.Params.P1 != (int)DAMAGE_TYPE.ENERGY)
                {
                    D_MainSpawner.spawn(sc.HitFX, sc.FxSpot);
                    Rumbler.Play_Rumble(sc, sc.RumbleTarget, 0.1f, 0.1f);
                }

            sc._skin.SetSkin("Hit");
            sc.whiteFlashTime = 0.1f;
        }
    }

    private void Init_StateEnter()
    {
        // Entering INIT refills energy, so the object starts each run at full strength.
        sc.Properties.ResetEnergy();
    }


    /// <summary>
    /// Counts the flash down, then resets the skin once and returns to the -10 idle value.
    /// </summary>
    private void ExternalUpdate()
    {
        if (sc.whiteFlashTime > -10)
        {
            if (sc.whiteFlashTime > 0)
                sc.whiteFlashTime -= Drakkar.DrakkarTime.DeltaTime();
            else
            {
                sc._skin.Reset();
                sc.whiteFlashTime = -10;
            }
        }
    }
}

/*
 * Drives one damageable part of a boss. FirstBoot resets its energy, gives it an AudioManager and
 * lets it take harm. A "hit" message applies damage from Params (P1 is the damage type, F1 the
 * amount), flashes the "Hit" skin and plays the hit sound. Once the part is dead it tells its boss
 * and hides itself. "Frozen" and "Unfreeze" switch the freeze skin and flag; ExternalUpdate counts
 * the flash time down and restores the right skin.
 */
using UnityEngine;

public class BossPart_SM : Drakkar.StateMachine<BossPart_SC>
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
        Set_Event(Drakkar.SM_MACHINE_EVENT.FIRST_BOOT, FirstBoot);
        Set_Event(Drakkar.SM_MACHINE_EVENT.EXTERNAL_UPDATE, ExternalUpdate);
        Register_Msg("hit", MSG_Hit);
        Register_Msg("Frozen", () =>
        {
            sc._skin.SetSkin("Freeze");
            sc.frozen = true;
        });
        Register_Msg("Unfreeze", () =>
        {
            sc._skin.Reset();
            sc.frozen = false;
        });
    }

    private void MSG_Hit()
    {
        if (!sc.canBeHarmed) return;

        // A FIRE hit never harms a part, and it skips the flash and the sound too.
        if (sc.Params.P1 == (int)DAMAGE_TYPE.FIRE) return;

        sc._skin.SetSkin("Hit");
        sc.whiteFlashTime = 0.1f;

        // The frozen multiplier is written back into sc.Params.F1, so the damage below already
        // includes it.
        if (sc.frozen) sc.Params.F1 *= Charlie_SC.FREEZE_DAMAGE;
        if (sc.HitSound)
            sc.Audio.AddSound(sc.HitSound);

        // ENERGY and FIRE are treated as damage per second, so it is scaled by the frame time.
        if (sc.Params.P1 >= (int)DAMAGE_TYPE.ENERGY)
            sc.Properties.ApplyDamage(sc.Params.F1 * Time.deltaTime);
        else sc.Properties.ApplyDamage(sc.Params.F1);

        if (sc.Properties.IsDead())
        {
            // P1 is set before the message so the boss can read which part died; the part is then
            // deactivated.
            sc.Boss.Params.P1 = sc.BossPart;
            sc.Boss.Get_Msg("leg--", sc);
            sc._gameObject.SetActive(false);
        }
    }

    private void FirstBoot()
    {
        sc.Properties.ResetEnergy();
        sc.Audio = new Drakkar.AudioManager(sc._gameObject);
        sc.canBeHarmed = true;
    }


    private void ExternalUpdate()
    {
        // -10 means no flash is pending. A hit sets 0.1, which counts down each update until it
        // reaches zero or less; the skin is then restored once.
        if (sc.whiteFlashTime > -10)
        {
            if (sc.whiteFlashTime > 0)
                sc.whiteFlashTime -= Drakkar.DrakkarTime.DeltaTime();
            else
            {
                // A frozen part goes back to the "Freeze" skin so the hit flash does not wipe out
                // the frozen look.
                if (!sc.frozen)
                    sc._skin.Reset();
                else sc._skin.SetSkin("Freeze");

                sc.whiteFlashTime = -10;
            }
        }
    }
}

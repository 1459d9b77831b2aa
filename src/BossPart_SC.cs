using Drakkar;

/// <summary>
/// One leg of the boss: it takes hits on its own energy and, when that runs out, tells the boss
/// which leg it was (BossPart_SM).
/// </summary>
public class BossPart_SC : State_Controller
{
    /// <summary>
    /// The boss's leg arrays (Legs, LegsDamage, LegsParticles, LegsController) are in this order.
    /// </summary>
    public enum UFO_PARTS
    {
        L_LEG,
        C_LEG,
        R_LEG
    }

    public Ufo_SC Boss;
    public byte BossPart;
    public PuppetProperties Properties;
    public SoundFX HitSound;

    internal bool frozen;
    internal bool canBeHarmed;
    internal float whiteFlashTime = -10;
    internal AudioManager Audio;
}

using UnityEngine;
using Drakkar;

/// <summary>
/// The scene's music on channel 0 of its own AudioManager: the main track (or the alternate one,
/// chosen by a Teleport), swapped for the combat track while enemies fight the hero.
/// </summary>
public class MusicManager : MonoBehaviour
{
    public static MusicManager instance;

    public SoundFX Music;
    public SoundFX AlternateMusic;
    public SoundFX CombatMusic;

    internal bool UseAlternate;
    internal bool mainMusicOn;
    internal AudioManager Audio;

    void Awake()
    {
        instance = this;
        Audio = new AudioManager(gameObject, 1);
    }

    public static void PlayMusic()
    {
        instance.Audio.PlaySound(instance.UseAlternate ? instance.AlternateMusic : instance.Music, 0);
        instance.mainMusicOn = true;
    }

    public static void SetMusicVolume(float volume)
    {
        instance.Audio.SetVolume(0, volume);
    }

    public static void PlayCombat()
    {
        if (!instance.CombatMusic) return;
        instance.Audio.PlaySound(instance.CombatMusic, 0);
        instance.mainMusicOn = false;
    }

    /// <summary>
    /// Back to the main track, unless it is already playing.
    /// </summary>
    public static void EndCombat()
    {
        if (!instance.mainMusicOn) PlayMusic();
    }
}

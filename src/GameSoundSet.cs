using System;
using Drakkar;

/// <summary>
/// The level's shared sounds (Game_SC.Sounds): pickups, GUI buttons and the results screen.
/// </summary>
[Serializable]
public class GameSoundSet
{
    public SoundFX Coin;
    public SoundFX Health;
    public SoundFX Recharge;
    public SoundFX GUIButton;
    public SoundFX GUIBack;
    public SoundFX LevelComplete;
    public SoundFX FinalMedal;
}

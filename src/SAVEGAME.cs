/// <summary>
/// Holds one saved game's data as plain public fields: level progress, difficulty, weapon and trap
/// info arrays of 16, three-slot presence flags and slot assignments, coins, settings and lifetime
/// counters. The fixed arrays are allocated with default values, Version defaults to 1 and AutoAim
/// to 2, and EnemyTypes has no initializer, so it starts out null. The class has no behavior; other
/// code reads and writes it.
/// </summary>
public class SAVEGAME
{
	public int Version = 1;

	public int MaxLevel;

	public int CurrentLevel;

	public int LastLevel;

	public DIFFICULTY Difficulty = DIFFICULTY.NORMAL;

	public WeaponInfo[] WeaponsInfo = new WeaponInfo[16];

	public WeaponInfo[] GunsInfo = new WeaponInfo[16];

	public WeaponInfo[] EnergyInfo = new WeaponInfo[16];

	public WeaponInfo[] TrapsInfo = new WeaponInfo[16];

	public bool[] WeaponsPresent = new bool[3];

	public bool[] TrapsPresent = new bool[3];

	public int WeaponNumber;

	public int TrapNumber;

	public WeaponType CurrentWeaponType;

	public WeaponType lastShootableType;

	public int CurrentTrap;

	public int Coins;

	public bool HighQuality = true;

	public float AutoAim = 2f;

	public int[] WeaponSlots = new int[3];

	public int[] TrapSlots = new int[3];

	public int jumps;

	public int jumpAttack;

	public int kills;

	public int MaxCombo;

	public int cuts;

	public int fragged;

	public int falls;

	public int deaths;

	public int boxBreak;

	public int heartsCollected;

	public int coinsCollected;

	public int gearsSlotted;

	public int bossesDefeated;

	public byte[] LevelsPrizes = new byte[30];

	public byte[] LevelsDifficulty = new byte[30];

	public bool[] EnemyTypes;

	public bool ShowTutorials = true;

	public int WorldSelected;

	public bool NewSurvival;
}

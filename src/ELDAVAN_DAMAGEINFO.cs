/// <summary>
/// Declares shared game enumerations with no logic or explicit values, so each constant's integer
/// is its position from zero: in BONUS_TYPE, COIN is 0 and LASER is 24.
/// </summary>
public enum Attack_State
{
	ENTER, UPDATE, EXIT
}

public enum BONUS_TYPE
{
	/// <summary>
	/// Adding or reordering constants shifts every later constant's integer, which matters wherever
	/// these values are stored or compared as numbers.
	/// </summary>
	COIN,
	HEALTH,
	RECHARGE_GUN,
	RECHARGE_ENERGY,
	KEY,
	BASEBALL_BAT,
	PISTOL,
	ENERGY_SHOCK,
	LEGHOLD,
	CIRCULAR_SAW,
	KNIFE,
	KATANA,
	AXE,
	UZI,
	ENERGY_PLASMA,
	ENERGY_LASER,
	FREEZE,
	MINE,
	SHOTGUN,
	BAZOOKA,
	LASERSWORD,
	ENERGY_DARK,
	VAMPIRE_BOMB,
	AIRSTRIKE,
	LASER
}

public enum CAMERA_MODE
{
	Normal,
	Vertical,
	Backward
}

public enum DAMAGE_TYPE 
{
	BLUNT,
	CUT,
	GUN,
	ENERGY,
	FIRE
}

public enum DIFFICULTY
{
	EASY,
	NORMAL,
	HARD
}

public enum GAMEMODE
{
	NORMAL,
	SURVIVAL
}

public enum Hazard_Activation
{
	Always_Active,
	Triggered,
	Sleeping
}

public enum Hazard_Behaviour
{
	Always_Active,
	Activate,
	Activate_and_Deactivate,
	Trigger_Area_Activation,
	Sleeping
}

public enum Instant_Type
{
	/// <summary>
	/// NONE is 0, the default an unassigned Instant_Type field holds.
	/// </summary>
	NONE,
	FREEZE,
	AIRSTRIKE
}
public enum PUPPET_TYPE
{
	WEREWOLF,
	FRANKIE,
	DRACULA,
	MUMMY,
	SHAOLIN,
	SAMURAI,
	NINJA,
	ONI,
	OGRE,
	ELF,
	WIZARD,	
	DRAGON
}

public enum TRAPS
{
	Leghold,
	Saw,
	Freeze,
	Mine,
	VampireBomb,
	AirStrike,
	Laser,
}

public enum TUTORIALS
{
	MOVE,
	JUMP,
	DOUBLE_JUMP,
	BASEBALL_BAT,
	LEVER,
	MISSING_GEAR,
	SHOOT,
	DEPOT,
	PUSH,
	TRAP,
	GAUNTLET,
	SELECT_TRAP,
	WELL,
	SHOOT_BUTTON,
	BOUNCING_RAYS
}

public enum WeaponType
{
	CUT,
	GUN,
	ENERGY
}

/*
 * Holds the settings for wave spawning: spawn points, a serializable list of SpawnWave entries,
 * controllers to activate when waves end, and runtime counters. The shown behaviour draws editor
 * gizmos that link this object to its spawn points, to the floor below them and to activation
 * targets, and reports whether the game is in survival mode.
 */
using UnityEngine;
using Drakkar;

public class WaveSpawner_SC : State_Controller
{
	public enum SPAWN_CHOICE
	{
		CYCLE,
		RANDOM,
	}
	
	
	public State_Controller[]	ActivateOnEnd;
	public Transform[] 			SpawnPoints;
	public int SurvivalMaxRepeat = 3;
	
	
	public SpawnWave[] 			WaveList;
	internal int				ListStep;
	internal int				currentSpawnPoint;
	
	
	internal IntroCamera		_intro;
	internal bool				didIntro;
	
	/// <summary>
	/// Room for ten living puppets at a time, or for the longest wave.
	/// </summary>
	internal Puppet_SC[]		AliveList = new Puppet_SC[10];
	
	public bool					UseImmediateIntro = true;

	void OnDrawGizmos()
	{
		Gizmos.color = Color.magenta;
		
		RaycastHit hit;
		
		foreach (Transform t in SpawnPoints)
		{
			Gizmos.DrawLine(transform.position, t.position);
			Gizmos.DrawSphere(t.position, 0.3f);
			// Casts 30 units straight down against only the Floor layer, built as a single-bit
			// mask from the layer's index.
			if (Physics.Raycast(t.position, Vector3.down, out hit, 30, 1 << LayerMask.NameToLayer("Floor")))
			{
				Gizmos.color = Color.yellow;
				Gizmos.DrawLine(t.position, hit.point);
				Gizmos.DrawWireSphere(hit.point, 0.3f);
			}
		}
		
		Gizmos.color = Color.green;
		
		foreach (State_Controller sc in ActivateOnEnd)
		{
			if (sc != null)
			{
				DrakkarGizmos.DrawArc(transform.position, sc.transform.position, 0.25f, Color.green, Vector3.up);
				Gizmos.DrawSphere(sc.transform.position, 0.3f);
			}
			else
			{
				// A null entry shows an error icon and returns at once, so later targets and all
				// the blue wave lines are not drawn.
				Gizmos.DrawIcon(transform.position, "Error");
				return;
			}
		}
		
		Gizmos.color = Color.blue;
		
		foreach (SpawnWave sw in WaveList)
		{
			// Waves without an end target draw nothing.
			if (sw.ActivateOnEnd != null)
			{
				Gizmos.DrawLine(transform.position, sw.ActivateOnEnd.transform.position);
				Gizmos.DrawSphere(sw.ActivateOnEnd.transform.position, 0.3f);
			}
		}
	}
	
	public bool IsSurvival()
	{
		return (Player.GameMode == GAMEMODE.SURVIVAL);
	}
	
}

[System.Serializable]
public class SpawnWave
{
	public string			name;
	public float			SpawnFrequency = 1;
	public bool				UseIntroHere;
	public WaveSpawner_SC.SPAWN_CHOICE	SpawnType;
	public State_Controller	ActivateOnEnd;
	public int[]			Wave;
	
	internal int			step;
}

using UnityEngine;

/// <summary>
/// The scene's enemy prefabs by index; wave lists (SpawnWave.Wave) and the boss (Ufo_SC.Spawnables)
/// name their enemies by these indices.
/// </summary>
public class EnemyPrefabs : MonoBehaviour
{
    public static GameObject[] Prefabs;

    // Marked so that the spawner pools them for SubSpawner[0].
    [SubSpawnable]
    public GameObject[] Enemies;

    void Awake()
    {
        Prefabs = Enemies;
    }
}

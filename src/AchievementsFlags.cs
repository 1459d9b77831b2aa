using System.Linq;

// In AchievementsFlags.cs: a file named Achievements.cs would clash with ACHIEVEMENTS.cs on
// case-insensitive file systems and in MSBuild items.

/// <summary>
/// The achievements earned on this device, indexed by ACHIEVEMENTS, and each one's Play Games id.
/// </summary>
public static class Achievements
{
    public static bool[] achievements = new bool[(int)ACHIEVEMENTS.ACHIEVEMENT_NUM];

    /// <summary>
    /// Play Games ids, one per ACHIEVEMENTS entry and all different (placeholders: the real ids
    /// are issued by the service).
    /// </summary>
    public static readonly string[] GiD = Enumerable.Range(0, (int)ACHIEVEMENTS.ACHIEVEMENT_NUM)
        .Select(i => "achievement_" + (ACHIEVEMENTS)i).ToArray();
}

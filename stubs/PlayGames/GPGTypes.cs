// Stand-in for the Play Games plugin (vendor SDK): its data types.

public class GPGAchievementMetadata
{
    public string achievementId;

    /// <summary>
    /// 0 unlocked, 1 revealed, 2 hidden.
    /// </summary>
    public int state;
}

public class GPGScore
{
}

public enum GPGToastPlacement
{
    TOP
}

// Stand-in for the Play Games plugin (vendor SDK). Sign-in is not rebuilt: authenticate signs in a
// local player at once. The plugin's licence check always refuses. The achievements unlocked are
// kept in memory for the signed-in player; scores are acknowledged and not kept.
using System.Collections.Generic;
using UnityEngine;

public static class PlayGameServices
{
    const string LocalPlayer = "local player";

    static bool signedIn;
    static GPGToastPlacement toastPlacement;
    static int toastOffset;
    static readonly List<string> unlocked = new List<string>();

    public static void setWelcomeBackToastSettings(GPGToastPlacement placement, int offset)
    {
        toastPlacement = placement;
        toastOffset = offset;
    }

    public static void authenticate()
    {
        signedIn = true;
        Debug.Log("Play Games: welcome back, " + LocalPlayer + " (toast " + toastPlacement + " " + toastOffset + ")");
        GPGManager.authenticationSucceededEvent?.Invoke(LocalPlayer);
        checkLicense();
    }

    // This build holds no licence for the plugin, so the check refuses every time.
    static void checkLicense()
    {
        GPGManager.licenseCheckFailedEvent?.Invoke();
    }

    /// <summary>
    /// The achievements the service knows as unlocked (state 0) for the signed-in player.
    /// </summary>
    public static List<GPGAchievementMetadata> getAllAchievementMetadata()
    {
        List<GPGAchievementMetadata> list = new List<GPGAchievementMetadata>();
        if (signedIn)
        {
            foreach (string id in unlocked)
                list.Add(new GPGAchievementMetadata { achievementId = id, state = 0 });
        }
        return list;
    }

    public static void unlockAchievement(string achievementId)
    {
        if (!signedIn)
        {
            GPGManager.unlockAchievementFailedEvent?.Invoke(achievementId, "not signed in");
            return;
        }
        bool newlyUnlocked = !unlocked.Contains(achievementId);
        if (newlyUnlocked) unlocked.Add(achievementId);
        GPGManager.unlockAchievementSucceededEvent?.Invoke(achievementId, newlyUnlocked);
    }

    public static void submitScore(string leaderboardId, long score)
    {
        if (!signedIn)
        {
            GPGManager.submitScoreFailedEvent?.Invoke(leaderboardId, "not signed in");
            return;
        }
        Dictionary<string, object> report = new Dictionary<string, object>
        {
            { "leaderboardId", leaderboardId },
            { "score", score }
        };
        GPGManager.submitScoreSucceededEvent?.Invoke(leaderboardId, report);
    }
}

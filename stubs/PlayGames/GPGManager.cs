// Stand-in for the Play Games plugin (vendor SDK): the events the plugin raises when its calls
// finish. PlayGameServices raises the ones its stand-in calls can give.
using System;
using System.Collections.Generic;

public static class GPGManager
{
    public static Action<string> authenticationSucceededEvent;
    public static Action<string> authenticationFailedEvent;
    public static Action licenseCheckFailedEvent;
    public static Action<string> profileImageLoadedAtPathEvent;
    public static Action userSignedOutEvent;

    public static Action<string> reloadDataForKeyFailedEvent;
    public static Action<string> reloadDataForKeySucceededEvent;
    public static Action<string> loadCloudDataForKeyFailedEvent;
    public static Action<int, string> loadCloudDataForKeySucceededEvent;
    public static Action<string> updateCloudDataForKeyFailedEvent;
    public static Action<int, string> updateCloudDataForKeySucceededEvent;
    public static Action<string> clearCloudDataForKeyFailedEvent;
    public static Action<string> clearCloudDataForKeySucceededEvent;
    public static Action<string> deleteCloudDataForKeyFailedEvent;
    public static Action<string> deleteCloudDataForKeySucceededEvent;

    public static Action<string, string> unlockAchievementFailedEvent;
    public static Action<string, bool> unlockAchievementSucceededEvent;
    public static Action<string, string> incrementAchievementFailedEvent;
    public static Action<string, bool> incrementAchievementSucceededEvent;
    public static Action<string, string> revealAchievementFailedEvent;
    public static Action<string> revealAchievementSucceededEvent;

    public static Action<string, string> submitScoreFailedEvent;
    public static Action<string, Dictionary<string, object>> submitScoreSucceededEvent;
    public static Action<string, string> loadScoresFailedEvent;
    public static Action<List<GPGScore>> loadScoresSucceededEvent;
}

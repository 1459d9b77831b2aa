/*
 * Subscribes to Play Games service events when enabled, logs each result, and keeps
 * Player.GCEnable in step with the connection: success in sign-in, data reload or achievement
 * reveal sets it true, while failures in sign-in, license check, data reload or score submission,
 * and signing out, clear it. After sign-in it caches achievement metadata. A successful data
 * reload copies the service's achievement states into the local achievement table and saves it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// listens for all events from the GooglePlayGameServices class and logs all events
/// </summary>
public class GPGSEventListener : MonoBehaviour
{
	/// <summary>
	/// Achievement metadata fetched after sign-in, or fetched on the first successful reload if
	/// still null.
	/// </summary>
	private List<GPGAchievementMetadata> PGSInfo;
	
	#region Event listener management
	
	/// <summary>
	/// Handlers are attached on each enable, grouped as sign-in, saved data, achievements and
	/// leaderboards.
	/// </summary>
	void OnEnable()
	{
		GPGManager.authenticationSucceededEvent += authenticationSucceededEvent;
		GPGManager.authenticationFailedEvent += authenticationFailedEvent;
		GPGManager.licenseCheckFailedEvent += licenseCheckFailedEvent;
		GPGManager.profileImageLoadedAtPathEvent += profileImageLoadedAtPathEvent;
		GPGManager.userSignedOutEvent += userSignedOutEvent;
		
		GPGManager.reloadDataForKeyFailedEvent += reloadDataForKeyFailedEvent;
		GPGManager.reloadDataForKeySucceededEvent += reloadDataForKeySucceededEvent;
		GPGManager.loadCloudDataForKeyFailedEvent += loadCloudDataForKeyFailedEvent;
		GPGManager.loadCloudDataForKeySucceededEvent += loadCloudDataForKeySucceededEvent;
		GPGManager.updateCloudDataForKeyFailedEvent += updateCloudDataForKeyFailedEvent;
		GPGManager.updateCloudDataForKeySucceededEvent += updateCloudDataForKeySucceededEvent;
		GPGManager.clearCloudDataForKeyFailedEvent += clearCloudDataForKeyFailedEvent;
		GPGManager.clearCloudDataForKeySucceededEvent += clearCloudDataForKeySucceededEvent;
		GPGManager.deleteCloudDataForKeyFailedEvent += deleteCloudDataForKeyFailedEvent;
		GPGManager.deleteCloudDataForKeySucceededEvent += deleteCloudDataForKeySucceededEvent;
		
		GPGManager.unlockAchievementFailedEvent += unlockAchievementFailedEvent;
		GPGManager.unlockAchievementSucceededEvent += unlockAchievementSucceededEvent;
		GPGManager.incrementAchievementFailedEvent += incrementAchievementFailedEvent;
		GPGManager.incrementAchievementSucceededEvent += incrementAchievementSucceededEvent;
		GPGManager.revealAchievementFailedEvent += revealAchievementFailedEvent;
		GPGManager.revealAchievementSucceededEvent += revealAchievementSucceededEvent;
		
		GPGManager.submitScoreFailedEvent += submitScoreFailedEvent;
		GPGManager.submitScoreSucceededEvent += submitScoreSucceededEvent;
		GPGManager.loadScoresFailedEvent += loadScoresFailedEvent;
		GPGManager.loadScoresSucceededEvent += loadScoresSucceededEvent;
	}
	
	#endregion
	
	
	//
	// Sign In/Out
	//

	void authenticationSucceededEvent(string param)
	{
		Drakkar.DDebug.Log ("GPGS Enabled: " + param);
		
		Player.GCEnable = true;
		
		// Caching metadata here lets the reload handler skip its own fetch.
		PGSInfo = PlayGameServices.getAllAchievementMetadata();
	}
	
	/// <summary>
	/// A sign-in failure disables service use until a later success event sets the flag again.
	/// </summary>
	void authenticationFailedEvent(string error)
	{
		Drakkar.DDebug.Log ("GPGS Disabled: " + error);
		
		Player.GCEnable = false;
	}
	
	void licenseCheckFailedEvent()
	{
		Debug.Log("licenseCheckFailedEvent");
		
		// A failed license check counts as disconnected, like a sign-in failure.
		Player.GCEnable = false;
	}

	
	void profileImageLoadedAtPathEvent(string path)
	{
		Debug.Log("profileImageLoadedAtPathEvent: " + path);
	}

	
	void userSignedOutEvent()
	{
		Debug.Log("userSignedOutEvent");
		
		// Signing out clears the flag the same way as a failed sign-in.
		Player.GCEnable = false;
	}

	
	//
	// Saved Games/Cloud
	//
	
	void reloadDataForKeyFailedEvent(string error)
	{
		Debug.Log("reloadDataForKeyFailedEvent: " + error);
		
		Player.GCEnable = false;
	}
	
	
	void reloadDataForKeySucceededEvent(string param)
	{
		Player.GCEnable = true;
		if(PGSInfo == null)
			PGSInfo = PlayGameServices.getAllAchievementMetadata();
		
		Drakkar.DDebug.Log ("ACHIEVEMENT SYNC!");
		// The id-to-index map is built once and kept on Player: Achievements.GiD[j] maps to j for
		// each j below ACHIEVEMENT_NUM. Dictionary.Add throws if two entries share an id.
		if(Player.GiDConv == null)
		{
			Player.GiDConv = new Dictionary<string, int>();
			for(int j = 0; j < (int)ACHIEVEMENTS.ACHIEVEMENT_NUM; j++)
			{
				Player.GiDConv.Add(Achievements.GiD[j], j);
			}
		}
		
		// Only entries whose state is 0 are copied, and only as true, so no local achievement is
		// cleared here; an id missing from GiDConv makes the indexer throw.
		foreach(var a in PGSInfo)
		{
			if(a.state == 0)
				Achievements.achievements[Player.GiDConv[a.achievementId]] = true;
		}
		
		// The merged table is saved once after the loop rather than once per achievement.
		Player.SaveAchievements();
		
	}
	
	
	/// <summary>
	/// The cloud data handlers from here on only log; none of them changes game state.
	/// </summary>
	void loadCloudDataForKeyFailedEvent(string error)
	{
		Debug.Log("loadCloudDataForKeyFailedEvent: " + error);
	}
	
	
	void loadCloudDataForKeySucceededEvent(int key, string data)
	{
		Debug.Log("loadCloudDataForKeySucceededEvent:" + data);
	}
	
	
	void updateCloudDataForKeyFailedEvent(string error)
	{
		Debug.Log("updateCloudDataForKeyFailedEvent: " + error);
	}
	
	
	void updateCloudDataForKeySucceededEvent(int key, string data)
	{
		Debug.Log("updateCloudDataForKeySucceededEvent: " + data);
	}
	
	
	void clearCloudDataForKeyFailedEvent(string error)
	{
		Debug.Log("clearCloudDataForKeyFailedEvent: " + error);
	}
	
	
	void clearCloudDataForKeySucceededEvent(string param)
	{
		Debug.Log("clearCloudDataForKeySucceededEvent: " + param);
	}
	
	
	void deleteCloudDataForKeyFailedEvent(string error)
	{
		Debug.Log("deleteCloudDataForKeyFailedEvent: " + error);
	}

	
	void deleteCloudDataForKeySucceededEvent(string param)
	{
		Debug.Log("deleteCloudDataForKeySucceededEvent: " + param);
	}

	
	//
	// Achievements
	//
	void unlockAchievementFailedEvent(string achievementId, string error)
	{
		// The achievement unlock and increment handlers only log their results.
		Debug.Log("unlockAchievementFailedEvent. achievementId: " + achievementId + ", error: " + error);
	}
	
	
	void unlockAchievementSucceededEvent(string achievementId, bool newlyUnlocked)
	{
		Debug.Log("unlockAchievementSucceededEvent. achievementId: " + achievementId + ", newlyUnlocked: " + newlyUnlocked);
	}
	
	
	void incrementAchievementFailedEvent(string achievementId, string error)
	{
		Debug.Log("incrementAchievementFailedEvent. achievementId: " + achievementId + ", error: " + error);
	}
	
	
	void incrementAchievementSucceededEvent(string achievementId, bool newlyUnlocked)
	{
		Debug.Log("incrementAchievementSucceededEvent. achievementId: " + achievementId + ", newlyUnlocked: " + newlyUnlocked);
	}
	
	
	void revealAchievementFailedEvent(string achievementId, string error)
	{
		Debug.Log("revealAchievementFailedEvent. achievementId: " + achievementId + ", error: " + error);
	}

	
	void revealAchievementSucceededEvent(string achievementId)
	{
		// A successful reveal raises the flag again, without logging the achievement id.
		Drakkar.DDebug.Log ("Play Services Connesso - Punteggio inviato");
		Player.GCEnable = true;
	}
	
	
	//
	// Leaderboards
	//
	void submitScoreFailedEvent(string leaderboardId, string error)
	{
		// A failed score submission clears the flag; the leaderboard id and error are not logged.
		Drakkar.DDebug.Log ("Play Services Non connesso - Punteggio non inviato");
		Player.GCEnable = false;
	}
	
	
	void submitScoreSucceededEvent(string leaderboardId, Dictionary<string, object> scoreReport)
	{
		Debug.Log("submitScoreSucceededEvent");
		// The score report dictionary is dumped through the Prime31 logging helper.
		Prime31.Utils.logObject(scoreReport);
	}
	
	
	void loadScoresFailedEvent(string leaderboardId, string error)
	{
		Debug.Log("loadScoresFailedEvent. leaderboardId: " + leaderboardId + ", error: " + error);
	}
	
	
	void loadScoresSucceededEvent(List<GPGScore> scores)
	{
		// Loaded scores are only logged, not stored.
		Debug.Log("loadScoresSucceededEvent");
		Prime31.Utils.logObject(scores);
	}
	
}

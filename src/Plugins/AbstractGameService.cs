/*
 * Defines a game-service contract that does not depend on the platform: an id pair per platform
 * for each achievement, a record of achievement status, and an abstract service. Login and
 * achievement calls on the service return nothing. Instead, each implementation reports results
 * through public Action callbacks with a success flag and a message. Subscribers must attach to
 * those callbacks to learn the outcome.
 */
using System;

[Serializable]
public struct GSAchievementId {

    public string androidId;
    public string iOSId;

    /// <summary>
    /// Returns the id for the running platform. Any platform other than Android or iPhone,
    /// including the editor, gets an empty string, so callers must handle empty ids.
    /// </summary>
    public string GetPlatformId() {
        if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android) {
            return androidId;
        } else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer) {
            return iOSId;
        }

        return string.Empty;
    }

}

public struct GSAchievement {

    public string identifier;
    public bool isHidden;
    public bool completed;
    public DateTime lastReportedDate;
    public float percentComplete;

    /// <summary>
    /// Assigns every field as given; percentComplete is not range-checked here.
    /// </summary>
    public GSAchievement(string identifier, float percentComplete, bool completed, DateTime lastReportedDate, bool isHidden) {
        this.identifier = identifier;
        this.percentComplete = percentComplete;
        this.completed = completed;
        this.lastReportedDate = lastReportedDate;
        this.isHidden = isHidden;
    }

}

/// <summary>
/// Abstract game service.
/// </summary>
public abstract class AbstractGameService {

    /// <summary>
    /// Raised when User has been authenticated successfully
    /// </summary>
    public Action<bool, string> onAuthenticated;

    /// <summary>
    /// Report Achievement success 
    /// </summary>
    public Action<bool, string> onAchievementReported;

    /// <summary>
    /// Get achievement list
    /// </summary>
    public Action<bool, string, GSAchievement[]> onAchievementLoaded;

    /// <summary>
    /// Reset achievements
    /// </summary>
    public Action<bool, string> onAchievementReset;

    public abstract bool IsPlayerAuthenticated {
        get;
    }

    public abstract string PlayerAlias {
        get;
    }
    public abstract string PlayerIdentifier {
        get;
    }
    public abstract bool IsPlayerUnderage { get; }

    public abstract void Login();
    public abstract void LoginSilently();
    public abstract void Logout();

    /// <summary>
    /// percent is a completion percentage; each implementation decides how partial values are
    /// handled.
    /// </summary>
    public abstract void ReportAchievement(string identifier, float percent, bool showNotification);
    public abstract void GetAchievements();
    public abstract void ShowAchievements();
    public abstract void ResetAchievements();

}

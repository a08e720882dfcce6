using System;

public static class GameServices {

    private static AbstractGameService current;

    /// <summary>
    /// Raised when User has been authenticated successfully
    /// </summary>
    public static Action<bool, string> onAuthenticated;

    /// <summary>
    /// Report Achievement success 
    /// </summary>
    public static Action<bool, string> onAchievementReported;

    /// <summary>
    /// Get achievement list
    /// </summary>
    public static Action<bool, string, GSAchievement[]> onAchievementLoaded;

    /// <summary>
    /// Creates the service and forwards its actions through the static handlers below, so callers
    /// subscribe here regardless of the implementation.
    /// </summary>
    static GameServices() {
        current = new GSGooglePlayGames();

        if (current == null) {
            current = new GSTemporary();
        }

        current.onAuthenticated += OnAuthenticated;
        current.onAchievementReported += OnAchievementReported;
        current.onAchievementLoaded += OnAchievementLoaded;
    }

    #region Accesors

    /// <summary>
    /// Is the Player authenticated
    /// </summary>
    public static bool IsPlayerAuthenticated {
        get { return current != null ? current.IsPlayerAuthenticated : false; }
    }

    /// <summary>
    /// Persisted result of the last authentication callback, unlike IsPlayerAuthenticated, which
    /// asks the service live.
    /// </summary>
    public static bool IsLoggedIn {
        get { return Prefs.GetIsLoggedInToGameService(); }
    }

    /// <summary>
    /// Player alias
    /// </summary>
    public static string PlayerAlias {
        get { return current != null ? current.PlayerAlias : string.Empty; }
    }

    /// <summary>
    /// Player id
    /// </summary>
    public static string PlayerIdentifier {
        get { return current != null ? current.PlayerIdentifier : string.Empty; }
    }

    /// <summary>
    /// Whether the current logged in player is underage
    /// </summary>
    public static bool IsPlayerUnderage {
        get { return current != null ? current.IsPlayerUnderage : false; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Authenticate user with Game Service
    /// </summary>
    public static void Login() {
        // With no service, login fails through onAuthenticated instead of being silently dropped.
        if (current != null) {
            current.Login();
        } else {
            if (onAuthenticated != null) {
                onAuthenticated(false, "No suitable game service found");
            }
        }
    }

    /// <summary>
    /// Silently log in with Game Service
    /// </summary>
    public static void LoginSilently() {
        if (current != null) {
            current.LoginSilently();
        } else {
            if (onAuthenticated != null) {
                onAuthenticated(false, "No suitable game service found");
            }
        }
    }

    /// <summary>
    /// Log out using the Game Service
    /// </summary>
    public static void Logout() {
        if (current != null) {
            current.Logout();
        }
    }

    /// <summary>
    /// Report achievement progress to the Game Service
    /// </summary>
    /// <param name="identifier">identifier of achievement</param>
    /// <param name="percent">percentage of completion</param>
    /// <param name="showNotification">show notification on achievement success</param>
    public static void ReportAchievement(string identifier, float percent, bool showNotification) {
        if (current != null) {
            // When not authenticated, the failure goes to onAuthenticated, not
            // onAchievementReported.
            if (IsPlayerAuthenticated) {
                current.ReportAchievement(identifier, percent, showNotification);
            } else {
                if (onAuthenticated != null) {
                    onAuthenticated(false, "Player is not authenticated!");
                }
            }
        } else {
            if (onAuthenticated != null) {
                onAuthenticated(false, "No suitable game service found");
            }
        }
    }

    /// <summary>
    /// Get achievements from Game Service
    /// </summary>
    public static void GetAchievements() {
        if (current != null) {
            if (IsPlayerAuthenticated) {
                current.GetAchievements();
            } else {
                if (onAchievementLoaded != null) {
                    // Failures pass an empty array, never null.
                    onAchievementLoaded(false, "Player is not authenticated", new GSAchievement[0]);
                }
            }
        } else {
            if (onAchievementLoaded != null) {
                onAchievementLoaded(false, "No suitable game service found", new GSAchievement[0]);
            }
        }
    }

    /// <summary>
    /// Display the achievement UI from Game Service
    /// </summary>
    public static void ShowAchievements() {
        // Does nothing at all when not authenticated; no callback fires.
        if (current != null) {
            if (IsPlayerAuthenticated) {
                current.ShowAchievements();
            }
        }
    }

    /// <summary>
    /// Unlike the other achievement calls, there is no authentication check here.
    /// </summary>
    public static void ResetAchievements() {
        if (current != null) {
            current.ResetAchievements();
        }
    }

    #endregion

    #region Events

    private static void OnAuthenticated(bool success, string message) {
        // Persist first, so listeners reading IsLoggedIn inside the callback see the new value. A
        // sign-out stores false the same way.
        Prefs.SetIsLoggedInToGameService(success);

        if (onAuthenticated != null) {
            onAuthenticated(success, message);
        }
    }

    private static void OnAchievementReported(bool success, string message) {
        if (onAchievementReported != null) {
            onAchievementReported(success, message);
        }
    }

    private static void OnAchievementLoaded(bool success, string message, GSAchievement[] achievements) {
        if (onAchievementLoaded != null) {
            onAchievementLoaded(success, message, achievements);
        }
    }

    #endregion
}

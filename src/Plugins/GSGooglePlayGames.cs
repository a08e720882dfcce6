using Prime31;

/// <summary>
/// Game service using Google Play Games.
/// </summary>
public class GSGooglePlayGames : AbstractGameService {
    /// <summary>
    /// Set on successful authentication and null until then, so PlayerAlias and PlayerIdentifier
    /// return empty strings before the first login.
    /// </summary>
    private GPGPlayerInfo playerInfo;

    /// <summary>
    /// Initializes a new instance of the <see cref="GSGooglePlayGames"/> class.
    /// </summary>
    public GSGooglePlayGames() {
        // The plugin events are static. These handlers turn them into this instance's actions.
        GPGManager.authenticationSucceededEvent += this.OnAuthenticationSucceeded;
        GPGManager.authenticationFailedEvent += this.OnAuthenticationFailed;
        GPGManager.userSignedOutEvent += this.OnUserSignedOut;

        GPGManager.incrementAchievementFailedEvent += this.OnIncrementAchievementFailed;
        GPGManager.incrementAchievementSucceededEvent += this.OnIncrementAchievementSucceeded;
    }

    /// <summary>
    /// Finalizes an instance of the <see cref="GSGooglePlayGames"/> class.
    /// </summary>
    ~GSGooglePlayGames() {
        // If this class was listening to events, unbind it
        GPGManager.authenticationSucceededEvent -= this.OnAuthenticationSucceeded;
        GPGManager.authenticationFailedEvent -= this.OnAuthenticationFailed;

        GPGManager.incrementAchievementFailedEvent -= this.OnIncrementAchievementFailed;
        GPGManager.incrementAchievementSucceededEvent -= this.OnIncrementAchievementSucceeded;
    }

    /// <summary>
    /// Returns true if Player is authenticated with Google Play Games
    /// </summary>
    public override bool IsPlayerAuthenticated {
        get {
            // Asks the plugin directly, so this can be true before playerInfo has been fetched.
            return PlayGameServices.isSignedIn();
        }
    }

    /// <summary>
    /// Returns the players alias
    /// </summary>
    public override string PlayerAlias {
        get {
           return playerInfo != null ? playerInfo.name : string.Empty ;
        }
    }

    public override string PlayerIdentifier {
        get {
            return playerInfo != null ? playerInfo.playerId : string.Empty;
        }
    }

    /// <summary>
    /// Returns wether or not the current login player is underage
    /// </summary>
    /// <value>Always <c>false</c>.</value>
    public override bool IsPlayerUnderage {
        get {
            return false;
        }
    }

    /// <summary>
    /// Authenticates the player with Google Play Games
    /// </summary>
    public override void Login() {
        PlayGameServices.authenticate();
    }

    /// <summary>
    /// Attempts to silently authenticate the player with Google Play Games
    /// </summary>
    public override void LoginSilently() {
        PlayGameServices.attemptSilentAuthentication();
    }

    /// <summary>
    /// Logs the player out with the Google Play Game Services API
    /// </summary>
    public override void Logout() {
        PlayGameServices.signOut();
    }

    public override void ReportAchievement(string identifier, float percent, bool showNotification) {
        // Unlocking is all-or-nothing here. Progress below 100 is not sent and raises no callback.
        if (percent >= 100) {
            PlayGameServices.unlockAchievement(identifier, showNotification);
        }
    }

    public override void GetAchievements() { }

    public override void ShowAchievements() {
        PlayGameServices.showAchievements();
    }

    public override void ResetAchievements() { }

    #region Events
    /// <summary>
    /// Raised when Google Play Games has successfully authenticated the player
    /// </summary>
    /// <param name="message">Success message</param>
    private void OnAuthenticationSucceeded(string message) {
        // Player info is fetched before notifying, so listeners can read PlayerAlias and
        // PlayerIdentifier inside their callback.
        this.playerInfo = PlayGameServices.getLocalPlayerInfo();

        if (this.onAuthenticated != null) {
            this.onAuthenticated(true, message);
        }
    }

    /// <summary>
    /// Raised when Google Play Games was unable to authenticate the player
    /// </summary>
    /// <param name="message">Failure message</param>
    private void OnAuthenticationFailed(string message) {
        if (this.onAuthenticated != null) {
            this.onAuthenticated(false, message);
        }
    }

    private void OnUserSignedOut() {
        if (this.onAuthenticated != null) {
            // Sign-out reuses onAuthenticated with success false, so GameServices also stores the
            // player as logged out.
            this.onAuthenticated(false, "User signed out!");
        }
    }

    /// <summary>
    /// Raised when incrementing an achievement has succeeded
    /// </summary>
    /// <param name="achievementId">Achievement.</param>
    /// <param name="newlyUnlocked">If set to <c>true</c> newly unlocked.</param>
    private void OnIncrementAchievementSucceeded(string achievementId, bool newlyUnlocked) {
        // If the player didn't actually unlock the achievement, ignore the event
        if (!newlyUnlocked) {
            return;
        }

        // Uses a fixed message; the achievement id is not passed on.
        if (this.onAchievementReported != null) {
            this.onAchievementReported(true, "Success!");
        }
    }

    /// <summary>
    /// Raised when an achievement fails to be reported
    /// </summary>
    /// <param name="achievementId">Achievement identifier</param>
    /// <param name="errorMessage">Error message</param>
    private void OnIncrementAchievementFailed(string achievementId, string errorMessage) {
        // Failures are reported whether or not the achievement was newly unlocked.
        if (this.onAchievementReported != null) {
            this.onAchievementReported(false, errorMessage);
        }
    }

    #endregion

}

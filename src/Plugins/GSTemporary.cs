/// <summary>
/// Temporary class for stand in and testing purposes if no gameservice
/// plugin is loaded.
/// </summary>
public class GSTemporary : AbstractGameService {

    public GSTemporary() { }

    public override bool IsPlayerAuthenticated {
        get { return false; }
    }

    public override string PlayerAlias {
        get { return string.Empty; }
    }

    public override string PlayerIdentifier {
        get { return string.Empty; }
    }

    public override bool IsPlayerUnderage {
        get { return false; }
    }

    /// <summary>
    /// Callbacks fire synchronously inside the call, so subscribers must attach before calling.
    /// </summary>
    public override void Login() {
        if (onAuthenticated != null) {
            onAuthenticated(false, "Not supported!");
        }
    }

    public override void LoginSilently() {
        if (onAuthenticated != null) {
            onAuthenticated(false, "Not supported!");
        }
    }

    /// <summary>
    /// Logout also reports through onAuthenticated with false, so a listener that records login
    /// state records logged out.
    /// </summary>
    public override void Logout() {
        if (onAuthenticated != null) {
            onAuthenticated(false, "Not supported!");
        }
    }

    public override void ReportAchievement(string identifier, float percent, bool showNotification) {
        if (onAchievementReported != null) {
            onAchievementReported(false, "Not supported!");
        }
    }

    /// <summary>
    /// Passes an empty array, not null, so handlers can iterate the result directly.
    /// </summary>
    public override void GetAchievements() {
        if (onAchievementLoaded != null) {
            onAchievementLoaded(false, "Not supported!", new GSAchievement[] { });
        }
    }

    /// <summary>
    /// Has no callback to report through, so it does nothing.
    /// </summary>
    public override void ShowAchievements() {
    }

    public override void ResetAchievements() {
        if (onAchievementReset != null) {
            onAchievementReset(false, "Not supported!");
        }
    }

}

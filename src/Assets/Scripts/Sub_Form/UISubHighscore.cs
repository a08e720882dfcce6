/*
 * Drives the highscore page of the end-of-level screen: points, a star matching the number of
 * fulfilled objectives, the level leaderboard and either the success or the failure button set.
 * Replay buttons spend energy when the level needs it, wait for the energy animations and restart
 * the game, or open the energy shop when energy is short. The next and home buttons mark an ad and
 * return to the main scene. Visibility fades through a CanvasGroup coroutine unless forced. When
 * the player is not logged in, the page listens for a login so it can refresh and fetch the
 * leaderboard once the login succeeds.
 */
#region Using Directives

using System.Collections;

using UnityEngine;
using UnityEngine.UI;

#endregion

/// <summary>
/// The class handling the UI for displaying level highscore.
/// </summary>
public class UISubHighscore : MonoBehaviour
{
    #region Editor Properties
    
    [Header("References")]
    [SerializeField]
    private CanvasGroup group;
    
    [Header("Points")]
    [SerializeField]
    private Text textPoints;
    [SerializeField]
    private GameObject textObj;
    [SerializeField]
    private GameObject starsObj;
    
    [Header("Leaderboard")]
    [SerializeField]
    private UILeaderboardContent leaderboardContent;
    
    [Header("Buttons")]
    [SerializeField]
    private UIButtonBehaviour facebookLoginButton;
    [SerializeField]
    private UIButtonBehaviour facebookInviteButton;
    [SerializeField]
    private GameObject buttonsSuccessObj;
    [SerializeField]
    private GameObject buttonsFailureObj;
    [SerializeField]
    private UIButtonEnergy buttonSuccesReplay;
    [SerializeField]
    private UIButtonBehaviour buttonSuccesNext;
    [SerializeField]
    private UIButtonBehaviour buttonFailureHome;
    [SerializeField]
    private UIButtonEnergy buttonFailureReplay;
    
    [Header("Animation")]
    [SerializeField]
    private float duration = 1.0f;
    
    [Header("Stars")]
    [SerializeField]
    private Image[] stars = new Image[] { };
    
    #endregion
    #region Properties

    /// <summary>
    /// Tracks the object's own active flag, which SetVisibility turns on at once and the fade
    /// coroutine turns off only after fading out.
    /// </summary>
    public bool IsVisible { get { return gameObject.activeSelf; } }
    
    #endregion
    #region Monobehaviour Functions

    private void Awake()
    {
        buttonSuccesReplay.onClicked += OnButtonReplayClicked;
        buttonSuccesNext.onClicked += OnButtonNextClickedSuccess;
        buttonFailureHome.onClicked += OnButtonNextClickedFailure;
        buttonFailureReplay.onClicked += OnButtonReplayClicked;
        
        facebookLoginButton.onClicked += OnFacebookButtonClicked;
        facebookInviteButton.onClicked += OnInviteClicked;

        if (Energy.Instance != null)
        {
            Energy.Instance.onEnergyCountChanged += OnEnergyCountChanged;
        }

        if (Leaderboard.Instance != null)
        {
            Leaderboard.Instance.onGetLeaderboardComplete += OnGetLeaderboardComplete;
        }

        // Login listeners are added only when the player is not yet logged in. They are removed
        // after a successful login, or when the login state turns true outside a login process.
        if (WebBackendHandler.Instance != null && !WebBackendHandler.Instance.IsLoggedIn)
        {
            WebBackendHandler.Instance.onLoggedInChanged += OnLoggedInChanged;

            FacebookLoginHandler loginHandler = FacebookLoginHandler.Instance;

            if (loginHandler != null)
            {
                loginHandler.onLoginProcessCompleted += OnLoginProcessCompleted;
            }
        }
    }

    private void OnDestroy()
    {
        if (Energy.Instance != null)
        {
            Energy.Instance.onEnergyCountChanged -= OnEnergyCountChanged;
        }

        if (Leaderboard.Instance != null)
        {
            Leaderboard.Instance.onGetLeaderboardComplete -= OnGetLeaderboardComplete;
        }

        if (WebBackendHandler.Instance != null)
        {
            WebBackendHandler.Instance.onLoggedInChanged -= OnLoggedInChanged;
        }

        FacebookLoginHandler loginHandler = FacebookLoginHandler.Instance;

        if (loginHandler != null)
        {
            loginHandler.onLoginProcessCompleted -= OnLoginProcessCompleted;
        }
    }

    #endregion
    #region Public Functions

    public void Setup(Data.Objective[] objectives, 
                      int points, 
                      bool success)
    {
        // Stops any fade or replay coroutine started earlier before the page contents are reset.
        StopAllCoroutines();

        // Starts at -1 so the count becomes a zero-based star index: with 2 of the first 3
        // objectives fulfilled the value is 1 and only stars[1] is shown; with none fulfilled no
        // star is shown.
        int completedObjectiveCount = -1;
        // Only the first three objectives count toward the stars.
        for (int i = 0; i < Mathf.Min(3, objectives.Length); ++i)
        {
            if (objectives[i].IsFulfilled())
            {
                ++completedObjectiveCount;
            }
        }

        leaderboardContent.RefreshLeaderboard(LevelController.Instance.CurrentInfo, true);
        starsObj.SetActive(success);

        for (int i = 0; i < stars.Length; ++i)
        {
            stars[i].gameObject.SetActive(i == completedObjectiveCount);
        }

        textObj.SetActive(true);
        textPoints.gameObject.SetActive(true);
        // The format adds group separators, so 12345 becomes "12,345" where the current culture
        // groups digits with commas.
        textPoints.text = points.ToString("#,##0");
        buttonsSuccessObj.SetActive(success);
        buttonsFailureObj.SetActive(!success);
    }
    
    #endregion
    #region Private Functions

    private void OnGetLeaderboardComplete(int worldId, 
                                          int levelId, 
                                          bool success)
    {
        if (success)
        {
            Data.LevelInfo info = LevelController.Instance.CurrentInfo;
            leaderboardContent.RefreshLeaderboard(info, false);
        }
    }

    private void OnButtonReplayClicked(object[] objs)
    {
        // Restarts at once when the level needs no energy or there is no energy system; otherwise
        // UseEnergy decides between the animated restart and the energy shop.
        if (!LevelController.Instance.CurrentInfo.RequiresEnergy || Energy.Instance == null)
        {
            RestartGame();
        }
        else if (Energy.Instance.UseEnergy())
        {
            UIManager.Instance.SetInputEnabled(false);
            // Input stays disabled until RestartGame re-enables it after the energy animations
            // finish.
            StartCoroutine(DoAnimatePlay(Game.Instance.Current == Game.EState.Won));
        }
        else
        {
            UIFormShopEnergy form = UIManager.Instance.GetForm<UIFormShopEnergy>();
            form.SetVisibility(true, false);
        }
    }

    /// <summary>
    /// Home after a failure and next after a success differ only in the flag passed to
    /// MarkShowOnLoad.
    /// </summary>
    private void OnButtonNextClickedFailure(object[] objs)
    {
        if (UIAudioController.Instance != null)
        {
            UIAudioController.Instance.MultiStageMusicController.FadeOut();
        }

        UIManager.Instance.SetInputEnabled(false);

        if (AdsManager.Instance != null)
        {
            AdsManager.Instance.MarkShowOnLoad(false);
        }

        SceneChanger.Instance.ChangeTo(EScene.Main);
    }

    private void OnButtonNextClickedSuccess(object[] objs)
    {
        if (UIAudioController.Instance != null)
        {
            UIAudioController.Instance.MultiStageMusicController.FadeOut();
        }

        UIManager.Instance.SetInputEnabled(false);

        if (AdsManager.Instance != null)
        {
            AdsManager.Instance.MarkShowOnLoad(true);
        }

        SceneChanger.Instance.ChangeTo(EScene.Main);
    }

    private void OnEnergyCountChanged(int value)
    {
        // A zero count is ignored; the replay button for the current won or lost state is refilled
        // only while this page is active.
        if (value != 0 && IsVisible)
        {
            bool isSuccess = Game.Instance.Current == Game.EState.Won;
            
            if (isSuccess)
            {
                buttonSuccesReplay.Refill();
            }
            else
            {
                buttonFailureReplay.Refill();
            }
        }
    }

    private IEnumerator DoAnimation(bool isVisible, 
                                    float delay)
    {
        yield return new WaitForSeconds(delay);

        // Skips the fade when hiding a group that is already transparent.
        if (isVisible || group.alpha > 0.0f)
        {
            float time = 0.0f;
            // Progress runs from 0 to 1 over duration seconds, whatever the starting alpha; a
            // duration of zero gives an infinite float speed, so the fade ends on its first frame.
            float speed = 1.0f / duration;
            float from = group.alpha;
            float target = isVisible ? 1.0f : 0.0f;

            while (time < 1.0f)
            {
                time = Mathf.Clamp01(time + Time.deltaTime * speed);
                group.alpha = Mathf.Lerp(from, target, time);

                yield return null;
            }
        }

        // The object is deactivated only after the fade-out, so IsVisible stays true while the
        // page is fading.
        if (!isVisible)
        {
            gameObject.SetActive(false);
        }
    }

    private IEnumerator DoAnimatePlay(bool isSuccess)
    {
        UIFormBase ui = UIManager.Instance.GetForm<UIFormBase>();
        UIButtonEnergy formButton = isSuccess ? buttonSuccesReplay : buttonFailureReplay;

        formButton.Use();

        // The restart waits until both the base form's energy display and the pressed replay
        // button have stopped animating.
        while (ui.IsEnergyIsAnimating() || formButton.IsAnimating())
        {
            yield return null;
        }

        RestartGame();
    }

    private void RestartGame()
    {
        UIManager.Instance.SetInputEnabled(true);
        Game.Instance.Restart();
    }

	#endregion
	#region Public Visibility Functions

    public void SetVisibility(float delay, 
                              bool visible, 
                              bool isForced = false)
    {
        // Activated first because Unity cannot start a coroutine on an inactive object; a hide
        // then fades out before deactivating.
        gameObject.SetActive(true);

        StopAllCoroutines();
        
        if (visible)
        {
            // Replay buttons are set from whether the level needs energy and whether any is left,
            // before the page appears.
            bool hasEnergy = Energy.Instance != null && Energy.Instance.Value > 0;
            bool requiresEnergy = LevelController.Instance.CurrentInfo.RequiresEnergy;
            
            buttonFailureReplay.Set(requiresEnergy, hasEnergy);
            buttonSuccesReplay.Set(requiresEnergy, hasEnergy);
        }

        // A forced change ignores the delay, skips the fade and sets the active flag and alpha at
        // once.
        if (isForced)
        {
            gameObject.SetActive(visible);
            group.alpha = visible ? 1.0f : 0.0f;
        }
        else
        {
            StartCoroutine(DoAnimation(visible, delay));
        }

        // Showing this page re-enables input on the base form, which the end-game form disables
        // while rewards are being claimed.
        if (visible)
        {
            var form = UIManager.Instance.GetForm<UIFormBase>();
            form.SetInputEnabled(true);
        }
    }
    
    #endregion
    #region Facebook Functions

    private void OnInviteClicked(object[] objs)
    {
        Facebook.ShowAppInviteDialog();
    }

    private void OnFacebookButtonClicked(object[] objs)
    {
        if (FacebookLoginHandler.Instance != null)
        {
            FacebookLoginHandler.Instance.Login();
        }
    }

    private void OnLoggedInChanged(bool state)
    {
        if (state)
        {
            FacebookLoginHandler loginHandler = FacebookLoginHandler.Instance;
        
            if (loginHandler != null)
            {
                // During a login process the completion handler stays subscribed so it can refresh
                // the leaderboard; otherwise the completion listener is dropped without a refresh.
                if (loginHandler.IsLoggingIn)
                {
                    return;
                }

                loginHandler.onLoginProcessCompleted -= OnLoginProcessCompleted;
            }
        }
    }

    private void OnLoginProcessCompleted(bool success)
    {
        // A failed login keeps the subscription, so a later successful attempt still refreshes the
        // leaderboard.
        if (!success)
        {
            return;
        }
        
        Data.LevelInfo info = LevelController.Instance.CurrentInfo;

        leaderboardContent.RefreshLeaderboard(info, false);

        if (Leaderboard.Instance != null)
        {
            // Requests fresh leaderboard data; OnGetLeaderboardComplete refreshes the content
            // again on any successful leaderboard result.
            Leaderboard.Instance.Fetch(info.WorldId, info.Id);
        }

        FacebookLoginHandler loginHandler = FacebookLoginHandler.Instance;

        if (loginHandler != null)
        {
            loginHandler.onLoginProcessCompleted -= OnLoginProcessCompleted;
        }
    }
    
    #endregion
}

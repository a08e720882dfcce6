/*
 * Shows the end-of-level screen. Setup sets a success or failure banner and chooses between a
 * reward-claim page and a highscore page. The claim page appears only on success with at least one
 * objective that is fulfilled, uncollected and unlocked. When its claiming completes, the form
 * waits pageChangeDelay seconds and swaps to the highscore page. The base form's input is disabled
 * while rewards are being claimed and re-enabled whenever this form is hidden.
 */
#region Using Directives

using System.Collections;

using UnityEngine;

#endregion

/// <summary>
/// The class handling the form that show when the level has been finished.
/// </summary>
public class UIFormEndGame : UIForm
{
    private enum EPage : byte
    {
        Reward,
        Highscore
    }

    #region Editor Properties

    [Header("Pages")]
    [SerializeField]
    private UISubClaimReward subClaimReward;
    [SerializeField]
    private UISubHighscore subHighscore;

    [Header("Banner")]
    [SerializeField]
    private UIBanner banner;
    [PALocalization]
    [SerializeField]
    private string bannerSuccess = "You did it!";
    [PALocalization]
    [SerializeField]
    private string bannerFailure = "You failed me!";

    [Header("Animation")]
    [SerializeField]
    private float pageChangeDelay = 2.0f;

    #endregion
    #region Monobehaviour Functions

    protected override void Awake()
    {
        base.Awake();

        subClaimReward.onCompleted += OnClaimRewardCompleted;
    }

    #endregion
    #region Public Functions

    public void Setup(Data.Objective[] objectives, 
                      int points, 
                      bool success)
    {
        SetVisibility(true);

        int fulfilledObjectiveCount = 0;

        for (int i = 0; i < objectives.Length; ++i)
        {
            Data.Objective objective = objectives[i];

            // Only objectives whose reward is still pending count; collected or locked objectives
            // do not open the claim page.
            if (objective.IsFulfilled() && !objective.IsCollected && objective.IsUnlocked)
            {
                ++fulfilledObjectiveCount;
            }
        }

        string text = string.Empty;
        // Banner strings are localization keys; a missing entry shows the key itself.
        string bannerText = success ? bannerSuccess : bannerFailure;

        if (!Localization.TryGet(bannerText, out text))
        {
            text = bannerText;
        }

        if (success)
        {
            banner.Set(text, (int)UIBanner.EBackground.Success);
        }
        else
        {
            banner.Set(text, (int)UIBanner.EBackground.Failure);
        }

        // Forced visibility applies at once, so the next line can read IsVisible and show the
        // highscore page exactly when the claim page stays hidden.
        subClaimReward.SetVisibility(0.0f, success && fulfilledObjectiveCount != 0, true);
        subHighscore.SetVisibility(0.0f, !subClaimReward.IsVisible, true);

        if (subClaimReward.IsVisible)
        {
            subClaimReward.Setup(objectives, points, success);
            subClaimReward.SetVisibility(0.0f, true);

            UIFormBase formBase = UIManager.Instance.GetForm<UIFormBase>();
            
            formBase.SetInputEnabled(false);
        }
        
        // Set up even while hidden, so the page is ready when the delayed swap shows it.
        subHighscore.Setup(objectives, points, success);

        // With nothing to claim the end sound plays now; otherwise OnClaimRewardCompleted plays it
        // once claiming finishes.
        if (fulfilledObjectiveCount == 0 && UIAudioController.Instance != null)
        {
            UIAudioController.Instance.MultiStageMusicController.PlayEndSound(true);
        }
    }

    public override void Close()
    {
        // While rewards are pending, closing claims them instead of leaving; the scene change only
        // happens from the highscore page.
        if (subClaimReward.IsVisible)
        {
            subClaimReward.ClaimAll();
        }
        else if (subHighscore.IsVisible)
        {
            UIManager.Instance.SetInputEnabled(false);

            if (AdsManager.Instance != null)
            {
                // Passes whether the game was won to MarkShowOnLoad before the scene changes.
                AdsManager.Instance.MarkShowOnLoad(Game.Instance.Current == Game.EState.Won);
            }

            SceneChanger.Instance.ChangeTo(EScene.Main);
        }
    }

    #endregion
    #region Private Functions

    private void OnClaimRewardCompleted()
    {
        StartCoroutine(DoChangeFromRewardToHighscore());

        if (UIAudioController.Instance != null)
        {
            UIAudioController.Instance.MultiStageMusicController.PlayEndSound(true);
        }
    }

    private IEnumerator DoChangeFromRewardToHighscore()
    {
        // The delay leaves the claim page on screen for pageChangeDelay seconds after claiming
        // before the highscore page replaces it.
        yield return new WaitForSeconds(pageChangeDelay);
        
        subClaimReward.SetVisibility(0.0f, false);
        subHighscore.SetVisibility(0.0f, true);
    }

    public override void SetVisibility(bool visible, 
                                       bool immediately = false)
    {
        base.SetVisibility(visible, immediately);

        if (!visible)
        {
            UIFormBase formBase = UIManager.Instance.GetForm<UIFormBase>();

            formBase.SetInputEnabled(true);
        }
    }
    
    #endregion
}

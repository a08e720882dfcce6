/*
 * Shows one achievement as a row of stars, a title, a reward, a progress bar and a claim button,
 * and runs the claim sequence when the button is pressed. Set stores the achievement, and Refresh
 * rebuilds every widget from its level, completion and pending-reward state after Reset has
 * stopped coroutines and rewound animations. A click calls Collect, credits soft currency, lights
 * the newly earned star and starts DoClaimAnimation. That coroutine flies coins to the form's coin
 * target, counts the reward text down through DoClaimReward and waits for the claim modifiers to
 * finish. It then redraws the row for the new level and raises onClaimRewardCompleted.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Data;

public class UIAchievement : MonoBehaviour
{
    [Header("Stars")]
    [SerializeField]
    private Image[] starImagesGrayscale = new Image[0];
    [SerializeField]
    private Image[] starImages = new Image[0];
    [SerializeField]
    private UIScaleModifier[] starAnimations = new UIScaleModifier[0];
    /// <summary>
    /// After a claim, the entry at the new CurrentLevel is played, but only when that index is in
    /// range.
    /// </summary>
    [SerializeField]
    private UIScaleModifier[] starGrayscaleAnimations = new UIScaleModifier[0];
    [SerializeField]
    private ParticleSystem[] starParticles = new ParticleSystem[0];

    [Header("Description")]
    [SerializeField]
    private Text titleText = null;
    [SerializeField]
    private Text descriptionText = null;
    [SerializeField]
    private Text rewardText = null;
    [SerializeField]
    private GameObject rewardObj = null;
    [SerializeField]
    private GameObject buttonsObj = null;

    [Header("Progress")]
    [SerializeField]
    private GameObject progressObj = null;
    [SerializeField]
    private Image progressImage = null;
    [SerializeField]
    private Text progressText = null;
    /// <summary>
    /// Joins current and target values, e.g. "1,250" + "/" + "5,000".
    /// </summary>
    [SerializeField]
    private string progressSeparator = "/";

    [Header("Claim")]
    [SerializeField]
    private GameObject claimObj = null;
    [SerializeField]
    private UIButtonBehaviour claimButton = null;
    [SerializeField]
    private GameObject claimButtonTextObj = null;
    [SerializeField]
    private GameObject claimButtonTextGrayscaleObj = null;

    [Header("Completed")]
    [SerializeField]
    private GameObject completedObj = null;
    [SerializeField]
    private UIImageFillModifier completedAnimation = null;
    [SerializeField]
    private GameObject completedBackgroundObj = null;
    /// <summary>
    /// Raised at the end of DoClaimAnimation, after IsAnimating is cleared, with this row as the
    /// argument.
    /// </summary>
    public System.Action<UIAchievement> onClaimRewardCompleted;

    [Header("Coins")]
    [SerializeField]
    private UICoin coinPrefab = null;
    [SerializeField]
    private RectTransform coinDepartureTransform = null;
    /// <summary>
    /// Reward units per flying coin. A reward of 250 gives 250 / 10 = 25 coins; integer division
    /// drops the remainder, so a reward below coinPer spawns no coins.
    /// </summary>
    [SerializeField]
    private int coinPer = 10;
    /// <summary>
    /// Also sets the countdown length: 25 coins × 0.5 s = 12.5 s.
    /// </summary>
    [SerializeField]
    private float timeBetweenCoins = 0.5f;

    [Header("Animations - Other")]
    [SerializeField]
    private UIModifier borderAnimation = null;
    [SerializeField]
    private UIModifier buttonBackgroundAnimation = null;

    [Header("Animations - Claim (Not complete)")]
    [SerializeField]
    private float claimAfterDelay = 2f;
    [SerializeField]
    private UIModifier[] claimAfterAnimations = new UIModifier[0];
    [SerializeField]
    private UIModifier[] claimAfterPostAnimations = new UIModifier[0];

    [Header("Animations - Claim (Complete)")]
    [SerializeField]
    private UIModifier[] claimAfterCompleteAnimations = new UIModifier[0];
    [SerializeField]
    private UIModifier[] claimAfterCompletePostAnimations = new UIModifier[0];

    private Achievement achievement;
    /// <summary>
    /// Counts claim modifiers that have started but not yet reported onComplete; DoClaimAnimation
    /// waits until it drops back to zero.
    /// </summary>
    private int claimAnimationCount;

    /// <summary>
    /// -1 while no achievement has been set.
    /// </summary>
    public int Id { get { return achievement != null ? achievement.Id : -1; } }
    public bool IsCompleted { get { return achievement != null && achievement.IsCompleted; } }
    public bool IsClaimable { get { return achievement != null && achievement.HasRewardWaiting; } }
    /// <summary>
    /// True from the start of DoClaimAnimation until just before onClaimRewardCompleted fires.
    /// </summary>
    public bool IsAnimating { get; private set; }

    /// <summary>
    /// Subscribes the click and star-completion handlers once; OnStarAnimationCompleted maps each
    /// modifier back to its star slot.
    /// </summary>
    private void Awake()
    {
        claimButton.onClicked += OnClaimButtonClicked;
        for (int i = 0; i < starAnimations.Length; i++)
        {
            starAnimations[i].onComplete += OnStarAnimationCompleted;
        }
        Localization.AddListener(OnLanguageUpdated);
    }
    /// <summary>
    /// Removes the listener added in Awake; clearing achievement also turns OnLanguageUpdated into
    /// a no-op.
    /// </summary>
    private void OnDestroy()
    {
        achievement = null;
        Localization.RemoveListener(OnLanguageUpdated);
    }
    /// <summary>
    /// The row shows nothing meaningful until this is called, because Refresh reads every value
    /// from the stored achievement.
    /// </summary>
    public void Set(Achievement achievement)
    {
        this.achievement = achievement;
        Refresh();
    }

    /// <summary>
    /// Exactly one of the two text objects is active; the grayscale one is used while the claim
    /// button is locked.
    /// </summary>
    private void SetButtonTextColor(bool isGrayscale)
    {
        claimButtonTextObj.SetActive(!isGrayscale);
        claimButtonTextGrayscaleObj.SetActive(isGrayscale);
    }

    /// <summary>
    /// Reset runs first and stops all coroutines, so a Refresh during a claim, including one
    /// triggered by a language change, cancels the coin and countdown coroutines.
    /// </summary>
    public void Refresh()
    {
        Reset();

        // first we need to set which of the 'normal stars' to show
        for(int i = 0; i < starImages.Length; i++)
        {
            // With 3 stars and CurrentLevel 2, stars 0 and 1 are shown in color and star 2 in
            // gray.
            starImages[i].enabled = i < achievement.CurrentLevel;
            starImagesGrayscale[i].enabled = i >= achievement.CurrentLevel;
        }

        string title = string.Empty;
        // Falls back to the raw Name when the localization has no entry for it.
        if(!Localization.TryGet(achievement.Name, out title))
        {
            title = achievement.Name;
        }
        titleText.text = title;

        rewardText.text = achievement.GetReward().ToString("#,##0");

        rewardObj.SetActive(!achievement.IsCompleted);

        descriptionText.text = achievement.GetDescription();
        descriptionText.gameObject.SetActive(!achievement.IsCompleted);

        // The progress bar is shown only while the achievement is neither complete nor waiting to
        // be claimed; the claim button takes its place.
        progressObj.SetActive(!achievement.IsCompleted && !achievement.HasRewardWaiting);

        // setup if achievement is completed
        completedObj.SetActive(achievement.IsCompleted);
        completedBackgroundObj.SetActive(achievement.IsCompleted);
        if(achievement.IsCompleted)
        {
            completedAnimation.Reset(true);
        }

        borderAnimation.Go(!achievement.IsCompleted, true);

        // setup for claiming
        claimObj.SetActive(achievement.HasRewardWaiting);

        buttonBackgroundAnimation.Go(achievement.HasRewardWaiting, true);
        buttonsObj.SetActive(!achievement.IsCompleted);

        // Progress values are written only in the in-progress branch, with the fill amount taken
        // from GetNormalizedValue.
        if(achievement.HasRewardWaiting)
        {
            claimButton.interactable = true;
            SetButtonTextColor(false);
        }
        else if(!achievement.IsCompleted)
        {
            progressImage.fillAmount = achievement.GetNormalizedValue();
            progressText.text = achievement.CurrentValue.ToString("#,##0") + progressSeparator + achievement.GetTarget().ToString("#,##0");
        }
    }
    /// <summary>
    /// Clears onComplete on the claim modifiers, so a handler left subscribed by an interrupted
    /// claim cannot decrement the counter of a later one.
    /// </summary>
    private void Reset()
    {
        StopAllCoroutines();
        claimAnimationCount = 0;

        for(int i = 0; i < starGrayscaleAnimations.Length; i++)
        {
            starGrayscaleAnimations[i].Reset();
        }

        for(int i = 0; i < claimAfterAnimations.Length; i++)
        {
            claimAfterAnimations[i].onComplete = null;
            claimAfterAnimations[i].Reset();
        }
        for(int i = 0; i < claimAfterPostAnimations.Length; i++)
        {
            claimAfterPostAnimations[i].Reset();
        }

        for(int i = 0; i < claimAfterCompleteAnimations.Length; i++)
        {
            claimAfterCompleteAnimations[i].onComplete = null;
            claimAfterCompleteAnimations[i].Reset();
        }
        for(int i = 0; i < claimAfterCompletePostAnimations.Length; i++)
        {
            claimAfterCompletePostAnimations[i].Reset();
        }

        completedAnimation.Reset();

        borderAnimation.Reset();
        buttonBackgroundAnimation.Reset();

        for(int i = 0; i < starParticles.Length; i++)
        {
            starParticles[i].Stop();
        }        
    }

    /// <summary>
    /// level is CurrentLevel after Collect, which is used as the index of the next gray star to
    /// animate.
    /// </summary>
    private IEnumerator DoClaimAnimation(int level, int reward)
    {
        IsAnimating = true;

        // The coin target is read from the form once, before any coins spawn.
        UIFormBase ui = MonoSingleton<UIManager>.Instance.GetForm<UIFormBase>();
        Vector2 coinTarget = ui.GetCoinTarget();

        int count = reward / coinPer;
        float duration = count * timeBetweenCoins;

        // The countdown runs alongside the coin spawns for the same total duration.
        StartCoroutine(DoClaimReward(reward, duration));
        for(int i = 0; i < count; i++)
        {
            UICoin coin = Instantiate(coinPrefab);
            RectTransform rt = coin.GetComponent<RectTransform>();
            // Coins are parented to the enclosing Canvas and moved to the last sibling, so they
            // draw above the other UI rather than inside this row.
            rt.SetParent(GetComponentInParent<Canvas>().GetComponent<RectTransform>());
            rt.SetAsLastSibling();
            rt.position = coinDepartureTransform.position;
            rt.localScale = Vector3.one;

            coin.SetTarget(coinTarget);
            coin.Go();

            yield return new WaitForSeconds(timeBetweenCoins);
        }

        yield return new WaitForSeconds(claimAfterDelay);

        // Picks the modifier set according to whether this claim completed the achievement.
        UIModifier[] modifiers = achievement.IsCompleted ? claimAfterCompleteAnimations : claimAfterAnimations;

        for(int i = 0; i < modifiers.Length; i++)
        {
            claimAnimationCount++;
            UIModifier m = modifiers[i];
            // OnClaimAnimationComplete removes this handler again. With an empty array the counter
            // stays at 0, and the wait below passes immediately.
            m.onComplete += OnClaimAnimationComplete;
            m.Go();
        }

        // trigger star animation
        if(level < starGrayscaleAnimations.Length)
        {
            starGrayscaleAnimations[level].Go();
        }        

        while(claimAnimationCount != 0)
        {
            yield return null;
        }

        // set the reward and notification again
        rewardText.text = achievement.GetReward().ToString("#,##0");
        rewardObj.SetActive(!achievement.IsCompleted);

        descriptionText.text = achievement.GetDescription();
        descriptionText.gameObject.SetActive(!achievement.IsCompleted);

        claimObj.SetActive(false);
        progressObj.SetActive(!achievement.IsCompleted);

        progressText.text = achievement.CurrentValue.ToString("#,##0") + progressSeparator + achievement.GetTarget().ToString("#,##0");
        // The bar starts empty for the new level instead of using GetNormalizedValue.
        progressImage.fillAmount = 0;

        completedObj.SetActive(achievement.IsCompleted);
        buttonsObj.SetActive(!achievement.IsCompleted);

        // animate in UI
        modifiers = achievement.IsCompleted ? claimAfterCompletePostAnimations : claimAfterPostAnimations;
        for(int i = 0; i < modifiers.Length; i++)
        {
            modifiers[i].Go(true);
        }

        // try to log in silently
        if (!GameServices.IsPlayerAuthenticated && !Prefs.GetHasAskedForGsLogin())
        {
            GameServices.LoginSilently();
            Prefs.SetHasAskedForGsLogin(true);
        }

        IsAnimating = false;
        if (onClaimRewardCompleted != null)
        {
            onClaimRewardCompleted(this);
        }
    }
    /// <summary>
    /// Counts the reward text down from reward to 0. speed = 1 / duration makes time run from 0 to
    /// 1, e.g. 0.08 per second for 12.5 s. Mathf.Lerp clamps t, so the final frame shows 0.
    /// </summary>
    private IEnumerator DoClaimReward(int reward, float duration)
    {
        if (duration > 0)
        {
            float time = 0f;
            float speed = 1 / duration;

            int v = reward;

            while (time < 1f)
            {
                time += Time.deltaTime * speed;
                v = Mathf.RoundToInt(Mathf.Lerp(reward, 0, time));
                rewardText.text = v.ToString("#,##0");

                yield return null;
            }
        }
        else
        {
            rewardText.text = "0";
            yield return null;
        }
    }

    /// <summary>
    /// objs is ignored. The reward is read before Collect, and that same value is credited and
    /// animated. Nothing happens when Collect returns false.
    /// </summary>
    private void OnClaimButtonClicked(object[] objs)
    {
        int reward = achievement.GetReward();

        if(achievement.Collect())
        {
            // add soft currency
            Prefs.AddSoftCurrency(reward);

            // show stars
            claimButton.interactable = false;
            SetButtonTextColor(true);

            // activate the correct star for claiming
            int level = (int)achievement.CurrentLevel - 1;
            starImages[level].enabled = true;
            starAnimations[level].Go();

            // The completed background turns on right away when this claim finished the
            // achievement.
            completedBackgroundObj.SetActive(achievement.IsCompleted);
            completedAnimation.Go();
            StartCoroutine(DoClaimAnimation((int)achievement.CurrentLevel, reward));
        }
    }
    /// <summary>
    /// On completion, the gray copy of the star is hidden and that slot's particles play. A
    /// modifier not found in starAnimations is ignored.
    /// </summary>
    private void OnStarAnimationCompleted(UIModifier modifier)
    {
        int index = System.Array.IndexOf(starAnimations, modifier);
        if(index != -1)
        {
            starImagesGrayscale[index].enabled = false;
            starParticles[index].Play();
        }
    }
    /// <summary>
    /// The handler unsubscribes itself, so a modifier reused by a later claim is counted only once.
    /// </summary>
    private void OnClaimAnimationComplete(UIModifier modifier)
    {
        claimAnimationCount--;
        modifier.onComplete -= OnClaimAnimationComplete;
    }
    /// <summary>
    /// Re-runs Refresh so the title is re-localized; it does nothing before Set has been called.
    /// </summary>
    private void OnLanguageUpdated()
    {
        if (achievement == null)
        {
            return;
        }

        Refresh();
    }
}

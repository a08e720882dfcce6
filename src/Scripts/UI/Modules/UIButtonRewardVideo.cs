/*
 * Binds a button to a rewarded ad placement. The button stays non-interactable and locked until
 * AdsManager reports the video available, and it shows a cooldown while waiting. A click asks
 * AdsManager to play the video, and a completion for this placement grants the video's energy.
 * Availability events and the per-frame cooldown poll both update interactable and the UILockable
 * together, and localization updates rebuild the incentive text.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIButtonRewardVideo : UIButtonBehaviour
{
    [Header("Ad placement")]
    [SerializeField] private Data.EAdPlacement placement;

    [Header("Text")]
    [SerializeField] private Text cooldownText;
    [SerializeField] private Text incentiveText;
    [PALocalization]
    [SerializeField] private string incentiveKey;

    [Header("UI Lockable")]
    [SerializeField] private UILockable lockable;

    protected override void Start()
    {
        base.Start();

        onClick.AddListener(ShowRewardVideo);

        // Without an AdsManager the button stays disabled, and no ad or localization listeners are
        // added.
        interactable = false;
        if (MonoSingleton<AdsManager>.Instance == null) return;

        MonoSingleton<AdsManager>.Instance.onRewardVideoCompleted += OnRewardVideoCompleted;
        MonoSingleton<AdsManager>.Instance.onRewardVideoAvailabilityChanged += OnRewardVideoAvailabilityChanged;

        interactable = MonoSingleton<AdsManager>.Instance.IsRewardVideoAvailable(placement);
        lockable.SetLock(!interactable);

        Localization.AddListener(OnLanguageUpdated);
    }

    private void Update()
    {
        if (!Application.isPlaying)
            return;
        // Polls only while locked; once the button is interactable, the cooldown text is left as
        // it is.
        if (interactable)
            return;

        if (MonoSingleton<AdsManager>.Instance == null)
            return;
        var cooldown = MonoSingleton<AdsManager>.Instance.GetRewardVideoCooldown(placement);
        // A cooldown at or below zero unlocks the button without waiting for an availability
        // event.
        if(cooldown <= 0)
        {
            cooldown = 0;
            interactable = true;
            lockable.SetLock(!interactable);
            return;
        }

        // Splits the seconds into hours, minutes and seconds; a whole-number cooldown of 3725
        // gives 1:02:05.
        var hrs = cooldown / 3600;
        var min = (cooldown % 3600) / 60;
        var sec = cooldown % 60;

        if (cooldownText != null)
        {
            cooldownText.text = string.Format("{0}:{1}:{2}", hrs, min.ToString("00"), sec.ToString("00"));
        }
        if (cooldownText != null && (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer))
        {
            cooldownText.text = string.Format("{0}:{1}:{2}", hrs, min.ToString("00"), sec.ToString("00"));
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        onClick.RemoveAllListeners();
        Localization.RemoveListener(OnLanguageUpdated);

        if (MonoSingleton<AdsManager>.Instance == null) return;

        MonoSingleton<AdsManager>.Instance.onRewardVideoCompleted -= OnRewardVideoCompleted;
        MonoSingleton<AdsManager>.Instance.onRewardVideoAvailabilityChanged -= OnRewardVideoAvailabilityChanged;
    }

    private void OnRewardVideoCompleted(bool succes, Data.RewardVideo rewardVideo)
    {
        if (rewardVideo == null) return;
        // Completions for other placements are ignored, so several such buttons can share the
        // manager's event.
        if (rewardVideo.Placement.placement != placement) return;

        if (MonoSingleton<Energy>.Instance != null)
        {
            MonoSingleton<Energy>.Instance.AddEnergy(rewardVideo.energyAmount, false);
        }

        if (MonoSingleton<AdsManager>.Instance != null)
        {
            interactable = MonoSingleton<AdsManager>.Instance.IsRewardVideoAvailable(placement);
        }
        lockable.SetLock(true);
    }

    private void OnRewardVideoAvailabilityChanged(Data.EAdPlacement changedPlacement, bool availability)
    {
        if (changedPlacement != placement) return;

        if (MonoSingleton<AdsManager>.Instance != null)
        {
            interactable = MonoSingleton<AdsManager>.Instance.IsRewardVideoAvailable(placement);
        }
        lockable.SetLock(!interactable);
    }

    private void OnLanguageUpdated()
    {
        string incentive;
        // A missing translation falls back to showing the key itself.
        if (!Localization.TryGet(incentiveKey, out incentive))
        {
            incentive = incentiveKey;
        }

        // $1 is replaced with the energy amount of this placement's reward video.
        if (incentive.Contains("$1"))
        {
            var data = MonoSingleton<AdsManager>.Instance.GetRewardVideoByPlacement(placement);
            incentive = incentive.Replace("$1", data.energyAmount.ToString());
        }
        incentiveText.text = incentive;
    }

    private void ShowRewardVideo()
    {
        // Availability is checked again at click time, so a click doesn't request a video the
        // manager reports as unavailable.
        if (MonoSingleton<AdsManager>.Instance != null &&
            MonoSingleton<AdsManager>.Instance.IsRewardVideoAvailable(placement))
        {
            MonoSingleton<AdsManager>.Instance.ShowRewardVideo(placement);
        }
    }
}

/*
 * Reward-video tile that lets the player watch an ad for one placement and grants energy when the
 * video completes. It starts non-interactable. While locked, Update polls AdsManager for the
 * placement's cooldown, shows it as a countdown and unlocks once it reaches zero. Completion and
 * availability events from AdsManager are filtered by placement. After a completed video the tile
 * locks again and the countdown resumes. The incentive text puts the content's energy amount in
 * place of a "$1" marker.
 */
using System;
using UnityEngine;


    public class UIProductRewardVideo : UIProduct
    {
        [SerializeField]
        [Header("Ad placements")]
        private Data.EAdPlacement placement;

        [Header("Lockable")]
        [SerializeField]
        private UILockable lockable;

        [Header("Text components")]
        [SerializeField]
        private UnityEngine.UI.Text cooldownText;
        [SerializeField]
        private UnityEngine.UI.Text incentiveText;
        [PALocalization]
        [SerializeField]
        private string incentiveKey;



        protected override void Awake()
        {
            base.Awake();

            Subscribe();
            // Starting locked makes Update check the cooldown on the first frame and unlock only
            // when AdsManager reports zero or less.
            IsInteractable = false;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Unsubscribe();
        }

        void Update()
        {
            if (!Application.isPlaying)
                return;

            // Once the tile is unlocked, polling stops until a completion or availability change
            // sets IsInteractable back to false.
            if (IsInteractable)
                return;

            if (AdsManager.Instance == null)
                return;

            int secondsTillNextVideo = AdsManager.Instance.GetRewardVideoCooldown(placement);

            // Zero or a negative value means a video can be shown now.
            if (secondsTillNextVideo <= 0)
            {
                secondsTillNextVideo = 0;
                IsInteractable = true;
                lockable.SetLock(!IsInteractable);
                return;
            }

            // Convert seconds to hh:mm:ss format.
            int hours = secondsTillNextVideo / 3600;
            // For 3725 seconds, hours above is 1, minutes is 125 / 60 = 2 and seconds is 5, shown
            // as 1:02:05; hours are not padded.
            int minutes = (secondsTillNextVideo % 3600) / 60;
            int seconds = (secondsTillNextVideo % 60);

            if (cooldownText != null)
                cooldownText.text = $"{hours}:{minutes.ToString("00")}:{seconds.ToString("00")}";

            if (cooldownText != null && (Application.platform == RuntimePlatform.WindowsEditor
                || Application.platform == RuntimePlatform.WindowsPlayer))
                // Update the text on the UI
                cooldownText.text = $"{hours}:{minutes.ToString("00")}:{seconds.ToString("00")}";
        }

        protected override void Subscribe()
        {
            base.Subscribe();

            if (AdsManager.Instance != null)
            {
                AdsManager.Instance.onRewardVideoCompleted += OnRewardVideoCompleted;
                AdsManager.Instance.onRewardVideoAvailabilityChanged += OnRewardVideoAvailabilityChanged;

            }
        }
        protected override void Unsubscribe()
        {
            base.Unsubscribe();

            if (AdsManager.Instance != null)
            {
                AdsManager.Instance.onRewardVideoCompleted -= OnRewardVideoCompleted;
                AdsManager.Instance.onRewardVideoAvailabilityChanged -= OnRewardVideoAvailabilityChanged;

            }
        }

        protected override void OnClicked()
        {
            // Clicks while locked are ignored, so no video is requested during the cooldown.
            if (!IsInteractable)
                return;

            AdsManager.Instance.ShowRewardVideo(placement);
        }

        private void OnRewardVideoCompleted(bool success, Data.RewardVideo reward)
        {
            // AdsManager reports completions for every placement, so results for other placements
            // are ignored.
            if (reward == null)
                return;

            if (reward.Placement.placement != placement)
                return;

            onTransactionCompleted?.Invoke(success, this);

            // The energy amount comes from the reward object, not from this tile's content.
            if (Energy.Instance != null)
                Energy.Instance.AddEnergy(reward.energyAmount, false);

            Analytics.LogRewardVideo();

            if (AdsManager.Instance != null)
                IsInteractable = AdsManager.Instance.IsRewardVideoAvailable(placement);

            lockable.SetLock(true);
        }

        void OnRewardVideoAvailabilityChanged(Data.EAdPlacement changedPlacement, bool availableState)
        {
            if (changedPlacement != placement)
                return;

            if (AdsManager.Instance != null)
                IsInteractable = AdsManager.Instance.IsRewardVideoAvailable(placement);

            lockable.SetLock(!IsInteractable);
        }

        protected override void OnLanguageUpdate()
        {
            base.OnLanguageUpdate();

            if (_content == null)
                return;

            if (!Localization.TryGet(incentiveKey, out string incentiveText))
                incentiveText = incentiveKey;

            // For example, "Watch for $1 energy" with energyAmount 5 becomes "Watch for 5 energy";
            // only the "$1" marker is replaced.
            if (incentiveText.Contains("$1"))
            {
                incentiveText = incentiveText.Replace("$1", _content.energyAmount.ToString());
            }

            this.incentiveText.text = incentiveText;
        }
    }

/*
 * Send-gift tile that lets the player send gifts to friends once per configured interval. Every
 * frame, Update compares GiftReward's last send time with the configured delay. It then either
 * enables the button or shows a countdown in place of the button label. A click opens the friends
 * inviter form. When the player confirms, the tile shows the Facebook game dialog for the chosen
 * ids and asks GiftReward to send. GiftReward's completion result goes through OnPurchaseProduct,
 * which starts the next cooldown on success.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIProductSocialGiftSend : UIProduct
{
    [Header("UI")]
    [SerializeField]
    private Text buttonText;
    [SerializeField]
    private GameObject timeParent;
    [SerializeField]
    private Text hoursText;
    [SerializeField]
    private Text minutesText;
    [SerializeField]
    private Text secondsText;
    [SerializeField]
    private UIButtonBehaviour buttonBehaviour;

    [Header ("Localized")]
    [PALocalization]
    [SerializeField]
    private string sendCompleteKey;

    private UIFormFriendsInviter inviterUI;
    private long[] lastSendIds = new long[0];

    protected override void Awake()
    {
        base.Awake();

        Subscribe();
    }

    protected override void Subscribe()
    {
        base.Subscribe();

        if (GiftReward.Instance != null)
            GiftReward.Instance.onSendCompleted += OnSendComplete;

        if (buttonBehaviour != null)
            buttonBehaviour.onClicked += OnButtonBehaviourClicked;

        // The inviter form is looked up once here, so Unsubscribe detaches from the same instance.
        inviterUI = UIManager.Instance.GetForm<UIFormFriendsInviter>();

        if (inviterUI != null)
            inviterUI.onSendToFriends += OnSendToFriendsClicked;

        Facebook.onGameDialogSucceded += OnGameDialogSucceded;
        Facebook.onGameDialogFailed += OnGameDialogFailed;
    }
    protected override void Unsubscribe()
    {
        base.Unsubscribe();

        if (GiftReward.Instance != null)
            GiftReward.Instance.onSendCompleted -= OnSendComplete;

        if (inviterUI != null)
            inviterUI.onSendToFriends -= OnSendToFriendsClicked;

        Facebook.onGameDialogSucceded -= OnGameDialogSucceded;
        Facebook.onGameDialogFailed -= OnGameDialogFailed;
    }

    void Update()
    {
        int giftRequestDelaySeconds = DataStorage.Configuration.SecondsBetweenGiftSend;
        // The tile is interactable only after the configured number of seconds has passed since
        // the last send.
        IsInteractable = DateTimeHelper.IsAfter(GiftReward.Instance.LastSend, 0, 0, giftRequestDelaySeconds);

        buttonBehaviour.interactable = IsInteractable;

        if (!IsInteractable)
        {
          
            // Visibility is toggled only when it differs, to avoid calling SetActive every frame.
            if (!timeParent.activeSelf)
                SetTimeTextEnabled(true);

            if (buttonText.gameObject.activeSelf)
                SetButtonTextEnabled(false);

            // Time Remaining
            System.TimeSpan timeSpan = GiftReward.Instance.GetTimeTillNextSend();
            // Each field is padded to two digits: 1 h 5 min 9 s left shows 01, 05 and 09.
            // TimeSpan.Hours leaves out whole days.
            hoursText.text = timeSpan.Hours.ToString("#00");
            minutesText.text = timeSpan.Minutes.ToString("00");
            secondsText.text = timeSpan.Seconds.ToString("00");            
        }
        else
        {
            if (timeParent.activeSelf)
                SetTimeTextEnabled(false);

            if (!buttonText.gameObject.activeSelf)
                SetButtonTextEnabled(true);
        }
    }

    private void SetTimeTextEnabled(bool isEnabled)
    {
        timeParent.SetActive(isEnabled);
    }
    private void SetButtonTextEnabled(bool isEnabled)
    {
        buttonText.gameObject.SetActive(isEnabled);
    }

    private void OnGameDialogSucceded(Dictionary<string, object> requestIds)
    { 
        Debug.Log("Game dialog succeded! RequestIds.Count: " + requestIds.Count);
    }

    private void OnGameDialogFailed(int code, string message)
    {
    }

    /// <summary>
    /// Called by the inviter form with the chosen friend ids; a cancelled or failed selection ends
    /// the transaction as a failure without sending anything.
    /// </summary>
    private void OnSendToFriendsClicked(bool success, long[] ids)
    {
        if (success)
        {
            onClicked();
            // Kept so the same ids go to GiftReward; the Facebook dialog takes them as strings.
            lastSendIds = ids;

            List<string> strings = new List<string>();
            for (int i = 0; i < ids.Length; i++)
                strings.Add(ids[i].ToString());

            Facebook.ShowGameDialog("Here's a present!", "Come open your gift!", strings);

            if (GiftReward.Instance != null)
                GiftReward.Instance.Send(lastSendIds, 0, 1);
        }
        else
            OnPurchaseProduct(false);
    }

    void OnSendComplete(bool success)
    {
        if (success)
        {
            UIFormPleaseWait ui = UIManager.Instance.GetForm<UIFormPleaseWait>();

            if (ui != null)
                ui.ShowKey(sendCompleteKey);
        }

        // Reported for both outcomes; a success also shows the completion message.
        OnPurchaseProduct(success);
    }

    void OnButtonBehaviourClicked(object[] objs)
    {
        OnClicked();
    }

    protected override void OnClicked()
    {
        base.OnClicked();

        if (inviterUI != null)
            inviterUI.SetVisibility(true);
    }

    /// <summary>
    /// Does not call the base version; a success records the send time, which restarts the cooldown
    /// checked in Update.
    /// </summary>
    protected override void OnPurchaseProduct(bool success)
    {
        if (success)
        {
            GiftReward.Instance.SetLastSend();

            if (Analytics.Instance != null)
            {
                Analytics.LogSocialGiftSent();
            }
        }
            

        onTransactionCompleted?.Invoke(success, this);
    }
}

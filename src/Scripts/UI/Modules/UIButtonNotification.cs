/*
 * Shows and hides a notification badge on a button together with wiggle modifiers. It starts
 * hidden, hides again on click when hideOnClick is set, and can follow an external bool event
 * passed to Setup.
 */
using UnityEngine;
using System;

public class UIButtonNotification : UIButtonBehaviour
{
    [SerializeField] private UINotification notification;

    [Header("Notification")]
    [SerializeField] private UIModifier[] notificationWiggleImage = new UIModifier[0];

    [Header("Options")]
    [SerializeField] private bool onlyShowOnce = true;
    [SerializeField] private bool hideOnClick = true;
    [SerializeField] private bool showFlag = true;

    private bool hasShownNotification = false;

    protected override void Awake()
    {
        base.Awake();

        onClicked += OnButtonWasClicked;
        HideNotification();
    }

    /// <summary>
    /// Passed by ref so the handler is added to the caller's delegate field itself, not to a copy
    /// of it.
    /// </summary>
    public void Setup(ref Action<bool> onNotificationStateChanged)
    {
        onNotificationStateChanged += OnNotificationStateChanged;
    }

    private void OnNotificationStateChanged(bool showNotification)
    {
        if (showNotification)
        {
            ShowNotification();
        }
        else
        {
            HideNotification();
        }
    }

    public void ShowNotification(int count = 0)
    {
        // hasShownNotification is never cleared here, so with onlyShowOnce the badge can appear
        // only once per instance.
        if (onlyShowOnce && hasShownNotification)
            return;

        hasShownNotification = true;

        for (int i = 0; i < notificationWiggleImage.Length; i++)
        {
            notificationWiggleImage[i].Go(false, false);
        }

        if(notification != null && showFlag)
        {
            // A count of 0 shows the badge without a number; the wiggle modifiers above run even
            // when showFlag suppresses the badge.
            if(count != 0)
            {
                notification.Show(count);
            }
            else
            {
                notification.Show();
            }
        }
    }

    public void HideNotification()
    {
        if (notification != null)
            notification.Hide();

        for (int i = 0; i < notificationWiggleImage.Length; i++)
        {
            notificationWiggleImage[i].Reset(false);
        }
    }

    private void OnButtonWasClicked(object[] objs)
    {
        if(hideOnClick)
        {
            HideNotification();
        }
    }
}

/*
 * Base for one local notification: serialized text, icons, enable flag, id and a delay in seconds.
 * Subclasses override PrepareNotification to compute and store the delay. The manager reads these
 * properties to build its schedule request. Title and subtitle are stored as localization keys and
 * fall back to the raw value when no translation is found.
 */
using System;
using UnityEngine;

[Serializable]
public class LocalNotificationElement
{
    [PALocalization]
    [SerializeField]
    protected string _title;

    [PALocalization]
    [SerializeField]
    protected string _subTitle;

    [SerializeField]
    protected string _smallIcon;

    [SerializeField]
    protected string _largeIcon;

    [SerializeField]
    protected bool _shouldSet;

    [SerializeField]
    [Header("Properties")]
    protected int _id = -1;

    [SerializeField]
    protected int _secondsFromNow = -1;



    public int Id
    {
        get
        {
            return _id;
        }
    }

    public int SecondsFromNow
    {
        get
        {
            return _secondsFromNow;
        }
    }

    public string Title
    {
        get
        {
            string localizedValue;

            return Localization.TryGet(_title, out localizedValue) ? localizedValue : _title;
        }
    }

    public string SubTitle
    {
        get
        {
            string localizedValue;

            return Localization.TryGet(_subTitle, out localizedValue) ? localizedValue : _subTitle;
        }
    }

    public string SmallIcon
    {
        get
        {
            return _smallIcon;
        }
    }

    public string LargeIcon
    {
        get
        {
            return _largeIcon;
        }
    }

    public bool ShouldSet
    {
        get
        {
            return _shouldSet;
        }
    }

    public void SetSecondsFromNow(int seconds)
    {
        // Any delay of zero or less leaves -1 stored, which means not schedulable.
        _secondsFromNow = -1;

        if (seconds <= 0)
        {
            return;
        }

        _secondsFromNow = seconds;
    }

    public virtual void SetShouldSet(bool shouldSet)
    {
        _shouldSet = shouldSet;
    }

    /// <summary>
    /// The base class never has a notification ready.
    /// </summary>
    public virtual bool PrepareNotification()
    { return false;  }
}

/*
 * Base for named tutorials run by UITutorialManager. Play restarts the DoTutorial coroutine and
 * marks the tutorial as playing. Stop ends it and raises onCompleted, and subclasses call Stop at
 * the end of their sequence.
 */
using System;
using System.Collections;
using UnityEngine;

public class UITutorial : MonoBehaviour
{
    public string Name { get { return this._name; } }
    public bool IsPlaying { get; private set; }
    public Action<UITutorial> onCompleted;

    [Header("Name")]
    [SerializeField]
    private string _name = string.Empty;

    /////////////////////////////////////////////////////////////////////

    public virtual bool Play()
    {
        Reset();

        IsPlaying = true;
        StartCoroutine(DoTutorial());

        return true;
    }

    protected virtual IEnumerator DoTutorial()
    {
        yield return null;
    }

    public void Stop()
    {
        Reset();

        if (onCompleted != null)
            onCompleted(this);
    }

    private void Reset()
    {
        IsPlaying = false;
        // Stops every coroutine on this behaviour, including a running DoTutorial.
        StopAllCoroutines();
    }
}

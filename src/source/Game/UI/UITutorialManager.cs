/*
 * Persistent registry of the tutorials assigned in the inspector. It starts, stops and looks them
 * up by name, and forwards each tutorial's completion to onTutorialCompleted.
 */
using System;
using UnityEngine;

public class UITutorialManager : MonoSingleton<UITutorialManager>
{
    public Action<UITutorial> onTutorialCompleted;

    [Header("Tutorials")]
    [SerializeField]
    private UITutorial[] tutorials = new UITutorial[0];

    /////////////////////////////////////////////////////////////////////

    protected override void Awake()
    {
        base.Awake();

        // A second instance returns here without persisting or subscribing, leaving the existing
        // instance in charge.
        if (MonoSingleton<UITutorialManager>.Instance != null && !this.Equals(MonoSingleton<UITutorialManager>.Instance))
            return;

        // Awakens only once
        DontDestroyOnLoad(gameObject);

        for (var i = 0; i < tutorials.Length; i++)
        {
            var tutor = tutorials[i];
            // Subscribing here means completion from any of these tutorials, however it was
            // started, reaches onTutorialCompleted.
            tutor.onCompleted += OnTutorialCompleted;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        for (var i = 0; i < tutorials.Length; i++)
        {
            var tutor = tutorials[i];
            // Destroyed tutorials compare equal to null in Unity, so they are skipped.
            if (tutor != null)
                tutor.onCompleted -= OnTutorialCompleted;
        }
    }

    public bool Play(string name)
    {
        var tutor = Get(name);
        // Unknown names give false; otherwise the tutorial's own Play decides.
        if (tutor == null) return false;

        return tutor.Play();
    }

    public void Stop(string name)
    {
        var tutor = Get(name);
        // Only running tutorials are stopped, so idle ones do not raise onCompleted.
        if (tutor != null && tutor.IsPlaying == true)
            tutor.Stop();
    }

    public void StopAll()
    {
        for (var i = 0; i < tutorials.Length; i++)
        {
            var tutor = tutorials[i];
            if (tutor.IsPlaying == true)
                tutor.Stop();
        }
    }

    public bool IsPlaying()
    {
        for (var i = 0; i < tutorials.Length; i++)
        {
            var tutor = tutorials[i];
            if (tutor.IsPlaying == true)
                return true;
        }

        return false;
    }

    public UITutorial Get(string name)
    {
        for (var i = 0; i < tutorials.Length; i++)
        {
            var tutor = tutorials[i];
            // Case-sensitive ordinal match; with duplicate names, the first in the array wins.
            if (tutor.Name.Equals(name))
                return tutor;
        }

        return null;
    }

    private void OnTutorialCompleted(UITutorial tutorial)
    {
        if (onTutorialCompleted != null)
            onTutorialCompleted(tutorial);
    }
}

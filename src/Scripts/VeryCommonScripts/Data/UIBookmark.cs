/*
 * Groups several forms so that one call shows or hides them all together.
 */
using System;
using UnityEngine;


[System.Serializable]
public struct UIBookmark
{
    private UIForm[] forms;

    public UIBookmark(UIForm[] forms)
    {
        this.forms = forms;
    }

    public void SetVisibility(bool visible)
    {
        for (int i = 0; i < forms.Length; ++i)
            forms[i].SetVisibility(visible);
    }
}

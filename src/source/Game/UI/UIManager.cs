/*
 * Keeps the registry of UIForm instances, answers draw-order questions about them, closes the
 * topmost closable form on Escape, and holds a stack of bookmarks recording which forms were
 * visible. Forms add themselves from their own Awake, and the list is re-sorted by sibling index
 * at each insertion.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoSingleton<UIManager>
{
    [HideInInspector, SerializeField]
    private List<UIForm> forms = new List<UIForm>();

    [HideInInspector, SerializeField]
    private List<UIBookmark> bookmarks = new List<UIBookmark>();

    protected override void OnDestroy()
    {
        base.OnDestroy();

        forms.Clear();
    }

    private void Update()
    {
        // ESC key check
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            var visibleForm = GetFirstClosable();
            if (visibleForm != null)
                visibleForm.Close();
        }
    }

    public void AddForm(UIForm form)
    {
        forms.Add(form);
        // Sorting compares sibling indices only, ignoring parents, and is not redone if forms are
        // reordered later.
        forms.Sort((f0, f1) =>
        {
            return f0.transform.GetSiblingIndex().CompareTo(f1.transform.GetSiblingIndex());
        });
    }

    public T GetForm<T>() where T : UIForm
    {
        for (var i = 0; i < forms.Count; i++)
        {
            var form = forms[i];
            if (form is T)
                return form as T;
        }

        return null;
    }

    public UIForm GetFirstClosable()
    {
        var rc = GetComponent<GraphicRaycaster>();
        // Disabling the raycaster through SetInputEnabled also disables closing forms with Escape.
        if (rc.enabled == false) return null;

        var uiRect = transform;
        // Walks direct children from last to first, where the last is drawn on top. The first
        // visible closable form decides alone: if its input is disabled, null is returned instead
        // of searching lower forms.
        for (var i = uiRect.childCount - 1; i >= 0; i--)
        {
            var form = uiRect.GetChild(i).GetComponent<UIForm>();
            if (form != null && form.IsVisible == true && form.IsClosable == true)
            {
                return (form.IsInputEnabled == true) ? form : null;
            }
        }
        return null;
    }

    public bool IsRenderedBefore<T>() where T : UIForm
    {
        var result = false;
        // True only if some visible form precedes the first T in list order, and false when no T
        // is registered. Unlike IsRenderedAfter, this ignores IgnoreOrderLookup.
        for (var i = 0; i < forms.Count; i++)
        {
            var form = forms[i];
            if (form is T)
                return result;

            result |= form.IsVisible;
        }

        return false;
    }

    public bool IsRenderedAfter<T>() where T : UIForm
    {
        var targetPassed = false;
        // Once any T has been seen, any later visible form that does not ignore order lookup
        // counts.
        for (var i = 0; i < forms.Count; i++)
        {
            var form = forms[i];
            if (form is T)
                targetPassed = true;
            else if (targetPassed && form.IsVisible == true && form.IgnoreOrderLookup == false)
                return true;
        }

        return false;
    }

    public bool IsAnyRenderedAfter(UIForm formToCheck)
    {
        for (var i = 0; i < forms.Count; i++)
        {
            var form = forms[i];
            if (form == formToCheck) continue;
            // Uses live sibling indices under the same parent rather than registration order.
            if (form.IsVisible == true
                && form.IgnoreOrderLookup == false
                && form.transform.parent == formToCheck.transform.parent
                && form.transform.GetSiblingIndex() > formToCheck.transform.GetSiblingIndex())
            {
                return true;
            }
        }
        return false;
    }

    public UIBookmark PushBookmark()
    {
        // Takes a snapshot of current visible forms
        var visibleForms = new List<UIForm>();
        for (var i = 0; i < forms.Count; i++)
        {
            var form = forms[i];
            if (form.IsVisible == true)
            {
                visibleForms.Add(form);
            }
        }

        // Bookmarks form a stack; TryPopBookmark returns the most recent one first.
        var bookmark = new UIBookmark(visibleForms.ToArray());
        bookmarks.Add(bookmark);

        return bookmark;
    }

    public bool TryPopBookmark(out UIBookmark bookmark)
    {
        if (bookmarks.Count > 0)
        {
            var topIndex = bookmarks.Count - 1;
            bookmark = bookmarks[topIndex];
            bookmarks.RemoveAt(topIndex);

            return true;
        }

        // On an empty stack, the out value is a default-constructed bookmark and the result is
        // false.
        bookmark = new UIBookmark();
        return false;
    }

    public void SetInputEnabled(bool enabled)
    {
        var rc = GetComponent<GraphicRaycaster>();
        // Expects a GraphicRaycaster on this object; disabling it blocks pointer input to every
        // form beneath it.
        rc.enabled = enabled;
    }

    public void SetVisibility(bool visible)
    {
        for (var i = 0; i < forms.Count; i++)
        {
            // Each form runs its own animated transition; none is forced to be immediate.
            forms[i].SetVisibility(visible);
        }
    }
}

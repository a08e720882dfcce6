using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Person form.
/// </summary>
public class UIFormFriendsInviter : UIForm
{
	#region Unity fields
	/// <summary>
	/// The prefab for an instantiated person button.
	/// </summary>
    [Header("Friends list"), SerializeField]
    private UISelectableFriend selectableFriendsPrefab = null;

	/// <summary>
	/// Content container of the friends list.
	/// </summary>
    [SerializeField]
    private RectTransform contentTransform = null;

	/// <summary>
	/// reference to ui mask element
	/// </summary>
    [SerializeField]
    private RectTransform maskTransform = null;

	/// <summary>
	/// Back should be self explantory.
	/// </summary>
    [Header("UI"), SerializeField]
    private UIButton backButton = null;

	/// <summary>
	/// The send button should invoke the delegate.
	/// </summary>
    [SerializeField]
    private UIButtonBehaviour sendButton = null;

	/// <summary>
	/// Needed for scroll
	/// </summary>
    [SerializeField]
    private GridLayoutGroup gridLayoutGroup = null;

	/// <summary>
	/// Needed for scroll
	/// </summary>
    [SerializeField]
    private ScrollRect scrollRect = null;
	#endregion

	#region Data

	/// <summary>
	/// What to do after send has been pressed.
	/// </summary>
	public Action<bool, long[]> onSendToFriends;

	/// <summary>
	/// Filled once friends data has been received.
	/// </summary>
    private UISelectableFriend[] selectableFriends = new UISelectableFriend[0];
	#endregion
	
	#region Initialization
	/// <summary>
	/// Setup the form.
	/// </summary>
    protected override void Awake()
    {
        // If Friends.Instance is null here, no update events arrive, and the list is filled only
        // when Show calls OnFriendsUpdated.
        base.Awake();

		//Listen to events
        if (Friends.Instance != null)
            Friends.Instance.onUpdated += OnFriendsUpdated;
        
        backButton.onClicked += OnBackButtonClicked;
        sendButton.onClicked += OnSendButtonClicked;
        // Every scroll re-runs the visibility test for all items.
        scrollRect.onValueChanged.AddListener(OnScrollValueUpdated);
        
        // On first Awake the array is still empty, so this returns at once.
        UpdateFriendsIcons();
    }
	
	/// <summary>
	/// Release references that will not be GC'd otherwise.
	/// </summary>
    protected override void OnDestroy()
    {
        if (Friends.Instance != null)
            Friends.Instance.onUpdated -= OnFriendsUpdated;

        base.OnDestroy();
    }
	#endregion
	
	#region UI Fills

	/// <summary>
	/// Update the visible icons each time the scroll view changes
	/// </summary>
    void OnScrollValueUpdated(Vector2 value)
    {
        UpdateFriendsIcons();
    }

	/// <summary>
	/// Show items that are visible in the mask. Hide all others.
	/// </summary>
    void UpdateFriendsIcons()
    {
        if (selectableFriends == null || selectableFriends.Length == 0)
            return;

        float itemHeight = gridLayoutGroup.cellSize.y;

		//Toggle each friend depending on whether it lies within the mask.
        for (int i = 0; i < selectableFriends.Length; ++i)
        {
            UISelectableFriend f = selectableFriends[i];
            RectTransform rtFriend = f.RtTransform;
            // Items sit at negative y going down, hence Abs. An item is hidden if its bottom is
            // above the scrolled top or its top is below the mask bottom. Example: content y 300,
            // item at -100, cell 80: 300 > 180, so it is hidden.
            if (contentTransform.anchoredPosition.y > Math.Abs(rtFriend.anchoredPosition.y) + itemHeight || Math.Abs(rtFriend.anchoredPosition.y) > contentTransform.anchoredPosition.y + maskTransform.rect.height)
            {
                f.SetInvisible();
            }
            else
            {
                f.SetVisible();
            }
        }
    }

	/// <summary>
	/// Instantiate and add friend only if friend is not yet present in list
	/// </summary>
    void OnFriendsUpdated()
    {
		//Don't instance friends more than once.
        Friends.Friend[] friend = Friends.Instance.GetAllFriends();
        // Friends are matched by Id against existing elements, so repeated updates add only new
        // friends.
        for (int i = 0; i < friend.Length; ++i)
        {
            bool found = false;
            for (int j = 0; j < selectableFriends.Length; ++j)
            {
                found = selectableFriends[j].Id == friend[i].Id;
                if (found)
                    break;
            }

			//Was found. Instancing the element again would create a duplicate element.
			if (found) {
				continue;
			}

			//Create single friend in the ui for this user.

			//1. Instance prefab
            UISelectableFriend selectableFriend = Instantiate<UISelectableFriend>(selectableFriendsPrefab);
			
			//2. Setup selectable friend
            Friends.Friend f = friend[i];
            // The texture flag is taken at creation; Show refreshes it every time the form opens.
            bool imageLoadedInMap = f.Texture != null;
            selectableFriend.Setup(f.Id, f.Name, imageLoadedInMap);

			//3. Set parent in hierarchy & scale.
            selectableFriend.transform.SetParent(contentTransform);
            // SetParent keeps world scale by default, so the local scale is reset to one after
            // reparenting.
            selectableFriend.transform.localScale = Vector3.one;

			//4. Add to array of friends for iteration
            ArrayUtility.Add(ref selectableFriends, selectableFriend);
        }
    }
	#endregion

	#region Listeners
	/// <summary>
	/// Cancel and close.
	/// </summary>
    void OnBackButtonClicked(object[] objs)
    {
		//Null check does not care who inkoves onSendToFriends
        if (onSendToFriends != null)
            onSendToFriends(false, new long[] { -1 });

        // Cancelling always reports false with a single -1 id before hiding.
        SetVisibility(false);
    }

	/// <summary>
	/// Invoke event and close or do nothing if no FB friends are selected.
	/// </summary>
	void OnSendButtonClicked(object[] objs)
    {
        bool selected = false;
        for (int i = 0; i < selectableFriends.Length; ++i)
        {
            if (selectableFriends[i].SelectedToggle.isOn)
            {
                selected = true;
                break;
            }
        }

        // With nothing selected the form stays open and no callback fires.
        if (!selected)
            return;

		//Set invited id for each selected toggle.
        long[] ints = new long[0];
        // Ids are collected in list order.
        for (int i = 0; i < selectableFriends.Length; ++i)
        {
            if (selectableFriends[i].SelectedToggle.isOn)
            {
                ArrayUtility.Add(ref ints, selectableFriends[i].Id);
            }
        }
		
		//Pass the selected ids on.
        if (ints.Length > 0 && onSendToFriends != null)
            onSendToFriends(true, ints);
        
        SetVisibility(false);
    }
	#endregion

	#region Visibility
	/// <summary>
	/// Call the fill in method and refresh manually.
	/// </summary>
	void Show()
    {
        // Adds any friends that arrived while hidden before their flags are refreshed.
        OnFriendsUpdated();

        if (selectableFriends == null)
            return;

        for (int i = 0; i < selectableFriends.Length; i++)
        {
            UISelectableFriend f = selectableFriends[i];

            Friends.Friend friend = Friends.Instance.List.GetFriend(f.Id);

            f.ImageLoadedInMap = friend.Texture != null;

            // Everything is made visible first; UpdateFriendsIcons then hides items outside the
            // mask.
            f.SetVisible();
        }

        UpdateFriendsIcons();
    }

	/// <summary>
	/// Nothing to reset when hiding.
	/// </summary>
	void Hide()
    {
        if (selectableFriends == null)
            return;
    }
    #endregion

    #region Animations
    /// <summary>
    /// Refresh icons when shown, hide all of them when hidden.
    /// </summary>
    protected override void OnAnimationCompleted(bool visible)
    {
        base.OnAnimationCompleted(visible);

        if (visible)
        {
            UpdateFriendsIcons();
        }
        else
        {
            // Once hidden, every item is switched off until the form is shown again.
            for (int i = 0; i < selectableFriends.Length; ++i)
            {
                UISelectableFriend fr = selectableFriends[i];
                fr.SetInvisible();
            }
        }
    }
	#endregion
	
	public override void SetVisibility(bool visible, bool immediately = false)
	{
		base.SetVisibility(visible, immediately);

		//Show or hide front depending on whether it is visible or not.
		if (visible)
        {
            Show();
        }
        else
        {
            Hide();
        }
	}
}

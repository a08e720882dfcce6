/*
 * Shows a stacked pop-up when a level objective becomes fulfilled but is not yet collected,
 * reusing pooled notification objects. On level load it subscribes to each objective's value
 * change and creates hidden notifications ahead of time in the available pool. A fulfilled
 * objective moves a matching pooled item into the active list, and Update lays out the active
 * items from newest upward and returns hidden ones to the pool. Restart returns active items to
 * the pool; unload destroys them.
 */
using System.Collections.Generic;
using UnityEngine;
using Data;

public class UIFormObjectiveNotify : UIForm
{
	[Header("Prefab")]
	[SerializeField] UIObjectiveNotification pointPrefab;
	[SerializeField] UIObjectiveNotification questPrefab;

	[Header("Root")]
	[SerializeField] RectTransform rootTransform;

	[Header("Positioning")]
	[SerializeField] int yStartPosition;
	[SerializeField] int yHiddenPosition;
	[SerializeField] int ySpacing = 128;

	/// <summary>
	/// Active notifications, oldest first; the last entry is the newest one and sits at
	/// yStartPosition.
	/// </summary>
	List<UIObjectiveNotification> notifications = new List<UIObjectiveNotification>(4);
	/// <summary>
	/// Pool of hidden notifications of both kinds, searched by GetAvailable.
	/// </summary>
	List<UIObjectiveNotification> availableNotifications = new List<UIObjectiveNotification>(4);

	protected override void Awake()
	{
		base.Awake();

		MonoSingleton<LevelController>.Instance.onLevelLoaded += OnLevelLoaded;
		MonoSingleton<LevelController>.Instance.onLevelUnloaded += OnLevelUnloaded;

		MonoSingleton<LevelController>.Instance.onLevelRestarted += OnLevelRestarted;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if (MonoSingleton<LevelController>.Instance != null)
		{
			MonoSingleton<LevelController>.Instance.onLevelLoaded -= OnLevelLoaded;
			MonoSingleton<LevelController>.Instance.onLevelUnloaded -= OnLevelUnloaded;

			MonoSingleton<LevelController>.Instance.onLevelRestarted -= OnLevelRestarted;

			LevelInfo levelInfo = MonoSingleton<LevelController>.Instance.CurrentInfo;

			if (levelInfo != null)
			{
				// Unsubscribe from all events on the objectives on the current level.
				for (int i = 0; i < levelInfo.Objectives.Length; i++)
				{
					// Mirrors the per-objective subscription made in OnLevelLoaded, so objectives
					// do not keep calling into this destroyed form.
					levelInfo.Objectives[i].onValueChanged -= OnObjectiveValueChanged;
				}
			}
		}
	}

	void Update()
	{
		// Update unlocked notifications.
		// We go from the back to the front, so we can display the notifications
		// in a stack (gui wise).

		for (int i = notifications.Count - 1, j = 0; i >= 0; i--)
		{
			UIObjectiveNotification upn = notifications[i];

			if (upn.gameObject.activeSelf)
			{
				// The newest active item gets j = 0; with yStartPosition 0 and ySpacing 128, three
				// active items land at 0, 128 and 256 from newest to oldest.
				upn.SetTargetPosition(yStartPosition + ySpacing * j, false);
				j++;
			}
			else
			{
				// Walking backwards keeps RemoveAt from shifting indices not yet visited; an item
				// is treated as finished once its GameObject is inactive.
				notifications.RemoveAt(i);
				availableNotifications.Add(upn);
			}
		}
	}

	UIObjectiveNotification Create(bool isPointNotification)
	{
		UIObjectiveNotification notification = Instantiate(isPointNotification ? pointPrefab : questPrefab);
		var rect = notification.GetComponent<RectTransform>();
		rect.SetParent(rootTransform);
		rect.localScale = Vector3.one;
		rect.localPosition = Vector3.zero;
		availableNotifications.Add(notification);

		notification.Hide(true);

		return notification;
	}

	/// <summary>
	/// Same as the other overload, but a point notification also receives starCount; OnLevelLoaded
	/// passes the objective index, so the first three objectives get 0, 1 and 2.
	/// </summary>
	UIObjectiveNotification Create(int starCount, bool isPointNotification)
	{
		UIObjectiveNotification notification = null;

		if (isPointNotification)
		{
			notification = Instantiate(pointPrefab);
			notification.SetStarCount(starCount);
		}
		else
		{
			notification = Instantiate(questPrefab);
		}

		var rect = notification.GetComponent<RectTransform>();
		rect.SetParent(rootTransform);
		rect.localScale = Vector3.one;
		rect.localPosition = Vector3.zero;
		availableNotifications.Add(notification);

		notification.Hide(true);

		return notification;
	}

	/// <summary>
	/// Returns the first pooled notification of the requested kind, or a new one; either way it
	/// ends up in notifications and out of the pool.
	/// </summary>
	UIObjectiveNotification GetAvailable(bool isPointNotification)
	{
		for (int i = 0; i < availableNotifications.Count; i++)
		{
			UIObjectiveNotification notification = availableNotifications[i];

			if (notification.IsPointNotification != isPointNotification)
			{
				continue;
			}

			availableNotifications.RemoveAt(i);
			notifications.Add(notification);

			return notification;
		}

		UIObjectiveNotification newNotification = Create(isPointNotification);
		notifications.Add(newNotification);

		// Create appended the new item to the pool, so removing the last entry takes it back out.
		availableNotifications.RemoveAt(availableNotifications.Count - 1);

		return newNotification;
	}

	void OnLevelLoaded()
	{
		LevelInfo levelInfo = MonoSingleton<LevelController>.Instance.CurrentInfo;

		// Create empty notifications and subscribe to objective-value changed events.
		for (int i = 0; i < levelInfo.Objectives.Length; i++)
		{
			Objective objective = levelInfo.Objectives[i];
			objective.onValueChanged += OnObjectiveValueChanged;

			if (!objective.IsCollected)
			{
				// Objectives at index 0 to 2 get point notifications and later ones get quest
				// notifications; collected objectives get none, since OnObjectiveValueChanged
				// ignores them.
				Create(i, i < 3);
			}
		}
	}

	void OnLevelUnloaded()
	{
		// Free all the notifications, we don't need them anymore!
		for (int i = 0; i < notifications.Count; i++)
		{
			Destroy(notifications[i].gameObject);
		}

		notifications.Clear();
	}

	void OnLevelRestarted()
	{
		for (int i = 0; i < notifications.Count; i++)
		{
			var n = notifications[i];
			n.Clear();

			// Insert the available notification at the first spot so they're ordered when reused on the next spawn.
			availableNotifications.Insert(i, n);
		}

		notifications.Clear();
	}

	void OnObjectiveValueChanged(Objective o)
	{
		// Only an objective that is fulfilled and still uncollected produces a notification.
		if (o.IsCollected || !o.IsFulfilled())
		{
			return;
		}

		bool isQuest = MonoSingleton<LevelController>.Instance.CurrentInfo.IsQuest(o);

		// Quest objectives use the quest prefab and all others use the point prefab.
		UIObjectiveNotification notification = GetAvailable(!isQuest);
		notification.Set(o, MonoSingleton<LevelController>.Instance.CurrentInfo.IsQuest(o));
		notification.SetTargetPosition(yHiddenPosition, true);
		notification.Show();

		// After we've added a new notification, we need to update the sibling index of the notifications.
		for (int i = 0; i < notifications.Count; i++)
		{
			// Sibling order follows list order, so the newest notification, last in the list,
			// draws on top.
			notifications[i].GetComponent<RectTransform>().SetSiblingIndex(i);
		}
	}
}

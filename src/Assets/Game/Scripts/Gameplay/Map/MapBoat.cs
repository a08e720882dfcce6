/*
 * Moves the map boat along hand-placed spline routes between worlds and switches named visual
 * clips ("Idle", "Sail") that toggle objects and drive MapModifier animations. On Awake it reads
 * the last unlocked level to decide where the boat starts. Play picks a route by destination
 * world, subscribes to its completion and starts sailing. Update then advances that route by frame
 * time scaled by speed, and the active clip by unscaled frame time. When the route finishes,
 * OnRouteCompleted returns to "Idle", stops the sail sound and clears the route so Update stops
 * moving the boat.
 */
using System;
using Data;
using UnityEngine;

public class MapBoat : MonoBehaviour
{
	[Serializable]
	private class Route
	{
		[SerializeField]
		[Header("Destination")]
		private int _fromWorldId;

		[SerializeField]
		private int _toWorldId;

		[SerializeField]
		[Header("Hierarchy")]
		private int hiearchySortingStart;

		[SerializeField]
		private int hiearchySortingEnd;

		[SerializeField]
		private float hierarchyChangeTime;

		private GoSpline spline;

		private float length;

		private float time;

		[SerializeField]
		[Header("Points")]
		private Vector3[] points = new Vector3[2];

		public System.Action onComplete;

		public int FromWorldId => _fromWorldId;

		public int ToWorldId => _toWorldId;

		/// <summary>
		/// Progress as a fraction clamped to 0..1, for example time 5.5 on a route of length 11
		/// gives 0.5.
		/// </summary>
		public float NormalizedTime => Mathf.Clamp01(time / length);

		private void Construct(Transform transform = null)
		{
			// The first and last points are copied into extra end slots so the spline has control
			// points beyond both ends of the drawn path.
			Vector3[] array = new Vector3[points.Length + 2];
			ArrayUtility.InsertRange(ref array, points, 1);
			array[0] = array[1];
			array[array.Length - 1] = array[array.Length - 2];
			spline = new GoSpline(array);
			spline.buildPath();
			length = 0f;
			// The sum of the straight segment lengths serves as the route's duration at speed 1.
			// For points (0,0), (3,4), (3,10) it is 5 + 6 = 11.
			for (int i = 0; i < points.Length - 1; i++)
			{
				length += (points[i] - points[i + 1]).magnitude;
			}
			if (transform != null)
			{
				// Faces the boat toward a point a little along the path by mirroring its x scale.
				// A near-zero horizontal difference keeps the current facing.
				Vector3 direction = spline.getPointOnPath(0.1f) - transform.position;
				if (!Mathf.Approximately(0f, direction.x))
				{
					transform.localScale = new Vector3((direction.x < 0f) ? (-1f) : 1f, 1f, 1f);
				}
			}
		}

		public void Play(Transform transform)
		{
			Construct(transform);
			SetSorting(transform, hiearchySortingStart);
			time = 0f;
			DoUpdate(0f, transform);
		}

		public void DoUpdate(float deltaTime, Transform transform)
		{
			time += deltaTime;
			// time / length is passed as the normalized path position, so the boat crosses the
			// route in `length` time units.
			Vector3 pointOnPath = spline.getPointOnPath(time / length);
			Vector3 direction = pointOnPath - transform.position;
			transform.position = pointOnPath;
			if (!Mathf.Approximately(0f, direction.x))
			{
				transform.localScale = new Vector3((direction.x < 0f) ? (-1f) : 1f, 1f, 1f);
			}
			// hierarchyChangeTime is a fraction of the route. With 0.5 and length 11, sorting
			// switches once time passes 5.5.
			if (hierarchyChangeTime * length < time)
			{
				SetSorting(transform, hiearchySortingEnd);
			}
			// This fires on every update after the end until the listener unsubscribes, which
			// OnRouteCompleted does.
			if (time > length && onComplete != null)
			{
				onComplete();
			}
		}

		private void SetSorting(Transform transform, int index)
		{
			// Renderers get consecutive sorting orders starting at index, in
			// GetComponentsInChildren order, inactive ones included.
			Renderer[] componentsInChildren = transform.GetComponentsInChildren<Renderer>(true);
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				componentsInChildren[i].sortingOrder = i + index;
			}
		}

		public void DrawGizmos()
		{
			// In play mode the spline built by Play is reused or built once. In the editor it is
			// rebuilt and then discarded each draw, so edited points show at once.
			if (Application.isPlaying)
			{
				if (spline == null)
				{
					Construct();
				}
				spline.drawGizmos();
			}
			else
			{
				Construct();
				spline.drawGizmos();
				spline = null;
			}
		}
	}

	[Serializable]
	private class Clip
	{
		[SerializeField]
		[Header("Options")]
		private string _name = string.Empty;

		[Header("Components")]
		[SerializeField]
		private MapModifier[] modifiers = new MapModifier[0];

		[SerializeField]
		private GameObject[] objectsEnable = new GameObject[0];

		[SerializeField]
		private GameObject[] objectsDisable = new GameObject[0];

		public string Name => _name;

		/// <summary>
		/// Enables, then disables, the listed objects, and restarts every modifier from its reset
		/// state.
		/// </summary>
		public void Play()
		{
			for (int i = 0; i < objectsEnable.Length; i++)
			{
				objectsEnable[i].SetActive(value: true);
			}
			for (int i = 0; i < objectsDisable.Length; i++)
			{
				objectsDisable[i].SetActive(value: false);
			}
			for (int i = 0; i < modifiers.Length; i++)
			{
				modifiers[i].Reset();
				modifiers[i].Go();
			}
		}

		public void DoUpdate(float deltaTime)
		{
			for (int i = 0; i < modifiers.Length; i++)
			{
				modifiers[i].DoUpdate(deltaTime);
			}
		}
	}

	[Header("Setup")]
	[SerializeField]
	private int fromWorldId;

	[SerializeField]
	private int toWorldId;

	[Header("Routes")]
	[SerializeField]
	private Route[] routes = new Route[0];

	[SerializeField]
	private float speed = 1f;

	private Route currentRoute;

	[SerializeField]
	[Header("Clips")]
	private Clip[] clips = new Clip[0];

	private Clip currentClip;

	[Header("Audio")]
	[SerializeField]
	private EAudioClip sailClip = EAudioClip.MapBoatSailing;

	/// <summary>
	/// True only while a route started by Play has not yet completed.
	/// </summary>
	public bool IsPlaying => currentRoute != null;

	public float NormalizedTime => (currentRoute != null) ? currentRoute.NormalizedTime : 1f;

	private void Awake()
	{
		// Routes started here have no completion listener and are not stored in currentRoute, so
		// Update does not advance them. They only place the boat.
		Data.LevelInfo lastUnlocked = DataStorage.Worlds.GetLastUnlocked();
		Route route = null;
		if (lastUnlocked == null)
		{
			// With nothing unlocked, the first configured route sets the starting pose.
			routes[0].Play(base.transform);
		}
		else if (lastUnlocked.WorldId <= fromWorldId)
		{
			if (TryGetFromRoute(fromWorldId, out route))
			{
				route.Play(base.transform);
			}
		}
		else if (lastUnlocked.WorldId >= toWorldId && TryGetToRoute(toWorldId, out route))
		{
			route.Play(base.transform);
			// Advancing by float.MaxValue pushes time past the route length, taking the pose where
			// the route finishes. When the last unlocked world lies strictly between the two ids,
			// no route is applied.
			route.DoUpdate(float.MaxValue, base.transform);
		}
		PlayClip("Idle");
	}

	private void Update()
	{
		if (currentRoute != null)
		{
			currentRoute.DoUpdate(Time.deltaTime * speed, base.transform);
		}
		if (currentClip != null)
		{
			currentClip.DoUpdate(Time.deltaTime);
		}
	}

	public void Play(int toWorldId)
	{
		if (currentRoute != null)
		{
			// Unsubscribing the previous route first stops an interrupted route from calling
			// OnRouteCompleted later.
			currentRoute.onComplete -= OnRouteCompleted;
		}
		if (TryGetToRoute(toWorldId, out currentRoute))
		{
			currentRoute.onComplete += OnRouteCompleted;
			currentRoute.Play(base.transform);
			PlayClip("Sail");
			if (MonoSingleton<UIAudioController>.Instance != null)
			{
				MonoSingleton<UIAudioController>.Instance.PlaySfx(sailClip);
			}
		}
		else
		{
			PlayClip("Idle");
			// TryGetToRoute hands back a placeholder Route on failure, so currentRoute is cleared
			// to keep IsPlaying false.
			currentRoute = null;
		}
	}

	private void PlayClip(string name)
	{
		// When no clip has this name, currentClip becomes null and clip updates stop.
		if (TryGetClip(name, out currentClip))
		{
			currentClip.Play();
		}
		else
		{
			currentClip = null;
		}
	}

	/// <summary>
	/// Returns the first route whose origin matches. On a miss it gives an unused new Route and
	/// false.
	/// </summary>
	private bool TryGetFromRoute(int fromWorldId, out Route route)
	{
		for (int i = 0; i < routes.Length; i++)
		{
			Route candidate = routes[i];
			if (candidate.FromWorldId == fromWorldId)
			{
				route = candidate;
				return true;
			}
		}
		route = new Route();
		return false;
	}

	/// <summary>
	/// Same search by destination world. The first match wins when several routes share it.
	/// </summary>
	private bool TryGetToRoute(int toWorldId, out Route route)
	{
		for (int i = 0; i < routes.Length; i++)
		{
			Route candidate = routes[i];
			if (candidate.ToWorldId == toWorldId)
			{
				route = candidate;
				return true;
			}
		}
		route = new Route();
		return false;
	}

	private bool TryGetClip(string name, out Clip clip)
	{
		for (int i = 0; i < clips.Length; i++)
		{
			Clip candidate = clips[i];
			if (candidate.Name.Equals(name))
			{
				clip = candidate;
				return true;
			}
		}
		clip = new Clip();
		return false;
	}

	/// <summary>
	/// The route's last DoUpdate calls this. Clearing currentRoute ends movement and makes
	/// NormalizedTime report 1.
	/// </summary>
	private void OnRouteCompleted()
	{
		PlayClip("Idle");
		if (MonoSingleton<UIAudioController>.Instance != null)
		{
			MonoSingleton<UIAudioController>.Instance.StopSfx();
		}
		currentRoute.onComplete -= OnRouteCompleted;
		currentRoute = null;
	}

	private void OnDrawGizmosSelected()
	{
		for (int i = 0; i < routes.Length; i++)
		{
			routes[i].DrawGizmos();
		}
	}
}

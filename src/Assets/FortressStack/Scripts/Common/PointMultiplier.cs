/*
 * Shows a kill-streak points popup using one of three text elements. Set compares the kill count
 * with configured thresholds to pick an element, shows it and writes the points. Update then grows
 * that element along scaleCurve. Once Set has been called with isDone true, Update counts the
 * shown number down to zero and hides everything. A currentElementIndex of -1 means nothing is
 * shown and makes Update return early; Setup resets all timers and hides the elements so the
 * component can be reused.
 */
using UnityEngine;

public class PointMultiplier : MonoBehaviour
{
	private float currentScaleTime = 0.0f;
	private float currentPointTime;

	/// <summary>
	/// -1 means no element is visible; otherwise it indexes elements and is the only element Update
	/// animates.
	/// </summary>
	private int currentElementIndex = -1;
	private int currentPointCount = 0;
	private bool isDone = false;

	//MEMBERS: -----------------------------------------------------------------
	[Header("References")]
	[SerializeField] Element[] elements = new Element[3];

	[HeaderAttribute("Animation")]
	[SerializeField] float scaleSpeed = 1.0f;
	[SerializeField] AnimationCurve scaleCurve = new AnimationCurve();

	[SerializeField] float pointSpeed = 1.0f;

	//STRUCTS: -----------------------------------------------------------------
	[System.Serializable]
	private struct Element
	{
		public GameObject parentObj;
		public TextMesh textMesh;

		public void SetPoints(int points)
		{
			textMesh.text = points.ToString("#,##0");
		}

		public void SetScale(float scale)
		{
			if (parentObj != null)
			{
				parentObj.transform.localScale = new Vector3(scale, scale, scale);
			}
		}

		public void SetVisibility(bool visible)
		{
			if (parentObj != null)
			{
				parentObj.SetActive(visible);
			}

			if (!visible)
			{
				// Hidden elements are put back at scale 1.
				SetScale(1f);
			}
		}
	}

	//CALLBACKS: ---------------------------------------------------------------
	void Awake()
	{
		for (int i = 0; i < elements.Length; ++i)
		{
			elements[i].SetVisibility(false);
		}
	}

	//OTHER METHODS: -----------------------------------------------------------
	public void Setup()
	{
		currentScaleTime = 0f;
		currentPointTime = 0f;
		currentElementIndex = -1;
		currentPointCount = 0;
		isDone = false;

		for (int i = 0; i < elements.Length; ++i)
		{
			elements[i].SetVisibility(false);
		}
	}

	//-------------------------------------------------
	void Update()
	{
		if (currentElementIndex == -1)
			return;

		// Both timers advance by game-scaled delta time, and Clamp01 stops each at exactly 1. The
		// countdown's equality test against 1 below depends on that clamp.
		if (currentScaleTime < 1)
		{
			currentScaleTime = Mathf.Clamp01(currentScaleTime + Time.deltaTime * GameTime.TimeScale * scaleSpeed);
			elements[currentElementIndex].SetScale(scaleCurve.Evaluate(currentScaleTime));
		}

		if (isDone)
		{
			if (currentPointTime < 1)
			{
				currentPointTime = Mathf.Clamp01(currentPointTime + Time.deltaTime * GameTime.TimeScale * pointSpeed);
				// Example: 1,200 points with currentPointTime at 0.25 shows 900, and at 1 it shows
				// 0 just before Hide.
				elements[currentElementIndex].SetPoints(Mathf.RoundToInt(Mathf.Lerp(currentPointCount, 0, currentPointTime)));
				if (currentPointTime == 1)
				{
					Hide();
				}
			}
		}
	}

	//-------------------------------------------------
	public void Set(int points, int killCount, bool isDone)
	{
		// Below the first threshold the call changes nothing, not even isDone or the stored
		// points.
		if (killCount < DataStorage.Configuration.PointMultiKillCount)
			return;

		this.isDone = isDone;
		this.currentPointTime = 0.0f;
		this.currentPointCount = points;

		int idx = GetElementIndex(killCount);
		if (idx != -1)
		{
			// A change of tier hides the old element and restarts the scale animation; staying in
			// the same tier only updates the number.
			if (currentElementIndex != idx)
			{
				if (currentElementIndex != -1)
				{
					elements[currentElementIndex].SetVisibility(false);
				}

				elements[idx].SetVisibility(true);

				currentElementIndex = idx;
				currentScaleTime = 0;
			}

			elements[idx].SetPoints(points);
		}
	}

	//-------------------------------------------------
	int GetElementIndex(int killCount)
	{
		Data.Configuration configuration = DataStorage.Configuration;

		if (killCount < configuration.PointMultiKillCount)
		{
			return -1;
		}

		// With thresholds 3, 5 and 8, a kill count of 4 gives element 0, 6 gives 1 and 9 gives 2.
		if (killCount < configuration.PointMonsterKillCount)
		{
			return 0;
		}

		if (killCount < configuration.PointUltraKillCount)
		{
			return 1;
		}

		return 2;
	}

	//-------------------------------------------------
	void Hide()
	{
		for (int i = 0; i < elements.Length; ++i)
		{
			elements[i].SetVisibility(false);
		}

		currentElementIndex = -1;
	}
}

/*
 * Draws a level's points objectives as one bar. Setup keeps only the ObjectivePoints among the
 * objectives, records the highest target and subscribes to each one's value changes. Every change
 * then redraws the fill from the best current value and turns on marker i while objective i meets
 * its target.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Points bar of the game HUD: fills towards the highest points objective of the level and marks each
/// points objective when it is reached.
/// </summary>
public class UIPointBar : MonoBehaviour
{
	#region Fields
	[SerializeField]
	private Image _fill;

	[Header("Markers (one per points objective, in order)")]
	[SerializeField]
	private GameObject[] _reachedMarkers = new GameObject[0];

	private Data.ObjectivePoints[] _objectives = new Data.ObjectivePoints[0];
	private float _maximum;
	#endregion

	#region Unity
	private void OnDestroy()
	{
		Unsubscribe();
	}
	#endregion

	#region Public
	public void Setup(Data.Objective[] objectives)
	{
		// Drops the subscriptions from an earlier Setup so the old objectives stop redrawing this
		// bar.
		Unsubscribe();

		System.Collections.Generic.List<Data.ObjectivePoints> points = new System.Collections.Generic.List<Data.ObjectivePoints>();
		_maximum = 0f;
		for (int i = 0; i < objectives.Length; i++)
		{
			Data.ObjectivePoints objective = objectives[i] as Data.ObjectivePoints;
			if (objective == null)
				continue;

			points.Add(objective);
			_maximum = Mathf.Max(_maximum, objective.Value);
			objective.onValueChanged += OnObjectiveValueChanged;
		}
		_objectives = points.ToArray();

		Refresh();
	}
	#endregion

	#region Private
	private void Unsubscribe()
	{
		for (int i = 0; i < _objectives.Length; i++)
			_objectives[i].onValueChanged -= OnObjectiveValueChanged;
		_objectives = new Data.ObjectivePoints[0];
	}

	private void OnObjectiveValueChanged(Data.Objective objective)
	{
		Refresh();
	}

	private void Refresh()
	{
		float current = 0f;
		for (int i = 0; i < _objectives.Length; i++)
			current = Mathf.Max(current, _objectives[i].Current);

		// Targets of 1000 and 3000 with a best current value of 1500 give 0.5, and no points
		// objectives give an empty bar.
		_fill.fillAmount = _maximum > 0f ? Mathf.Clamp01(current / _maximum) : 0f;

		// Markers past the objective count are switched off.
		for (int i = 0; i < _reachedMarkers.Length; i++)
			_reachedMarkers[i].SetActive(i < _objectives.Length && _objectives[i].Current >= _objectives[i].Value);
	}
	#endregion
}

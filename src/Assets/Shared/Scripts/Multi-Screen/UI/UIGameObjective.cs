/*
 * Shows an objective's progress as "current / target" and refreshes it whenever the objective
 * raises onValueChanged, unsubscribing when destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGameObjective : MonoBehaviour 
{
	[SerializeField, Header("References")]
	private Text text;

	private Data.Objective objective;

	#region MonoBehaviour Functions

	private void OnDestroy()
	{
		if(objective != null)
		{
			objective.onValueChanged -= OnValueChanged;
		}
		objective = null;
	}

	#endregion	

	public void Setup(Data.Objective objective)
	{
		this.objective = objective;
		SetText(objective.Current, objective.Value);
		objective.onValueChanged += OnValueChanged;
	}

	private void SetText(float current, float target)
	{
		// Both values are rounded to whole numbers and use the current culture's group separator.
		// For example, current 1234.6 and target 5000 give "1,235 / 5,000" under a culture that
		// groups with commas.
		text.text = current.ToString("#,##0") + " / " + target.ToString("#,##0");
	}

	private void OnValueChanged(Data.Objective obj)
	{
		SetText(obj.Current, obj.Value);
	}

	public void Clear()
	{
		if(objective != null)
		{
			SetText(objective.Current, objective.Value);
		}
	}
}

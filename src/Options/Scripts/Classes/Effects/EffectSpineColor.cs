/*
 * Tints chosen Spine skeleton slots with a fixed colour whenever one of the listed clips starts on
 * the controller. Start resolves the slot names once and subscribes; clips not in the list leave
 * the slot colours as they are.
 */
using System;
using Spine;
using Spine.Unity;
using System.Collections;
using UnityEngine;

public class EffectSpineColor : MonoBehaviour
{
	[SerializeField]
	[Header("Controller")]
	private SpineAnimationController controller;

	[SerializeField]
	[Header("Color")]
	private string[] clipNames = new string[0];

	[SpineSlot("", "", false)]
	[SerializeField]
	private string[] slotNames = new string[0];

	[SerializeField]
	private Color color = Color.white;

	private Slot[] slots = new Slot[0];

	private void Start()
	{
		Skeleton skeleton = controller.GetComponent<SkeletonAnimation>().skeleton;
		// Names that match no slot are logged and skipped, so slots can end up shorter than
		// slotNames.
		ArrayList arrayList = new ArrayList(slotNames.Length);
		for (int i = 0; i < slotNames.Length; i++)
		{
			Slot item = skeleton.FindSlot(slotNames[i]);
			if (item != null)
			{
				arrayList.Add(item);
			}
			else
			{
				Debug.LogWarning("Missing slot <" + slotNames[i] + ">", this);
			}
		}
		slots = (Slot[])arrayList.ToArray(typeof(Slot));
		controller.onAnimationStarted = (Action<string>)Delegate.Combine(controller.onAnimationStarted, new Action<string>(OnAnimationStarted));
	}

	private bool HasClip(string clipName)
	{
		return ArrayUtility.IndexOf(clipNames, clipName) != -1;
	}

	private void OnAnimationStarted(string clipName)
	{
		if (HasClip(clipName))
		{
			for (int i = 0; i < slots.Length; i++)
			{
				slots[i].SetColor(color);
			}
		}
	}
}

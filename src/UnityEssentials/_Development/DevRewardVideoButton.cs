/*
 * Test button for one reward video placement. Every frame the button is enabled only while
 * AdsManager reports a video available, and the label shows the remaining cooldown. A click asks
 * AdsManager to show the video. Completion and availability events for other placements are
 * ignored; those for this placement are appended to the log label.
 */
using Data;
using UnityEngine;
using UnityEngine.UI;

public class DevRewardVideoButton : MonoBehaviour
{
	[SerializeField] Data.EAdPlacement placement;
	[SerializeField] private Text coolDownLabel;
    [SerializeField] private Text logLabel;
	[SerializeField] private Button button;

	
	private void Start()
	{
		button.onClick.AddListener(OnButtonClicked);

		MonoSingleton<AdsManager>.Instance.onRewardVideoCompleted += OnRewardVideoCompleted;
		MonoSingleton<AdsManager>.Instance.onRewardVideoAvailabilityChanged += OnRewardVideoAvailabilityChanged;
	}

	private void Update()
	{
		button.interactable = MonoSingleton<AdsManager>.Instance.IsRewardVideoAvailable(placement);
		// Shown with at least two digits, e.g. 5 displays as "05".
		coolDownLabel.text = MonoSingleton<AdsManager>.Instance.GetRewardVideoCooldown(placement).ToString("00");
	}

	private void OnButtonClicked()
	{
		MonoSingleton<AdsManager>.Instance.ShowRewardVideo(placement);
	}

	private void OnRewardVideoCompleted(bool result, Data.RewardVideo obj)
	{
		// The event fires for every placement, so anything for another placement is filtered out
		// here.
		if(obj.Placement.placement != placement)
			return;
		
		Debug.Log("Placement: " + obj.Placement.placement + " " + MonoSingleton<AdsManager>.Instance.GetRewardVideoCooldown(obj.Placement.placement));

		logLabel.text += "Result: " + result + obj.ToString();
	}

	private void OnRewardVideoAvailabilityChanged(EAdPlacement placementChanged, bool availability)
	{
		if(placement != placementChanged)
			return;
		
		logLabel.text += "\nAvailable changed to: " + availability;
	}
}

using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Shows the configured login reward equipment. Claiming it unlocks that equipment.
/// </summary>
public class UIFormLoginReward : UIForm
{
	// Reward image
	[SerializeField][Header("Reward content")]
	Image rewardContentImage = null;

	[SerializeField]
	UIModifier modifier = null;

	// Claim
	[SerializeField][Header("Claim button")]
	UIButtonBehaviour claimButton = null;

	/// <summary>
	/// Guards against starting DoShowUI twice. It is cleared only at the end of that coroutine.
	/// </summary>
	bool isGettingReward;

	Data.Asset rewardAsset;
	UnityEngine.Object rewardObject;

	protected override void Awake()
	{
		base.Awake();

		claimButton.onClicked += OnClaimClicked;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if(rewardObject != null)
		{
			AssetLoader.Unload(rewardObject);

			rewardAsset = null;
			rewardObject = null;
		}
	}

	/// <summary>
	/// The asset and loaded object are cached across shows. The cast requires the loaded object to
	/// be a GameObject, and its SpriteRenderer sprite is copied into the image.
	/// </summary>
	IEnumerator DoShowUI()
	{
		// Get weapon
		int equipmentId = DataStorage.Configuration.LoginRewardEquipmentId;
		var e = DataStorage.Equipment.Get(equipmentId);

		// Get asset if we didn't already
		if(rewardAsset == null)
		{
			rewardAsset = DataStorage.Assets.Get(e.AssetId);
		}

		// Get asset if we didn't already
		if(rewardObject == null)
		{
			rewardObject = AssetLoader.Get(rewardAsset);
		}

		GameObject go = (GameObject)rewardObject;
		SpriteRenderer sr = go.GetComponent<SpriteRenderer>();

		if(sr != null)
		{
			// Swap content
			rewardContentImage.sprite = sr.sprite;
		}

		modifier.Go(false);

		yield return null;

		// Open form
		base.SetVisibility(true);

		isGettingReward = false;
	}

	void OnClaimClicked(params object[] objs)
	{
		// Unlock weapon
		int equipmentId = DataStorage.Configuration.LoginRewardEquipmentId;
		var e = DataStorage.Equipment.Get(equipmentId);
		// Unlock happens before the analytics log and the price tag removal.
		e.Unlock();

		// Log event
		Analytics.LogWeaponPurchase(e.Id, e.AnalyticsName);

		// Remove price tag on form character
		var form = UIManager.Instance.GetForm<UIFormCharacter>();
		if(form != null && form.IsVisible)
		{
			form.Character.RemovePriceTag();
		}

		// Close
		SetVisibility(false);
	}

	public override void SetVisibility(bool visible, bool immediately = false)
	{
		// Show
		if(visible)
		{
			// Simple check to see if we didn't already enter here
			if(!isGettingReward)
			{
				// Update
				isGettingReward = true;

				// Reactivate
				gameObject.SetActive(true);
				StartCoroutine(DoShowUI());
			}
		}
		// Hide
		else
		{
			base.SetVisibility(false, immediately);
		}
	}

	protected override void OnAnimationCompleted(bool visible)
	{
		base.OnAnimationCompleted(visible);

		if(!visible)
		{
			if(rewardObject != null)
			{
				// We never spawn this object in a prefab, so that means that if we are not on the upgrade menu
				// We can unload this because we have grabed the Sprite for its UI
				var form = UIManager.Instance.GetForm<UIFormCharacter>();
				// While the character form is visible the object is left loaded. References are
				// dropped either way, so the next show loads it again and OnDestroy no longer
				// unloads it.
				if(form != null && !form.IsVisible)
				{
					AssetLoader.Unload(rewardObject);
				}

				// Remove references regardless
				rewardObject = null;
				rewardAsset = null;
			}
		}
	}
}

/*
 * Holds the equipment id and skeleton assets of one outfit. Setup clears the skeleton data, points
 * it at this outfit's single atlas, sets the skin name from atlasName and reloads the given
 * SkeletonAnimation.
 */
using UnityEngine;
public class EIOutfit : MonoBehaviour
{
	[PAEquipment(EEquipmentType.Outfit, false)]
	[SerializeField]
	[Header("Asset")] private int _equipmentId;
	[Header("Asset")]
	[SerializeField]
	private SkeletonDataAsset dataAsset;
	[SerializeField]
	private AtlasAsset atlas;
	[Header("Atlas")]
	[SerializeField]
	private string atlasName = string.Empty;
	public int EquipmentId
	{
		get
		{
			return _equipmentId;
		}
	}
	public void Setup(SkeletonAnimation skeletonAnimation)
	{
		dataAsset.Reset();
		dataAsset.atlasAssets = new AtlasAsset[1] { atlas };
		skeletonAnimation.initialSkinName = atlasName;
		skeletonAnimation.Reset();
	}
}

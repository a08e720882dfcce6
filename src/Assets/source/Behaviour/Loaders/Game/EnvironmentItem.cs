/*
 * Places one instantiated environment prop from its saved Prop data and the PropAsset rules of its
 * atlas. Set must run first, because every other member reads the stored prop and asset. Locked
 * asset values (position, sorting order) override the saved ones. Rotation, scale and flip are
 * applied only to Ground props, and other types get identity rotation and keep the prefab's scale.
 */
using Data;
using UnityEngine;

public class EnvironmentItem : MonoBehaviour 
{
	private Prop			_prop;
	private PropAsset	_asset;
	
	public Prop Prop {
		get { return _prop; }
	}
	public PropAsset Asset {
		get { return _asset; }
	}
	public int Id {
		get { return _prop.Id; }
	}
	public int PropId {
		get { return _prop.PropId; }
	}
	public EPropType Type {
		get { return _asset.Type; }
	}
	public int Order {
		// Reports the order actually applied by DoSetOrder, not the saved value, whenever the
		// asset locks it.
		get { return _asset.IsSortingOrderLocked ? _asset.DefaultSortingOrder : _prop.Order; }
	}

	public void Set(Prop prop, PropAsset asset) 
	{
		_prop = prop;
		_asset = asset;
		// Order and position read only the asset's lock flags, while rotation, scale and flip
		// branch on the asset type.
		DoSetOrder(prop.Order);
		DoSetPosition(prop.Position);
		DoSetRotation(prop.Rotation);
		DoSetScale(prop.Scale);
		DoSetFlipX(prop.FlipX);
	}
	
	private Vector3 DoSetPosition(Vector3 position)
	{
		if (_asset.IsPositionLocked)
		{
			position = _asset.DefaultPosition;
		}
		// Space.Self writes localPosition, so the value is relative to the layer parent the loader
		// assigned. Otherwise it is a world position.
		if (_asset.DefaultPositionSpace == Space.Self)
		{
			transform.localPosition = position;
		}
		else
		{
			transform.position = position;
		}
		return position;
	}
	
	private Quaternion DoSetRotation(Quaternion rotation)
	{
		if (_asset.Type == EPropType.Ground)
		{
			transform.localRotation = rotation;
		}
		else 
		{
			transform.localRotation = Quaternion.identity;
		}
		return transform.localRotation;
	}
	
	private float DoSetScale(float scale)
	{
		if (_asset.Type == EPropType.Ground)
		{
			// A flip is a negative x scale: scale 2 flipped gives (-2, 2, 2).
			transform.localScale = new Vector3(_prop.FlipX ? -scale : scale, scale, scale);
		}
		else 
		{
			// Non-Ground props leave the transform's scale untouched. The 1 is only the return
			// value.
			scale = 1.0f;
		}
		return scale;
	}
	
	private bool DoSetFlipX(bool flipX)
	{
		if (_asset.Type == EPropType.Ground)
		{
			// Rebuilds the whole scale from the prop, so it gives the same result as DoSetScale
			// whichever of the two runs last.
			float s = _prop.Scale;
			transform.localScale = new Vector3(flipX ? -s : s, s, s);
		}
		return flipX;
	}

	private int DoSetOrder(int order)
	{
		if (_asset.IsSortingOrderLocked)
		{
			order = _asset.DefaultSortingOrder;
		}
		SpriteRenderer renderer 	 = GetComponent<SpriteRenderer>();
		// GetComponentsInChildren also returns the component on this object itself, which is why
		// the loop skips the root renderer that was already set.
		SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();
		if (renderer != null) 
		{
			renderer.sortingOrder = order;
		}
		for (int i = 0; i < renderers.Length; i++)
		{
			SpriteRenderer r = renderers[i];
			if (r.Equals(renderer))
			{
				continue;
			}
			r.sortingOrder = order;
		}
		// MeshRenderers get the same order so that mesh-based props sort with the sprite ones.
		MeshRenderer renderer2 		 = GetComponent<MeshRenderer>();
		MeshRenderer[] renderers2 = GetComponentsInChildren<MeshRenderer>();
		if (renderer2 != null) 
		{
			renderer2.sortingOrder = order;
		}
		for (int i = 0; i < renderers2.Length; i++)
		{
			MeshRenderer r = renderers2[i];
			if (r.Equals(renderer2))
			{
				continue;
			}
			r.sortingOrder = order;
		}
		return order;
	}
}

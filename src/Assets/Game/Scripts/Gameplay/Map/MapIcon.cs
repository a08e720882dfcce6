/*
 * A map element showing a sprite in a frame, tied to a world and level id and placed on a
 * MapLevel. Hiding is either immediate deactivation or a scale-down animation that deactivates the
 * object and raises OnHideCompleted when it ends. The icon owns any sprite it is given other than
 * its default: it destroys that sprite when it is replaced or when the icon is destroyed.
 */
using System;
using UnityEngine;

public class MapIcon : MapElement
{
	[Header("Picture")]
	[SerializeField]
	protected SpriteRenderer spriteRenderer;

	[SerializeField]
	protected SpriteRenderer frameSpriteRenderer;

	[Header("Animation")]
	[SerializeField]
	private MapScaleModifier scaleDownModifier;

	private MapLevel currentLevel;

	[HideInInspector]
	[SerializeField]
	private int _worldId;

	[HideInInspector]
	[SerializeField]
	private int _levelId;

	private Sprite defaultSprite;

	private float defaultSpriteScale = 1f;

	public Action<MapIcon> OnHideCompleted;

	public MapLevel CurrentLevel => currentLevel;

	public bool IsVisible => base.gameObject.activeSelf;

	public bool HasImage => spriteRenderer.sprite != null && spriteRenderer.sprite.texture != null;

	public int WorldId => _worldId;

	public int LevelId => _levelId;

	protected virtual void Awake()
	{
		// The default sprite and x scale are captured here so SetDefaultPicture can restore both.
		defaultSprite = spriteRenderer.sprite;
		defaultSpriteScale = spriteRenderer.transform.localScale.x;
		scaleDownModifier.onCompleted += OnScaleDownCompleted;
	}

	protected virtual void OnDestroy()
	{
		if (spriteRenderer.sprite != defaultSprite)
		{
			UnityEngine.Object.Destroy(spriteRenderer.sprite);
			spriteRenderer.sprite = null;
		}
	}

	protected virtual void Update()
	{
		// The scale-down animation advances only while this object is active.
		scaleDownModifier.DoUpdate(Time.deltaTime);
	}

	public virtual void Show(bool isImmediate)
	{
		base.gameObject.SetActive(value: true);
		// Stopping the scale-down keeps a pending animated hide from deactivating the icon again.
		scaleDownModifier.Stop();
	}

	public virtual void Hide(bool isImmediate)
	{
		if (isImmediate)
		{
			scaleDownModifier.Stop();
			base.gameObject.SetActive(value: false);
		}
		else
		{
			scaleDownModifier.Go();
		}
	}

	/// <summary>
	/// The base version ignores the level. MapPlayerIcon uses it to leave the level.
	/// </summary>
	public virtual void Hide(MapLevel ml, bool isImmediate)
	{
		if (isImmediate)
		{
			scaleDownModifier.Stop();
			base.gameObject.SetActive(value: false);
		}
		else
		{
			scaleDownModifier.Go();
		}
	}

	public virtual bool IsAnimating()
	{
		return scaleDownModifier.IsAnimating;
	}

	public void Set(int worldId, int levelId)
	{
		_worldId = worldId;
		_levelId = levelId;
	}

	public virtual void SetPicture(Sprite sprite)
	{
		// Replacing a non-default sprite destroys it, so a caller must not keep using a sprite it
		// passed in before.
		if (spriteRenderer.sprite != defaultSprite && spriteRenderer.sprite != sprite && spriteRenderer.sprite != null)
		{
			UnityEngine.Object.Destroy(spriteRenderer.sprite);
		}
		spriteRenderer.sprite = sprite;
	}

	public virtual void SetPicture(Sprite sprite, float scale)
	{
		if (spriteRenderer.sprite != defaultSprite && spriteRenderer.sprite != sprite && spriteRenderer.sprite != null)
		{
			UnityEngine.Object.Destroy(spriteRenderer.sprite);
		}
		spriteRenderer.sprite = sprite;
		spriteRenderer.transform.localScale = new Vector3(scale, scale, scale);
	}

	public virtual void SetDefaultPicture()
	{
		SetPicture(defaultSprite, defaultSpriteScale);
	}

	public virtual void SetPosition(MapLevel level)
	{
		// The Vector2 cast sets z to 0.
		base.transform.position = (Vector2)level.transform.position;
		currentLevel = level;
	}

	/// <summary>
	/// Only the animated hide path reaches this, so OnHideCompleted is not raised for immediate
	/// hides.
	/// </summary>
	private void OnScaleDownCompleted(MapModifier modifier)
	{
		base.gameObject.SetActive(value: false);
		if (OnHideCompleted != null)
		{
			OnHideCompleted(this);
		}
	}
}

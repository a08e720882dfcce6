/*
 * A clickable level marker on the map. It shows locked, unlocked, star and current-level glow
 * states read from saved world data. It also tracks which player icons stand on it so they can be
 * fanned out around it. Setup looks up the saved LevelInfo for its ids and applies it through
 * SetState. SetUserAtLevel and RemoveFromLevel keep the icon list and the HasPlayer flag in step
 * as icons arrive and leave. Levels compare by world id, then level id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class MapLevel : InteractiveMapElement, IEquatable<MapLevel>, IComparable<MapLevel>
{
	[Header("Identifier")]
	[SerializeField]
	private int _worldId;

	[SerializeField]
	private int _levelId;

	[Header("Sprites")]
	[SerializeField]
	private GameObject inactive;

	[SerializeField]
	private GameObject active;

	[SerializeField]
	private GameObject glow;

	[Header("Text")]
	[SerializeField]
	private TextMesh text;

	[SerializeField]
	private TextMesh shadow;

	[SerializeField]
	private EAudioClip unlockSound;

	[Header("Animation")]
	[SerializeField]
	private MapModifier modifier;

	[SerializeField]
	private MapModifier glowModifier;

	[Header("Scale")]
	[SerializeField]
	private Transform target;

	[SerializeField]
	private GameObject[] stars = new GameObject[0];

	[Header("Audio")]
	[SerializeField]
	private EAudioClip buttonPressSound = EAudioClip.UIButton;

	[SerializeField]
	private float pressedScale = 0.9f;

	private bool _hasPlayer;

	private List<MapPlayerIcon> icons = new List<MapPlayerIcon>();

	public int WorldId => _worldId;

	public int LevelId => _levelId;

	public bool HasPlayer => _hasPlayer;

	public int IconCount => icons.Count;

	public override void Setup()
	{
		base.Setup();
		// A level missing from saved data keeps whatever state it already has.
		Data.World world = DataStorage.Worlds.Get(WorldId);
		if (world != null)
		{
			Data.LevelInfo at = world.GetAt(LevelId);
			if (at != null)
			{
				SetState(at.Stars, at.IsUnlocked, at.Equals(DataStorage.Worlds.GetLastUnlocked()));
			}
		}
	}

	private void Update()
	{
		modifier.DoUpdate(Time.deltaTime);
		if (glow.activeSelf)
		{
			glowModifier.DoUpdate(Time.deltaTime);
		}
	}

	public void SetState(int stars, bool unlocked, bool isCurrentLevel)
	{
		base.gameObject.SetActive(unlocked);
		// The plain active sprite shows only for unlocked levels with no stars yet.
		active.SetActive(unlocked && stars == 0);
		inactive.SetActive(!unlocked);
		glow.SetActive(isCurrentLevel);
		text.gameObject.SetActive(unlocked);
		shadow.gameObject.SetActive(unlocked);
		for (int i = 0; i < this.stars.Length; i++)
		{
			// Exactly one star object is shown, the one at stars minus one. For example, 2 stars
			// shows stars[1], and 0 stars shows none.
			this.stars[i].SetActive(unlocked && i + 1 == stars);
		}
	}

	public void Show()
	{
		base.gameObject.SetActive(value: true);
		modifier.Reset();
		modifier.Go();
		// An audio clip value of 0 means no sound is played.
		if (MonoSingleton<UIAudioController>.Instance != null && unlockSound != 0)
		{
			MonoSingleton<UIAudioController>.Instance.PlaySfx(unlockSound);
		}
	}

	public override void OnClick()
	{
		base.OnClick();
		if (MonoSingleton<UIAudioController>.Instance != null && buttonPressSound != 0)
		{
			MonoSingleton<UIAudioController>.Instance.PlaySfx(buttonPressSound);
		}
	}

	public override void OnPressed(bool isPressed)
	{
		base.OnPressed(isPressed);
		// While pressed, the target shrinks to pressedScale, and it returns to 1 on release.
		float scale = (!isPressed) ? 1f : pressedScale;
		target.localScale = new Vector3(scale, scale, scale);
	}

	public void SetColor(Color color)
	{
		if (active != null)
		{
			SpriteRenderer component = active.GetComponent<SpriteRenderer>();
			if (component != null)
			{
				component.color = color;
			}
		}
	}

	public void SetText(string text)
	{
		if (this.text != null)
		{
			this.text.text = text;
		}
		if (shadow != null)
		{
			shadow.text = text;
		}
	}

	/// <summary>
	/// Returns the slot an icon should use. An icon already listed keeps its index.
	/// </summary>
	public int SetUserAtLevel(MapPlayerIcon icon)
	{
		int index = icons.IndexOf(icon);
		if (index != -1)
		{
			return index;
		}
		if (icon.IsPlayer)
		{
			// The player icon is never added to the list. Instead every listed icon shifts by its
			// initial offset to make room, and the player takes slot 0.
			_hasPlayer = true;
			for (int i = 0; i < icons.Count; i++)
			{
				icons[i].MoveIcon(i);
			}
			return 0;
		}
		icons.Add(icon);
		// Other icons are appended, so their slot equals their list position.
		return icons.Count - 1;
	}

	public void RemoveFromLevel(MapPlayerIcon icon)
	{
		if (icon.IsPlayer)
		{
			_hasPlayer = false;
			for (int i = 0; i < icons.Count; i++)
			{
				// When the player leaves, listed icons shift back by the same offset.
				icons[i].MoveIcon(i, reverse: true);
			}
		}
		if (icons.Contains(icon))
		{
			icons.Remove(icon);
		}
	}

	public bool Equals(MapLevel other)
	{
		return (object)other != null && WorldId == other.WorldId && LevelId == other.LevelId;
	}

	/// <summary>
	/// Orders by world first, so level (1,5) sorts before (2,0).
	/// </summary>
	public int CompareTo(MapLevel other)
	{
		if (_worldId != other._worldId)
		{
			return _worldId.CompareTo(other._worldId);
		}
		return _levelId.CompareTo(other._levelId);
	}
}

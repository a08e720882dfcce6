/*
 * A map icon for a user, with an id and a flag marking the local player. It positions itself on a
 * MapLevel through that level's slot bookkeeping. Other users fan out by per-slot offsets and
 * shift aside when the player arrives, via MoveIcon and a translate animation. Photos are cropped
 * to a square sprite whose mask texture offset and scale are written to the renderer's material.
 * It adds scale-up and translate animations to the base scale-down.
 */
using UnityEngine;

public class MapPlayerIcon : MapIcon
{
	[Header("Animation")]
	[SerializeField]
	private MapScaleModifier scaleUpModifier;

	[SerializeField]
	private MapTranslateModifier translateModifier;

	[Header("Picture")]
	[SerializeField]
	private float unitSize = 1f;

	[Header("User Offset")]
	[SerializeField]
	private Vector2 initialOffset = default(Vector2);

	[SerializeField]
	private Vector2 offsetPerPlayer = default(Vector2);

	public long Id
	{
		get;
		private set;
	}

	public bool IsPlayer
	{
		get;
		private set;
	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Update()
	{
		base.Update();
		scaleUpModifier.DoUpdate(Time.deltaTime);
		if (translateModifier != null)
		{
			translateModifier.DoUpdate(Time.deltaTime);
		}
	}

	public void Set(long id, int worldId, int levelId, bool isPlayer)
	{
		Set(worldId, levelId);
		Id = id;
		IsPlayer = isPlayer;
	}

	public override void Show(bool isImmediate)
	{
		base.Show(isImmediate);
		scaleUpModifier.Go();
	}

	public override void Hide(MapLevel ml, bool isImmediate)
	{
		base.Hide(ml, isImmediate);
		if (isImmediate)
		{
			scaleUpModifier.Reset();
		}
		else
		{
			scaleUpModifier.Stop();
		}
		// Leaving the level runs here on both immediate and animated hides, so the level's slots
		// update right away.
		ml.RemoveFromLevel(this);
	}

	public override bool IsAnimating()
	{
		if (base.IsAnimating())
		{
			return true;
		}
		// A looping translate animation does not count as animating, so waiters are not blocked
		// forever.
		return scaleUpModifier.IsAnimating || (translateModifier != null && translateModifier.IsAnimating && !translateModifier.IsLoopable);
	}

	public void SetPicture(Texture2D texture)
	{
		if (texture != null)
		{
			Vector2 scale = new Vector2(1f, 1f);
			Vector4 offset = new Vector2(0f, 0f);
			// CreateSquare returns the mask offset and scale that align the _MaskTex mask with the
			// cropped sprite.
			Sprite sprite = SpriteUtility.CreateSquare(texture, unitSize, out offset, out scale);
			SetPicture(sprite, 1f);
			spriteRenderer.material.SetTextureOffset("_MaskTex", offset);
			spriteRenderer.material.SetTextureScale("_MaskTex", scale);
		}
		else
		{
			SetDefaultPicture();
		}
	}

	public override void SetDefaultPicture()
	{
		base.SetDefaultPicture();
		spriteRenderer.material.SetTextureOffset("_MaskTex", Vector2.zero);
		spriteRenderer.material.SetTextureScale("_MaskTex", Vector2.one);
	}

	private void SetRenderers(int index)
	{
		// Lower slots draw on top, the player always highest, and the frame one order below its
		// picture. The player (index -1) gets 2102 with its frame at 2101. Slot 0 gets 2100, and
		// slot 1 gets 2099.
		int sortingOrder = 2100 - index;
		sortingOrder += (IsPlayer ? 1 : 0);
		frameSpriteRenderer.sortingOrder = sortingOrder - 1;
		spriteRenderer.sortingOrder = sortingOrder;
	}

	public override void SetPosition(MapLevel level)
	{
		base.SetPosition(level);
		// Registering with the level happens after the base SetPosition, and the returned slot
		// decides the offset below.
		int index = level.SetUserAtLevel(this);
		if (IsPlayer)
		{
			// The player sits at the level's exact position, keeping the level's z.
			base.transform.position = level.transform.position;
			SetRenderers(-1);
		}
		else
		{
			Vector2 position = level.transform.position;
			if (level.HasPlayer)
			{
				// For example, with initialOffset (1,0), offsetPerPlayer (0.5,0) and slot 2, the
				// icon lands at level + (2,0) when the player is present, or level + (1,0) when
				// not.
				position += initialOffset + offsetPerPlayer * index;
			}
			else
			{
				position += offsetPerPlayer * index;
			}
			base.transform.position = position;
			SetRenderers(index);
		}
	}

	public void MoveIcon(int index, bool reverse = false)
	{
		if (translateModifier == null)
		{
			return;
		}
		Vector2 from = base.transform.position;
		// The shift equals initialOffset, matching the extra offset SetPosition adds when the
		// level has a player.
		Vector2 to = (!reverse) ? (from + initialOffset) : (from - initialOffset);
		translateModifier.Reset();
		translateModifier.SetFrom(from);
		translateModifier.SetTo(to);
		translateModifier.Go();
	}
}

// Stand-in for spine-unity 2.x SpriteAttacher / SpriteAttachmentLoader: puts a Sprite on a slot as a RegionAttachment.
using System.Collections.Generic;
using Spine;
using UnityEngine;

public class SpriteAttacher : MonoBehaviour
{
	public bool attachOnStart = true;
	public Sprite sprite;
	[SpineSlot] public string slot;
	RegionAttachment attachment;

	void Start()
	{
		if (attachOnStart) Attach();
	}

	public void Attach()
	{
		SkeletonRenderer skeletonRenderer = GetComponent<SkeletonRenderer>();
		if (attachment == null) attachment = SpriteAttachmentLoader.NewRegionAttachment(sprite);
		skeletonRenderer.skeleton.FindSlot(slot).Attachment = attachment;
	}
}

public static class SpriteAttachmentLoader
{
	// Regions made from sprites, by the sprite's instance id.
	public static Dictionary<int, AtlasRegion> atlasTable = new Dictionary<int, AtlasRegion>();

	public static RegionAttachment NewRegionAttachment(Sprite sprite)
	{
		int id = sprite.GetInstanceID();
		if (!atlasTable.TryGetValue(id, out AtlasRegion region)) {
			Rect rect = sprite.rect;
			region = new AtlasRegion { width = (int)rect.width, height = (int)rect.height, originalWidth = (int)rect.width, originalHeight = (int)rect.height };
			atlasTable[id] = region;
		}
		float unit = sprite.pixelsPerUnit;
		// Only sizes are filled in, with no material, page or UVs on the region or the attachment,
		// unlike spine-unity's loader.
		var attachment = new RegionAttachment(sprite.name) {
			width = region.width / unit, height = region.height / unit,
			regionWidth = region.width, regionHeight = region.height,
			regionOriginalWidth = region.originalWidth, regionOriginalHeight = region.originalHeight,
		};
		attachment.UpdateOffset();
		return attachment;
	}
}

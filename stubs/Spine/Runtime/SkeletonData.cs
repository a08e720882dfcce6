// Stand-in for spine-csharp's setup data (SkeletonData, BoneData, SlotData, Skin, Animation). With no skeleton files
// here, the data is defined in code: AddBone / AddSlot / AddAnimation(name, duration).
using System.Collections.Generic;

namespace Spine
{
	public class SkeletonData
	{
		public List<BoneData> Bones = new List<BoneData>();
		public List<SlotData> Slots = new List<SlotData>();
		public List<Skin> Skins = new List<Skin>();
		public List<Animation> Animations = new List<Animation>();

		// A bone's parent must be added before the bone.
		public BoneData AddBone(string name, string parentName = null, float x = 0, float y = 0, float rotation = 0)
		{
			// An unknown parent name quietly gives a root bone, whereas spine-csharp's JSON loader
			// stops with a "parent bone not found" error.
			var bone = new BoneData(name, parentName == null ? null : FindBone(parentName)) { X = x, Y = y, Rotation = rotation };
			Bones.Add(bone);
			return bone;
		}

		public SlotData AddSlot(string name, string boneName, string attachmentName = null)
		{
			var slot = new SlotData(name, FindBone(boneName)) { AttachmentName = attachmentName };
			Slots.Add(slot);
			return slot;
		}

		public Animation AddAnimation(string name, float duration)
		{
			var animation = new Animation(name, duration);
			Animations.Add(animation);
			return animation;
		}

		/// <summary>
		/// A null name is not rejected here; it finds no bone unless some bone has a null name.
		/// spine-csharp's FindBone throws ArgumentNullException instead.
		/// </summary>
		public BoneData FindBone(string boneName) { return Bones.Find(b => b.Name == boneName); }
		public Skin FindSkin(string skinName) { return Skins.Find(s => s.Name == skinName); }
		public Animation FindAnimation(string animationName) { return Animations.Find(a => a.Name == animationName); }
	}

	public class BoneData
	{
		public string Name;
		public BoneData Parent;
		public float X, Y, Rotation, ScaleX = 1, ScaleY = 1;
		public bool FlipX, FlipY;
		public BoneData(string name, BoneData parent) { Name = name; Parent = parent; }
	}

	public class SlotData
	{
		public string Name;
		public BoneData BoneData;
		public string AttachmentName;
		public SlotData(string name, BoneData boneData) { Name = name; BoneData = boneData; }
	}

	public class Skin
	{
		public string Name;
		public override string ToString() { return Name; }
	}

	public class Animation
	{
		public string Name { get; private set; }
		public float Duration { get; set; }
		public Animation(string name, float duration) { Name = name; Duration = duration; }
	}
}

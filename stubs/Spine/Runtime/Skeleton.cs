// Stand-in for spine-csharp's posed skeleton (Skeleton, Bone, Slot): local bone transforms, world transforms from
// the bone hierarchy, slot colours and attachments. Fields are public lower-case as the game's copy of the runtime has them.
using System;
using System.Collections.Generic;

namespace Spine
{
	public class Skeleton
	{
		public SkeletonData data;
		public List<Bone> bones = new List<Bone>();
		public List<Slot> slots = new List<Slot>();
		public float r = 1, g = 1, b = 1, a = 1;
		public float x, y;
		public bool flipX, flipY;

		public SkeletonData Data { get { return data; } }

		public Skeleton(SkeletonData data)
		{
			this.data = data;
			foreach (BoneData boneData in data.Bones) {
				bones.Add(new Bone(boneData, this, boneData.Parent == null ? null : bones[data.Bones.IndexOf(boneData.Parent)]));
			}
			foreach (SlotData slotData in data.Slots) {
				slots.Add(new Slot(slotData, bones[data.Bones.IndexOf(slotData.BoneData)]));
			}
		}

		// Bones are kept parents-first, so one pass gives every bone its parent's fresh transform.
		public void UpdateWorldTransform()
		{
			foreach (Bone bone in bones) bone.UpdateWorldTransform();
		}

		public void SetToSetupPose()
		{
			SetBonesToSetupPose();
			SetSlotsToSetupPose();
		}

		public void SetBonesToSetupPose() { foreach (Bone bone in bones) bone.SetToSetupPose(); }
		public void SetSlotsToSetupPose() { foreach (Slot slot in slots) slot.SetToSetupPose(); }

		/// <summary>
		/// A null name is not rejected here, where spine-csharp throws ArgumentNullException; a
		/// name that matches no bone gives null in both.
		/// </summary>
		public Bone FindBone(string boneName) { return bones.Find(b => b.data.Name == boneName); }
		public Slot FindSlot(string slotName) { return slots.Find(s => s.data.Name == slotName); }

		public void SetSkin(string skinName)
		{
			// Only checks that the skin exists: unlike spine-csharp, the skin is not made current
			// and no slot attachments change.
			Skin found = data.FindSkin(skinName);
			if (found == null) throw new ArgumentException("Skin not found: " + skinName);
		}
	}

	public class Bone
	{
		public BoneData data;
		public Skeleton skeleton;
		public Bone parent;
		public float x, y, rotation, scaleX, scaleY;
		public bool flipX, flipY;
		public float worldX, worldY, worldRotation, worldScaleX, worldScaleY;
		public bool worldFlipX, worldFlipY;
		public float m00, m01, m10, m11;

		public float X { get { return x; } set { x = value; } }
		public float Y { get { return y; } set { y = value; } }
		public float ScaleX { get { return scaleX; } set { scaleX = value; } }
		public float ScaleY { get { return scaleY; } set { scaleY = value; } }

		public Bone(BoneData data, Skeleton skeleton, Bone parent)
		{
			this.data = data;
			this.skeleton = skeleton;
			this.parent = parent;
			SetToSetupPose();
		}

		public void SetToSetupPose()
		{
			x = data.X;
			y = data.Y;
			rotation = data.Rotation;
			scaleX = data.ScaleX;
			scaleY = data.ScaleY;
			flipX = data.FlipX;
			flipY = data.FlipY;
		}

		// World position, rotation, scale and flip from the parent's matrix (or the skeleton's for the root).
		public void UpdateWorldTransform()
		{
			if (parent != null) {
				worldX = parent.m00 * x + parent.m01 * y + parent.worldX;
				worldY = parent.m10 * x + parent.m11 * y + parent.worldY;
				worldScaleX = parent.worldScaleX * scaleX;
				worldScaleY = parent.worldScaleY * scaleY;
				worldRotation = parent.worldRotation + rotation;
				worldFlipX = parent.worldFlipX != flipX;
				worldFlipY = parent.worldFlipY != flipY;
			} else {
				worldX = skeleton.x + (skeleton.flipX ? -x : x);
				worldY = skeleton.y + (skeleton.flipY ? -y : y);
				worldScaleX = scaleX;
				worldScaleY = scaleY;
				worldRotation = rotation;
				worldFlipX = skeleton.flipX != flipX;
				worldFlipY = skeleton.flipY != flipY;
			}
			double radians = worldRotation * Math.PI / 180;
			float cos = (float)Math.Cos(radians), sin = (float)Math.Sin(radians);
			float fx = worldFlipX ? -1 : 1, fy = worldFlipY ? -1 : 1;
			m00 = fx * cos * worldScaleX;
			m01 = fx * -sin * worldScaleY;
			m10 = fy * sin * worldScaleX;
			m11 = fy * cos * worldScaleY;
		}

		public override string ToString() { return data.Name; }
	}

	public class Slot
	{
		public SlotData data;
		public Bone bone;
		public Attachment attachment;

		public Attachment Attachment { get { return attachment; } set { attachment = value; } }

		public Slot(SlotData data, Bone bone)
		{
			this.data = data;
			this.bone = bone;
			SetToSetupPose();
		}

		public void SetToSetupPose()
		{
			// Makes a fresh RegionAttachment named after the setup name on every call, where
			// spine-csharp looks the attachment up in the skeleton's skins.
			attachment = data.AttachmentName == null ? null : new RegionAttachment(data.AttachmentName);
		}

		public override string ToString() { return data.Name; }
	}
}

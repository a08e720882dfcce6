// Stand-in for spine-csharp's attachments (Attachment, RegionAttachment) and atlas regions.
using System;

namespace Spine
{
	public abstract class Attachment
	{
		public string Name { get; private set; }
		protected Attachment(string name) { Name = name; }
		public override string ToString() { return Name; }
	}

	public class AtlasRegion
	{
		public int width, height, originalWidth, originalHeight;
	}

	// A textured quad on a bone; UpdateOffset recomputes its four corners (x1,y1 .. x4,y4) in bone space.
	public class RegionAttachment : Attachment
	{
		public float x, y, rotation, scaleX = 1, scaleY = 1, width, height;
		public float regionOffsetX, regionOffsetY, regionWidth, regionHeight, regionOriginalWidth, regionOriginalHeight;
		public float[] offset = new float[8];

		public RegionAttachment(string name) : base(name) { }

		public void UpdateOffset()
		{
			// A zero original size falls back to the plain scale here, whereas spine-csharp
			// divides by it unguarded.
			float regionScaleX = regionOriginalWidth == 0 ? scaleX : width / regionOriginalWidth * scaleX;
			float regionScaleY = regionOriginalHeight == 0 ? scaleY : height / regionOriginalHeight * scaleY;
			float left = -width / 2 * scaleX + regionOffsetX * regionScaleX;
			float bottom = -height / 2 * scaleY + regionOffsetY * regionScaleY;
			float right = left + regionWidth * regionScaleX;
			float top = bottom + regionHeight * regionScaleY;
			double radians = rotation * Math.PI / 180;
			float cos = (float)Math.Cos(radians), sin = (float)Math.Sin(radians);
			float[] corners = { left, bottom, left, top, right, top, right, bottom };
			for (int i = 0; i < 8; i += 2) {
				offset[i] = corners[i] * cos - corners[i + 1] * sin + x;
				offset[i + 1] = corners[i] * sin + corners[i + 1] * cos + y;
			}
		}
	}
}

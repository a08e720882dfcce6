// Stand-in for spine-unity's SkeletonExtensions.SetColor (slot tint).
using UnityEngine;

namespace Spine.Unity
{
	public static class SkeletonExtensions
	{
		public static void SetColor(this Slot slot, Color color)
		{
			slot.r = color.r;
			slot.g = color.g;
			slot.b = color.b;
			slot.a = color.a;
		}
	}
}

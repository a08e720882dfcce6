// Stand-in for spine-unity's SkeletonExtensions.SetColor (slot tint).
using UnityEngine;

namespace Spine.Unity
{
	public static class SkeletonExtensions
	{
		public static void SetColor(this Slot slot, Color color)
		{
		}
	}
}

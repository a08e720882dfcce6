using UnityEngine;

/// <summary>
/// One drag step handed to UIShopContent.Drag: the pointer movement in pixels and in world units.
/// </summary>
public class DragEventData
{
	/// <summary>
	/// Screen movement since the previous drag step in pixels; UIRuneContent.Drag adds it straight
	/// to localPosition.
	/// </summary>
	public Vector2 pixelDelta;
	public Vector3 worldDelta;
}

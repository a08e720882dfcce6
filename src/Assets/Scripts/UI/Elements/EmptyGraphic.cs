using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Still a Graphic, so it keeps taking part in UI raycasts while drawing nothing.
/// </summary>
public class EmptyGraphic : Graphic
{
	// We don't want to draw anything
	protected override void OnFillVBO(List<UIVertex> vbo)
	{
	}
}

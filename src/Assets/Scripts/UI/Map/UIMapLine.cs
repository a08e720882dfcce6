/*
 * Builds a smooth line through the children of content by fitting a spline through their positions
 * and sampling it into the ContinuousLine once, at Start. Fewer than two children draws nothing.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(ContinuousLine))]
public class UIMapLine : MonoBehaviour
{
	[SerializeField]
	[Header("Content")]
	private RectTransform content;
	private ContinuousLine line;
	[SerializeField]
	private int pointsPerChild = 16;
	[SerializeField]
	private Vector2 offset = Vector2.zero;

	private void Awake()
	{
		line = GetComponent<ContinuousLine>();
	}
		
	private void Start()
	{
		Generate();
	}
		
	private void Generate()
	{
		if (content.childCount < 2)
		{ return; }

		var points = new List<Vector3>(content.childCount + 2);

		// The path is padded at both ends. The first point is child 0's localPosition without
		// offset, every child then adds anchoredPosition plus offset, and the last point is
		// repeated.
		points.Add(content.GetChild(0).localPosition);
		for (int i = 0; i < content.childCount; i++)
		{
			var r = content.GetChild(i) as RectTransform;
			points.Add(r.anchoredPosition + offset);
		}
		points.Add(points[points.Count- 1]);
		// Create spline
		var spline = new GoSpline(points, false);
		spline.buildPath();
		// Find distances
		var multiply = points.Count * pointsPerChild;
		var div = 1f / (multiply - 1);

		line.Clear();
		line.BeginDraw(spline.getPointOnPath(0f));
		for (int i = 1; i < multiply; i++)
		{
			var p = spline.getPointOnPath(i * div);
			line.AddPoint(p);
		}
		line.EndDraw();
		line.Redraw();
	}
}

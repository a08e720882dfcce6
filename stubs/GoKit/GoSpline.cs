// Stand-in for GoKit's GoSpline: a Catmull-Rom path through the nodes (the first and last node are only control
// points, as the callers add them twice); fewer than 4 nodes give straight lines. getPointOnPath(t) is by path length.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoSpline
{
	const int StepsPerSegment = 16;
	readonly List<Vector3> nodes;
	float[] sampleParams, sampleLengths;

	public GoSpline(List<Vector3> nodes, bool closed = false)
	{
		this.nodes = new List<Vector3>(nodes);
		if (closed && nodes.Count > 0) this.nodes.Add(nodes[0]);
	}

	public GoSpline(Vector3[] nodes, bool closed = false) : this(new List<Vector3>(nodes), closed) { }

	float pathLength;

	int segmentCount { get { return nodes.Count >= 4 ? nodes.Count - 3 : Math.Max(1, nodes.Count - 1); } }

	// Samples the curve to map path length to curve parameter.
	public void buildPath()
	{
		int samples = segmentCount * StepsPerSegment;
		sampleParams = new float[samples + 1];
		sampleLengths = new float[samples + 1];
		Vector3 previous = evaluate(0);
		for (int i = 1; i <= samples; i++) {
			float u = (float)i / StepsPerSegment;
			Vector3 point = evaluate(u);
			sampleParams[i] = u;
			sampleLengths[i] = sampleLengths[i - 1] + Vector3.Distance(previous, point);
			previous = point;
		}
		pathLength = sampleLengths[samples];
	}

	public Vector3 getPointOnPath(float t)
	{
		if (sampleLengths == null) buildPath();
		t = Math.Min(1f, Math.Max(0f, t));
		if (pathLength <= 0) return evaluate(t * segmentCount);
		float distance = t * pathLength;
		int i = 1;
		while (i < sampleLengths.Length - 1 && sampleLengths[i] < distance) i++;
		float span = sampleLengths[i] - sampleLengths[i - 1];
		float f = span > 0 ? (distance - sampleLengths[i - 1]) / span : 0;
		return evaluate(sampleParams[i - 1] + (sampleParams[i] - sampleParams[i - 1]) * f);
	}

	public void drawGizmos()
	{
		int samples = segmentCount * StepsPerSegment;
		for (int i = 0; i < samples; i++) {
			Gizmos.DrawLine(getPointOnPath((float)i / samples), getPointOnPath((float)(i + 1) / samples));
		}
	}

	// u runs from 0 to segmentCount.
	Vector3 evaluate(float u)
	{
		if (nodes.Count == 0) return Vector3.zero;
		if (nodes.Count == 1) return nodes[0];
		int segment = Math.Min((int)u, segmentCount - 1);
		float t = u - segment;
		if (nodes.Count < 4) return nodes[segment] + (nodes[segment + 1] - nodes[segment]) * t;
		Vector3 p0 = nodes[segment], p1 = nodes[segment + 1], p2 = nodes[segment + 2], p3 = nodes[segment + 3];
		float t2 = t * t, t3 = t2 * t;
		return 0.5f * (2 * p1 + (p2 - p0) * t + (2 * p0 - 5 * p1 + 4 * p2 - p3) * t2 + (3 * p1 - p0 - 3 * p2 + p3) * t3);
	}
}

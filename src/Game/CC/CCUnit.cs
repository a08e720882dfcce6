/*
 * Serializable waypoint: a position and the time taken to travel to it from the previous point.
 */
using System;
using UnityEngine;

[Serializable]
public class WalkPoint
{
	[SerializeField]
	private float duration;

	[SerializeField]
	private Vector3 point = Vector3.zero;

	public Vector3 Point => point;

	public float Duration => duration;
}

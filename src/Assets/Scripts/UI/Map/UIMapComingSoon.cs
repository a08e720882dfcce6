/*
 * Slides a map UI element between two anchored positions according to how far the map camera's top
 * edge sits below a fixed world point. Setup must supply the camera before Update does anything.
 */
using UnityEngine;

public class UIMapComingSoon : MonoBehaviour
{
	private RectTransform rectTransform;
	private Camera mapCamera;
	private Transform mapCameraTransform;
	[Header("Animation")]
	[SerializeField]
	private Vector3 from = Vector3.zero;
	[SerializeField]
	private Vector3 to = Vector3.zero;
	[SerializeField]
	private AnimationCurve curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 0f));
	[SerializeField]
	private float distance = 2f;
	[Header("Map Anchor")]
	[SerializeField]
	private Vector3 worldPosition = Vector3.zero;

	private void Awake()
	{
		rectTransform = GetComponent<RectTransform>();
	}

	private void Update()
	{
		if (mapCamera == null || mapCameraTransform == null)
		{ return; }

		// The gap is the anchor height minus the camera's top edge (position.y +
		// orthographicSize), scaled by distance and clamped to 0..1. For example, an anchor at 10,
		// camera y 7, size 2.5 and distance 2 give (10 − 9.5) × 2 = 1. The default flat curve
		// keeps the element at from.
		var y = worldPosition.y - (mapCameraTransform.position.y + mapCamera.orthographicSize);
		y = Mathf.Clamp01(y * distance);

		rectTransform.anchoredPosition = from + (to - from) * curve.Evaluate(y);
	}

	#region Set
	public void Setup(MapCamera mc)
	{
		mapCameraTransform = mc.transform;
		mapCamera = mc.GetComponent<Camera>();
	}
	#endregion Set

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		// Marks the anchor point in the scene view.
		Gizmos.DrawCube(worldPosition, Vector3.one);
	}
}

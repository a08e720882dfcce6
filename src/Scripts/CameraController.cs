/*
 * Frames an orthographic camera and its child cameras on a rectangular play area. Awake picks the
 * configured behaviour whose aspect ratio is closest to the screen's. Refresh then derives an
 * orthographic size from the area's bounds, places the camera by the anchor, applies both to all
 * cameras and works out how far a camera shake may move. When the game state becomes Lost, Update
 * eases the cameras toward a closer view of the first player, and it eases them back out for any
 * other state. Perspective cameras only produce a warning.
 */
using UnityEngine;
using System.Collections;

public class CameraController : MonoBehaviour 
{
	#region Embeds
	/// <summary>
	/// Which side of the area must fit exactly; BestFit lets AspectRatioUtility.GetOrthographicSize
	/// choose.
	/// </summary>
	private enum EDimension : byte 
	{
		Width,
		Height,
		BestFit
	}

	/// <summary>
	/// Which edge or corner of the area the view is pinned to; None keeps the given position and
	/// clamps it inside the area.
	/// </summary>
	private enum EAnchor : byte 
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter, 
		LowerRight,
		None
	}

	[System.Serializable]
	private struct CameraBehaviour 
	{
		[Header("Closeness")]
		public EAspectRatio aspectRatio;

		[Header("Requirement")]
		public EAnchor anchor;
		public EDimension fixedDimension;

		[Header("Area")]
		public Bounds bounds;

		public CameraBehaviour(EAspectRatio aspectRatio, EAnchor anchor, EDimension fixedDimension, Bounds bounds) 
		{
			this.aspectRatio = aspectRatio;
			this.anchor = anchor;
			this.fixedDimension = fixedDimension; 
			this.bounds = bounds;
		}
	}
	#endregion

	[SerializeField]
	private EDimension fixedDimension;

	private bool isZoomingIn;
	/// <summary>
	/// Runs from 0 at the rest view to 1 at the full zoom target.
	/// </summary>
	private float zoomTime;
	private Camera mainCamera;

	#region Area Bounds
	[SerializeField, Header("Area Bounds")]
	private Bounds bounds = new Bounds();
	[SerializeField]
	private Bounds cameraShakeBounds = new Bounds();

	/// <summary>
	/// Region the camera centre may shake within. It is centred on the camera and sized as the
	/// shake area minus the play area.
	/// </summary>
	private Bounds actualShakeBounds = new Bounds();
	public Bounds ShakeBounds { get { return actualShakeBounds; } }
	#endregion

	#region Configuration
	[SerializeField, Header("Requirements")]
	private EAnchor anchor =  EAnchor.LowerCenter;
	[SerializeField, Header("Behaviour")]
	private CameraBehaviour[] behaviours = new CameraBehaviour[0];
	#endregion

	#region Zoom
	[SerializeField, Header("Zoom")]
	private float zoomInSpeed = 1.0f;
	[SerializeField]
	private float zoomInMultiplier = 1.0f;
	[SerializeField]
	private Vector2 zoomInOffset = Vector2.zero;
	[SerializeField]
	private float zoomOutSpeed = 1.0f;
	private Vector3 zoomTarget = new Vector3();
	private float zoomTargetSize = 1.0f;
	#endregion

	#region Cameras
	/// <summary>
	/// Child cameras that copy the main camera's position and size.
	/// </summary>
	private Camera[] otherCameras = new Camera[0];
	#endregion

	#region Calculated
	/// <summary>
	/// Rest view from the last Refresh; zooming blends away from it.
	/// </summary>
	private float calculatedCameraSize = 1.0f;
	private Vector3 calculatedCameraPosition = Vector3.zero;
	#endregion

	private void Awake() 
	{
		mainCamera = GetComponent<Camera>();

		// GetComponentsInChildren also returns this object's own camera, so it is removed to keep
		// SetCameras from handling the main camera twice.
		ArrayList allCameras = new ArrayList(GetComponentsInChildren<Camera>(true));
		if(allCameras.Contains(mainCamera))
			allCameras.Remove(mainCamera);
		otherCameras = allCameras.ToArray(typeof(Camera)) as Camera[];

		// The behaviour must be applied before Refresh, which reads anchor, fixedDimension and
		// bounds.
		CameraBehaviour currentBehaviour = FetchBehaviour();
		anchor = currentBehaviour.anchor;
		fixedDimension = currentBehaviour.fixedDimension;
		bounds = currentBehaviour.bounds;

		Refresh();
	}

	private void Start() 
	{
		if(Game.Instance != null)
			Game.Instance.onGameStateChanged += OnGameStateChanged;
	}

	void OnDestroy() 
	{
		if(Game.Instance != null)
			Game.Instance.onGameStateChanged -= OnGameStateChanged;
	}

	private void Update() 
	{
		if(isZoomingIn && zoomTime < 1) 
		{
			// zoomTime moves at zoomInSpeed per second, e.g. speed 2 reaches full zoom in 0.5 s;
			// zooming out uses zoomOutSpeed and stops at 0.
			zoomTime = Mathf.Clamp01(zoomTime + Time.deltaTime * zoomInSpeed);
			UpdateZoomTarget();
		} 
		else if(!isZoomingIn && zoomTime > 0) 
		{
			zoomTime = Mathf.Clamp01(zoomTime - Time.deltaTime * zoomOutSpeed);
			UpdateZoomTarget();
		}
	}

	private void UpdateZoomTarget() 
	{
		// SmoothStep eases the start and end of the blend between the rest view and the zoom
		// target.
		float t = Mathf.SmoothStep(0.0f, 1.0f, zoomTime);
		Vector3 updatePosition = Vector3.Lerp(calculatedCameraPosition, zoomTarget, t);
		float updateSize = Mathf.Lerp(calculatedCameraSize, zoomTargetSize, t);
		SetCameras(updatePosition, updateSize, mainCamera.orthographic);
	}

	public void Refresh() 
	{
		if(mainCamera.orthographic) 
		{
			float orthographicSize = mainCamera.orthographicSize;
			if(fixedDimension == EDimension.BestFit) 
				orthographicSize = AspectRatioUtility.GetOrthographicSize(mainCamera, bounds.size);
			else if(fixedDimension == EDimension.Width) 
				orthographicSize = AspectRatioUtility.GetOrthographicSizeFixedWidth(mainCamera, bounds.size);
			else 
				orthographicSize = AspectRatioUtility.GetOrthographicSizeFixedHeight(mainCamera, bounds.size);

			Vector3 cameraPosition = GetOrthographicPosition(mainCamera, orthographicSize);
			calculatedCameraSize = orthographicSize;
			calculatedCameraPosition = cameraPosition;
		}
		else 
		{
			Debug.LogWarning("CameraController: Perspective not implemented!");
		}

		SetCameras(calculatedCameraPosition, calculatedCameraSize, mainCamera.orthographic);

		// The actual shake bounds are centred on the camera position SetCameras has just set, so
		// this step must follow it. For example, a shake size of 22x12 against an area of 20x10
		// gives 2x2, letting the camera move one unit each way.
		cameraShakeBounds = new Bounds(bounds.center, cameraShakeBounds.size);
		actualShakeBounds = new Bounds(transform.position, cameraShakeBounds.size - bounds.size);
	}

	private void SetCameras(Vector3 position, float size, bool isOrthographic) 
	{
		mainCamera.orthographicSize = size;
		mainCamera.fieldOfView = size;
		mainCamera.orthographic = isOrthographic;
		transform.position = position;

		for(int i = 0; i < otherCameras.Length; i++) 
		{
			Camera otherCamera = otherCameras[i];
			otherCamera.orthographic = isOrthographic;
			otherCamera.orthographicSize = size;
			otherCamera.fieldOfView = size;
			otherCamera.transform.position = position;
		}
	}

	private CameraBehaviour FetchBehaviour() 
	{
		EAspectRatio currentAspectRatio = AspectRatioUtility.GetClosestAspectRatio(Camera.main);
		float currentAspectNumber = AspectRatioUtility.GetAspectRatio(currentAspectRatio);

		// Starts from the serialized fields, so an empty behaviour list keeps them.
		CameraBehaviour bestBehaviour = new CameraBehaviour(currentAspectRatio, anchor, fixedDimension, bounds);
		float bestAspectNumber = float.MaxValue;

		for(int i = 0; i < behaviours.Length; i++) 
		{
			float iAspectNumber = AspectRatioUtility.GetAspectRatio(behaviours[i].aspectRatio);
			float diff = Mathf.Abs(iAspectNumber - currentAspectNumber);
			// The strict comparison keeps the first of equally close entries; e.g. against a
			// current 1.78, entries at 1.6 and 1.33 differ by 0.18 and 0.45, so the 1.6 entry
			// wins.
			if(diff < bestAspectNumber) 
			{
				bestBehaviour = behaviours[i];
				bestAspectNumber = diff;
			}
		}

		return bestBehaviour;
	}

	/// <summary>
	/// Maps a world point to 0 to 1 per axis of the view, with the bottom-left at 0,0. For example,
	/// size 5 and aspect 2 with the camera at the origin give a root of (-10,-5), so the origin
	/// maps to (0.5,0.5); points outside the view fall outside that range.
	/// </summary>
	public Vector2 GetRelativePosition(Vector3 position) 
	{
		if(mainCamera.orthographic) 
		{
			float orthographicWidth = mainCamera.orthographicSize * mainCamera.aspect;
			Vector2 rootPosition = (Vector2)mainCamera.transform.position - new Vector2(orthographicWidth, mainCamera.orthographicSize);
			Vector2 targetPosition = (Vector2)position - rootPosition;
			return new Vector2(targetPosition.x / (orthographicWidth * 2.0f), targetPosition.y / (mainCamera.orthographicSize * 2.0f));
		}

		Debug.LogWarning("CameraController: Perspective not implemented!");
		return Vector2.zero;
	}

	private Vector3 GetOrthographicPosition(Camera camera, float orthographicSize) 
	{
		return GetOrthographicPosition(camera, orthographicSize, anchor);
	}

	private Vector3 GetOrthographicPosition(Camera camera, float orthographicSize, EAnchor anchor) 
	{
		return GetOrthographicPosition(camera, orthographicSize, anchor, camera.transform.position);
	}

	private Vector3 GetOrthographicPosition(Camera camera, float orthographicSize, EAnchor anchor, Vector3 cameraPosition) 
	{
		// Starts at the area's lower-left corner; orthographicSize is half the view height, so
		// adding it puts the view's lower edge on the area's lower edge.
		Vector3 startPosition = new Vector3(bounds.min.x, bounds.min.y, cameraPosition.z);
		float orthographicWidth = AspectRatioUtility.GetOrthographicWidth(camera, orthographicSize);

		switch(anchor) 
		{
			case EAnchor.LowerCenter:
				startPosition.x = bounds.center.x;
				startPosition.y += orthographicSize;
				break;
			case EAnchor.LowerLeft:
				startPosition.x += orthographicWidth;
				startPosition.y += orthographicSize;
				break;
			case EAnchor.LowerRight:
				startPosition.x = bounds.max.x - orthographicWidth;
				startPosition.y += orthographicSize;
				break;
			case EAnchor.MiddleCenter:
				startPosition.x = bounds.center.x;
				startPosition.y = bounds.center.y;
				break;
			case EAnchor.MiddleLeft:
				startPosition.x += orthographicWidth;
				startPosition.y = bounds.center.y;
				break;
			case EAnchor.MiddleRight:
				startPosition.x = bounds.max.x - orthographicWidth;
				startPosition.y = bounds.center.y;
				break;
			case EAnchor.UpperCenter:
				startPosition.x = bounds.center.x;
				startPosition.y = bounds.max.y - orthographicSize;
				break;
			case EAnchor.UpperLeft:
				startPosition.x += orthographicWidth;
				startPosition.y = bounds.max.y - orthographicSize;
				break;
			case EAnchor.UpperRight:
				startPosition.x = bounds.max.x - orthographicWidth;
				startPosition.y = bounds.max.y - orthographicSize;
				break;
			case EAnchor.None:
				// Clamps the requested centre so the view stays inside the area; the zoom target
				// relies on this.
				startPosition.x = Mathf.Clamp(cameraPosition.x, startPosition.x + orthographicWidth, bounds.max.x - orthographicWidth);
				startPosition.y = Mathf.Clamp(cameraPosition.y, startPosition.y + orthographicSize, bounds.max.y - orthographicSize);
				break;
		}

		return startPosition;
	}

	private void OnGameStateChanged(Game.EState previous, Game.EState state) 
	{
		// Any state other than Lost clears the flag, which makes Update zoom back out.
		isZoomingIn = state == Game.EState.Lost;

		if(isZoomingIn) 
		{
			// A multiplier below 1 shrinks the half-height, e.g. 5 times 0.5 gives 2.5 for a view
			// twice as close.
			zoomTargetSize = calculatedCameraSize * zoomInMultiplier;
			Vector3 targetPosition = Game.Instance.GetPlayer(0).transform.position;
			targetPosition += (Vector3)zoomInOffset;
			targetPosition.z = mainCamera.transform.position.z;
			// The target is clamped with anchor None so the zoomed view around the player still
			// stays inside the area.
			zoomTarget = GetOrthographicPosition(mainCamera, zoomTargetSize, EAnchor.None, targetPosition);
			// Stops the shake so it does not move the camera while the zoom runs.
			CameraShake.Instance.StopShake();
		}
	}

	private void OnDrawGizmos() 
	{
		// Red outlines the play area, yellow the shake area.
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(bounds.center, bounds.size);
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube(cameraShakeBounds.center, cameraShakeBounds.size);
	}
}

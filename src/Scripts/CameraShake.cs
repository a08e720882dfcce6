/*
 * Shakes the camera singleton for a set duration. ShakeCamera arms a shake, and Update then moves
 * the camera each frame to a random offset around its starting position. The offset is scaled by a
 * curve over progress and by Perlin noise, and clamped to shake bounds taken from the
 * CameraController. Any game state other than Running stops the shake and puts the camera back.
 */
using UnityEngine;

public class CameraShake : MonoSingleton<CameraShake> 
{
	#region Config
	[SerializeField]
	private float duration = 0;
	[SerializeField]
	private AnimationCurve curve;
	#endregion

	#region Requirements
	[SerializeField, Header("Camera controller")]
	private CameraController controller;
	#endregion

	/// <summary>
	/// Displacement of the camera from its origin on the last shaken frame.
	/// </summary>
	public static Vector2 ShakeOffset = new Vector2();

	#region State
	private float progress = 0;
	private bool isShaking = false;
	#endregion

	#region Shake attributes
	[SerializeField, Header("Shake attributes")]
	private Vector2 shakeValue = new Vector2();
	private Rect bounds = new Rect();
	private float additionalModifier = 1.0f;
	#endregion

	#region Origin 
	private Vector3 originPosition = new Vector3();
	#endregion

	private void Start() 
	{
		// Start runs after every Awake, so the controller's ShakeBounds from its Awake-time
		// Refresh is ready; the Rect is built from its centre and extents.
		originPosition = transform.position;
		if(controller != null) 
			bounds = new Rect(controller.ShakeBounds.center.x - controller.ShakeBounds.extents.x, controller.ShakeBounds.center.y - controller.ShakeBounds.extents.y, controller.  ShakeBounds.extents.x * 2f, controller.ShakeBounds.extents.y * 2f);

		if(Game.Instance != null)
			Game.Instance.onGameStateChanged += OnGameStateChanged;
	}

	protected override void OnDestroy() 
	{
		base.OnDestroy();

		if(Game.Instance != null)
			Game.Instance.onGameStateChanged -= OnGameStateChanged;
	}

	private void Update() 
	{
		// In debug builds only, the C key fires a test shake.
		if(Debug.isDebugBuild && Input.GetKeyDown(KeyCode.C)) 
		{
			ShakeCamera(1.0f, 0.4f, Vector2.one);
		}

		if(!isShaking || Game.Instance.Current != Game.EState.Running) 
			return;

		// progress reaches 1 after duration seconds, and the shake ends on the next frame past it.
		progress += Time.deltaTime / duration;
		if(progress > 1) 
		{
			StopShake();
			return;
		}

		float shakeAmount = curve.Evaluate(progress);
		float perlin = Mathf.PerlinNoise(shakeAmount, shakeAmount);

		// Random.value - 0.5 gives -0.5 to 0.5, scaled per axis; e.g. perlin 0.5, shakeValue.x 1,
		// curve value 1 and modifier 1 keep x within 0.25 of the origin.
		float x = ((Random.value - 0.5f) * perlin * shakeValue.x * shakeAmount * additionalModifier) + originPosition.x;
		x = Mathf.Clamp(x, bounds.xMin, bounds.xMax);

		float y = ((Random.value - 0.5f) * perlin * shakeValue.y * shakeAmount * additionalModifier) + originPosition.y;
		y = Mathf.Clamp(y, bounds.yMin, bounds.yMax);

		transform.position = new Vector3(x, y, originPosition.z);
		ShakeOffset = transform.position - originPosition;
	}

	public void ShakeCamera(float additionalModifier, float duration, Vector2 direction) 
	{
		// A new call restarts progress and replaces any shake in progress; direction scales x and
		// y separately.
		isShaking = true;
		progress = 0;
		this.duration = duration;
		this.additionalModifier = additionalModifier;
		shakeValue = direction;
	}

	public void StopShake() 
	{
		if(!isShaking) 
			return;

		isShaking = false;
		transform.position = originPosition;
		additionalModifier = 1;
	}

	private void OnGameStateChanged(Game.EState previous, Game.EState state) 
	{
		if(state != Game.EState.Running) 
		{
			StopShake();
		}
	}
}

/*
 * Plays a delayed explosion when the configured Spine clip starts. That clip start sets the dead
 * flag. LevelController's update then counts the time since and disables the bone follower once it
 * rises above a height threshold. The skeleton's local update starts the particles and fades in
 * the sprite after timeUntilEffect. OnEnable resets positions and flags so the object can be
 * reused.
 */
using UnityEngine;

// Handles rocket explosion effects.
public class RocketExplosionAnimation : MonoBehaviour {

	[SerializeField] private SpineAnimationController spineAnimationController;
	[SpineAnimation][SerializeField] private string clipname = string.Empty;
	[SerializeField] private float timeUntilEffect = 1f;

	[SerializeField] private BoneFollower boneFollower;

	[SerializeField] private ParticleSystem ps;
	[SerializeField] private SpriteRenderer explosionEffect;

	[Header("Effect properties")]
	[SerializeField] private float duration = .5f;
	[SerializeField] private float yOffset = 5f;
	[SerializeField] private AnimationCurve curve;


	private float timeSinceDeath;

	private bool isDead;
	private float yPos;


	private void Start() {

		if (boneFollower == null) {
			boneFollower = GetComponentInChildren<BoneFollower>();
		}

		spineAnimationController.onAnimationStarted += OnAnimationStarted;
		SkeletonAnimation skeletonAnimation = spineAnimationController.GetComponent<SkeletonAnimation>();
		skeletonAnimation.UpdateLocal += OnUpdateLocal;

		LevelController.onUpdate += OnUpdate;
		explosionEffect.gameObject.SetActive(false);

		// World y threshold for the follower: an orthographic size of 5 with yOffset 5 gives 10.
		yPos = Camera.main.orthographicSize + yOffset;

		GameTime.onPlayStateChanged += OnPlayStateChanged;
	}

	private void OnDestroy() {

		if (spineAnimationController != null) {
			spineAnimationController.onAnimationStarted -= OnAnimationStarted;
		}

		LevelController.onUpdate -= OnUpdate;
		GameTime.onPlayStateChanged -= OnPlayStateChanged;
	}

	private void OnEnable() {

		ps.transform.localPosition = Vector3.zero;
		explosionEffect.transform.localPosition = Vector3.zero;
		explosionEffect.gameObject.SetActive(false);
		boneFollower.enabled = true;

		isDead = false;
		timeSinceDeath = 0f;
	}

	private void OnUpdateLocal(SkeletonRenderer skeletonRenderer) {

		if (isDead && timeSinceDeath >= timeUntilEffect) {

			if (!ps.IsAlive()) {
				ps.Play();
			}

			if (!explosionEffect.gameObject.activeSelf) {
				explosionEffect.gameObject.SetActive(true);
			}

			// Example: timeUntilEffect 1, duration 0.5 and 1.25 s since death give progress 0.5,
			// so alpha is curve(0.5); progress keeps growing past 1.
			float progress = (timeSinceDeath - timeUntilEffect) / duration;
			explosionEffect.color = new Color(explosionEffect.color.r, explosionEffect.color.g, explosionEffect.color.b, curve.Evaluate(progress));
		}
	}

	private void OnUpdate(float dt, float timeScale) {

		if (isDead) {
			timeSinceDeath += dt;

			if (boneFollower.transform.position.y > yPos) {
				boneFollower.enabled = false;
			}
		}
	}

	private void OnAnimationStarted(string clipname) {
		// Any other clip starting clears the flag.
		isDead = this.clipname.Equals(clipname);
	}

	private void OnPlayStateChanged(EPlayState state) {

		// Pause and resume only affect a particle system that is alive.
		if (ps != null && !ps.IsAlive()) {
			return;
		}

		if (state == EPlayState.Paused) {
			ps.Pause();
		} else {
			ps.Play();
		}
	}
}

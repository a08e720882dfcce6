/*
 * Turns fire-trail and shadow particle emission on when the controller starts one named Spine
 * clip. OnUpdateLocal then mirrors the trails and repositions the shadow to follow the
 * controller's FlipX on every skeleton update. Enabling or disabling the component switches
 * emission off, and disabling also stops the per-update work until that clip starts again.
 * Starting a different clip leaves emission as it is.
 */
using UnityEngine;

public class BerzerkerParticleAnimation : MonoBehaviour
{
    [SerializeField] private SpineAnimationController animationController;

    /// <summary>
    /// FlipX seen on the previous update, used to detect the update on which the facing changes.
    /// </summary>
    bool lastFlipX;

    [Header("Particles")]
    [SerializeField] private ParticleSystem[] fireTrails = new ParticleSystem[2];
    [SerializeField] private ParticleSystem shadow;

    [SpineAnimation]
    [SerializeField] private string clipname = string.Empty;

    private bool isEnabled;

    private void Start()
    {
        this.animationController.onAnimationStarted += OnAnimationStarted;

        SkeletonAnimation skeleonAnimation = this.animationController.GetComponent<SkeletonAnimation>();
        skeleonAnimation.UpdateLocal += OnUpdateLocal;
    }

    private void OnUpdateLocal(SkeletonRenderer skeletonRenderer)
    {
        if (!this.isEnabled)
            return;

        for (int i = 0; i < this.fireTrails.Length; i++)
        {
            ParticleSystem ps = this.fireTrails[i];
            // A negative X scale mirrors each trail to match a flipped skeleton.
            ps.transform.localScale = new Vector2(this.animationController.FlipX ? -1 : 1, 1);
        }

        // Shadow emission is off only on the single update where FlipX differs from the previous
        // update, and comes back on the next one.
        this.shadow.enableEmission = this.lastFlipX == animationController.FlipX;
        // Puts the shadow 0.7 units to the side, on the side given by the flip.
        this.shadow.transform.localPosition = new Vector2(this.animationController.FlipX ? -0.7f : 0.7f, this.shadow.transform.localPosition.y);
        this.lastFlipX = this.animationController.FlipX;
    }

    private void OnEnable()
    {
        // Emission is switched off here as well, so only OnAnimationStarted can switch it on.
        for (int i = 0; i < this.fireTrails.Length; i++)
        {
            this.fireTrails[i].enableEmission = false;
        }

        this.shadow.enableEmission = false;
    }

    private void OnDisable()
    {
        for (int i = 0; i < this.fireTrails.Length; i++)
        {
            this.fireTrails[i].enableEmission = false;
        }

        this.shadow.enableEmission = false;

        this.isEnabled = false;
    }

    private void OnAnimationStarted(string newClip)
    {
        if (this.clipname == newClip)
        {
            for (int i = 0; i < this.fireTrails.Length; i++)
            {
                this.fireTrails[i].enableEmission = true;
            }

            this.shadow.enableEmission = true;
            this.isEnabled = true;
        }
    }
}

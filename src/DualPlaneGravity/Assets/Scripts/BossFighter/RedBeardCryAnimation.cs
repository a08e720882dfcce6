/*
 * Plays and shows two cry animations in step with the parent controller's clips. Start caches
 * their mesh renderers, subscribes to the parent's clip starts and hides both. "Looser" plays them
 * and makes them visible. "LooserLoop" leaves them running, and any other clip stops, resets and
 * hides them.
 */
using UnityEngine;

public class RedBeardCryAnimation : MonoBehaviour
{
    [Header("Parent")]
    [SerializeField] private SpineAnimationController parentController;

    [Header("Cry Animation")]
    [SerializeField] private SpineAnimationController leftCryController;
    [SerializeField] private SpineAnimationController rightCryController;

    MeshRenderer leftRenderer;
    MeshRenderer rightRenderer;

    // Use this for initialization
    void Start()
    {
        this.leftRenderer = this.leftCryController.GetComponent<MeshRenderer>();
        this.rightRenderer = this.rightCryController.GetComponent<MeshRenderer>();

        this.parentController.onAnimationStarted += this.OnAnimationStarted;
        this.SetRendererVisibility(false);
    }

    private void OnAnimationStarted(string clipname)
    {
        if (clipname.Equals("Looser"))
        {
            this.leftCryController.PlayDefault();
            this.rightCryController.PlayDefault();
            this.SetRendererVisibility(true);
        }
        else if (!clipname.Equals("LooserLoop"))
        {
            this.leftCryController.Stop();
            this.leftCryController.DoReset();

            this.rightCryController.Stop();
            this.rightCryController.DoReset();

            this.SetRendererVisibility(false);
        }
    }

    private void SetRendererVisibility(bool visible)
    {
        // The chained assignment sets both renderers to the same visibility.
        this.leftRenderer.enabled = this.rightRenderer.enabled = visible;
    }

}

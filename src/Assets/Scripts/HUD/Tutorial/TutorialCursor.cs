using UnityEngine;

/// <summary>
/// Tutorial cursor (basicclaly the input).
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class TutorialCursor : MonoBehaviour {

    #region Fields
    [SerializeField]
    [Header("Options")]
    float pressScale = 0.8f;

    [SerializeField]
    float fadeDuration = 1f;

    bool show;

    SpriteRenderer spriteRenderer;
    #endregion

    #region Properties
    public bool IsVisible {
        get {
            return gameObject.activeSelf;
        }
    }
    public bool IsPressed {
        get;
        private set;
    }
    #endregion

    #region Unity methods
    void Awake() {
        // get components
        spriteRenderer = GetComponent<SpriteRenderer>();

        // set default color
        spriteRenderer.color = new Color(1f, 1f, 1f, 0f);
    }
    #endregion

    #region Methods
    /// <summary>
    /// Alpha moves by dt / `fadeDuration` per call. With the default `fadeDuration` of 1, a full
    /// fade takes one second of scaled time.
    /// </summary>
    public void DoUpdate(float dt) {
        // update alpha
        Color c = spriteRenderer.color;
        dt *= (1f / fadeDuration);
        if (show) {
            // fade in
            c.a = Mathf.Clamp01(c.a + dt);
        } else {
            // fade out
            c.a = Mathf.Clamp01(c.a - dt);

            // if we're invisible now, we should also deactivate the game object
            if (c.a == 0) {
                // The controller calls `DoUpdate` every frame regardless of the object's active
                // state, so the cursor can deactivate itself once it is fully faded.
                gameObject.SetActive(false);
            }
        }

        // set color
        spriteRenderer.color = c;
    }
    public void Show() {
        show = true;
        gameObject.SetActive(true);
    }
    /// <summary>
    /// A non-immediate hide keeps the object active so `DoUpdate` can fade it out.
    /// </summary>
    public void Hide(bool immediate = false) {
        show = false;

        // set everything to default if immediate is set
        if (immediate) {
            Color c = spriteRenderer.color;
            c.a = 0;
            spriteRenderer.color = c;
            gameObject.SetActive(false);
        } else {
            gameObject.SetActive(true);
        }
    }
    public void SetPosition(Vector2 position) {
        transform.position = position;
    }
    /// <summary>
    /// `Press` and `Unpress` do nothing when already in that state. `Unpress` restores the scale to
    /// one, not to the scale the object had before the press.
    /// </summary>
    public void Press() {
        // check if press is allowed
        if (IsPressed)
            return;

        // set scale to be smaller
        transform.localScale = new Vector3(this.pressScale, this.pressScale, this.pressScale);
        this.IsPressed = true;
    }
    public void Unpress() {
        // check if unpress is allowed
        if (!IsPressed)
            return;

        // restore scale
        transform.localScale = Vector3.one;
        this.IsPressed = false;
    }
    public void SetVisibility(bool visible) {
        gameObject.SetActive(visible);
    }
    #endregion
}

/*
 * Drives a hint made of a text and an arrow that fades in and out and bobs back and forth. Show
 * and Hide only set the fade direction and start or stop the motion tween. The caller's per-frame
 * DoUpdate then moves the alpha of every child sprite toward that direction. SetPosition places
 * the hint and picks one of two serialized layouts for the text and arrow.
 */
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Tutorial tap.
/// </summary>
public class TutorialTap : MonoBehaviour {

    #region Fields
    [Header("Tap Elements")]
    [SerializeField]
    Transform tapText;

    [SerializeField]
    Transform tapArrow;

    [SerializeField]
    float duration;

    /// <summary>
    /// Filled once in Awake with every child SpriteRenderer, so sprites added later are not faded.
    /// </summary>
    SpriteRenderer[] rendereres = new SpriteRenderer[0];
    GoTween tween;
    bool show;


    [FormerlySerializedAs("tapDownwardsTextPosition")]
    [Header("Tap downwards - Text")]
    [SerializeField]
    Vector3 textPosDown;

    [FormerlySerializedAs("tapDownwardsTextRotation")]
    [SerializeField]
    Vector3 textDownRotation;

    [FormerlySerializedAs("tapDownwardsArrowPosition")]
    [Header("Tap downwards - Arrow")]
    [SerializeField]
    Vector3 arrowPosDown;

    [FormerlySerializedAs("tapDownwardsArrowRotation")]
    [SerializeField]
    Vector3 arrowRotationDown;

    [FormerlySerializedAs("tapDownwardsArrowScale")]
    [SerializeField]
    Vector3 arrowScaleDown;


    [Header("Tap upwards - Text")]

    [FormerlySerializedAs("tapUpwardsTextPosition")]
    [SerializeField]
    Vector3 textPosUp;

    [FormerlySerializedAs("tapUpwardsTextRotation")]
    [SerializeField]
    Vector3 textRotationUp;

    [FormerlySerializedAs("tapUpwardsArrowPosition"), Header("Tap upwards - Arrow")]
    [SerializeField]
    Vector3 arrowPosUp;

    [SerializeField]
    [FormerlySerializedAs("tapUpwardsArrowRotation")]
    Vector3 arrowRotationUp;

    [FormerlySerializedAs("tapUpwardsArrowScale")]
    [SerializeField]
    Vector3 arrowScaleUp;

    [SerializeField]
    [Header("Animation")]
    float fadeDuration = 0.5f;

    [SerializeField]
    Vector3 endpos;
    #endregion

    #region Unity methods
    void Awake() {
        // get sprite renderers
        rendereres = GetComponentsInChildren<SpriteRenderer>();
    }
    #endregion

    #region Methods
    /// <summary>
    /// Turns the frame delta into an alpha step: with fadeDuration 0.5 and dt 0.1 each sprite's
    /// alpha moves by 0.2, so a full fade takes 0.5 seconds of the time the caller passes in.
    /// </summary>
    public void DoUpdate(float dt) {
        // update alpha
        dt *= (1f / fadeDuration);
        for (int i = 0; i < rendereres.Length; i++) {
            Color c = rendereres[i].color;
            if (show) {
                // fade in
                c.a = Mathf.Clamp01(c.a + dt);
            } else {
                // fade out
                c.a = Mathf.Clamp01(c.a - dt);

                // if we're invisible now, we should also deactivate the game object
                if (c.a == 0) {
                    // The first renderer to reach zero alpha deactivates the whole object, but the
                    // loop still writes the colors of the remaining renderers.
                    gameObject.SetActive(false);
                }
            }

            // set color
            rendereres[i].color = c;
        }
    }
    public void Show() {
        show = true;
        gameObject.SetActive(true);

        // create pingpong tween
        GoTweenConfig config = new GoTweenConfig();
        // PingPong with -1 iterations makes the hint move to the endpos offset and back with no
        // end, and duration is the length of one leg.
        config.loopType = GoLoopType.PingPong;
        config.easeType = GoEaseType.SineInOut;
        config.iterations = -1;
        config.addTweenProperty(new PositionTweenProperty(endpos, true, true));     // relative position
        tween = new GoTween(transform, duration, config);
        Go.addTween(tween);
    }
    /// <summary>
    /// Without immediate the object stays active so that later DoUpdate calls can fade it out. With
    /// immediate every alpha is set to 0, so the next Show fades in from fully transparent.
    /// </summary>
    public void Hide(bool immediate = false) {
        show = false;

        // set everything to default if immediate is set
        if (immediate) {
            for (int i = 0; i < rendereres.Length; i++) {
                SpriteRenderer r = rendereres[i];
                Color c = r.color;
                c.a = 0;
                r.color = c;
            }
            gameObject.SetActive(false);
        } else {
            gameObject.SetActive(true);
        }

        // stop ping-pong tween
        Go.removeTween(tween);
    }
    public void SetPosition(Vector3 newPosition, bool pointingDown = false) {
        // update position
        transform.position = newPosition;

        // update how the tap hud element will look
        SetPointing(pointingDown);
    }
    /// <summary>
    /// Each branch sets every text and arrow value it owns, so switching direction leaves nothing
    /// from the other layout behind; the text scale is never changed.
    /// </summary>
    void SetPointing(bool pointingDown = false) {
        // reset arrow and text
        if (pointingDown) {
            tapText.transform.localPosition = textPosDown;
            tapText.transform.localEulerAngles = textDownRotation;

            tapArrow.transform.localPosition = arrowPosDown;
            tapArrow.transform.localEulerAngles = arrowRotationDown;
            tapArrow.transform.localScale = arrowScaleDown;
        } else {
            tapText.transform.localPosition = textPosUp;
            tapText.transform.localEulerAngles = textRotationUp;

            tapArrow.transform.localPosition = arrowPosUp;
            tapArrow.transform.localEulerAngles = arrowRotationUp;
            tapArrow.transform.localScale = arrowScaleUp;
        }
    }
    #endregion
}

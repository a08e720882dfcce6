/*
 * Shows a floating number that animates and then switches itself off. Set stores the anchor
 * position and places the element, either in world space through LevelUtility or by projecting
 * through a camera onto the canvas. It also writes the formatted text and restarts the clock.
 * Update advances that clock by game-scaled time, moves and fades the pivot and its graphics or
 * scales it along curves, and deactivates the object once the configured time has passed. Refresh
 * re-projects local-space numbers so they can follow a moving camera.
 */
using UnityEngine.UI;
using UnityEngine;

public class UINumber : MonoBehaviour
{
    private enum EAnimationType : byte
    {
        Movement, Scale, Both
    }

    [SerializeField]
    [Header("References")]
    private Text text;
    [SerializeField]
    private Outline outline;
    [SerializeField]
    private RectTransform pivot;
    [SerializeField]
    [HideInInspector]
    private int _value;

    //Animation
    [SerializeField]
    [Header("Animation")]
    private EAnimationType type;
    [SerializeField]
    [Header("Options")]
    private Vector2 offset = Vector2.zero;
    [SerializeField]
    private float speed = 1f;
    [SerializeField]
    private float time = 1f;
    [SerializeField]
    [Header("Movement")]
    private Vector2 direction = Vector2.up;
    [SerializeField]
    private AnimationCurve colorCurve = new AnimationCurve();
    [SerializeField]
    [Header("Scale")]
    private AnimationCurve scaleCurve = new AnimationCurve();
    [SerializeField]
    private Graphic[] others = new Graphic[0];

    /// <summary>
    /// Seconds of game time since the last Set; dividing by time gives the position on the curves.
    /// </summary>
    private float currentTime;

    public int Value { get { return _value; } }

    //Position info
    private Vector3 worldPosition = Vector3.zero;

    private RectTransform rectTransform;

    private UIFormNumbers.ESpace space;
    private Camera refCamera;
    private Canvas canvas;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    void Start()
    {
        canvas = GetComponentInParent<Canvas>();
    }

    void Update()
    {
        // A GameTime.TimeScale of zero freezes the animation.
        float delta = GameTime.TimeScale * Time.deltaTime;
        currentTime += delta;
        //Update the position based on the animation
        if (type == EAnimationType.Movement || type == EAnimationType.Both)
        {
            pivot.localPosition += (Vector3)direction * speed * delta;
            if (text != null)
            {
                Color color = text.color;
                color.a = colorCurve.Evaluate(currentTime / time);
                text.color = color;
            }
            if (outline != null)
            {
                Color color = outline.effectColor;
                // The outline fades 1.25 times faster; e.g. with time 1, at 0.4 seconds the text
                // samples the curve at 0.4 and the outline at 0.5.
                color.a = colorCurve.Evaluate(currentTime / time * 1.25f);
                if (outline != null)
                    outline.effectColor = color;
            }
            for (int i = 0; i < others.Length; ++i)
            {
                Color color = others[i].color;
                color.a = colorCurve.Evaluate(currentTime / time);
                others[i].color = color;
            }
        }
        if (type == EAnimationType.Scale || type == EAnimationType.Both)
        {
            float scale = scaleCurve.Evaluate(currentTime / time);
            pivot.localScale = new Vector3(scale, scale, scale);
        }

        // Deactivating stops Update calls until the next Set reactivates the object.
        if (currentTime > time)
            gameObject.SetActive(false);
    }

    public void Set(Vector3 worldPosition, int value, string prefix, string postfix, UIFormNumbers.ESpace space = UIFormNumbers.ESpace.World, Camera camera = null)
    {
        //Store
        this.space = space;
        // The offset is added once here, so Refresh and both placement paths use the shifted
        // point.
        this.worldPosition = worldPosition + (Vector3)offset;
        // Without a camera argument, the main camera is used for projection.
        this.refCamera = camera != null ? camera : Camera.main;

        //Set Position
        rectTransform.position = Vector3.zero;
        if(space == UIFormNumbers.ESpace.World)
            rectTransform.position = LevelUtility.GetTargetWorldPosition(this.worldPosition, rectTransform.sizeDelta);
        else
            rectTransform.position = GetLocalPosition(refCamera);
        //Set initial position
        pivot.localPosition = Vector3.zero;
        pivot.localScale = Vector3.one;

        //Set Text
        _value = value;
        if (text != null)
            text.text = prefix + value.ToString("#,##0") + postfix;

        //Reset time
        currentTime = 0;
        // Only the Scale type applies the curve's starting value right away; for other types the
        // pivot keeps scale one until Update runs.
        if (type == EAnimationType.Scale)
        {
            float scale = scaleCurve.Evaluate(currentTime);
            pivot.localScale = new Vector3(scale, scale, scale);
        }
        //Set Active
        gameObject.SetActive(true);
    }

    Vector3 GetWorldPosition()
    {
        Vector3 worldPosition = this.worldPosition;

        //Update Z position
        //Make sure z position is the same as our gameObject, otherwise position will be off screen
        worldPosition.z = rectTransform.position.z;

        return worldPosition;
    }

    Vector3 GetLocalPosition(Camera camera)
    {
        // The canvas is cached in Start, so before Start runs, or when the canvas has no world
        // camera, this returns the stored point with only its z replaced by the element's z.
        Vector3 worldPosition = this.worldPosition;
        //Update Z position
        //Make sure z position is the same as our gameObject, otherwise position will be off screen
        worldPosition.z = rectTransform.position.z;
        //convert world position to screen pos
        if (canvas != null && canvas != null && canvas.worldCamera != null)
        {
            // Goes through screen space: the point is projected by the given camera, then
            // unprojected by the canvas's own camera.
            Vector3 pos = camera.WorldToScreenPoint(worldPosition);
            worldPosition = canvas.worldCamera.ScreenToWorldPoint(pos);
            worldPosition.z = rectTransform.position.z;
        }
        return worldPosition;
    }

    public void Refresh()
    {
        // World-space numbers keep the placement they got in Set; only local-space ones are
        // re-projected.
        if (space != UIFormNumbers.ESpace.Local)
            return;
        rectTransform.position = GetLocalPosition(refCamera);
    }
}

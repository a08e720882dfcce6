/*
 * Drives the map's orthographic camera from touch input. Single-finger taps press and click
 * InteractiveMapElement colliders, drags pan with optional inertia and edge elasticity, and
 * two-finger pinches zoom. Each Update reads up to two touches through CInput, marks them used,
 * and sends them to the no-touch, single-touch or multi-touch handler. A small state machine
 * (None, Tap, Drag, Zoom, Canceled) also keeps the previous state, which gates the click on
 * release. All movement ends in Move, which clamps each axis to root.Restrictions' movable area
 * unless that axis uses elasticity; MapAnimator steers the camera through MoveTo.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MapCamera : MonoBehaviour, IInput
{
    /// <summary>
    /// Canceled is entered when a single touch lies over a UI object.
    /// </summary>
    private enum EState { None, Tap, Drag, Zoom, Canceled }

    [SerializeField][Header("Root")] MapRoot root = null;
    [SerializeField][Header("Camera")] Camera myCamera = null;
    [SerializeField] Camera iconCamera = null;
    [SerializeField][Header("Drag")] float dragActivationDistance = 1f;

    [Header("Drag - Snap")]
    [SerializeField] bool useDragVelocity = true;
    [SerializeField] float dragVelocity = 1f;
    [SerializeField] float dragBreakSpeed = 10f;
    [SerializeField] bool useDragElasticityX = false;
    [SerializeField] bool useDragElasticityY = false;
    [SerializeField] float maximumElasticity = 1f;
    [SerializeField] float breakElasticity = 5f;

    [SerializeField][Header("Zoom")] float minimumZoomValue = 5f;
    [SerializeField] float maximumZoomValue = 10f;

    // Private
    EState state = EState.None;
    EState previousState = EState.None;
    /// <summary>
    /// Slot (0 or 1) of the touch currently being queried or handled; IInput.GetInstanceID adds it
    /// to the component id, so each slot presents a distinct id to CInput.
    /// </summary>
    int touchId = 0;
    /// <summary>
    /// Element currently shown as pressed; it is released when a drag or zoom starts, when the
    /// camera is disabled, and after a tap.
    /// </summary>
    InteractiveMapElement pressedElement = null;
    /// <summary>
    /// World-space drag delta, smoothed by averaging while dragging and reused for inertia after
    /// release.
    /// </summary>
    Vector2 velocity = Vector2.zero;
    bool _isInputEnabled = true;

    // IInput instance methods
    bool IInput.Usable(CTouch touch)
    {
        // Touches over UI objects are not usable; with no EventSystem, every touch is.
        var eventSystem = EventSystem.current;
        return eventSystem == null || ! eventSystem.IsPointerOverGameObject(touch.FingerId);
    }

    int IInput.GetInstanceID()
    {
        return GetInstanceID() + touchId;
    }

    public bool IsInputEnabled
    {
        get
        {
            return _isInputEnabled;
        }
    }

    public bool IsCameraEnabled
    {
        get
        {
            return myCamera != null && myCamera.enabled;
        }
    }

    /// <summary>
    /// Reset at the start of each Update and set by every Move call, including Zoom's Move(zero).
    /// It therefore tells whether Move ran since this frame's Update began, which includes
    /// coroutine-driven MoveTo calls.
    /// </summary>
    public bool HasCameraMoved { get; private set; }

    public Color Color
    {
        get
        {
            return myCamera != null ? myCamera.backgroundColor : Color.white;
        }

        set
        {
            if(myCamera != null)
            {
                myCamera.backgroundColor = value;
            }
        }
    }

    /// <summary>
    /// Fits the zoom range to the largest size the restrictions allow. With both flexible axes, a
    /// max of 8 and a range of 5..10 becomes 5..8, and a max of 4 gives 4..4. Otherwise both limits
    /// are fixed at the max. Move(zero) and Zoom(0) then clamp the starting position and size.
    /// </summary>
    void Start()
    {
        float max = root.Restrictions.GetMaxOrthographicSize(myCamera);
        if(root.Restrictions.useFlexibleHeight && root.Restrictions.useFlexibleWidth)
        {
            if(max < maximumZoomValue)
            {
                maximumZoomValue = max;
            }
            if(max < minimumZoomValue)
            {
                minimumZoomValue = max;
            }
        }
        else
        {
            minimumZoomValue = maximumZoomValue = max;
        }
        Move(Vector2.zero);
        Zoom(0f);
    }

    void Update()
    {
        HasCameraMoved = false;
        // HasCameraMoved is reset before this check, so it stays false while input or the camera
        // is disabled.
        if(! _isInputEnabled || ! myCamera.enabled)
        {
            return;
        }

        CTouch touch0 = null;
        CTouch touch1 = null;

        // TryGetTouch sets touchId first, so CInput sees this slot's instance id.
        bool hasTouch0 = TryGetTouch(0, out touch0);
        if(hasTouch0)
        {
            UseTouch(0, touch0);
        }

        bool hasTouch1 = TryGetTouch(1, out touch1);
        if(hasTouch1)
        {
            UseTouch(1, touch1);
        }

        // Two touches zoom; a single touch is handled with its slot index so touchId matches it.
        if(hasTouch0 && hasTouch1)
        {
            HandleMultiTouch(touch0, touch1);
        }
        else if(hasTouch0)
        {
            HandleSingleTouch(touch0, 0);
        }
        else if(hasTouch1)
        {
            HandleSingleTouch(touch1, 1);
        }
        else
        {
            HandleNoTouch();
        }
    }

    /// <summary>
    /// Inertia: each frame the camera moves by velocity·dt·dragVelocity, then velocity shrinks by
    /// dt·dragBreakSpeed of itself. For example, dragBreakSpeed 10 at dt 0.016 removes 16% per
    /// frame. SetState(None) keeps velocity only when useDragVelocity is on.
    /// </summary>
    void HandleNoTouch()
    {
        SetState(EState.None);

        if(useDragVelocity)
        {
            Vector2 deltaVelocity = velocity * Time.deltaTime * dragVelocity;
            deltaVelocity = CalculateVelocityElasticity(deltaVelocity);
            Move(deltaVelocity);
            velocity -= velocity * Time.deltaTime * dragBreakSpeed;
        }
    }

    void HandleSingleTouch(CTouch touch, int id)
    {
        touchId = id;
        // A touch over UI cancels camera handling for this frame.
        if(EventSystem.current != null && EventSystem.current.IsPointerOverGameObject(touch.FingerId))
        {
            SetState(EState.Canceled);
            return;
        }

        // Starting input
        if(state == EState.None || state == EState.Tap)
        {
            // Moving more than dragActivationDistance screen pixels from the start point turns the
            // touch into a drag; otherwise it stays a tap.
            if((touch.StartPosition - touch.Position).magnitude > dragActivationDistance)
            {
                SetState(EState.Drag);
            }
            else
            {
                SetState(EState.Tap);
            }

            InteractiveMapElement element = GetElement(touch.Position);
            // State is re-checked after the SetState above, so a touch that just became a drag
            // releases any pressed element.
            if(state == EState.None || state == EState.Tap)
            {
                if(pressedElement != null && element != pressedElement)
                {
                    pressedElement.OnPressed(false);
                }
                if(element != null)
                {
                    pressedElement = element;
                    pressedElement.OnPressed(true);
                }
            }
            else
            {
                if(pressedElement != null)
                {
                    pressedElement.OnPressed(false);
                    pressedElement = null;
                }
            }

            // On release over UI the press is dropped without a click. Otherwise the element under
            // the finger is clicked, unless the state before the current one was Canceled.
            if(touch.Phase == TouchPhase.Ended)
            {
                if(EventSystem.current != null && EventSystem.current.IsPointerOverGameObject(touch.FingerId))
                {
                    if(pressedElement != null)
                    {
                        pressedElement.OnPressed(false);
                    }
                    pressedElement = null;
                }
                else if(previousState != EState.Canceled)
                {
                    Tap(touch.Position);
                }
            }
        }
        // Dragging
        else
        {
            // The delta is the previous finger world point minus the current one, so the camera
            // moves opposite to the finger and the map appears to follow it.
            Vector3 position = myCamera.ScreenToWorldPoint(touch.Position - touch.DeltaPosition);
            Vector3 prevPosition = myCamera.ScreenToWorldPoint(touch.Position);
            Vector2 deltaPosition = position - prevPosition;
            deltaPosition = CalculateElasticity(deltaPosition);
            Move(deltaPosition);

            bool isAlreadyDragging = state == EState.Drag;
            SetState(EState.Drag);

            // The first drag frame seeds velocity; later frames average it. For example, velocity
            // (2,0) with delta (0,0) gives (1,0).
            if(! isAlreadyDragging)
            {
                velocity = deltaPosition;
            }
            else
            {
                velocity = (velocity + deltaPosition) / 2f;
            }
        }
    }

    /// <summary>
    /// Used during inertia: each axis past the movable area is pushed back in proportion to the
    /// overshoot. With 0.5 past max.x, breakElasticity 5 and dt 0.02, delta.x loses 0.05.
    /// </summary>
    Vector2 CalculateVelocityElasticity(Vector2 delta)
    {
        if(! useDragElasticityX && ! useDragElasticityY)
        {
            return delta;
        }

        float width = myCamera.orthographicSize * myCamera.aspect * 2f;
        float height = myCamera.orthographicSize * 2f;
        Bounds bounds = root.Restrictions.CalculateMovableArea(new Vector2(width, height));
        Vector2 position = transform.localPosition;
        position += delta;

        if(useDragElasticityX)
        {
            if(position.x < bounds.min.x)
            {
                delta.x += (bounds.min.x - position.x) * breakElasticity * Time.deltaTime;
            }
            else if(position.x > bounds.max.x)
            {
                delta.x -= (position.x - bounds.max.x) * breakElasticity * Time.deltaTime;
            }
        }


        if(useDragElasticityY)
        {
            if(position.y < bounds.min.y)
            {
                delta.y += (bounds.min.y - position.y) * breakElasticity * Time.deltaTime; 
            }
            else if(position.y > bounds.max.y)
            {
                delta.y -= (position.y - bounds.max.y) * breakElasticity * Time.deltaTime; 
            }
        }

        return delta;
    }

    /// <summary>
    /// Used while dragging: each axis is scaled by 1 − overshoot/maximumElasticity, clamped to
    /// 0..1. With maximumElasticity 1, an overshoot of 0.25 keeps 75% and an overshoot of 1 or more
    /// stops that axis. Overshoot is measured after the delta, so moving back inward is also damped
    /// while still outside.
    /// </summary>
    Vector2 CalculateElasticity(Vector2 delta)
    {
        if(! useDragElasticityX && ! useDragElasticityY)
        {
            return delta;
        }
        
        float width = myCamera.orthographicSize * myCamera.aspect * 2f;
        float height = myCamera.orthographicSize * 2f;
        Bounds bounds = root.Restrictions.CalculateMovableArea(new Vector2(width, height));
        Vector2 position = transform.localPosition;
        position += delta;

        float temp = 0;
        if (useDragElasticityX)
        {
            if(position.x < bounds.min.x)
            {
                temp = bounds.min.x - position.x;
            }
            else if(position.x > bounds.max.x)
            {
                temp = position.x - bounds.max.x;
            }
            delta.x *= Mathf.Clamp01(1f - temp / maximumElasticity);
        }

        if(useDragElasticityY)
        {
            temp = 0;
            if(position.y < bounds.min.y)
            {
                temp = bounds.min.y - position.y;
            }
            else if(position.y > bounds.max.y)
            {
                temp = position.y - bounds.max.y;
            }
            delta.y *= Mathf.Clamp01(1f - temp / maximumElasticity);
        }

        return delta;
    }

    /// <summary>
    /// Zooms by the previous finger distance minus the current one, in world units. Spreading the
    /// fingers gives a negative value and a smaller orthographic size, which zooms in.
    /// </summary>
    void HandleMultiTouch(CTouch touch0, CTouch touch1)
    {
        SetState(EState.Zoom);

        Vector3 previousPosition0 = myCamera.ScreenToWorldPoint(touch0.Position - touch0.DeltaPosition);
        Vector3 currentPosition0 = myCamera.ScreenToWorldPoint(touch0.Position);
        Vector3 previousPosition1 = myCamera.ScreenToWorldPoint(touch1.Position - touch1.DeltaPosition);
        Vector3 currentPosition1 = myCamera.ScreenToWorldPoint(touch1.Position);

        float distFinger0To1 = (previousPosition0 - previousPosition1).magnitude;
        float distFinger1To0 = (currentPosition0 - currentPosition1).magnitude;

        float deltaDistance = distFinger0To1 - distFinger1To0;

        Zoom(deltaDistance);

        if(pressedElement != null)
        {
            pressedElement.OnPressed(false);
            pressedElement = null;
        }
    }

    /// <summary>
    /// Clicks the element under the release point and releases a different previously pressed
    /// element; the pressed reference is always cleared.
    /// </summary>
    void Tap(Vector2 position)
    {
        InteractiveMapElement element = GetElement(position);
        if(pressedElement != null && pressedElement != element)
        {
            pressedElement.OnPressed(false);
        }
        if(element != null)
        {
            element.OnPressed(false);
            element.OnClick();
        }
        pressedElement = null;
    }

    InteractiveMapElement GetElement(Vector2 position)
    {
        Ray ray = myCamera.ScreenPointToRay(position);
        // 2D raycast of length 30 from the screen ray's origin along its direction; the result is
        // the hit collider's InteractiveMapElement, or null.
        RaycastHit2D hit2D = Physics2D.Raycast(ray.origin, ray.direction, 30f);
        InteractiveMapElement element = null;
        if(hit2D.collider != null)
        {
            element = hit2D.collider.gameObject.GetComponent<InteractiveMapElement>();
        }
        return element;
    }

    /// <summary>
    /// Does nothing if the state is unchanged. Velocity is zeroed on every transition except into
    /// None with useDragVelocity on, which keeps inertia after release.
    /// </summary>
    void SetState(EState state)
    {
        if(this.state == state)
        {
            return;
        }

        if(state != EState.None || ! useDragVelocity)
        {
            velocity = Vector2.zero;
        }

        previousState = this.state;
        this.state = state;
    }

    /// <summary>
    /// Switches the map and icon cameras together and drops any pressed element.
    /// </summary>
    public void SetEnabled(bool enable)
    {
        myCamera.enabled = iconCamera.enabled = enable;
        if(pressedElement != null)
        {
            pressedElement.OnPressed(false);
            pressedElement = null;
        }
    }

    public void SetInputEnabled(bool enable)
    {
        _isInputEnabled = enable;
    }

    /// <summary>
    /// Converts an absolute target into a delta so Move's clamping still applies.
    /// </summary>
    public void MoveTo(Vector2 position)
    {
        Vector2 delta =  position - (Vector2)transform.localPosition;
        Move(delta);
    }

    /// <summary>
    /// 0 maps to minimumZoomValue and 1 to maximumZoomValue; with 5..10, 0.5 gives 7.5. Zoom then
    /// clamps the result.
    /// </summary>
    public void ZoomTo(float normalizedZoom)
    {
        float d = Mathf.Lerp(minimumZoomValue, maximumZoomValue, normalizedZoom) - myCamera.orthographicSize;
        Zoom(d);
    }

    /// <summary>
    /// View rectangle at the camera's world position; size 5 at aspect 1.6 gives 16 × 10.
    /// </summary>
    public Bounds GetBounds()
    {
        return new Bounds
        {
            center = transform.position,
            size = new Vector3(myCamera.orthographicSize * myCamera.aspect * 2f, myCamera.orthographicSize * 2f, 0f)
        };
    }

    /// <summary>
    /// The movable area depends on the current view size. Axes with elasticity are left unclamped
    /// here; the elasticity methods pull them back instead.
    /// </summary>
    void Move(Vector2 deltaPosition)
    {
        float width = myCamera.orthographicSize * myCamera.aspect * 2f;
        float height = myCamera.orthographicSize * 2f;
        Bounds bounds = root.Restrictions.CalculateMovableArea(new Vector2(width, height));
        Vector3 position = transform.localPosition + (Vector3)deltaPosition;

        if(! useDragElasticityX)
        {
            position.x = Mathf.Clamp(position.x, bounds.min.x, bounds.max.x);
        }

        if(! useDragElasticityY)
        {
            position.y = Mathf.Clamp(position.y, bounds.min.y, bounds.max.y);
        }

        transform.localPosition = position;

        HasCameraMoved = true;
    }

    /// <summary>
    /// Both cameras get the clamped size, and Move(zero) re-clamps the position because the movable
    /// area shrinks or grows with the view.
    /// </summary>
    void Zoom(float deltaZoom)
    {
        float current = myCamera.orthographicSize;
        iconCamera.orthographicSize = myCamera.orthographicSize = Mathf.Clamp(current + deltaZoom, minimumZoomValue, maximumZoomValue);
        Move(Vector3.zero);
    }

    /// <summary>
    /// Stores the slot before querying so the IInput id used by CInput matches it.
    /// </summary>
    bool TryGetTouch(int id, out CTouch touch)
    {
        touchId = id;
        return CInput.TryGetTouch(this, out touch, false);
    }

    void UseTouch(int id, CTouch touch)
    {
        touchId = id;
        touch.Use(this, false, true);
    }
}

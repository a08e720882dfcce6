using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Tutorial draw.
/// </summary>
public class TutorialDraw : Tutorial {

    #region Fields
    [Header("Draw")]
    [SerializeField]
    float drawStartDelay;

    [SerializeField]
    Vector3[] drawPositions = new Vector3[2];

    GoSpline spline;

    TouchPhase phase;
    #endregion

    #region Unity methods
    void Start() {
        // create spline
        CreateSpline();
    }
    #endregion

    #region Methods
    /// <summary>
    /// The path runs over `handDuration - drawStartDelay` seconds after both delays, clamped to
    /// 0..1. For example, hand delay 0.5, draw delay 0.5, duration 2.5 and time 2 give (2 - 1) / 2
    /// = 0.5.
    /// </summary>
    protected override void DoUpdatePlaying(float dt) {
        // call base
        base.DoUpdatePlaying(dt);

        // dont tick update if cursor is invisible
        if (!cursor.IsVisible)
            return;

        // create line
        float norm = Mathf.Clamp01((time - handStartDelay - drawStartDelay) / (handDuration - drawStartDelay));

        // if we're in the post wait state, we simply want to end the tutorial, but be sure that the player is at the end draw position
        if (state == EState.PostWaiting) {
            // In `PostWaiting` the player is moved to the end of the path and sent `Ended`.
            phase = TouchPhase.Ended;
            norm = 1;
        }

        // get position
        handPosition = GetPosition(player.transform.position, norm);

        // set weapon to aim at position
        player.SetWeaponInput(phase, handPosition, 1024);

        // update cursor position
        cursor.SetPosition(handPosition);

        // update phase so we perform a tap on start
        if (phase == TouchPhase.Began) {
            // `Began` is sent for only one frame; after that the touch reports `Moved`.
            phase = TouchPhase.Moved;
        }

        // End it on last draw state
        if (state == EState.PostWaiting) {
            // The phase is reset to `Began` so the next run starts with a tap.
            phase = TouchPhase.Began;
        }
    }
    /// <summary>
    /// The player is reset to idle only if this tutorial has not already stopped and the weapon is
    /// still held.
    /// </summary>
    public override void Stop() {
        // set player to idle
        if (player != null && state != EState.Stopped && weapon.State == EIWeapon.EState.Held) {
            player.Reset();
            player.PlayAnimation("Idle", true);
        }

        base.Stop();
    }
    public override void Clear() {
        base.Clear();

        // clear variables
        phase = TouchPhase.Began;
    }
    /// <summary>
    /// Spline points are offsets from `startPosition`; z is dropped.
    /// </summary>
    Vector2 GetPosition(Vector2 startPosition, float normalizedTime) {
        Vector3 pos = spline.getPointOnPath(normalizedTime);
        return new Vector2(startPosition.x + pos.x, startPosition.y + pos.y);
    }
    /// <summary>
    /// Fewer than two positions are replaced by two zero points. The first and last positions are
    /// repeated as extra end points, so three positions give a five-point list.
    /// </summary>
    void CreateSpline() {
        if (drawPositions.Length < 2) {
            drawPositions = new Vector3[2];
        }
        List<Vector3> points = new List<Vector3>(2 + drawPositions.Length);
        points.Add(drawPositions[0]);
        points.AddRange(drawPositions);
        points.Add(drawPositions[drawPositions.Length - 1]);
        spline = new GoSpline(points, false);
        spline.buildPath();
    }
    /// <summary>
    /// Draws about one hundred segments (step 0.01). It starts from the player when one is set,
    /// otherwise from this object.
    /// </summary>
    void OnDrawGizmosSelected() {
        if (spline == null) {
            CreateSpline();
        }

        Gizmos.color = Color.red;
        Vector3 start = player != null ? player.transform.position : this.transform.position;
        float step = 0.01f;
        float time = 0;
        Vector3 last = GetPosition(start, 0);
        while (time < 1) {
            time += step;
            Vector2 curr = GetPosition(start, time);
            Gizmos.DrawLine(last, curr);
            last = curr;
        }
        for (int i = 0; i < drawPositions.Length; i++) {
            Gizmos.DrawSphere(start + drawPositions[i], 0.2f);
        }
    }
    #endregion
}

/*
 * Plays the death-rune tutorial as a scripted demo. During Playing, a virtual hand collects the
 * first rune, glides to the orb and presses it, then moves to the player and drags along a spline
 * placed relative to the player. Along that drag it sends touch phases and positions to the
 * player's weapon input. Each step is timed from a time stored when the previous step ended. The
 * end of the drag spawns the second rune and ends the tutorial. The path is a GoSpline built in
 * Start from drawPositions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class TutorialRunesDeath : TutorialRunes
{
    [Header("Draw")]
    [SerializeField]
	private Vector3[] drawPositions = new Vector3[2];

    [SerializeField]
    private float throwDuration = 3f;

    private float handDelay = 1f;

	private float handPressDelay = 1f;

	private GoSpline spline;

    private TouchPhase phase;

    private bool handIsSetup;

	private bool movingHandToOrb;

	private bool movingHandToPlayer;

	private bool handAtOrb;

	private float handPressTime;

    private bool isThrowing;

    private float beginThrowTime;

    private bool cursorPressed;

    private void Start()
	{
		CreateSpline();
	}

	protected override void DoUpdatePlaying(float dt)
    {
        base.DoUpdatePlaying(dt);

        // Press state is applied at the top of the frame, so a change to cursorPressed later in
        // this method shows on the cursor the next frame.
        if (cursorPressed)
        {
            cursor.Press();
        }
        else
        {
            cursor.Unpress();
        }

        // Set le hand at our instantiated rune
        if (!handIsSetup)
        {
            cursorPressed = false;
            handPosition = firstRune.transform.position;
            handIsSetup = true;
        }

		// When isInteractive is on, Play has set handStartDelay to float.MaxValue, so this return
		// holds every frame and only the base behaviour runs.
		if (time < handDelay + handStartDelay)
		{
			return;
		}

        // Have we picked up a rune?
        if (!hasPickedUpFirstRune)
        {
            cursorPressed = true;
			firstRune.Collect();
			runePickUpTime = time;
		}

        if (hasPickedUpFirstRune && time > runePickUpTime + timeAfterRunePickUp && !movingHandToOrb && !runeUsed)
        {
            cursorPressed = false;
            movingHandToOrb = true;
        }

        if (movingHandToOrb)
		{
			// Example: with throwDuration 3, 1.5 s after the post-pickup wait the hand is halfway
			// from the rune to the orb.
			float t = Mathf.Clamp01((time - (runePickUpTime + timeAfterRunePickUp)) / throwDuration);
			handPosition = Vector2.Lerp(firstRune.transform.position, orb.transform.position, t);

			if (t >= 1f && !runeUsed)
			{
				movingHandToOrb = false;
                handAtOrb = true;
                cursorPressed = true;
                handPressTime = time;

                // We use our power
				orb.Press();
            }
		}

        if (handAtOrb && time > handPressTime + handPressDelay)
        {
            cursorPressed = false;
            movingHandToPlayer = true;
            handAtOrb = false;
        }

        if (movingHandToPlayer)
        {
            float t = Mathf.Clamp01((time - (handPressTime + handPressDelay)) / throwDuration);
            // Only the cursor moves here, from the orb to the spline's start at the player;
            // handPosition keeps its last value.
            Vector2 startPosition = Vector2.Lerp(orb.transform.position, GetPosition(player.transform.position, 0f), t);

            cursor.SetPosition(startPosition);

            if (t >= 1f)
            {
                movingHandToPlayer = false;
                isThrowing = true;
                beginThrowTime = time;
            }
        }

        if (isThrowing)
        {
            HandMovement();
        }
    }

    private void HandMovement()
    {
        // While the cursor is hidden the drag does not advance; t is still measured from
        // beginThrowTime, so it resumes further along the path.
        if (!cursor.IsVisible)
        {
            return;
        }

        float t = Mathf.Clamp01((time - beginThrowTime) / throwDuration);

        // Here we want to move touch inputs
        if (t >= 1f)
        {
            phase = TouchPhase.Ended;
            t = 1f;
        }

        // Evaluate spline
        handPosition = GetPosition(player.transform.position, t);

        // Send inputs to our player
        player.SetWeaponInput(phase, handPosition, 1 << 10);
        cursor.SetPosition(handPosition);

        // First phase
        if (phase == TouchPhase.Began)
        {
            phase = TouchPhase.Moved;
        }

        // If tutorial end, we start again from the first phase
        if (state == EState.PostWaiting)
        {
            phase = TouchPhase.Began;
        }

        // Cursor state
        cursorPressed = phase == TouchPhase.Began || phase == TouchPhase.Moved;

        // Last phase
        if (t >= 1f && !hasSpawnedSecondRune)
        {
            SetState(EState.PostWaiting);

            SpawnSecondRune();
            ResetRune(secondRune);

            EndTutorial();
            Reset();
        }
    }

    public override void Stop()
    {
        base.Stop();
    }

    private void Reset()
	{
        handIsSetup = false;
        movingHandToOrb = false;
        movingHandToPlayer = false;
        handAtOrb = false;
        isThrowing = false;
        cursorPressed = false;
        phase = TouchPhase.Began;
    }

    private Vector2 GetPosition(Vector2 startPosition, float normalizedTime)
    {
        // Spline points are offsets added to startPosition, and z is dropped.
        Vector3 position = spline.getPointOnPath(normalizedTime);

        return new Vector2(startPosition.x + position.x, startPosition.y + position.y);
	}

	private void CreateSpline()
	{
		if (drawPositions.Length < 2)
		{
			drawPositions = new Vector3[2];
		}

		// Repeats the first and last points, so drawPositions A, B gives the list A, A, B, B;
		// fewer than two points are replaced by two zero vectors.
		List<Vector3> list = new List<Vector3>(2 + drawPositions.Length);

		list.Add(drawPositions[0]);
		list.AddRange(drawPositions);
		list.Add(drawPositions[drawPositions.Length - 1]);

		spline = new GoSpline(list, false);
		spline.buildPath();
	}

	/// <summary>
	/// Draws the path in 0.01 steps from the player, or from this object when no player is set, and
	/// a sphere at each draw position.
	/// </summary>
	private void OnDrawGizmosSelected()
	{
        // Editor safeguard
		if (spline == null)
		{
			CreateSpline();
        }

		Gizmos.color = Color.red;

        Vector3 basePosition = player != null ? player.transform.position : transform.position;

		float d = 0.01f;
		float s = 0f;

		Vector3 previous = GetPosition(basePosition, 0f);

		while (s < 1f)
		{
			s += d;

			Vector3 current = GetPosition(basePosition, s);

			Gizmos.DrawLine(previous, current);
			previous = current;
		}

        // Draw points
		for (int i = 0; i < drawPositions.Length; i++)
        {
            Gizmos.DrawSphere(basePosition + drawPositions[i], 0.2f);
        }
	}
}

/*
 * Moves a unit between lanes on a timer. Each cycle waits through a delay phase, picks a target
 * lane by one of four rules, then slides the y position from the old lane to the new one over
 * ChangeTime. DoStart must run before updates: it reads the starting lane from the position and
 * picks the first ping-pong direction. Changes are only counted after DoLateStart, and updates
 * stop once the count passes MaximumChanges.
 */
using UnityEngine;
using System.Collections;

public class AbilityControlLaneChange : AbilityControl
{
    [Header("Ability")] [SerializeField] private Data.AbilityLaneChange ability;

    [SerializeField, Header("Time")] private float currentTime;

    [SerializeField, Header("Lane")]
    private int currentLaneIndex;
    [SerializeField] private int previousLaneIndex;
    [SerializeField] private int changeCount;

    private bool isStarted;
    private bool isMovingUp;
    /// <summary>
    /// The lane at start; the limited modes keep to plus or minus LimitedPingPong lanes around it.
    /// </summary>
    private int initialLaneIndex;

    [SerializeField]
    private bool isDelaying = true;

    public override IEnumerator Setup(Controls controls, Data.Ability ability)
    {
        yield return StartCoroutine(base.Setup(controls, ability));

        this.ability = (Data.AbilityLaneChange)ability;
    }

    public override void DoStart()
    {
        base.DoStart();

        currentLaneIndex = previousLaneIndex = initialLaneIndex = WaveUtility.GetLaneIndex(transform.position);

        // InitialIsInverse skips the first delay, so the unit enters the move phase at once.
        // Because previous and current lane are the same at that point, the first slide stays in
        // place.
        isDelaying = !ability.InitialIsInverse;

        // Calculate ping pong
        if (ability.Direction == Data.AbilityLaneChange.EDirection.Up)
        {
            isMovingUp = true;
        }
        else if (ability.Direction == Data.AbilityLaneChange.EDirection.Down)
        {
            isMovingUp = false;
        }
        else
        {
            // Random mode picks the first ping-pong direction by a coin flip.
            isMovingUp = Random.value < 0.5f;
        }
    }

    public override void DoLateStart()
    {
        base.DoLateStart();

        isStarted = true;
    }

    public override void DoUpdate(float dt)
    {
        base.DoUpdate(dt);

        if(!isEnabled)
            return;

        // Update time
        currentTime += dt;

        // Check for flag
        if (currentTime < ability.DelayTime && isDelaying)
            return;

        // Check if exceeded maximum
        if (changeCount > ability.MaximumChanges)
            return;

        // The end of the delay is where a new lane is picked. Time resets here, so the slide
        // starts on the next update.
        if (isDelaying)
        {
            // Reset and set internal flags
            currentTime = 0;
            isDelaying = false;

            previousLaneIndex = currentLaneIndex;

            // Increment count
            if(isStarted)
                changeCount++;

            // Update current lane
            if (ability.Type == Data.AbilityLaneChange.EType.Random)
            {
                UpdateRandom();
            }
            else if (ability.Type == Data.AbilityLaneChange.EType.PingPong)
            {
                UpdatePingPong();
            }
            else if (ability.Type == Data.AbilityLaneChange.EType.PingPongLimited)
            {
                UpdatePingPongLimited(initialLaneIndex - ability.LimitedPingPong, initialLaneIndex + ability.LimitedPingPong);
            }
            else
            {
                UpdateRandomPingPongLimited(initialLaneIndex - ability.LimitedPingPong, initialLaneIndex + ability.LimitedPingPong);
            }
        }
        else
        {
            // Perform interpolation
            float t = Mathf.Clamp01(currentTime / ability.ChangeTime);

            // Calculate new y position
            float minY = WaveUtility.GetLaneYPosition(previousLaneIndex);
            float maxY = WaveUtility.GetLaneYPosition(currentLaneIndex);
            Vector3 position = transform.position;
            position.y = Mathf.Lerp(minY, maxY, t);
            transform.position = position;

            // Check if change duration is complete
            if (currentTime >= ability.ChangeTime)
            {
                // Reset time and perform delay calculation
                isDelaying = true;
                currentTime = 0;
            }
        }
    }

    private void UpdatePingPong()
    {
        int minIndex = 0;
        // Plain ping-pong uses every lane from 0 to LaneCount - 1.
        int maxIndex = LevelController.Instance.CurrentLevel.LaneCount - 1;

        UpdatePingPongLimited(minIndex, maxIndex);
    }

    private void UpdatePingPongLimited(int minIndex, int maxIndex)
    {
        // Clamp maximum boundaries
        minIndex = Mathf.Clamp(minIndex, 0, LevelController.Instance.CurrentLevel.LaneCount - 1);
        maxIndex = Mathf.Clamp(maxIndex, 0, LevelController.Instance.CurrentLevel.LaneCount - 1);

        if (isMovingUp)
        {
            currentLaneIndex++;

            // Past the top the unit bounces: with lanes 0 to 4, a unit moving up from lane 4 goes
            // to 5, which is out of range, so it lands on 3 and turns down.
            if (maxIndex < currentLaneIndex)
            {
                currentLaneIndex = maxIndex - 1;
                isMovingUp = false;
            }
        }
        else
        {
            currentLaneIndex--;

            if (currentLaneIndex < minIndex)
            {
                currentLaneIndex = minIndex + 1;
                isMovingUp = true;
            }
        }

        // Final clamp just in case
        currentLaneIndex = Mathf.Clamp(currentLaneIndex, minIndex, maxIndex);
    }

    private void UpdateRandom()
    {
        const int defaultMinimumLane = 0;

        // Steps run from minLane up to MaximumLanes, because the integer Random.Range excludes
        // maxLane. AlwaysChange forces at least 1 unless MaximumLanes is 0.
        int minLane = ability.AlwaysChange ? Mathf.Min(1, ability.MaximumLanes) : defaultMinimumLane;
        int maxLane = ability.MaximumLanes + 1;

        int down = defaultMinimumLane;
        int up = LevelController.Instance.CurrentLevel.LaneCount - 1;

        // At the bottom lane the unit can only move up, at the top lane only down, and otherwise
        // the direction is a coin flip. For example, 5 lanes, lane 0, MaximumLanes 2 and
        // AlwaysChange give +1 or +2.
        if (currentLaneIndex == down)
        {
            currentLaneIndex += Random.Range(minLane, maxLane);
        }
        else if (currentLaneIndex == up)
        {
            currentLaneIndex -= Random.Range(minLane, maxLane);
        }
        else
        {
            currentLaneIndex += Random.value < 0.5f 
                ? -Random.Range(minLane, maxLane) : Random.Range(minLane, maxLane);
        }

        // Final clamp just in case
        currentLaneIndex = Mathf.Clamp(currentLaneIndex, down, up);
    }

    private void UpdateRandomPingPongLimited(int minIndex, int maxIndex)
    {
        const int defaultMinimumLane = 0;

        // down holds the top lane index, and both limits are clamped into the level's lanes.
        int down = LevelController.Instance.CurrentLevel.LaneCount - 1;

        // Clamp maximum boundaries
        minIndex = Mathf.Clamp(minIndex, defaultMinimumLane, down);
        maxIndex = Mathf.Clamp(maxIndex, defaultMinimumLane, down);

        int minLane = ability.AlwaysChange ? Mathf.Min(1, ability.MaximumLanes) : defaultMinimumLane;
        int maxLane = ability.MaximumLanes + 1;
        int random = Random.Range(minLane, maxLane);

        // Same step rule as UpdateRandom, but the edges are the limited range. With start lane 2
        // and LimitedPingPong 1, the unit stays within lanes 1 to 3.
        if (currentLaneIndex == minIndex)
        {
            currentLaneIndex = currentLaneIndex + random;
        }
        else if (currentLaneIndex == maxIndex)
        {
            currentLaneIndex = currentLaneIndex - random;
        }
        else
        {
            currentLaneIndex += Random.value < 0.5f
                ? -random : random;
        }

        // Final clamp just in case
        currentLaneIndex = Mathf.Clamp(currentLaneIndex, minIndex, maxIndex);
    }

    public override void Reset()
    {
        base.Reset();

        currentTime = 0;
        // A null ability counts as non-inverse, so the cycle starts in the delay phase.
        isDelaying = ability == null||ability.InitialIsInverse == false;
        // The lanes are zeroed here, and DoStart sets them again from the position.
        currentLaneIndex = 0;
        previousLaneIndex = 0;
        changeCount = 0;
        isStarted = false;
        isEnabled = ability.IsEnabled;
    }
}

/*
 * Converts between world positions and the lanes of the current level. Lane start, spacing, count
 * and anchor come from LevelController's current level, and a wave option of a given type is found
 * in an array. GetLaneYPosition builds on GetSpawnPosition, and GetLaneIndex and SnapToLane build
 * on GetLaneYPosition.
 */
using UnityEngine;
using Data;

public static class WaveUtility
{
    // Lane i of the current level lies at GetLaneYPosition(0) + i * LaneYDistance
    public static int GetLaneIndex(Vector3 position)
    {
        Level level = LevelController.Instance.CurrentLevel;
        // Rounds to the nearest lane and clamps to 0..LaneCount-1, so a position outside the lanes
        // lands on the first or last lane. For example, with lane 0 at y 2 and distance 1.5, y 4.9
        // gives round(1.93) = 2.
        int index = Mathf.RoundToInt((position.y - GetLaneYPosition(0)) / level.LaneYDistance);
        return Mathf.Clamp(index, 0, level.LaneCount - 1);
    }

    public static float GetLaneYPosition(int laneIndex)
    {
        Level level = LevelController.Instance.CurrentLevel;
        // Only y of the result is used; Vector3.zero just supplies x and z.
        Vector3 start = GetSpawnPosition(Vector3.zero, level.LaneYStartPosition, level.LaneYDistance, level.LaneSpawnPosition, level.LaneCount);
        return start.y + laneIndex * level.LaneYDistance;
    }

    // The position of lane 0 at the spawn x; units are placed at it + (position * x distance, lane * y distance)
    public static Vector3 GetSpawnPosition(Vector3 spawnPosition, float laneYStartPosition, float laneYDistance, ELaneSpawnPosition laneSpawnPosition, int laneCount)
    {
        // This is the span from the first lane to the last. Center moves lane 0 down by half of it
        // and Top by all of it; any other anchor keeps the start as lane 0. With 3 lanes 2 apart
        // and start 10, Center puts lane 0 at 8 and Top at 6.
        float height = laneYDistance * (laneCount - 1);
        if (laneSpawnPosition == ELaneSpawnPosition.Center)
            laneYStartPosition -= height * 0.5f;
        else if (laneSpawnPosition == ELaneSpawnPosition.Top)
            laneYStartPosition -= height;

        spawnPosition.y = laneYStartPosition;
        return spawnPosition;
    }

    public static Vector3 SnapToLane(Vector3 position)
    {
        position.y = GetLaneYPosition(GetLaneIndex(position));
        return position;
    }

    public static bool TryGetWaveOption<T>(WaveOption[] options, out T option) where T : WaveOption
    {
        for (int i = 0; i < options.Length; i++)
        {
            // The first match in array order wins, and null entries are skipped because 'as'
            // yields null for them.
            option = options[i] as T;
            if (option != null)
                return true;
        }

        option = null;
        return false;
    }
}

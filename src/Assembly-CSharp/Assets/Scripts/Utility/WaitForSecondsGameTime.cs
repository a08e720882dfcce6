/*
 * Coroutine wait measured in game time, so it does not advance while GameTime is paused.
 */
using System.Collections;
using UnityEngine;

public static class WaitForSecondsGameTime
{
    public static IEnumerator Go(float seconds)
    {
        float time = 0f;

        while(time < seconds)
        {
            // Scaled each frame: a wait of 1 at scale 0.5 takes about 2 real seconds, and a
            // duration of zero or less ends without waiting a frame.
            time += Time.deltaTime * GameTime.TimeScale;
            yield return null;
        }
    }
}

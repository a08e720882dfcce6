/*
 * Holds the game's play state and time scale as static values. TimeScale reads as 0 whenever the
 * state is not Playing, while OriginalTimeScale keeps the stored scale through pauses. Each setter
 * stores its value and then raises its event, even when the value has not changed.
 */
using System;

public static class GameTime
{
    private static EPlayState _playState = EPlayState.Playing;

    private static float _timeScale = 1f;

    public static Action<EPlayState> onPlayStateChanged;

    public static Action<float> onTimeScaleChanged;

    public static EPlayState PlayState
    {
        get { return _playState; }
    }

    public static float TimeScale
    {
        get { return (EPlayState.Playing == _playState ? _timeScale : 0f); }
    }

    public static float OriginalTimeScale
    {
        get { return _timeScale; }
    }

    public static void SetPlayState(EPlayState state)
    {
        _playState = state;

        if (onPlayStateChanged != null)
            onPlayStateChanged(_playState);
    }

    public static void SetTimeScale(float scale)
    {
        _timeScale = scale;

        if (onTimeScaleChanged != null)
            onTimeScaleChanged(_timeScale);
    }
}

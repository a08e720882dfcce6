/*
 * Game mode controller with no behaviour of its own: setup and teardown defer to
 * GameModeController and OnWavePreStarted is empty.
 */
using UnityEngine;
using System.Collections;

public class GMCEndless : GameModeController
{
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override IEnumerator Setup(Data.GameMode mode)
    {
        yield return StartCoroutine(base.Setup(mode));
    }

    private void OnWavePreStarted(int waveIndex)
    {
    }
}

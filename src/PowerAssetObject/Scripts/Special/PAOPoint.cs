/*
 * A power that changes how points are scaled for one element type. Setup reads the element and
 * computes a scale from the level's "Point" percentage, Activate applies that scale to the
 * statistics, and Reset sets the element's scale back to 1.
 */
using System.Collections;

using UnityEngine;

public class PAOPoint : PowerAssetObject
{
    private EElementType type;
    private float pointScale = 1.0f;

    public override IEnumerator Setup(Data.ConsumablePower consumable, int levelIndex)
    {
        yield return StartCoroutine(base.Setup(consumable, levelIndex));

        // This line applies the type and scale left from before this Setup call, before the new
        // values are read; the first call applies the defaults and a scale of 1.
        MonoSingleton<Game>.Instance.Statistics.Points.AddPowerScalePoints(type, pointScale);
        type = consumable.ElementType;
        // The "Point" field is a percentage bonus: 25 gives a scale of 1.25.
        pointScale = 1.0f + (consumable.GetFieldValue("Point", levelIndex) * 0.01f);
    }

    public override void Activate()
    {
        base.Activate();
        MonoSingleton<Game>.Instance.Statistics.Points.AddPowerScalePoints(type, pointScale);

        if (onCompleted != null)
            onCompleted();
    }

    public override void ActivateOnTarget(UnitController controller)
    {
        base.ActivateOnTarget(controller);

        if (onCompleted != null)
            onCompleted();
    }

    public override void Reset()
    {
        base.Reset();

        if (MonoSingleton<Game>.Instance != null)
        {
            // A scale of 1 removes the bonus; the null check lets Reset run while the game
            // singleton is being torn down.
            MonoSingleton<Game>.Instance.Statistics.Points.AddPowerScalePoints(type, 1.0f);
        }
    }
}

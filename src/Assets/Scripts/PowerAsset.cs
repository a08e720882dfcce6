/*
 * Runs the parts that make up one power activation. Setup and PostSetup run each
 * PowerAssetObject's coroutine one after another. Activate and ActivateOnTarget close the power
 * clouds, play audio, optionally shake the camera, then count and start every ready part. Each
 * part's onCompleted lowers the count. When it reaches zero, Deactivate reopens the clouds, fades
 * the audio and deactivates the parts, and then onCompleted is raised.
 */
using UnityEngine;
using System.Collections;

public class PowerAsset : MonoBehaviour {
    //------------------------------------------------------------------------
    private int activatedCount;
    private Data.ConsumablePower consumable;

    //------------------------------------------------------------------------
    [SerializeField, Header("Power Asset Objects")]
    private PowerAssetObject[] objects = new PowerAssetObject[0];

    [SerializeField, Header("Audio controller")]
    private AudioController audioController;

    /// <summary>
    /// Fade time passed to the audio controller when every part has finished.
    /// </summary>
    [SerializeField]
    private float fadeOutOnFinish = 0.5f;

    private Color cloudColor = Color.white;

    //------------------------------------------------------------------------
    public System.Action onCompleted;

    //------------------------------------------------------------------------
    public IEnumerator Setup( Data.ConsumablePower consumable, int level ) {
        cloudColor = consumable.CloudColor;
        this.consumable = consumable;

        for ( var i = 0; i < objects.Length; ++i ) {
            var pao = objects[i];
            // Each part's setup coroutine finishes before the next starts, in array order.
            yield return StartCoroutine( pao.Setup( consumable, level ) );
        }

        yield return null;
    }

    public IEnumerator PostSetup() {
        for (var i = 0; i < objects.Length; ++i) {
            yield return StartCoroutine( objects[i].PostSetup() );
        }
    }

    public void Activate() {
        // The clouds close only for a fresh run. Activating again while parts are still running
        // restarts them without closing the clouds again.
        if ( activatedCount == 0 ) {
            MonoSingleton<PowerClouds>.Instance.Close(cloudColor);
        }

        // Reset runs before subscribing: it unhooks handlers and zeroes the count, so a repeat
        // activation does not subscribe twice or leave a stale count.
        Reset();
        if ( audioController != null ) {
            audioController.Play();
        }

        if (consumable.ShouldShake) {
            MonoSingleton<CameraShake>.Instance.ShakeCamera( consumable.AdditionalModifier, consumable.Duration, consumable.Direction );
        }

        // All ready parts are counted and hooked before any starts. A part that completes inside
        // its own Activate then cannot bring the count to zero while others are still waiting to
        // start.
        for ( var i = 0; i < objects.Length; ++i ) {
            var pao = objects[i];
            if ( pao.IsReady ) {
                ++activatedCount;
                pao.onCompleted += OnPowerCompleted;
            }
        }

        for ( var i = 0; i < objects.Length; ++i ) {
            var pao = objects[i];
            if ( pao.IsReady ) {
                pao.Activate();
            }
        }
    }

    /// <summary>
    /// Same sequence as Activate, but each ready part is given the target unit.
    /// </summary>
    public void ActivateOnTarget(UnitController controller) {
        if ( activatedCount == 0 ) {
            MonoSingleton<PowerClouds>.Instance.Close( cloudColor );
        }

        Reset();
        if ( audioController != null ) {
            audioController.Play();
        }

        if ( consumable.ShouldShake ) {
            MonoSingleton<CameraShake>.Instance.ShakeCamera( consumable.AdditionalModifier, consumable.Duration, consumable.Direction );
        }

        for ( var i = 0; i < objects.Length; ++i ) {
            var pao = objects[i];
            if ( pao.IsReady ) {
                ++activatedCount;
                pao.onCompleted += OnPowerCompleted;
            }
        }

        for ( var i = 0; i < objects.Length; ++i ) {
            var pao = objects[i];
            if ( pao.IsReady ) {
                pao.ActivateOnTarget(controller);
            }
        }
    }

    /// <summary>
    /// Runs once the last part completes. It unhooks each ready part before telling it to
    /// deactivate.
    /// </summary>
    private void Deactivate() {
        MonoSingleton<PowerClouds>.Instance.Open();
        if ( audioController != null ) {
            audioController.Fade(fadeOutOnFinish, true);
        }

        for (var i = 0; i < objects.Length; ++i) {
            var pao = objects[i];
            if ( pao.IsReady ) {
                pao.onCompleted -= OnPowerCompleted;
                pao.Deactivate();
            }
        }
    }

    public void Startup() {
        for (var i = 0; i < objects.Length; ++i) {
            var pao = objects[i];
            if ( pao.IsReady ) {
                pao.Startup();
            }
        }
    }

    /// <summary>
    /// Each completing part lowers the count. Finishing the whole power requires as many
    /// completions as parts were counted at activation.
    /// </summary>
    private void OnPowerCompleted() {
        --activatedCount;
        if ( activatedCount == 0 ) {
            Deactivate();
            if ( onCompleted != null ) {
                onCompleted();
            }
        }
    }

    //--------------------------------
    public void Reset() {
        // Audio is stopped only when a run was in progress; the fade in Deactivate handles a
        // normal finish.
        if (activatedCount != 0 && audioController != null) {
            audioController.Stop();
        }

        for ( var i = 0; i < objects.Length; ++i ) {
            var pao = objects[i];
            if ( pao.IsReady ) {
                pao.onCompleted -= OnPowerCompleted;
                pao.Reset();
            }
        }
        activatedCount = 0;
    }

}

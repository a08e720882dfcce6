/*
 * Base for game modes. Setup subscribes to the LevelController singleton's loaded and restarted
 * events, which call the overridable Go and Restart hooks. OnDestroy removes those subscriptions.
 */
using System.Collections;
using Data;
using UnityEngine;

public class GameModeController : MonoBehaviour {

    #region Methods

    protected virtual void OnDestroy() {
        // Skips unsubscribing when the singleton instance no longer exists.
        if (MonoSingleton<LevelController>.Instance != null) {
            MonoSingleton<LevelController>.Instance.onLevelLoaded -= OnLevelLoaded;
            MonoSingleton<LevelController>.Instance.onLevelRestarted -= OnLevelRestarted;
        }
    }

    /// <summary>
    /// Subclasses that override this must call the base, or Go and Restart never fire. Yields once
    /// so it can run as a coroutine.
    /// </summary>
    public virtual IEnumerator Setup(GameMode mode) {
        MonoSingleton<LevelController>.Instance.onLevelLoaded += OnLevelLoaded;
        MonoSingleton<LevelController>.Instance.onLevelRestarted += OnLevelRestarted;

        yield return null;
    }

    protected virtual void Go() {}
    protected virtual void Restart() {}

    #endregion

    #region Listener

    private void OnLevelLoaded() {
        Go();
    }

    private void OnLevelRestarted() {
        Restart();
    }

    #endregion
}

/*
 * Tracks the session's point total as objective progress and can leave out points earned through
 * the multiplier. Setup subscribes to the points value and multiplier events. OnValueChanged
 * publishes the total minus the excluded amount held in negative, and OnMultiplierValueChanged
 * grows that amount when a multiplier finishes and includeMultiplier is false. Restart and Reset
 * zero the excluded amount and detach both handlers only when includeEvents is true.
 */
using UnityEngine;

namespace Data {
  /// <summary>
  /// Achieve points.
  /// </summary>
  [System.Serializable]
  public class ObjectivePoints : Data.Objective {
    [SerializeField]
    [Header("Multiplier")]
    [PANote("$1: Target value\n$2: Current value")]
    private bool includeMultiplier = true;
    /// <summary>
    /// Running sum of finished multiplier points to subtract from the total; stays zero while
    /// includeMultiplier is true.
    /// </summary>
    private int negative = 0;

    /// <summary>
    /// Setup objective.
    /// </summary>
    public override void Setup(int worldId, int levelId, int objectiveIndex, ObjectiveInfo objectiveInfo) {
      base.Setup(worldId, levelId, objectiveIndex, objectiveInfo);

      if ( MonoSingleton<Game>.Instance != null ) {
        var statistics = MonoSingleton<Game>.Instance.Statistics;
        if ( statistics != null ) {
          statistics.Points.onValueChanged += this.OnValueChanged;
          statistics.Points.onMultiplierChanged += this.OnMultiplierValueChanged;
        }
      }
    }

    /// <summary>
    /// Get objective description.
    /// </summary>
    public override string GetDescription(bool useValues = true) {
      string localDesc = this.localizedDescription;
      if ( localDesc.Contains("$1") ) {
        // The #,##0 format groups thousands, so 12345 shows as 12,345 under a culture that uses
        // commas.
        localDesc = localDesc.Replace("$1", (useValues) ? Mathf.RoundToInt(this.Value).ToString("#,##0") : "x");
      }
      if ( localDesc.Contains("$2") ) {
        localDesc = localDesc.Replace("$2", Mathf.RoundToInt(this.Current).ToString("#,##0"));
      }
      return localDesc;
    }

    public override string GetDescription(float value) {
      string localDesc = this.localizedDescription;
      if ( localDesc.Contains("$1") ) {
        localDesc = localDesc.Replace("$1", Mathf.RoundToInt(value).ToString("#,##0"));
      }
      if ( localDesc.Contains("$2") ) {
        localDesc = localDesc.Replace("$2", Mathf.RoundToInt(this.Current).ToString("#,##0"));
      }
      return localDesc;
    }

    /// <summary>
    /// Points changed.
    /// </summary>
    private void OnValueChanged(int value) {
      // Example: after a 200-point multiplier was excluded, a total of 1500 publishes 1300.
      this.SetValue(value - this.negative);
    }

    /// <summary>
    /// On Multiplier value changed.
    /// </summary>
    private void OnMultiplierValueChanged(int points, int killCount, bool isDone) {
      // A multiplier is subtracted only when it has finished and only when multipliers are
      // excluded; unfinished updates and included multipliers change nothing here.
      if ( !isDone || this.includeMultiplier ) {
        return;
      }
      this.negative += points;
      // Reads the total again instead of waiting for the next value change, so the deduction shows
      // at once: a total of 1000 with negative at 200 gives 800.
      this.SetValue(MonoSingleton<Game>.Instance.Statistics.Points.Value - this.negative);
    }

    /// <summary>
    /// Reset counting.
    /// </summary>
    public override void Restart(bool includeEvents) {
      base.Restart(includeEvents);
      // Cleared even when includeEvents is false, so a handler that is still attached starts again
      // from the raw total.
      this.negative = 0;
      if ( MonoSingleton<Game>.Instance != null && includeEvents ) {
        var statistics = MonoSingleton<Game>.Instance.Statistics;
        if ( statistics != null ) {
          statistics.Points.onValueChanged -= this.OnValueChanged;
          statistics.Points.onMultiplierChanged -= this.OnMultiplierValueChanged;
        }
      }
    }

    /// <summary>
    /// Reset counting.
    /// </summary>
    public override void Reset(bool includeEvents) {
      base.Reset(includeEvents);
      this.negative = 0;
      if ( MonoSingleton<Game>.Instance != null && includeEvents ) {
        var statistics = MonoSingleton<Game>.Instance.Statistics;
        if ( statistics != null ) {
          statistics.Points.onValueChanged -= this.OnValueChanged;
          statistics.Points.onMultiplierChanged -= this.OnMultiplierValueChanged;
        }
      }
    }
  }
}

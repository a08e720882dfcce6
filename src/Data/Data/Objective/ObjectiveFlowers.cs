/*
 * Counts, across the throws of a level, how many recorded X positions fall in a range that ends at
 * a flower line plus a close-encounter margin, and reports that running total as the objective's
 * progress. Setup subscribes OnThrowEnded to the game statistics' throw-ended event. Each ended
 * throw then adds its count to Current through SetValue. Restart and Reset call the base first and
 * unsubscribe only when includeEvents is true, so Setup must run again before counting resumes.
 */
using UnityEngine;

namespace Data {
  /// <summary>
  /// Throw stickman on flowers.
  /// </summary>
  [System.Serializable]
  public class ObjectiveFlowers : Data.Objective {
    /// <summary>
    /// Type of unit.
    /// </summary>
    public enum EUnitType : byte {
      /// <summary>
      /// All type units.
      /// </summary>
      Any = 0,
      /// <summary>
      /// Only specific type units.
      /// </summary>
      Specific
    }

    #region UNIT
    [Header("Unit")]
    [PANote("$1: Value, $2: Current value")]
    [SerializeField]
    private ObjectiveFlowers.EUnitType _unitType = EUnitType.Any; // Default: Any
    [SerializeField]
    private int _unitId = -1;
    #endregion
    #region PROPERTY
    /// <summary>
    /// Type of unit.
    /// </summary>
    public ObjectiveFlowers.EUnitType UnitType {
      get { return this._unitType; }
    }

    /// <summary>
    /// Specific unit id.
    /// </summary>
    public int UnitId {
      get { return this._unitId; }
    }
    #endregion

    /// <summary>
    /// Setup objective.
    /// </summary>
    public override void Setup(int worldId, int levelId, int objectiveIndex, ObjectiveInfo objectiveInfo) {
      base.Setup(worldId, levelId, objectiveIndex, objectiveInfo);

      if ( MonoSingleton<Game>.Instance != null ) {
        var statistics = MonoSingleton<Game>.Instance.Statistics;
        if ( statistics != null ) {
          statistics.onThrowEnded += this.OnThrowEnded;
        }
      }
    }

    /// <summary>
    /// Get objective description.
    /// </summary>
    public override string GetDescription(bool useValues = true) {
      string localDesc = this.localizedDescription;
      if ( localDesc.Contains("$1") ) {
        // With useValues false the target is shown as a literal x instead of a number; Value is
        // rounded to an integer, so 4.6 prints 5.
        localDesc = localDesc.Replace("$1", (useValues) ? Mathf.RoundToInt(this.Value).ToString() : "x");
      }
      if ( localDesc.Contains("$2") ) {
        localDesc = localDesc.Replace("$2", Mathf.RoundToInt(this.Current).ToString());
      }
      return localDesc;
    }

    /// <summary>
    /// Same substitution, except that $1 takes the caller's value rather than the objective's
    /// target; $2 still shows the live Current.
    /// </summary>
    public override string GetDescription(float value) {
      string localDesc = this.localizedDescription;
      if ( localDesc.Contains("$1") ) {
        localDesc = localDesc.Replace("$1", Mathf.RoundToInt(value).ToString());
      }
      if ( localDesc.Contains("$2") ) {
        localDesc = localDesc.Replace("$2", Mathf.RoundToInt(this.Current).ToString());
      }
      return localDesc;
    }


    /// <summary>
    /// Count once the throw has ended.
    /// </summary>
    private void OnThrowEnded(ThrowSession session) {
      int count = 0;
      float limit = DataStorage.Configuration.FlowerXPosition;
      float range = DataStorage.Configuration.FlowerCloseEncounter;
      if ( this._unitType == EUnitType.Specific ) {
        // The upper bound is the flower line plus the encounter margin and the lower bound is
        // float.MinValue, so the range is open on the left: with limit 10 and margin 2, every
        // recorded X up to 12 counts, however far left it is.
        count = session.GetXPositionInRange(this._unitId, float.MinValue, limit + range);
      } else {
        count = session.GetXPositionInRange(float.MinValue, limit + range);
      }
      // Counts accumulate across throws: a Current of 3 followed by a throw with 2 matches sets 5.
      this.SetValue(this.Current + count);
    }

    /// <summary>
    /// Reset counting.
    /// </summary>
    public override void Restart(bool includeEvents) {
      base.Restart(includeEvents);

      // Unsubscribing only when includeEvents is true lets a restart keep the objective listening;
      // with false the handler stays attached and keeps adding to the reset count.
      if ( MonoSingleton<Game>.Instance != null && includeEvents ) {
        var statistics = MonoSingleton<Game>.Instance.Statistics;
        if ( statistics != null ) {
          statistics.onThrowEnded -= this.OnThrowEnded;
        }
      }
    }

    /// <summary>
    /// Reset counting.
    /// </summary>
    public override void Reset(bool includeEvents) {
      base.Reset(includeEvents);

      if ( MonoSingleton<Game>.Instance != null && includeEvents ) {
        var statistics = MonoSingleton<Game>.Instance.Statistics;
        if ( statistics != null ) {
          statistics.onThrowEnded -= this.OnThrowEnded;
        }
      }
    }
  }
}

/*
 * Counts the kills each ended throw reports, filtered by element, unit id and longshot, and passes
 * the result to the base objective through SetValue. Setup sizes a ring buffer of per-throw counts
 * from _throwCount and subscribes to the statistics' throw-ended event. OnThrowEnded picks a
 * session query, stores its result through AddCount and publishes the buffer sum from GetCount.
 * With _throwCount zero the buffer has one slot that holds a running total; otherwise it keeps
 * only the last _throwCount throws. Restart and Reset rebuild the buffer and unsubscribe only when
 * includeEvents is true.
 */
using UnityEngine;

namespace Data {
  /// <summary>
  /// Killing specifictype or everyone.
  /// </summary>
  [System.Serializable]
  public class ObjectiveKill : Data.Objective {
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

    /// <summary>
    /// Type of throw.
    /// </summary>
    public enum EThrowType : byte {
      /// <summary>
      /// Any throw.
      /// </summary>
      Any = 0,
      /// <summary>
      /// Only longshot.
      /// </summary>
      Longshot
    }

    #region UNIT
    [Header("Unit")]
    [PANote("$1: Target value\n$2: Current value\n$3: Unit name\n$4: Throw value\n$5: Element name")]
    [SerializeField]
    private ObjectiveKill.EUnitType _unitType = EUnitType.Any; // Default: Any
    [SerializeField]
    private int _unitId = -1;
    #endregion
    #region THROW
    [Header("Throw")]
    [SerializeField]
    private ObjectiveKill.EThrowType _throwType = EThrowType.Any; // Default: Any throw
    /// <summary>
    /// Zero means count over the whole level; a positive value makes progress the sum of the most
    /// recent that many throws.
    /// </summary>
    [SerializeField]
    private int _throwCount = 0; // Default: 0
    #endregion
    #region ELEMENT
    [Header("Element")]
    [SerializeField]
    private EElementType _elementType = EElementType.None; // Default: None
    #endregion

    /// <summary>
    /// Slot that AddCount writes next; it wraps to zero after the last slot, so the oldest throw is
    /// overwritten first.
    /// </summary>
    private int currentValueIndex = 0;
    /// <summary>
    /// Per-throw counts summed by GetCount; Setup, Restart and Reset resize it to Mathf.Max(1,
    /// _throwCount), so it has at least one slot.
    /// </summary>
    private float[] values = new float[1];

    /// <summary>
    /// Type of unit.
    /// </summary>
    public ObjectiveKill.EUnitType UnitType {
      get { return this._unitType; }
    }

    /// <summary>
    /// Specific unit id.
    /// </summary>
    public int UnitId {
      get { return this._unitId; }
    }

    /// <summary>
    /// Type of throw.
    /// </summary>
    public ObjectiveKill.EThrowType ThrowType {
      get { return this._throwType; }
    }

    /// <summary>
    /// Throws.
    /// </summary>
    public int ThrowCount {
      get { return this._throwCount; }
    }

    /// <summary>
    /// Type of element.
    /// </summary>
    public EElementType ElementType {
      get { return this._elementType; }
    }

    /// <summary>
    /// Setup objective.
    /// </summary>
    public override void Setup(int worldId, int levelId, int objectiveIndex, ObjectiveInfo objectiveInfo) {
      base.Setup(worldId, levelId, objectiveIndex, objectiveInfo);
      // Reallocating here clears any counts from an earlier run and matches the length to the
      // configured throw window.
      this.values = new float[Mathf.Max(1,this._throwCount)];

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
        localDesc = localDesc.Replace("$1", (useValues) ? Mathf.RoundToInt(this.Value).ToString() : "x");
      }
      if ( localDesc.Contains("$2") ) {
        localDesc = localDesc.Replace("$2", Mathf.RoundToInt(this.Current).ToString());
      }
      if ( localDesc.Contains("$3") ) {
        // When Get returns null, $3 is left in the text unreplaced.
        Unit unit = DataStorage.Units.Get(this._unitId);
        if ( unit != null ) {
          localDesc = localDesc.Replace("$3", unit.Name);
        }
      }
      if ( localDesc.Contains("$4") ) {
        localDesc = localDesc.Replace("$4", this._throwCount.ToString());
      }
      if ( localDesc.Contains("$5") ) {
        // Shows the enum member name as written in code, not a localized element name.
        localDesc = localDesc.Replace("$5", this._elementType.ToString());
      }
      return localDesc;
    }

    public override string GetDescription(float value) {
      string localDesc = this.localizedDescription;
      if ( localDesc.Contains("$1") ) {
        localDesc = localDesc.Replace("$1", Mathf.RoundToInt(value).ToString());
      }
      if ( localDesc.Contains("$2") ) {
        localDesc = localDesc.Replace("$2", Mathf.RoundToInt(this.Current).ToString());
      }
      if ( localDesc.Contains("$3") ) {
        Unit unit = DataStorage.Units.Get(this._unitId);
        if ( unit != null ) {
          localDesc = localDesc.Replace("$3", unit.Name);
        }
      }
      if ( localDesc.Contains("$4") ) {
        localDesc = localDesc.Replace("$4", this._throwCount.ToString());
      }
      if ( localDesc.Contains("$5") ) {
        localDesc = localDesc.Replace("$5", this._elementType.ToString());
      }
      return localDesc;
    }

    /// <summary>
    /// Kill count.
    /// </summary>
    private void OnThrowEnded(ThrowSession session) {
      // The plain kill count of the throw is kept only when no element is set and both the unit
      // type and the throw type are Any.
      int count = session.KillCount;
      if ( this._elementType != EElementType.None ) {// Element
        if ( this._unitType == EUnitType.Specific ) {
          // With an element and a specific unit, _throwType is not consulted.
          count = session.GetElementCount(this._unitId, this._elementType);
        } else {
          if ( this._throwType == EThrowType.Longshot ) {// Specific element + any unit + Longshot
            count = session.GetElementCount(this._elementType, true);
          } else {// Specific element + any unit + any throw
            count = session.GetElementCount(this._elementType);
          }
        }
      } else {// We don't need elements
        if ( this._unitType == EUnitType.Specific ) {
          if ( this._throwType == EThrowType.Longshot ) {
            count = session.GetUnitCount(this._unitId, true);
          } else {
            count = session.GetUnitCount(this._unitId);
          }
        } else {
          if ( this._throwType == EThrowType.Longshot ) {
            // With no element and any unit, longshot kills replace the plain kill count.
            count = session.GetLongshot();
          }
        }
      }

      // Example with _throwCount 0: the single slot holds 4 and a throw adds 3, so the slot
      // becomes 7 and the index stays 0 because 1 % 1 is 0.
      if ( this._throwCount == 0 ) {
        this.AddCount(GetCount() + count); // add count to previous count, where throwcount is zero
      } else {
        // Example with _throwCount 3 and throws of 2, 0, 5 and 1 kills: the buffer goes [2,0,0],
        // [2,0,0], [2,0,5], then [1,0,5], so progress moves 2, 2, 7, then drops to 6.
        this.AddCount(count); // keep the counts of the last throws only
      }

      this.SetValue(GetCount());
    }

    /// <summary>
    /// Overwrites rather than adds, so callers must pass the full value for the slot; the modulo
    /// keeps the index inside the array.
    /// </summary>
    private void AddCount(float value) {
      this.values[this.currentValueIndex] = value;
      this.currentValueIndex = (this.currentValueIndex + 1) % this.values.Length;
    }

    /// <summary>
    /// Sums every slot, including unused zero slots, so a partly filled window sums only the throws
    /// seen so far.
    /// </summary>
    private float GetCount() {
      float value = 0;
      for ( int i = 0 ; i < this.values.Length ; i++ ) {
        value += this.values[i];
      }
      return value;
    }

    /// <summary>
    /// Reset counting.
    /// </summary>
    public override void Restart(bool includeEvents) {
      base.Restart(includeEvents);
      // The window is emptied even when includeEvents is false, so a handler that is still
      // attached starts counting again from zero.
      values = new float[Mathf.Max(1,this._throwCount)];
      this.currentValueIndex = 0;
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
      values = new float[Mathf.Max(1,this._throwCount)];
      this.currentValueIndex = 0;
      if ( MonoSingleton<Game>.Instance != null && includeEvents ) {
        var statistics = MonoSingleton<Game>.Instance.Statistics;
        if ( statistics != null ) {
          statistics.onThrowEnded -= this.OnThrowEnded;
        }
      }
    }
  }
}

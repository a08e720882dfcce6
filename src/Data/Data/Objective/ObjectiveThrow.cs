/*
 * Counts throws, either every throw from the session statistics or only throws with a longshot,
 * and makes at-most targets wait for the end of the game. Setup subscribes OnThrowEnded to the
 * statistics and OnPreGameEnded to the game. OnPreGameEnded sets gameEnded, which IsFulfilled
 * needs before a Less or LessEqual operator can pass. Restart and Reset clear both flags and
 * detach both handlers only when includeEvents is true.
 */
using UnityEngine;

namespace Data {
  /// <summary>
  /// Throw.
  /// </summary>
  [System.Serializable]
  public class ObjectiveThrow : Data.Objective {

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

    #region SPECIAL
    [Header("Throw")]
    [PANote("$1: Value, $2: Current value")]
    [SerializeField]
    private ObjectiveThrow.EThrowType _throwType = EThrowType.Any; // Default: Any
    #endregion

    /// <summary>
    /// Set by OnPreGameEnded; without it a Less or LessEqual target never counts as fulfilled.
    /// </summary>
    private bool gameEnded = false;
    /// <summary>
    /// Set after OnPreGameEnded raises onValueChanged; cleared by Restart and Reset.
    /// </summary>
    private bool hasShown = false;

    /// <summary>
    /// Type of throw.
    /// </summary>
    public ObjectiveThrow.EThrowType ThrowType {
      get { return this._throwType; }
    }

    /// <summary>
    /// Setup objective.
    /// </summary>
    public override void Setup(int worldId, int levelId, int objectiveIndex, ObjectiveInfo objectiveInfo) {
      base.Setup(worldId, levelId, objectiveIndex, objectiveInfo);

      if ( MonoSingleton<Game>.Instance != null ) {
        var statistics = MonoSingleton<Game>.Instance.Statistics;
        MonoSingleton<Game>.Instance.onPreGameEnded += this.OnPreGameEnded;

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
      return localDesc;
    }

    /// <summary>
    /// Check objective is fulfilled.
    /// </summary>
    public override bool IsFulfilled() {
      // A count that only grows can meet an upper bound early, so for Less and LessEqual the base
      // check counts only once the game is over: with LessEqual 3, two throws mid-game are not yet
      // fulfilled.
      if ( this._operator == OperatorType.LessEqual || this._operator == OperatorType.Less ) {
        if ( this.gameEnded && base.IsFulfilled() ) {
          return true;
        } else {
          return false;
        }
      } else {
        return base.IsFulfilled();
      }
    }

    /// <summary>
    /// Game ended.
    /// </summary>
    private void OnPreGameEnded() {
      gameEnded = true;
      if ( !hasShown && this._operator == OperatorType.Less || this._operator == OperatorType.LessEqual ) {
        // Raising onValueChanged lets listeners check the objective again now that gameEnded
        // allows it to be fulfilled.
        if (this.onValueChanged != null) this.onValueChanged.Invoke(this);
        hasShown = true;
      }
    }

    /// <summary>
    /// Throw count.
    /// </summary>
    private void OnThrowEnded(ThrowSession session) {
      if ( this._throwType == EThrowType.Any ) {
        // Copies the session's total throw count instead of adding one to Current.
        this.SetValue((int)(MonoSingleton<Game>.Instance.Statistics.ThrowCount));
      } else {
        // Any non-zero longshot result adds exactly one, however large the longshot count is.
        if ( session.GetLongshot() != 0 ) {
          this.SetValue(this.Current + 1);
        } // Throw is not Longshot
      }
    }

    /// <summary>
    /// Reset counting.
    /// </summary>
    public override void Restart(bool includeEvents) {
      base.Restart(includeEvents);
      // Both flags are cleared even when includeEvents is false, so a later game end can notify
      // again.
      this.gameEnded = false;
      this.hasShown = false;

      if ( MonoSingleton<Game>.Instance != null && includeEvents ) {
        MonoSingleton<Game>.Instance.onPreGameEnded -= this.OnPreGameEnded;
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
      this.gameEnded = false;
      this.hasShown = false;

      if ( MonoSingleton<Game>.Instance != null && includeEvents ) {
        MonoSingleton<Game>.Instance.onPreGameEnded -= this.OnPreGameEnded;
        var statistics = MonoSingleton<Game>.Instance.Statistics;
        if ( statistics != null ) {
          statistics.onThrowEnded -= this.OnThrowEnded;
        }
      }
    }
  }
}

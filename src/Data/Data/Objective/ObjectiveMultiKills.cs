/*
 * Counts the throws whose kill total reaches a multi-kill threshold taken from configuration.
 * Setup subscribes to the statistics' throw-ended event and then picks the threshold from
 * _multiKillFactor. Each qualifying throw raises Current by one, however far its kill total
 * exceeds the threshold. The description placeholders take the target, the current count and a
 * singular or plural display name. Restart and Reset unsubscribe only when includeEvents is true
 * and leave the threshold unchanged.
 */
using UnityEngine;

namespace Data {
  /// <summary>
  /// Killing specifictype or everyone.
  /// </summary>
  [System.Serializable]
  public class ObjectiveMultiKills : Data.Objective {

    public enum EMultiKillFactor : byte {
      MultiKill = 0,
      MegaKill,
      MonsterKill
    }

    [SerializeField]
    [Header("Multi kill")]
    [PANote("$1: Target value \n$2: Current value \n$3: MultiKill Factor (If name is empty it will put in the multikill factor)")]
    private ObjectiveMultiKills.EMultiKillFactor _multiKillFactor = EMultiKillFactor.MultiKill;


    [SerializeField]
    [Header("Name")]
    private string _name = string.Empty;

    [SerializeField]
    private string _namePlural = string.Empty;

    /// <summary>
    /// Kill threshold a single throw must reach; it stays at 1, or at its earlier value, when Setup
    /// returns early because there is no Game instance.
    /// </summary>
    private int multiKillValue = 1;

    public ObjectiveMultiKills.EMultiKillFactor MultiKillFactor { get { return this._multiKillFactor; } }

    public string Name { get { return this._name; } }
    public string NamePlural { get { return this._namePlural; } }

    /// <summary>
    /// Setup objective.
    /// </summary>
    public override void Setup(int worldId, int levelId, int objectiveIndex, ObjectiveInfo objectiveInfo) {
      base.Setup(worldId, levelId, objectiveIndex, objectiveInfo);

      // Returning here skips both the subscription and the threshold lookup.
      if ( MonoSingleton<Game>.Instance == null ) {
        return;
      }

      GameSessionStatistics statistics = MonoSingleton<Game>.Instance.Statistics;
      if ( statistics != null ) {
        statistics.onThrowEnded += this.OnThrowEnded;
      }

      // Each factor maps to one configuration count; the final else is reached only by a byte
      // value outside the three named members, and it falls back to a threshold of 1.
      if ( this._multiKillFactor == EMultiKillFactor.MultiKill ) {
        multiKillValue = DataStorage.Configuration.PointMultiKillCount;
      } else if ( this._multiKillFactor == EMultiKillFactor.MegaKill ) {
        multiKillValue = DataStorage.Configuration.PointMonsterKillCount;
      } else if ( this._multiKillFactor == EMultiKillFactor.MonsterKill ) {
        multiKillValue = DataStorage.Configuration.PointUltraKillCount;
      }else {
        multiKillValue = 1;
      }



    }

    private void OnThrowEnded( ThrowSession throwSession ) {

      int killNum = throwSession.KillCount;

      // The test is greater-or-equal, so with a threshold of 3 a throw of 3 kills and a throw of 7
      // kills each add exactly 1.
      if ( killNum >= multiKillValue ) {
        this.SetValue(this.Current + 1);
      }
      
    }

    /// <summary>
    /// Get objective description.
    /// </summary>
    public override string GetDescription(bool useValue = true) {
      string localDesc = this.localizedDescription;
      if ( localDesc.Contains("$1") ) {
        localDesc = localDesc.Replace("$1", (useValue) ? Mathf.RoundToInt(this.Value).ToString() : "x");
      }
      if ( localDesc.Contains("$2") ) {
        localDesc = localDesc.Replace("$2", Mathf.RoundToInt(this.Current).ToString());
      }
      if ( localDesc.Contains("$3") ) {
        string name = this._name;
        // The plural name is used only when the rounded target exceeds 1 and a plural is set; a
        // target of 1 or an empty plural falls back to _name.
        if ( Mathf.RoundToInt(this.Value) > 1 && !string.IsNullOrEmpty(this._namePlural) ) {
          name = this._namePlural;
        }
        localDesc = localDesc.Replace("$3", name);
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
      // The choice between singular and plural still follows the objective's own Value, not the
      // value passed in.
      if ( localDesc.Contains("$3") ) {
        string name = this._name;
        if ( Mathf.RoundToInt(this.Value) > 1 && !string.IsNullOrEmpty(this._namePlural) ) {
          name = this._namePlural;
        }
        localDesc = localDesc.Replace("$3", name);
      }
      return localDesc;
    }

    /// <summary>
    /// Reset counting.
    /// </summary>
    public override void Restart(bool includeEvents) {
      base.Restart(includeEvents);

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

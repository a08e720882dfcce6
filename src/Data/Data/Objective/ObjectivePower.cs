/*
 * Tracks one element's power statistic, either its kill count or its activation count as
 * _useKillCount chooses, and copies that statistic straight into the objective's value. Setup
 * attaches ten handlers to the statistics counters, one activation handler and one kill handler
 * for each of five elements. Each handler acts only when its element matches _elementType and its
 * kind matches _useKillCount, so at most one of them ever updates the value. Restart and Reset
 * detach all ten handlers only when includeEvents is true.
 */
using UnityEngine;

namespace Data {
  /// <summary>
  /// Activate power.
  /// </summary>
  [System.Serializable]
  public class ObjectivePower : Data.Objective {
    #region POWER
    [Header("Power")]
    [PANote("$1: Target value\n$2: Current value\n$3: Unit name\n$4: Throw value\n$5: Element name\nUse Kill Count: If false, then it is usage count")]
    [SerializeField]
    private EElementType _elementType = EElementType.None; // Default: None
    [SerializeField]
    private bool _useKillCount = true; // Default: true
    #endregion
    #region PROPERTY
    /// <summary>
    /// Type of element.
    /// </summary>
    public EElementType ElementType {
      get { return this._elementType; }
    }

    /// <summary>
    /// Use kill count or amount of usage.
    /// </summary>
    public bool UseKillCount {
      get { return this._useKillCount; }
    }
    #endregion

    /// <summary>
    /// Setup objective.
    /// </summary>
    public override void Setup(int worldId, int levelId, int objectiveIndex, ObjectiveInfo objectiveInfo) {
      base.Setup(worldId, levelId, objectiveIndex, objectiveInfo);

      // Statistics is read directly here, so Setup requires it to be set whenever a Game instance
      // exists.
      if ( MonoSingleton<Game>.Instance != null ) {
        var statistics = MonoSingleton<Game>.Instance.Statistics;
        statistics.PowerDeathActivations.onValueChanged += this.OnPowerDeathActivationChanged;
        statistics.PowerFireActivations.onValueChanged += this.OnPowerFireActivationChanged;
        statistics.PowerIceActivations.onValueChanged += this.OnPowerIceActivationChanged;
        statistics.PowerLightningActivations.onValueChanged += this.OnPowerLightningActivationChanged;
        statistics.PowerNatureActivations.onValueChanged += this.OnPowerNatureActivationChanged;

        // Kill counters are subscribed alongside activation counters whatever _useKillCount is;
        // the handlers do the filtering.
        statistics.PowerDeathKills.onValueChanged += this.OnPowerDeathKillChanged;
        statistics.PowerFireKills.onValueChanged += this.OnPowerFireKillChanged;
        statistics.PowerIceKills.onValueChanged += this.OnPowerIceKillChanged;
        statistics.PowerLightningKills.onValueChanged += this.OnPowerLightningKillChanged;
        statistics.PowerNatureKills.onValueChanged += this.OnPowerNatureKillChanged;
      }
    }

    /// <summary>
    /// Get objective description.
    /// </summary>
    public override string GetDescription(bool useValues = true) {
      string localDesc = this.localizedDescription;
      if ( localDesc.Contains("$1") ) {
        // With useValues false the target appears as a literal x; otherwise it is rounded to an
        // integer.
        localDesc = localDesc.Replace("$1", (useValues) ? Mathf.RoundToInt(this.Value).ToString() : "x");
      }
      if ( localDesc.Contains("$2") ) {
        // $2 takes the enum member name of _elementType as written in code.
        localDesc = localDesc.Replace("$2", this._elementType.ToString());
      }
      return localDesc;
    }

    public override string GetDescription(float value) {
      string localDesc = this.localizedDescription;
      if ( localDesc.Contains("$1") ) {
        localDesc = localDesc.Replace("$1", Mathf.RoundToInt(value).ToString());
      }
      if ( localDesc.Contains("$2") ) {
        localDesc = localDesc.Replace("$2", this._elementType.ToString());
      }
      return localDesc;
    }

    /// <summary>
    /// Each handler passes the counter's new value through unchanged, so progress equals the
    /// session statistic rather than a sum kept here; with _elementType None no handler ever sets
    /// it.
    /// </summary>
    private void OnPowerNatureActivationChanged(int value) {
      if ( !this._useKillCount && this._elementType == EElementType.Nature ) {
        this.SetValue(value);
      }
    }

    private void OnPowerLightningActivationChanged(int value) {
      if ( !this._useKillCount && this._elementType == EElementType.Lightning ) {
        this.SetValue(value);
      }
    }

    private void OnPowerIceActivationChanged(int value) {
      if ( !this._useKillCount && this._elementType == EElementType.Ice ) {
        this.SetValue(value);
      }
    }

    private void OnPowerFireActivationChanged(int value) {
      if ( !this._useKillCount && this._elementType == EElementType.Fire ) {
        this.SetValue(value);
      }
    }

    private void OnPowerDeathActivationChanged(int value) {
      if ( !this._useKillCount && this._elementType == EElementType.Death ) {
        this.SetValue(value);
      }
    }

    /// <summary>
    /// The kill handlers work like the activation handlers, with the _useKillCount test inverted.
    /// </summary>
    private void OnPowerNatureKillChanged(int value) {
      if ( this._useKillCount && this._elementType == EElementType.Nature ) {
        this.SetValue(value);
      }
    }

    private void OnPowerLightningKillChanged(int value) {
      if ( this._useKillCount && this._elementType == EElementType.Lightning ) {
        this.SetValue(value);
      }
    }

    private void OnPowerIceKillChanged(int value) {
      if ( this._useKillCount && this._elementType == EElementType.Ice ) {
        this.SetValue(value);
      }
    }

    private void OnPowerFireKillChanged(int value) {
      if ( this._useKillCount && this._elementType == EElementType.Fire ) {
        this.SetValue(value);
      }
    }

    private void OnPowerDeathKillChanged(int value) {
      if ( this._useKillCount && this._elementType == EElementType.Death ) {
        this.SetValue(value);
      }
    }

    /// <summary>
    /// Reset counting.
    /// </summary>
    public override void Restart(bool includeEvents) {
      base.Restart(includeEvents);

      // Removes the same ten handlers that Setup added; with includeEvents false they stay
      // attached and keep copying the counters after the reset.
      if ( MonoSingleton<Game>.Instance != null && includeEvents ) {
        var statistics = MonoSingleton<Game>.Instance.Statistics;
        if ( statistics != null ) {
          statistics.PowerDeathActivations.onValueChanged -= this.OnPowerDeathActivationChanged;
          statistics.PowerFireActivations.onValueChanged -= this.OnPowerFireActivationChanged;
          statistics.PowerIceActivations.onValueChanged -= this.OnPowerIceActivationChanged;
          statistics.PowerLightningActivations.onValueChanged -= this.OnPowerLightningActivationChanged;
          statistics.PowerNatureActivations.onValueChanged -= this.OnPowerNatureActivationChanged;

          statistics.PowerDeathKills.onValueChanged -= this.OnPowerDeathKillChanged;
          statistics.PowerFireKills.onValueChanged -= this.OnPowerFireKillChanged;
          statistics.PowerIceKills.onValueChanged -= this.OnPowerIceKillChanged;
          statistics.PowerLightningKills.onValueChanged -= this.OnPowerLightningKillChanged;
          statistics.PowerNatureKills.onValueChanged -= this.OnPowerNatureKillChanged;
        }
      }
    }

    /// <summary>
    /// Reset counting.
    /// </summary>
    public override void Reset(bool includeEvents) {
      // Same detachment as Restart, applied after the base reset.
      base.Reset(includeEvents);

      if ( MonoSingleton<Game>.Instance != null && includeEvents ) {
        var statistics = MonoSingleton<Game>.Instance.Statistics;
        if ( statistics != null ) {
          statistics.PowerDeathActivations.onValueChanged -= this.OnPowerDeathActivationChanged;
          statistics.PowerFireActivations.onValueChanged -= this.OnPowerFireActivationChanged;
          statistics.PowerIceActivations.onValueChanged -= this.OnPowerIceActivationChanged;
          statistics.PowerLightningActivations.onValueChanged -= this.OnPowerLightningActivationChanged;
          statistics.PowerNatureActivations.onValueChanged -= this.OnPowerNatureActivationChanged;

          statistics.PowerDeathKills.onValueChanged -= this.OnPowerDeathKillChanged;
          statistics.PowerFireKills.onValueChanged -= this.OnPowerFireKillChanged;
          statistics.PowerIceKills.onValueChanged -= this.OnPowerIceKillChanged;
          statistics.PowerLightningKills.onValueChanged -= this.OnPowerLightningKillChanged;
          statistics.PowerNatureKills.onValueChanged -= this.OnPowerNatureKillChanged;
        }
      }
    }
  }
}

/*
 * Keeps the session score by turning GameSessionStatistics events into point awards. Setup
 * subscribes a handler to each event and OnDestroy removes the same set. Most handlers take a
 * fixed amount from DataStorage.Configuration, scale and round it, add it to _value, raise
 * onValueChanged and show the number on the UIFormNumbers form. Kills within a throw also report
 * tiered combo values through onMultiplierChanged and onKillstreak. At the end of a throw a
 * precision or multi-kill bonus is added without scaling. Clear resets the score and every scale
 * factor.
 */
using UnityEngine;
using System;

public class Points : MonoBehaviour {
    //------------------------------------------------------------------------
    [Header("Points")]
    [SerializeField]
    private int _value;

    [Header("Multiplier")]
    [SerializeField]
    private int _multiplier;

    /// <summary>
    /// Every scaled award is rounded to a multiple of this value, so it must not be zero:
    /// ScalePoint divides by it.
    /// </summary>
    [SerializeField, Header("Smallest individual point value")]
    private int _lowestPointValue = 5;

    /// <summary>
    /// Kept so that OnDestroy can unsubscribe from the same object Setup subscribed to.
    /// </summary>
    private GameSessionStatistics statistics;
    //------------------------------------------------------------------------
    public Action<int> onValueChanged;
    public Action< int, int, bool > onMultiplierChanged;
    public Action< int, int, Vector2, bool > onKillstreak;

    /// <summary>
    /// Found on first use and cached. It stays null, and is looked up again on the next award,
    /// while the form is unavailable.
    /// </summary>
    private UIFormNumbers ui;

    /// <summary>
    /// Multipliers that default to 1. The global one applies to every positional award; the element
    /// ones apply only to their rune kills.
    /// </summary>
    private float scaleValueGlobal = 1;
    private float scaleValueLightning = 1;
    private float scaleValueIce = 1;
    private float scaleValueDeath = 1;

    //------------------------------------------------------------------------
    public int Value { get { return _value; } }
    public int Multiplier { get { return _multiplier; } }

    public int LowestPointValue { get { return _lowestPointValue; } }

    //------------------------------------------------------------------------
    private void OnDestroy() {
        // Skipped when Setup never ran. This list must mirror the subscriptions in Setup, or
        // handlers stay attached to the statistics after this object is gone.
        if ( statistics != null ) {
            statistics.PowerDeathKills.onPositionValueChanged -= OnPowerDeathValueChanged;
            statistics.PowerFireKills.onPositionValueChanged -= OnPowerFireValueChanged;
            statistics.PowerIceKills.onPositionValueChanged -= OnPowerIceValueChanged;
            statistics.PowerLightningKills.onPositionValueChanged -= OnPowerLightningValueChanged;
            statistics.PowerNatureKills.onPositionValueChanged -= OnPowerNatureValueChanged;
            statistics.UnitExplosionKill.onPositionValueChanged -= OnExplosionValueChanged;
            statistics.UnitBerzerkerKill.onPositionValueChanged -= OnBerzerkerValueChanged;
            statistics.UnitTrapKill.onPositionValueChanged -= OnTrapKill;
            statistics.TotalLongShots.onPositionValueChanged -= OnLongshotValueChanged;
            statistics.TotalCloseEncounters.onPositionValueChanged -= OnCloseEncounterValueChanged;
            statistics.onUnitBashed -= OnUnitBashed;
            statistics.ThrowSession.onKillAdded -= OnKillAdded;
            statistics.onThrowEnded -= OnThrowEnded;
            statistics = null;
        }
    }

    /// <summary>
    /// Each call adds every handler again without removing earlier ones, so a second call on the
    /// same statistics doubles each award.
    /// </summary>
    public void Setup( GameSessionStatistics statistics )
    {
        this.statistics = statistics;
        // Resets the score without raising onValueChanged; Clear is the variant that notifies.
        _value = 0;
        statistics.PowerDeathKills.onPositionValueChanged += OnPowerDeathValueChanged;
        statistics.PowerFireKills.onPositionValueChanged += OnPowerFireValueChanged;
        statistics.PowerIceKills.onPositionValueChanged += OnPowerIceValueChanged;
        statistics.PowerLightningKills.onPositionValueChanged += OnPowerLightningValueChanged;
        statistics.PowerNatureKills.onPositionValueChanged += OnPowerNatureValueChanged;
        statistics.UnitExplosionKill.onPositionValueChanged += OnExplosionValueChanged;
        statistics.UnitBerzerkerKill.onPositionValueChanged += OnBerzerkerValueChanged;
        statistics.UnitTrapKill.onPositionValueChanged += OnTrapKill;
        statistics.TotalLongShots.onPositionValueChanged += OnLongshotValueChanged;
        statistics.TotalCloseEncounters.onPositionValueChanged += OnCloseEncounterValueChanged;
        statistics.onUnitBashed += OnUnitBashed;
        statistics.ThrowSession.onKillAdded += OnKillAdded;
        statistics.onThrowEnded += OnThrowEnded;
    }

    //------------------------------------------------------------------------
    //------------------------------------------------------------------------
    //------------------------------------------------------------------------
    private void AddPoints( int points ) {
        // Adds the amount as given, with no scaling or on-screen number, and notifies listeners
        // even for 0.
        _value += points;
        if ( onValueChanged != null ) {
            onValueChanged( _value );
        }
    }
    private void AddPoints( UIFormNumbers.EType type, Vector2 position, int points, string prefix = "", string postfix = "" )
    {
        // Scales first, so the shown number and the added amount are the same rounded value.
        points = ScalePoint( points );
        AddPoints( points );

        if ( ui == null ) {
            ui = MonoSingleton<UIManager>.Instance.GetForm<UIFormNumbers>();
        }
        if ( ui != null ) {
            ui.Set( type, position, points, prefix, postfix, null );
        }
    }

    /// <summary>
    /// The combo value is only computed when someone listens.
    /// </summary>
    private void AddMultiplierPoints( int killCount, bool isDone ) {
        if ( onMultiplierChanged == null ) {
            
            return;
        }
        var value = CalculateMultiplierValue( killCount );
        onMultiplierChanged( value, killCount, isDone );
    }
    private void AddKillstreakPoints( int killCount, Vector2 killPosition, bool isDone ) {
        if ( onKillstreak == null ) {
            
            return;
        }
        var value = CalculateMultiplierValue( killCount );
        onKillstreak( value, killCount, killPosition, isDone );
    }

    /// <summary>
    /// Tiered combo value: kills below PointMonsterKillCount earn the multi-kill rate, those up to
    /// PointUltraKillCount the monster-kill rate, and the rest the ultra-kill rate. With thresholds
    /// 5 and 8 and rates 10, 20 and 30, ten kills give 4×10 + 3×20 + 3×30 = 190.
    /// </summary>
    private int CalculateMultiplierValue( int killCount ) {
        var config = DataStorage.Configuration;
        var result = 0;

        var localCount = Mathf.Min( killCount, config.PointMonsterKillCount - 1 );
        result += config.PointMultiKillPoints * localCount;
        killCount -= localCount;

        localCount = Mathf.Min( killCount, config.PointUltraKillCount - config.PointMonsterKillCount );
        result += config.PointMonsterKillPoints * localCount;
        killCount -= localCount;

        // Max with 0 keeps the last tier from going negative when fewer kills remain.
        localCount = Mathf.Max( killCount, 0 );
        result += config.PointUltraKillPoints * localCount;
        return result;
    }

    //------------------------------------------------------------------------
    public void AddScalePoints( float scale ) {
        // Replaces the global scale rather than adding to it; Clear sets it back to 1.
        scaleValueGlobal = scale;
    }
    /// <summary>
    /// Element types other than Ice, Lightning and Death leave every scale unchanged.
    /// </summary>
    public void AddPowerScalePoints( EElementType type, float scale ) {
        if ( type == EElementType.Ice ) {
            scaleValueIce = scale;
        } else if ( type == EElementType.Lightning ) {
            scaleValueLightning = scale;
        } else if ( type == EElementType.Death ) {
            scaleValueDeath = scale;
        }
    }
    //------------------------------------------------------------------------
    //------------------------------------------------------------------------
    //------------------------------------------------------------------------
    private int ScalePoint( float value ) {
        // Applies the global scale, then rounds to the nearest multiple of _lowestPointValue. With
        // a step of 5: 12 becomes 10, and 13 at a scale of 1.5 becomes 19.5, then 3.9 steps,
        // rounded to 4, for 20.
        return _lowestPointValue * Mathf.RoundToInt( ( value * scaleValueGlobal ) / _lowestPointValue );
    }
    /// <summary>
    /// Configured power-kill value times an element scale. The result then also goes through
    /// ScalePoint in AddPoints.
    /// </summary>
    private int ScalePowerPoint( float value ) {
        return Mathf.RoundToInt( DataStorage.Configuration.PointPowerKill * value );
    }

    //------------------------------------------------------------------------
    private void OnPowerLightningValueChanged( Vector2 position, int value ) {
        var score = ScalePowerPoint( scaleValueLightning );
        AddPoints( UIFormNumbers.EType.LightningRune, position, score );
    }
    private void OnPowerFireValueChanged( Vector2 position, int value ) {
    }
    private void OnPowerDeathValueChanged( Vector2 position, int value ) {
        var score = ScalePowerPoint( scaleValueDeath );
        AddPoints( UIFormNumbers.EType.DeathRune, position, score );
    }
    private void OnPowerNatureValueChanged( Vector2 position, int value ) {
    }
    private void OnPowerIceValueChanged( Vector2 position, int value ) {
        var score = ScalePowerPoint( scaleValueIce );
        AddPoints( UIFormNumbers.EType.IceRune, position, score );
    }
    private void OnExplosionValueChanged( Vector2 position, int value ) {
        AddPoints( UIFormNumbers.EType.Point, position, DataStorage.Configuration.PointExplosionKill );
    }
    private void OnBerzerkerValueChanged( Vector2 position, int value ) {
        AddPoints( UIFormNumbers.EType.Point, position, DataStorage.Configuration.PointBerzerkerKill );
    }
    private void OnTrapKill( Vector2 position, int value ) {
        AddPoints( UIFormNumbers.EType.Point, position, DataStorage.Configuration.PointTrapKill );
    }
    /// <summary>
    /// The sound only plays if the audio controller singleton exists; the points are awarded either
    /// way.
    /// </summary>
    private void OnCloseEncounterValueChanged( Vector2 position, int value ) {
        AddPoints( UIFormNumbers.EType.CloseEncounter, position, DataStorage.Configuration.PointCloseEncounter );

        if ( MonoSingleton<UIAudioController>.Instance != null ) {
            MonoSingleton<UIAudioController>.Instance.PlaySfx( EAudioClip.CloseEncounter );
        }
    }
    private void OnLongshotValueChanged( Vector2 position, int value ) {
        AddPoints( UIFormNumbers.EType.Longshot, position, DataStorage.Configuration.PointLongshot );

        if ( MonoSingleton<UIAudioController>.Instance != null ) {
            MonoSingleton<UIAudioController>.Instance.PlaySfx( EAudioClip.Longshot );
        }
    }
    private void OnUnitBashed( Vector2 position, int unitId ) {
        AddPoints( UIFormNumbers.EType.BashPoint, position, DataStorage.Configuration.PointBash );

        if ( MonoSingleton<UIAudioController>.Instance != null ) {
            MonoSingleton<UIAudioController>.Instance.PlaySfx( EAudioClip.Bash );
        }
    }
    /// <summary>
    /// The award grows with position in the throw. At 10 per extra kill, the third kill is worth 30
    /// before scaling. The running combo is reported with isDone false.
    /// </summary>
    private void OnKillAdded( ThrowSession.Kill kill, int killCount ) {
        var score = DataStorage.Configuration.PointIncreasePerExtraKill * killCount;
        AddPoints( UIFormNumbers.EType.Point, kill.Position, score );

        AddMultiplierPoints( killCount, false );
        AddKillstreakPoints( killCount, kill.Position, false );
    }
    /// <summary>
    /// A single kill earns the precision bonus. At least PointMultiKillCount kills earn the tiered
    /// combo value, and anything in between earns 0. The bonus goes through the raw AddPoints, so
    /// it is neither scaled nor shown as a number.
    /// </summary>
    private void OnThrowEnded( ThrowSession session ) {
        var config = DataStorage.Configuration;
        var totalScore = 0;
        if ( session.KillCount == 1 ) {
            totalScore = config.PointPrecisionShot;
        } else if ( session.KillCount >= config.PointMultiKillCount ) {
            totalScore = CalculateMultiplierValue( session.KillCount );
            AddMultiplierPoints( session.KillCount, true );
        }
        AddPoints( totalScore );

        // The killstreak is always closed with isDone true, and with a zero position because no
        // single kill applies.
        AddKillstreakPoints( session.KillCount, Vector2.zero, true );
    }

    //------------------------------------------------------------------------
    public void Clear() {
        _value = 0;
        scaleValueGlobal = 1;
        scaleValueLightning = 1;
        scaleValueIce = 1;
        scaleValueDeath = 1;
        if ( onValueChanged != null ) {
            onValueChanged( _value );
        }
    }
}

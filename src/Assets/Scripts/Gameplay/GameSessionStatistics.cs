/*
 * Collects per-session gameplay counters on a Unity component: play time, kills, long shots, close
 * encounters, power activations and kills by element, trap, explosion and berzerker kills, and
 * bashes per unit id. Each counter is an IntValue or FloatValue wrapper that remembers whether it
 * was ever set and raises its callbacks on every Set. Points receives this component through Setup
 * in Awake. A throw is bracketed by StartThrow and EndThrow. Kills in between go into the shared
 * ThrowSession unless a redirect delegate takes them, and EndThrow folds that session's kill count
 * into the most/fewest records before clearing it. Most mutators do nothing while isEnabled is
 * false, and Clear resets everything for a new session.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameSessionStatistics : MonoBehaviour
{
    /// <summary>
    /// Serializable int counter. _isSet separates "never set" from a real zero, and EndThrow relies
    /// on that for the fewest-killed record.
    /// </summary>
    [System.Serializable]
    public class IntValue
    {
        [SerializeField]
        private int _value;
        [SerializeField]
        private bool _isSet;

        public System.Action<int> onValueChanged;
        public System.Action<Vector2, int> onPositionValueChanged;

        public int Value { get { return _value; } }
        public bool IsSet { get { return _isSet; } }

        /// <summary>
        /// The callback runs after the value and flag are stored, and it runs even when the new
        /// value equals the old one.
        /// </summary>
        public void Set(int value)
        {
            _value = value;
            _isSet = true;
            if (onValueChanged != null)
                onValueChanged(_value);
        }

        /// <summary>
        /// onValueChanged fires first, inside Set(int), and then onPositionValueChanged fires, so
        /// both listeners see the same new value.
        /// </summary>
        public void Set(Vector2 position, int value)
        {
            Set(value);
            if (onPositionValueChanged != null)
                onPositionValueChanged(position, _value);
        }

        /// <summary>
        /// Going through Set means listeners hear every step. For example, from 4 this raises
        /// onValueChanged(5). The positional overload below also raises the positional callback.
        /// </summary>
        public void Increment() { Set(_value + 1); }

        public void Increment(Vector2 position) { Set(position, _value + 1); }

        /// <summary>
        /// Raises no callbacks, so listeners keep whatever they last saw. IsSet reads false until
        /// the next Set.
        /// </summary>
        public void Reset()
        {
            _value = 0;
            _isSet = false;
        }

        public override string ToString()
        {
            return _value.ToString();
        }

        /// <summary>
        /// Lets counters be compared as plain ints, as in EndThrow. A null IntValue throws here
        /// because _value is read directly.
        /// </summary>
        public static implicit operator int(IntValue v)
        {
            return v._value;
        }
    }

    /// <summary>
    /// Float twin of IntValue without Increment. It is used for the two session timers.
    /// </summary>
    [System.Serializable]
    public class FloatValue
    {
        [SerializeField]
        private float _value;
        [SerializeField]
        private bool _isSet;

        public System.Action<float> onValueChanged;
        public System.Action<Vector2, float> onPositionValueChanged;

        public float Value { get { return _value; } }
        public bool IsSet { get { return _isSet; } }

        public void Set(float value)
        {
            _value = value;
            _isSet = true;
            if (onValueChanged != null)
                onValueChanged(_value);
        }

        public void Set(Vector2 position, float value)
        {
            Set(value);
            if (onPositionValueChanged != null)
                onPositionValueChanged(position, _value);
        }

        public void Reset()
        {
            _value = 0;
            _isSet = false;
        }

        public override string ToString()
        {
            return _value.ToString();
        }

        public static implicit operator float(FloatValue v)
        {
            return v._value;
        }
    }

    /// <summary>
    /// When AddKill is given one of these, the kill goes to it instead of to long-shot,
    /// close-encounter and throw-session bookkeeping.
    /// </summary>
    public delegate void OnRedirectStatistics(UnitController controller);
    [SerializeField]
    private Points _points;
    /// <summary>
    /// Receives the bash position and the unit id, not the bash count.
    /// </summary>
    public System.Action<Vector2, int> onUnitBashed;     // UnitId
    public System.Action onThrowStarted;
    public System.Action<ThrowSession> onThrowEnded;
    public System.Action<UnitController> onUnitKilled;
    public System.Action<UnitController> onLastUnitKilled;

    // Enable disable
    public bool isEnabled = true;

    private FloatValue _sessionTime = new FloatValue();
    private FloatValue _unscaledSessionTime = new FloatValue();
    private IntValue _totalLongshots = new IntValue();
    private IntValue _totalCloseEncounters = new IntValue();
    private IntValue _throwCount = new IntValue();
    private IntValue _mostKilledInOneThrow = new IntValue();
    private IntValue _fewestKilledInOneThrow = new IntValue();
    private IntValue _totalKilled = new IntValue();

    private ThrowSession _throwSession = new ThrowSession();

    // Types of things that kill
    private IntValue _powerLightningActivations = new IntValue();
    private IntValue _powerFireActivations = new IntValue();
    private IntValue _powerDeathActivations = new IntValue();
    private IntValue _powerIceActivations = new IntValue();
    private IntValue _powerNatureActivations = new IntValue();
    // each type of kill
    private IntValue _powerLightningKills = new IntValue();
    private IntValue _powerFireKills = new IntValue();
    private IntValue _powerDeathKills = new IntValue();
    private IntValue _powerIceKills = new IntValue();
    private IntValue _powerNatureKills = new IntValue();

    private IntValue _unitExplosionKill = new IntValue();
    private IntValue _unitBerzerkerKill = new IntValue();
    private IntValue _unitTrapKill = new IntValue();

    /// <summary>
    /// Bash counters keyed by unit id. Each one is created on that unit's first bash.
    /// </summary>
    private Dictionary<int, IntValue> _unitBashed = new Dictionary<int, IntValue>();

    public FloatValue SessionTime { get { return _sessionTime; } }
    public FloatValue UnscaledSessionTime { get { return _unscaledSessionTime; } }
    public IntValue TotalLongShots { get { return _totalLongshots; } }
    public IntValue TotalCloseEncounters { get { return _totalCloseEncounters; } }
    public IntValue ThrowCount { get { return _throwCount; } }
    public IntValue MostKilledInOneThrow { get { return _mostKilledInOneThrow; } }
    public IntValue FewestKilledInOneThrow { get { return _fewestKilledInOneThrow; } }
    public IntValue TotalKilled { get { return _totalKilled; } }
    public ThrowSession ThrowSession { get { return _throwSession; } }
    /// <summary>
    /// Counts long shots in the current throw only, not the session total in TotalLongShots.
    /// Because EndThrow clears the throw session, this reads 0 between throws.
    /// </summary>
    public int Longshots { get { return _throwSession.GetLongshot(); } }

    public IntValue PowerLightningActivations { get { return _powerLightningActivations; } }
    public IntValue PowerFireActivations { get { return _powerFireActivations; } }
    public IntValue PowerDeathActivations { get { return _powerDeathActivations; } }
    public IntValue PowerIceActivations { get { return _powerIceActivations; } }
    public IntValue PowerNatureActivations { get { return _powerNatureActivations; } }
    public IntValue PowerLightningKills { get { return _powerLightningKills; } }
    public IntValue PowerFireKills { get { return _powerFireKills; } }
    public IntValue PowerDeathKills { get { return _powerDeathKills; } }
    public IntValue PowerIceKills { get { return _powerIceKills; } }
    public IntValue PowerNatureKills { get { return _powerNatureKills; } }
    public IntValue UnitExplosionKill { get { return _unitExplosionKill; } }
    public IntValue UnitBerzerkerKill { get { return _unitBerzerkerKill; } }
    public IntValue UnitTrapKill { get { return _unitTrapKill; } }
    public Points Points { get { return _points; } }

    void Awake()
    {
        _points.Setup(this);
    }

    /// <summary>
    /// The caller's dt drives SessionTime, while the second timer adds Time.deltaTime regardless of
    /// dt. Each call fires both timers' onValueChanged.
    /// </summary>
    public void DoUpdate(float dt)
    {
        if (!isEnabled)
            return;

        _sessionTime.Set(_sessionTime.Value + dt);
        _unscaledSessionTime.Set(_unscaledSessionTime.Value + Time.deltaTime);
    }

    /// <summary>
    /// TotalKilled and onUnitKilled update on both paths, but redirected kills never enter
    /// _throwSession, so they don't count toward most/fewest per throw.
    /// </summary>
    public void AddKill(UnitController controller, EElementType elementType, float distance, Vector2 position, OnRedirectStatistics redirect)
    {
        if (!isEnabled)
            return;

        Data.Configuration conf = DataStorage.Configuration;
        bool useRedirect = redirect != null;

        _totalKilled.Increment();

        if (useRedirect)
            redirect(controller);
        else
        {
            // Inclusive threshold. With LongThrowDistance 10, a distance of exactly 10 is a long
            // shot.
            bool isLongShot = conf.LongThrowDistance <= distance;
            if (isLongShot)
            {
                _totalLongshots.Increment(position);
                DevGameSessionStatistics.Log("Long shot!");
            }

            // The difference is signed, so anything left of FlowerXPosition also counts. With the
            // flower at 2 and a range of 3, x = 4.9 counts, x = 5 does not, and x = -10 does.
            bool isCloseEncounter =  position.x - conf.FlowerXPosition < conf.FlowerCloseEncounter;
            if (isCloseEncounter)
            {
                _totalCloseEncounters.Increment(position);
                DevGameSessionStatistics.Log("Close Encounter!");
            }
            _throwSession.AddKill(controller.Id, elementType, isLongShot, distance, position);
        }

        if (onUnitKilled != null)
            onUnitKilled(controller);
    }

    /// <summary>
    /// The switch matches exact values, so any value other than these five members, including a
    /// combination of flags, changes no counter.
    /// </summary>
    public void AddPowerActivation(EElementType type)
    {
        switch (type)
        {
            case EElementType.Fire: _powerFireActivations.Increment(); break;
            case EElementType.Ice: _powerIceActivations.Increment(); break;
            case EElementType.Lightning: _powerLightningActivations.Increment(); break;
            case EElementType.Death: _powerDeathActivations.Increment(); break;
            case EElementType.Nature: _powerNatureActivations.Increment(); break;
        }
    }

    /// <summary>
    /// Same element mapping as AddPowerActivation, but it uses positional increments so listeners
    /// learn where the kill happened.
    /// </summary>
    public void AddKillWithPower(EElementType elementType, Vector2 position)
    {
        if (!isEnabled)
            return;

        switch (elementType)
        {
            case EElementType.Fire: _powerFireKills.Increment(position); break;
            case EElementType.Ice: _powerIceKills.Increment(position); break;
            case EElementType.Lightning: _powerLightningKills.Increment(position); break;
            case EElementType.Death: _powerDeathKills.Increment(position); break;
            case EElementType.Nature: _powerNatureKills.Increment(position); break;
        }
    }

    /// <summary>
    /// Positional increment so listeners also get where the trap kill happened.
    /// </summary>
    public void AddKillWithTrap(UnitController controller, Vector2 position)
    {
        if (!isEnabled)
            return;

        _unitTrapKill.Increment(position);
    }

    public void AddExplosionKill(UnitController controller, Vector2 position)
    {
        if (!isEnabled)
            return;

        _unitExplosionKill.Increment(position);
    }

    public void AddBerzerkerKill(UnitController controller, Vector2 position)
    {
        if (!isEnabled)
            return;

        _unitBerzerkerKill.Increment(position);
    }

    /// <summary>
    /// The per-unit counter is incremented without a position, and the position is passed only
    /// through onUnitBashed.
    /// </summary>
    public void AddBash(Vector2 position, int unitId)
    {
        if (!isEnabled)
            return;

        IntValue v;
        if (!_unitBashed.TryGetValue(unitId, out v))
        {
            v = new IntValue();
            _unitBashed.Add(unitId, v);
        }

        v.Increment();

        if (onUnitBashed != null)
            onUnitBashed(position, unitId);
    }

    /// <summary>
    /// Clearing first drops kills recorded outside a throw, so the session starts empty before
    /// ThrowCount and listeners are updated.
    /// </summary>
    public void StartThrow()
    {
        if (!isEnabled)
            return;

        _throwSession.Clear();
        _throwCount.Increment();

        if (onThrowStarted != null)
            onThrowStarted();
    }

    /// <summary>
    /// Example: throws with 3, 1 and 5 kills move the most-killed record from 3 to 5 and the
    /// fewest-killed record from 3 to 1.
    /// </summary>
    public void EndThrow()
    {
        if (!isEnabled)
            return;

        // Most-killed starts at 0, so a throw with no kills never sets it and its IsSet stays
        // false.
        if (_mostKilledInOneThrow < _throwSession.KillCount)
        {
            _mostKilledInOneThrow.Set(_throwSession.KillCount);
            DevGameSessionStatistics.Log("Most killed updated (" + _throwSession.KillCount + ")!");
        }

        // The IsSet check lets the first throw always set the fewest-killed record, even with 0
        // kills.
        if (!_fewestKilledInOneThrow.IsSet || _throwSession.KillCount < _fewestKilledInOneThrow)
        {
            _fewestKilledInOneThrow.Set(_throwSession.KillCount);
            DevGameSessionStatistics.Log("Fewest killed updated (" + _throwSession.KillCount + ")!");
        }

        // Listeners get the live session, which is cleared right after, so they must read it
        // during the callback.
        if (onThrowEnded != null)
            onThrowEnded(_throwSession);

        _throwSession.Clear();
    }

    /// <summary>
    /// Runs even when disabled. Resets raise no callbacks, and event subscriptions stay attached.
    /// </summary>
    public void Clear()
    {
        _sessionTime.Reset();
        _unscaledSessionTime.Reset();
        _totalLongshots.Reset();
        _totalCloseEncounters.Reset();
        _throwCount.Reset();
        _mostKilledInOneThrow.Reset();
        _fewestKilledInOneThrow.Reset();
        _totalKilled.Reset();

        _throwSession.Clear();

        _powerLightningActivations.Reset();
        _powerFireActivations.Reset();
        _powerDeathActivations.Reset();
        _powerIceActivations.Reset();
        _powerNatureActivations.Reset();
        _powerLightningKills.Reset();
        _powerFireKills.Reset();
        _powerDeathKills.Reset();
        _powerIceKills.Reset();
        _powerNatureKills.Reset();

        _unitExplosionKill.Reset();
        _unitBerzerkerKill.Reset();
        _unitTrapKill.Reset();

        _points.Clear();

        _unitBashed.Clear();
    }
}

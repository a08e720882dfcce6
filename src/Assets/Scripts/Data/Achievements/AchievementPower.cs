/*
 * Counts either power activations or power kills of one configured element during the local game
 * session, and feeds them into the achievement value. GameLoaded subscribes five handlers, one per
 * element, to the session statistics counters of the chosen kind. Each handler drops events unless
 * both kind and element match, then AddValue turns the counter's running total into an increment.
 * GameUnloaded detaches the same five handlers, so _type has to hold the same value at unload as
 * at load.
 */
using UnityEngine;

namespace Data
{
    /// <summary>
    /// Power achievement on item type
    /// </summary>
    public class AchievementPower : AchievementIngame
    {
        /// <summary>
        /// Element type
        /// </summary>
        [SerializeField, Header("Power")]
        protected EElementType _elementType;

        /// <summary>
        /// Type
        /// </summary>
        [SerializeField]
        protected EType _type;

        /// <summary>
        /// Type
        /// </summary>
        public enum EType : byte
        {
            /// <summary>
            /// Kill selects the Power*Kills counters and Activation the Power*Activations counters
            /// in both GameLoaded and GameUnloaded.
            /// </summary>
            Kill = 0,
            Activation = 1
        }

        public EElementType ElementType { get { return _elementType; } }
        public EType Type { get { return _type; } }

        /// <summary>
        /// Temp value
        /// </summary>
        private int previousValue;

        /// <summary>
        /// Hook into events when loaded
        /// </summary>
        protected override void GameLoaded()
        {
            base.GameLoaded();

            // Reset on each load so the first value reported in this session is measured from zero
            // rather than from the previous session's last value.
            previousValue = 0;

            // Only for local player
            if (MonoSingleton<Game>.Instance == null)
                return;

            // Get the statistics
            GameSessionStatistics statistics = MonoSingleton<Game>.Instance.Statistics;

            // Only the five counters of the configured kind are subscribed; element selection is
            // left to the handlers, so four of the five subscriptions forward nothing.
            if (_type == EType.Activation)
            {
                statistics.PowerDeathActivations.onValueChanged += OnPowerDeathActivationChanged;
                statistics.PowerFireActivations.onValueChanged += OnPowerFireActivationChanged;
                statistics.PowerIceActivations.onValueChanged += OnPowerIceActivationChanged;
                statistics.PowerLightningActivations.onValueChanged += OnPowerLightningActivationChanged;
                statistics.PowerNatureActivations.onValueChanged += OnPowerNatureActivationChanged;
            }
            else if (_type == EType.Kill)
            {
                statistics.PowerDeathKills.onValueChanged += OnPowerDeathKillChanged;
                statistics.PowerFireKills.onValueChanged += OnPowerFireKillChanged;
                statistics.PowerIceKills.onValueChanged += OnPowerIceKillChanged;
                statistics.PowerLightningKills.onValueChanged += OnPowerLightningKillChanged;
                statistics.PowerNatureKills.onValueChanged += OnPowerNatureKillChanged;
            }
        }

        /// <summary>
        /// Unhook events when unloaded
        /// </summary>
        protected override void GameUnloaded()
        {
            base.GameUnloaded();

            // Only for local player
            if (MonoSingleton<Game>.Instance == null)
                return;

            // Should we remove a listener?
            GameSessionStatistics statistics = MonoSingleton<Game>.Instance.Statistics;
            // Skips detaching when the game has no statistics object, avoiding a null dereference
            // during unload.
            if (statistics != null)
            {
                // Must mirror the branch in GameLoaded; removing a handler that was never added
                // does nothing for C# delegates, but a handler left attached keeps receiving
                // events.
                if (_type == EType.Activation)
                {
                    statistics.PowerDeathActivations.onValueChanged -= OnPowerDeathActivationChanged;
                    statistics.PowerFireActivations.onValueChanged -= OnPowerFireActivationChanged;
                    statistics.PowerIceActivations.onValueChanged -= OnPowerIceActivationChanged;
                    statistics.PowerLightningActivations.onValueChanged -= OnPowerLightningActivationChanged;
                    statistics.PowerNatureActivations.onValueChanged -= OnPowerNatureActivationChanged;
                }
                else if (_type == EType.Kill)
                {
                    statistics.PowerDeathKills.onValueChanged -= OnPowerDeathKillChanged;
                    statistics.PowerFireKills.onValueChanged -= OnPowerFireKillChanged;
                    statistics.PowerIceKills.onValueChanged -= OnPowerIceKillChanged;
                    statistics.PowerLightningKills.onValueChanged -= OnPowerLightningKillChanged;
                    statistics.PowerNatureKills.onValueChanged -= OnPowerNatureKillChanged;
                }
            }
        }

        private void OnPowerNatureActivationChanged(int value)
        {
            // Guard shared by all ten handlers: only the one matching both the configured kind and
            // element passes its running total on.
            if (_type != EType.Activation || _elementType != EElementType.Nature)
                return;

            AddValue(value);
        }

        private void OnPowerLightningActivationChanged(int value)
        {
            if (_type != EType.Activation || _elementType != EElementType.Lightning)
                return;

            AddValue(value);
        }

        private void OnPowerIceActivationChanged(int value)
        {
            if (_type != EType.Activation || _elementType != EElementType.Ice)
                return;

            AddValue(value);
        }

        private void OnPowerFireActivationChanged(int value)
        {
            if (_type != EType.Activation || _elementType != EElementType.Fire)
                return;

            AddValue(value);
        }

        private void OnPowerDeathActivationChanged(int value)
        {
            if (_type != EType.Activation || _elementType != EElementType.Death)
                return;

            AddValue(value);
        }

        private void OnPowerNatureKillChanged(int value)
        {
            if (_type != EType.Kill || _elementType != EElementType.Nature)
                return;

            AddValue(value);
        }

        private void OnPowerLightningKillChanged(int value)
        {
            if (_type != EType.Kill || _elementType != EElementType.Lightning)
                return;

            AddValue(value);
        }

        private void OnPowerIceKillChanged(int value)
        {
            if (_type != EType.Kill || _elementType != EElementType.Ice)
                return;

            AddValue(value);
        }

        private void OnPowerFireKillChanged(int value)
        {
            if (_type != EType.Kill || _elementType != EElementType.Fire)
                return;

            AddValue(value);
        }

        private void OnPowerDeathKillChanged(int value)
        {
            if (_type != EType.Kill || _elementType != EElementType.Death)
                return;

            AddValue(value);
        }

        private void AddValue(int value)
        {
            // value is the counter's current total; subtracting the last seen total gives the
            // increment, e.g. totals 2 then 5 give add = 3 and the achievement grows by 3.
            uint add = (uint)(value - previousValue);
            // Stored before the check so an unchanged total is also remembered and the next event
            // is measured from it.
            previousValue = value;
            // An unchanged total (add = 0) leaves the achievement value untouched, avoiding a
            // redundant SetValue.
            if (add > 0)
                SetValue(CurrentValue + add);
        }
    }
}

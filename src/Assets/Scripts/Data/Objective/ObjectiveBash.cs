/*
 * Counts unit bashes toward an objective. Setup subscribes to the game's session statistics, and
 * each bash of any unit, or of the configured unit id, raises progress by one through SetValue, so
 * the lock and set-type rules still apply. Descriptions replace $1 with the rounded goal and $2
 * with the rounded current value. Restart or Reset with includeEvents removes the subscription;
 * without it, the handler stays attached.
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class ObjectiveBash : Objective
    {
        public enum EType : byte
        {
            Any,
            Specific
        }

        [SerializeField]
        [Header("Unit")]
        [PANote("$1: Value, $2: Current value", false)]
        EType _unitType;

        [SerializeField]
        int _unitId = -1;

        public EType UnitType
        {
            get { return _unitType; }
        }

        public int UnitId
        {
            get { return _unitId; }
        }

        public override void Setup(int worldId, int levelId, int objectiveIndex, ObjectiveInfo objectiveInfo)
        {
            base.Setup(worldId, levelId, objectiveIndex, objectiveInfo);
            // The subscription is skipped when no Game instance or statistics exist, and in that
            // case bashes never update this objective.
            if (MonoSingleton<Game>.Instance != null)
            {
                GameSessionStatistics stats = MonoSingleton<Game>.Instance.Statistics;
                if (stats != null)
                {
                    stats.onUnitBashed += OnUnitBashed;
                }
            }
        }

        /// <summary>
        /// With useValues false, the goal shows as x. For example, "Bash $1 ($2)" with goal 9.6 and
        /// current 3 becomes "Bash 10 (3)", or "Bash x (3)".
        /// </summary>
        public override string GetDescription(bool useValues = true)
        {
            string text = localizedDescription;
            if (text.Contains("$1"))
            {
                text = text.Replace("$1", useValues ? Mathf.RoundToInt(Value).ToString() : "x");
            }
            if (text.Contains("$2"))
            {
                text = text.Replace("$2", Mathf.RoundToInt(Current).ToString());
            }
            return text;
        }

        /// <summary>
        /// Puts the passed value in place of the goal for $1, while $2 still shows current
        /// progress.
        /// </summary>
        public override string GetDescription(float value)
        {
            string text = localizedDescription;
            if (text.Contains("$1"))
            {
                text = text.Replace("$1", Mathf.RoundToInt(value).ToString());
            }
            if (text.Contains("$2"))
            {
                text = text.Replace("$2", Mathf.RoundToInt(Current).ToString());
            }
            return text;
        }

        void OnUnitBashed(Vector2 position, int unitId)
        {
            if (_unitType == EType.Any || _unitId == unitId)
            {
                SetValue(Current + 1);
            }
        }

        public override void Restart(bool includeEvents)
        {
            base.Restart(includeEvents);
            if (MonoSingleton<Game>.Instance != null && includeEvents)
            {
                GameSessionStatistics stats = MonoSingleton<Game>.Instance.Statistics;
                if (stats != null)
                {
                    stats.onUnitBashed -= OnUnitBashed;
                }
            }
        }

        public override void Reset(bool includeEvents)
        {
            base.Reset(includeEvents);
            if (MonoSingleton<Game>.Instance != null && includeEvents)
            {
                GameSessionStatistics stats = MonoSingleton<Game>.Instance.Statistics;
                if (stats != null)
                {
                    stats.onUnitBashed -= OnUnitBashed;
                }
            }
        }
    }
}

/*
 * Tracks one level objective by combining a configured operator, default value and update rules
 * with a per-level goal and rewards copied from ObjectiveInfo in Setup. Progress is pushed in
 * through SetValue, which filters and optionally clamps it and raises onValueChanged on change;
 * IsFulfilled then compares the current value with the goal. Collected and unlocked flags are read
 * from and written to Prefs under the world, level and objective index given to Setup, so Setup
 * must run before SetAsCollected or SetAsUnlocked. Restart only rewinds progress, while Reset also
 * clears the per-level data.
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class Objective : AData, ICloneable
    {
        public enum OperatorType : byte
        {
            Less,
            LessEqual,
            Equal,
            GreaterEqual,
            Greater
        }

        public enum ValueType : byte
        {
            Continuous,
            Clamp
        }

        public enum ValueSetType : byte
        {
            Any,
            Less,
            Greater
        }

        [PALocalization]
        [SerializeField]
        [Header("Default")]
        protected string _description = String.Empty;

        [SerializeField]
        protected OperatorType _operator = OperatorType.GreaterEqual;

        [SerializeField]
        protected float _defaultValue;

        [SerializeField]
        protected ValueType _type;

        [SerializeField]
        protected ValueSetType _setType = ValueSetType.Greater;

        public string Description
        {
            get { return _description; }
        }

        public OperatorType Operator
        {
            get { return _operator; }
        }

        public float DefaultValue
        {
            get { return _defaultValue; }
        }

        public ValueType Type
        {
            get { return _type; }
        }

        public ValueSetType SetType
        {
            get { return _setType; }
        }

        public float Current
        {
            get { return _current; }
        }

        public bool IsCollected
        {
            get;
            private set;
        }

        public bool IsUnlocked
        {
            get;
            private set;
        }

        public float Value
        {
            get;
            private set;
        }

        public int SoftReward
        {
            get;
            private set;
        }

        public int HardReward
        {
            get;
            private set;
        }

        public int EnergyReward
        {
            get;
            private set;
        }

        public int ConsumableId
        {
            get;
            private set;
        }

        public int ConsumableReward
        {
            get;
            private set;
        }

        public string ConsumableName
        {
            get;
            private set;
        }

        /// <summary>
        /// Progress value, set back to _defaultValue by Setup, Restart and Reset.
        /// </summary>
        private float _current;

        [NonSerialized]
        public Action<Objective> onValueChanged;

        /// <summary>
        /// Keys for the saved collected and unlocked flags; they are -1 until Setup and again after
        /// Reset.
        /// </summary>
        private int worldId = -1;
        private int levelId = -1;
        private int objectiveIndex = -1;

        /// <summary>
        /// Filled by Setup with the translation of _description, or with the raw text when no
        /// translation exists; subclasses build their descriptions from it.
        /// </summary>
        protected string localizedDescription = string.Empty;

        /// <summary>
        /// Goal, rewards and consumable data come from objectiveInfo. ConsumableName is only
        /// assigned when the consumable lookup finds an entry, so otherwise it keeps whatever it
        /// held before.
        /// </summary>
        public virtual void Setup(int worldId, int levelId, int objectiveIndex, ObjectiveInfo objectiveInfo)
        {
            this.worldId = worldId;
            this.levelId = levelId;
            this.objectiveIndex = objectiveIndex;

            Value = objectiveInfo.Value;
            SoftReward = objectiveInfo.SoftReward;
            HardReward = objectiveInfo.HardReward;
            EnergyReward = objectiveInfo.EnergyReward;
            ConsumableId = objectiveInfo.ConsumableId;
            ConsumableReward = objectiveInfo.ConsumableAmount;
            Consumable consumable = DataStorage.Consumables.Get(objectiveInfo.ConsumableId);
            if (consumable != null)
            {
                ConsumableName = consumable.Name;
            }
            _current = _defaultValue;

            IsCollected = Prefs.GetObjectiveCollected(worldId, levelId, objectiveIndex);
            IsUnlocked = Prefs.GetObjectiveUnlocked(worldId, levelId, objectiveIndex, objectiveInfo.IsUnlocked);

            if (!Localization.TryGet(_description, out localizedDescription))
            {
                localizedDescription = _description;
            }
        }

        public virtual string GetDescription(bool useValue = true)
        {
            return localizedDescription;
        }

        public virtual string GetDescription(float value)
        {
            return localizedDescription;
        }

        /// <summary>
        /// Locked objectives ignore updates. Any takes every value, Greater only accepts increases
        /// and Less (the remaining case) only accepts decreases: with Greater and current 5,
        /// SetValue(3) keeps 5 and SetValue(7) stores 7. Clamp then limits the result to the range
        /// from _defaultValue to the goal, and listeners are only called when the stored value
        /// actually changed.
        /// </summary>
        public void SetValue(float value)
        {
            if (!IsUnlocked) return;
            float lastValue = _current;
            if (_setType == ValueSetType.Any)
            {
                _current = value;
            }
            else if (_setType == ValueSetType.Greater)
            {
                if (_current < value)
                {
                    _current = value;
                }
            }
            else
            {
                if (value < _current)
                {
                    _current = value;
                }
            }

            // clamp the current value
            if (_type == ValueType.Clamp)
            {
                _current = Mathf.Clamp(_current, _defaultValue, Value);
            }

            // call event
            if (_current != lastValue && onValueChanged != null)
            {
                onValueChanged(this);
            }
        }

        /// <summary>
        /// Compares progress against the goal from ObjectiveInfo, not against the default. With the
        /// default GreaterEqual and a goal of 10, current 10 is fulfilled and 9 is not. Equal is an
        /// exact float comparison.
        /// </summary>
        public virtual bool IsFulfilled()
        {
            switch (_operator)
            {
                case OperatorType.Less:
                    return _current < Value;
                case OperatorType.LessEqual:
                    return _current <= Value;
                case OperatorType.Equal:
                    return _current == Value;
                case OperatorType.GreaterEqual:
                    return _current >= Value;
                case OperatorType.Greater:
                    return _current > Value;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Sets the flag in memory and writes it to Prefs using the keys stored by Setup.
        /// </summary>
        public void SetAsCollected()
        {
            IsCollected = true;
            Prefs.SetObjectiveCollected(worldId, levelId, objectiveIndex, true);
        }

        public void SetAsUnlocked()
        {
            IsUnlocked = true;
            Prefs.SetObjectiveUnlocked(worldId, levelId, objectiveIndex, true);
        }

        /// <summary>
        /// Rewinds progress only; goal, rewards and saved flags stay. With includeEvents, every
        /// onValueChanged listener is dropped.
        /// </summary>
        public virtual void Restart(bool includeEvents)
        {
            _current = _defaultValue;
            if (includeEvents)
            {
                onValueChanged = null;
            }
        }

        /// <summary>
        /// Also clears keys, goal, soft, hard and energy rewards and the collected flag.
        /// IsUnlocked, the consumable fields and localizedDescription keep their values.
        /// </summary>
        public virtual void Reset(bool includeEvents)
        {
            levelId = -1;
            worldId = -1;
            objectiveIndex = -1;
            Value = 0;
            SoftReward = 0;
            HardReward = 0;
            EnergyReward = 0;
            _current = _defaultValue;
            IsCollected = false;
            if (includeEvents)
            {
                onValueChanged = null;
            }
        }

        /// <summary>
        /// Shallow copy via MemberwiseClone: the copy starts with the same onValueChanged delegate
        /// and references, but its progress and flags change independently afterwards.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}

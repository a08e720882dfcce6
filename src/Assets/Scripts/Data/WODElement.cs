/*
 * Decides when a drop of a given type happens as samples are counted, and how many items it gives.
 * For Even, Range and RangeOnce, Setup prepares a countdown in current, AddSample lowers it,
 * Evaluate reports a drop once it reaches zero or below, and Next rearms it. For Random, Evaluate
 * instead rolls a chance on each call. int.MaxValue in current means the countdown gives no
 * further drop. This is how the once-per-game option and a used-up RangeOnce list switch the
 * element off. Setup reads the current level from LevelController, so a level has to be in
 * progress.
 */
using UnityEngine;

namespace Data
{
    [System.Serializable]
    public class WODElement
    {
        public enum EDistributionType : byte
        {
            Even = 0,
            Random = 1,
            Range = 2,
            RangeOnce = 3
        }

        [SerializeField][Header("Options")]
        protected bool _activatedOnceInEntireGame = false;

        [SerializeField][Header("Type")]
        protected EDropType _type;
        [SerializeField]
        protected EDistributionType _distributionType;

        [SerializeField][Header("Even")]
        protected int _value = 5;

        [SerializeField][Header("Range")]
        protected int _minimumValue = 3;
        [SerializeField]
        protected int _maximumValue = 5;

        [SerializeField][Header("Random")]
        protected float _rValue = 0.5f;

        [SerializeField][Header("Range Once (Number of times present in level)")]
        protected int _minimumOnceValue = 1;
        [SerializeField]
        protected int _maximumOnceValue = 1;

        [SerializeField][Header("Drop Amount")]
        protected int _minimumDrop = 1;
        [SerializeField]
        protected int _maximumDrop = 1;

        /// <summary>
        /// Samples left before the next countdown drop; int.MaxValue means none is pending.
        /// </summary>
        protected int current;
        /// <summary>
        /// RangeOnce countdowns, one per planned drop, which Next uses in order.
        /// </summary>
        private int[] currentValues = new int[0];
        private int currentValueIndex;

        private bool isFinal = false;
        private int dropIndex = -1;

        /// <summary>
        /// Added to the bounds in Setup for Even, Range and RangeOnce, and to the Range bounds in
        /// Next; Clear resets it to 0.
        /// </summary>
        private int temporaryValueModifier = 0;
        private float temporaryRandomModifier = 0.0f;

        public bool ActivatedOnceInEntireGame => _activatedOnceInEntireGame;

        public EDropType Type => _type;
        public EDistributionType DistributionType => _distributionType;

        public int Value => _value;

        public int MinimumValue => _minimumValue;
        public int MaximumValue => _maximumValue;

        public float RandomValue => _rValue;

        public int MinimumOnceValue => _minimumOnceValue;
        public int MaximumOnceValue => _maximumOnceValue;

        public int MinimumDrop => _minimumDrop;
        public int MaximumDrop => _maximumDrop;

        public bool HasActivatedOnce
        {
            get;
            private set;
        } = false;

        public void SetEven(EDropType type, int value, int minimumDrop, int maximumDrop)
        {
            _type = type;
            _distributionType = EDistributionType.Even;
            _value = value;
            _minimumDrop = minimumDrop;
            _maximumDrop = maximumDrop;
        }

        public void SetRandom(EDropType type, float random, int minimumDrop, int maximumDrop)
        {
            _type = type;
            _distributionType = EDistributionType.Random;
            _rValue = random;
            _minimumDrop = minimumDrop;
            _maximumDrop = maximumDrop;
        }

        public virtual void Setup(int index, bool isFinal)
        {
            dropIndex = index;
            this.isFinal = isFinal;

            LevelInfo info = LevelController.Instance.CurrentInfo;
            // The stored once flag is read only when the option is on, so an element without it
            // never starts out switched off.
            HasActivatedOnce = _activatedOnceInEntireGame && Prefs.GetDropOnce(info.WorldId, info.Id, index, isFinal);

            if (_distributionType == EDistributionType.Even)
            {
                // For example, _value 5 with modifier 2 sets current to 7, so seven AddSample
                // calls bring it to zero.
                current = HasActivatedOnce ? int.MaxValue : _value + temporaryValueModifier;
            }
            else if (_distributionType == EDistributionType.Range)
            {
                // The +1 makes the maximum reachable, because Unity's integer Random.Range
                // excludes its upper bound; min 3 and max 5 give 3, 4 or 5.
                current = HasActivatedOnce ? int.MaxValue : UnityEngine.Random.Range(_minimumValue + temporaryValueModifier, _maximumValue + temporaryValueModifier + 1);
            }
            else if (_distributionType == EDistributionType.RangeOnce)
            {
                Level level = LevelController.Instance.CurrentLevel;

                if (HasActivatedOnce)
                {
                    current = int.MaxValue;
                    currentValues = new int[0];
                    currentValueIndex = 0;
                }
                else
                {
                    int count = level.GetUnitCount(info.Waves);
                    // Picks how many drops to place in the level, clamped to between 0 and the
                    // enabled unit count from the level's wave information.
                    int n = Mathf.Clamp(UnityEngine.Random.Range(_minimumOnceValue + temporaryValueModifier, _maximumOnceValue + temporaryValueModifier), 0, count);
                    // Stays at int.MaxValue when n is 0, so no RangeOnce drop happens in this
                    // level.
                    current = int.MaxValue;

                    if (n != 0)
                    {
                        currentValues = new int[n];
                        // Splits the units into n slices of about count/n each and draws one
                        // countdown inside each slice. For example, count 10 and n 3 give a gap of
                        // 3.33, and the loop draws Random.Range(1, 3), then (1, 4), then (1, 3),
                        // which is 1 to 2, 1 to 3 and 1 to 2 samples.
                        float gap = count / (float)n;
                        float lastNum = 0;
                        for (int a = 0; a < n; a++)
                        {
                            int next = Mathf.RoundToInt(lastNum);
                            lastNum += gap;
                            currentValues[a] = UnityEngine.Random.Range(1, Mathf.RoundToInt(lastNum) - next);
                        }
                        current = currentValues[0];
                    }
                }
            }
        }

        public virtual void AddSample()
        {
            // Only the countdown distributions read current; Random does not use it.
            current--;
        }

        public virtual bool Evaluate()
        {
            bool isDrop = false;

            if (_distributionType == EDistributionType.Even || _distributionType == EDistributionType.Range || _distributionType == EDistributionType.RangeOnce)
            {
                isDrop = current <= 0;
            }
            else if (_distributionType == EDistributionType.Random)
            {
                // The temporary modifier is added to the chance, so 0.5 plus 0.1 drops on about
                // 60% of calls; there is no drop once the once-per-game drop has been used.
                isDrop = !HasActivatedOnce && UnityEngine.Random.value < (_rValue + temporaryRandomModifier);
            }

            return isDrop;
        }

        public virtual int GetDropCount()
        {
            // Both bounds are inclusive because of the +1, so a minimum and maximum of 1 always
            // give 1.
            return UnityEngine.Random.Range(_minimumDrop, _maximumDrop + 1);
        }

        public virtual void Next()
        {
            if (_distributionType == EDistributionType.Even)
            {
                current = _value;
            }
            else if (_distributionType == EDistributionType.Random)
            {
                current = 0;
            }
            else if (_distributionType == EDistributionType.Range)
            {
                current = UnityEngine.Random.Range(_minimumValue + temporaryValueModifier, _maximumValue + 1 + temporaryValueModifier);
            }
            else
            {
                currentValueIndex++;
                // Moves to the next planned countdown, or to int.MaxValue once the list is used
                // up.
                current = currentValueIndex < currentValues.Length ? currentValues[currentValueIndex] : int.MaxValue;
            }

            // A once-per-game element switches off after its first drop. current is disabled in
            // every case, but the flag and the stored record are set only when level info is
            // available.
            if (_activatedOnceInEntireGame)
            {
                current = int.MaxValue;
                LevelInfo info = LevelController.Instance.CurrentInfo;
                if (info != null)
                {
                    HasActivatedOnce = true;
                    Prefs.SetDropOnce(info.WorldId, info.Id, dropIndex, isFinal);
                }
            }
        }

        public void SetTemporaryModifier(int value)
        {
            temporaryValueModifier = value;
        }

        public void SetTemporaryRandomModifier(float value)
        {
            temporaryRandomModifier = value;
        }

        /// <summary>
        /// Resets the countdown state and the value modifier to their starting values.
        /// </summary>
        public virtual void Clear()
        {
            current = 0;
            currentValues = new int[0];
            currentValueIndex = 0;
            temporaryValueModifier = 0;
        }
    }
}

/*
 * Serializable world made of a localized title, an ordered LevelInfo array, an authored unlock
 * flag, an optional minimum requirement and a saved unlock flag from Prefs. Levels are found by Id
 * or by array position. Neighbours follow array order, so the order of _levels defines play order.
 * Star and point totals sum the levels' loaded progress.
 */
using System;
using UnityEngine;

namespace Data {
    [Serializable]
    public class World : AData {

        #region Fields

        [PALocalization]
        [SerializeField]
        [Header("Title")]
        private string _title = string.Empty;

        [SerializeField]
        [Header("Options")]
        private bool _isUnlocked;

        [Header("Requirement")]
        [SerializeField]
        private bool useRequirement = false;

        [SerializeField]
        private int _requirement = 0;

        [SerializeField]
        [HideInInspector]
        private LevelInfo[] _levels = new LevelInfo[0];

        // Prefs data
        private bool unlocked;

        #endregion

        #region Properties

        public string Title {
            get {
                string text;
                // Treats _title as a localization key and falls back to the raw text when no entry
                // exists.
                return Localization.TryGet(_title, out text) ? text : _title;
            }
        }

        public LevelInfo[] Levels {
            get {
                return _levels;
            }
        }

        public bool IsUnlocked {
            get {
                return _isUnlocked || unlocked;
            }
        }

        public int Requirement {
            get {
                return _requirement;
            }
        }

        public int Count {
            get {
                return _levels.Length;
            }
        }

        #endregion

        #region Methods

        public void LoadPrefsData() {
            this.unlocked = Prefs.GetWorldUnlocked(_id, _isUnlocked);
        }

        /// <summary>
        /// Passes when the requirement is off or value is at least _requirement. Example:
        /// requirement 30 accepts 30 and rejects 29.
        /// </summary>
        public bool FitsRequirement(int value) {
            return !useRequirement || !(value < _requirement);
        }

        public void Unlock() {
            this.unlocked = true;
            Prefs.SetWorldUnlocked(_id, true);
        }

        /// <summary>
        /// Unlocks only the first locked level in array order and returns true. Returns false when
        /// all levels are unlocked or the world is empty.
        /// </summary>
        public bool UnlockNextLevel() {
            for (int i = 0; i < _levels.Length; ++i) {
                LevelInfo level = _levels[i];

                if (!level.IsUnlocked) {
                    level.Unlock();
                    return true;
                }
            }

            return false;
        }

        public int GetStars() {
            int stars = 0;

            for (int i = 0; i < _levels.Length; ++i) {
                LevelInfo li = _levels[i];

                stars += li.Stars;
            }

            return stars;
        }

        public int GetPoints() {
            int points = 0;

            for (int i = 0; i < _levels.Length; ++i) {
                LevelInfo li = _levels[i];

                points += li.Points;
            }

            return points;
        }

        public LevelInfo Get(int id) {
            for (int i = 0; i < _levels.Length; ++i) {
                LevelInfo li = _levels[i];

                if (li.Id == id) {
                    return li;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null for an index at or past the end.
        /// </summary>
        public LevelInfo GetAt(int index) {
            if (_levels.Length <= index) {
                return null;
            }

            return _levels[index];
        }

        /// <summary>
        /// Starts at index 1, so the first level, which has no predecessor, yields null; an unknown
        /// id also yields null.
        /// </summary>
        public LevelInfo GetBefore(int id) {
            for (int i = 1; i < _levels.Length; ++i) {
                if (_levels[i].Id == id) {
                    return _levels[i - 1];
                }
            }

            return null;
        }

        /// <summary>
        /// Stops before the last level, so the last level and unknown ids yield null.
        /// </summary>
        public LevelInfo GetAfter(int id) {
            for (int i = 0; i < _levels.Length - 1; ++i) {
                if (_levels[i].Id == id) {
                    return _levels[i + 1];
                }
            }

            return null;
        }

        /// <summary>
        /// Matches by reference, not by id.
        /// </summary>
        public bool Contains(LevelInfo li) {
            return (Array.IndexOf(_levels, li) != -1);
        }

        #endregion
    }
}

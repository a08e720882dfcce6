/*
 * Serializable level definition that joins authored, inspector-edited data with progress for each
 * player. The authored data covers world, files, game mode, tutorial and cutscene markers,
 * objectives, waves and environment. Progress is saved in Prefs, keyed by world id and the
 * inherited _id. LoadPrefsData must run before the progress properties hold saved values. Each
 * setter writes to both the field and Prefs and flags the level dirty for the backend;
 * UnmarkAsDirty clears that flag. LoadObjectives builds runtime objective copies from DataStorage,
 * which GetObjectivesFulfilled and IsQuest read and UnloadObjectives resets.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Data {
    [Serializable]
    public class LevelInfo : AData {

        #region Fields

        [Header("Description")]
        [SerializeField]
        private string _description = string.Empty;

        [SerializeField]
        private int _worldId = -1;

        [Header("Files")]
        [SerializeField]
        private int _levelId = -1;

        [SerializeField]
        private int _environmentId = -1;

        [Header("Game Mode")]
        [SerializeField]
        private GameMode _mode;

        [Header("Tutorial")]
        [SerializeField]
        private int _tutorialId = -1;

        [SerializeField]
        private int _tutorialWaveIndex = -1;

        [SerializeField]
        [Header("Cutscene")]
        private int _cutsceneId = -1;

        [SerializeField]
        private int _cutsceneWaveIndex = -1;

        [SerializeField]
        private bool _requiresEnergy = true;

        [SerializeField]
        private ObjectiveInfo[] _objectiveInfo = new ObjectiveInfo[0];

        [Header("Optional")]
        [SerializeField]
        private bool _isUnlocked;

        [SerializeField]
        [Header("Layers")]
        private WaveLayerInformation _waves = new WaveLayerInformation();

        [SerializeField]
        private WaveOption[] _waveOptions = new WaveOption[0];

        [SerializeField]
        private LayerInformation _environment = new LayerInformation();

        // Prefs data
        private bool unlocked;
        /// <summary>
        /// Progress state is not serialized because these fields are private without
        /// SerializeField. It is filled by LoadPrefsData and changed only through the setters.
        /// </summary>
        private bool _hasPlayed;
        private int _stars;
        private int _points;
        private bool _questCollected;

        // Backend
        private bool _isBackendMarkedAsDirty;

        // Objectives State
        private Objective[] _objectives = new Objective[0];

        #endregion

        #region Constructor

        public LevelInfo() { }

        public LevelInfo(int worldId) {
            _worldId = worldId;
        }

        #endregion

        #region Properties

        public string Description {
            get {
                return _description;
            }
        }

        public int WorldId {
            get {
                return _worldId;
            }
        }

        public int LevelId {
            get {
                return _levelId;
            }
        }

        public int EnvironmentId {
            get {
                return _environmentId;
            }
        }

        public int TutorialId {
            get {
                return _tutorialId;
            }
        }

        public int TutorialWaveIndex {
            get {
                return _tutorialWaveIndex;
            }
        }

        public int CutsceneId {
            get {
                return _cutsceneId;
            }
        }

        public int CutsceneWaveIndex {
            get {
                return _cutsceneWaveIndex;
            }
        }

        public GameMode Mode {
            get {
                return _mode;
            }
        }

        /// <summary>
        /// True if either the authored flag or the saved/runtime flag is set. Unlock only sets the
        /// runtime flag.
        /// </summary>
        public bool IsUnlocked {
            get {
                return _isUnlocked || unlocked;
            }
        }

        public bool RequiresEnergy {
            get {
                return _requiresEnergy;
            }
        }

        public ObjectiveInfo[] ObjectiveInfo {
            get {
                return _objectiveInfo;
            }
        }

        public WaveLayerInformation Waves {
            get {
                return _waves;
            }
        }

        public WaveOption[] WaveOptions {
            get {
                return _waveOptions;
            }
        }

        public LayerInformation Environment {
            get {
                return _environment;
            }
        }

        // Local State Data
        public bool HasPlayed {
            get {
                return _hasPlayed;
            }
        }

        public int Stars {
            get {
                return _stars;
            }
        }

        public int Points {
            get {
                return _points;
            }
        }

        public bool QuestCollected {
            get {
                return _questCollected;
            }
        }

        public bool IsBackendMarkedAsDirty {
            get {
                return _isBackendMarkedAsDirty;
            }
        }

        // Objectives State
        public Objective[] Objectives {
            get {
                return _objectives;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads saved progress for this world and level id. The authored _isUnlocked is the
        /// default for the unlocked flag, and stars and points default to 0.
        /// </summary>
        public void LoadPrefsData() {
            unlocked = Prefs.GetLevelUnlocked(_worldId, _id, _isUnlocked);
            _stars = Prefs.GetLevelStars(_worldId, _id, 0);
            _hasPlayed = Prefs.GetHasPlayed(_worldId, _id);
            _points = Prefs.GetLevelPoints(_worldId, _id, 0);
            _questCollected = Prefs.GetLevelQuest(_worldId, _id);
            _isBackendMarkedAsDirty = Prefs.GetLevelMarkedAsDirty(_worldId, _id);

            // A level saved as played but not unlocked has its played flag cleared in Prefs. The
            // in-memory _hasPlayed keeps the loaded value until the next load.
            if (_hasPlayed && !unlocked) {
                Prefs.SetHasPlayed(_worldId, _id, false);
            }
        }

        /// <summary>
        /// Looks up each ObjectiveInfo's Id in DataStorage.Objectives and clones the shared
        /// template, so per-level state stays off it. Unknown ids are skipped, so _objectives can
        /// be shorter than _objectiveInfo. Setup still receives the original index i.
        /// </summary>
        public void LoadObjectives() {
            ArrayList objectivesList = new ArrayList(_objectiveInfo.Length);
            
            for (int i = 0; i < _objectiveInfo.Length; ++i) {
                ObjectiveInfo info = _objectiveInfo[i];
                Objective _objective = DataStorage.Objectives.Get(info.Id);

                if (_objective != null) {
                    _objective = (Objective)_objective.Clone();
                    _objective.Setup(_worldId, Id, i, info);
                    objectivesList.Add(_objective);
                }
            }

            _objectives = (Objective[])objectivesList.ToArray(typeof(Objective));
        }

        /// <summary>
        /// Resets every loaded objective, forwarding sendEvents, then drops them all. Does nothing
        /// when none are loaded.
        /// </summary>
        public void UnloadObjectives(bool sendEvents = false) {
            for (int i = 0; i < _objectives.Length; ++i) {
                _objectives[i].Reset(sendEvents);
            }

            _objectives = new Objective[0];
        }

        /// <summary>
        /// Returns fulfilled objectives in _objectives order. When includeCollected is true, it
        /// also returns unfulfilled ones that are already collected.
        /// </summary>
        public Objective[] GetObjectivesFulfilled(bool includeCollected) {
            ArrayList temp = new ArrayList(_objectives.Length);

            for (int i = 0; i < _objectives.Length; ++i) {
                Objective objective = _objectives[i];

                if (objective.IsFulfilled()) {
                    temp.Add(objective);
                } else if (includeCollected) {
                    if (objective.IsCollected) {
                        temp.Add(objective);
                    }
                }
            }

            return (Objective[])temp.ToArray(typeof(Objective));
        }

        public void Unlock() {
            this.unlocked = true;
            Prefs.SetLevelUnlocked(_worldId, _id, true);
        }

        public void SetValues(int points, int stars, bool questCollected) {
            // Local data holds nothing newer when its points do not exceed the given points and
            // its stars do not exceed the given stars. Example: local 120 points and 2 stars,
            // given 150 and 3, unmarks; local 3 stars, given 2, stays dirty.
            bool unmarkAsDirty = (this._points <= points && !(this._stars > stars));

            // A quest collected locally but not in the given values also keeps the level dirty.
            if (this._questCollected && !questCollected) {
                unmarkAsDirty = false;
            }

            // Always unlocks the level. The setters below ignore lower values, so stars and points
            // never decrease here.
            Unlock();

            SetStars(stars);
            SetPoints(points);
            
            if (questCollected) {
                SetQuestCollected();
            }

            // Must come last, because each setter above marks the level dirty again.
            if (unmarkAsDirty) {
                UnmarkAsDirty();
            }
        }

        /// <summary>
        /// Rejects a lower star count and returns false; an equal count is accepted and still marks
        /// dirty. The in-memory value is clamped to 0..Configuration.MaxStars, while Prefs receives
        /// the given value. Also records the level as played.
        /// </summary>
        public bool SetStars(int stars) {
            if (stars < this._stars) {
                return false;
            }

            this._stars = Mathf.Clamp(stars, 0, DataStorage.Configuration.MaxStars);
            this._isBackendMarkedAsDirty = true;
            this._hasPlayed = true;

            Prefs.SetHasPlayed(_worldId, _id, true);
            Prefs.SetLevelStars(_worldId, _id, stars);
            Prefs.SetLevelMarkedAsDirty(_worldId, _id, true);

            return true;
        }

        /// <summary>
        /// Accepts equal or higher points only. Unlike SetStars, it neither clamps nor sets the
        /// played flag.
        /// </summary>
        public bool SetPoints(int points) {
            if (points < this._points) {
                return false;
            }

            this._points = points;
            this._isBackendMarkedAsDirty = true;

            Prefs.SetLevelPoints(_worldId, _id, points);
            Prefs.SetLevelMarkedAsDirty(_worldId, _id, true);

            return true;
        }

        /// <summary>
        /// Returns false if already collected, so the quest flag and dirty mark are written once.
        /// </summary>
        public bool SetQuestCollected() {
            if (this._questCollected) {
                return false;
            }

            this._questCollected = true;
            this._isBackendMarkedAsDirty = true;

            Prefs.SetLevelQuest(_worldId, _id, true);
            Prefs.SetLevelMarkedAsDirty(_worldId, _id, true);

            return true;
        }

        /// <summary>
        /// ID starts at zero, therefor add one to get the level number
        /// </summary>
        public int GetAbsoluteLevelNumber() {
            int levelNumber = Id + 1;

            // Adds the level counts of each world whose id is below this world's id, looked up by
            // id. Example: worlds 0 and 1 hold 10 and 12 levels, and Id 4 in world 2 gives 5 + 10
            // + 12 = 27. Missing world ids add nothing.
            for (int i = 0; i < _worldId; ++i) {
                World world = DataStorage.Worlds.Get(i);

                if (world != null) {
                    levelNumber += world.Count;
                }
            }

            return levelNumber;
        }

        /// <summary>
        /// The quest is the fourth objective. Only a level with exactly four loaded objectives has
        /// one, and it is matched with Equals.
        /// </summary>
        public bool IsQuest(Objective objective) {
            return (_objectives.Length == 4 && _objectives[3].Equals(objective));
        }

        public bool IsEqual(int worldId, int levelId) {
            return (_worldId == worldId && _id == levelId);
        }

        /// <summary>
        /// Skips the Prefs write when the level is already clean.
        /// </summary>
        public void UnmarkAsDirty() {
            if (!_isBackendMarkedAsDirty) {
                return;
            }

            _isBackendMarkedAsDirty = false;
            Prefs.SetLevelMarkedAsDirty(_worldId, _id, false);
        }

        #endregion

    }
}

/*
 * Serializable ordered list of worlds that handles lookups and navigation across world boundaries.
 * Navigation moves to the neighbouring level inside a world. Past a world's edge, it moves to the
 * last level of the previous world or the first level of the next, in array order. LoadPrefsData
 * loads saved progress for every world and level, then unlocks the step after the last unlocked
 * level if that level was played and scored. Totals and the last unlocked level come from this
 * loaded data.
 */
using UnityEngine;

namespace Data {
    [System.Serializable]
    public class WorldList {

        #region Fields

        [SerializeField]
        private World[] worlds = new World[0];

        #endregion

        #region Properties

        public int Count {
            get { return worlds.Length; }
        }

        #endregion

        #region Methods

        public void LoadPrefsData() {
            for (int i = 0; i < worlds.Length; ++i) {
                World world = worlds[i];

                world.LoadPrefsData();

                for (int j = 0; j < world.Levels.Length; ++j) {
                    world.Levels[j].LoadPrefsData();
                }
            }

            // Example: if level 3 is the last unlocked level and was played with 500 points, level
            // 4 is unlocked. If level 3 is last in its world, the next world and its first level
            // are unlocked instead.
            LevelInfo lastPlayedLevel = GetLastUnlocked();
            if (lastPlayedLevel != null && lastPlayedLevel.HasPlayed && lastPlayedLevel.Points != 0) {
                World nextWorld;
                LevelInfo nextLevel;
                if (TryGetNext(lastPlayedLevel, out nextWorld, out nextLevel)) {
                    if (!nextWorld.IsUnlocked) {
                        nextWorld.Unlock();
                    }

                    if (!nextLevel.IsUnlocked) {
                        nextLevel.Unlock();
                    }
                }
            }
        }

        public World Get(int id) {
            for (int i = 0; i < worlds.Length; ++i) {
                World world = worlds[i];

                if (world.Id == id) {
                    return world;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null for an index at or past the end.
        /// </summary>
        public World GetAt(int index) {
            if (index < worlds.Length) {
                return worlds[index];
            }

            return null;
        }

        /// <summary>
        /// Both GetBefore overloads compare by world Id starting at index 1, so the first world and
        /// unknown ids yield null.
        /// </summary>
        public World GetBefore(int worldId) {
            for (int i = 1; i < worlds.Length; ++i) {
                World world = worlds[i];

                if (world.Id == worldId) {
                    return worlds[i - 1];
                }
            }

            return null;
        }

        public World GetBefore(World world) {
            for (int i = 1; i < worlds.Length; ++i) {
                World w = worlds[i];

                if (w.Id == world.Id) {
                    return worlds[i - 1];
                }
            }

            return null;
        }

        /// <summary>
        /// Both GetAfter overloads stop before the last world, so the last world and unknown ids
        /// yield null.
        /// </summary>
        public World GetAfter(int worldId) {
            for (int i = 0; i < worlds.Length - 1; ++i) {
                World world = worlds[i];

                if (world.Id == worldId) {
                    return worlds[i + 1];
                }
            }

            return null;
        }

        public World GetAfter(World world) {
            for (int i = 0; i < worlds.Length - 1; ++i) {
                World w = worlds[i];

                if (w.Id == world.Id) {
                    return worlds[i + 1];
                }
            }

            return null;
        }

        /// <summary>
        /// Discards the found world and level and only reports whether a next level exists.
        /// </summary>
        public bool HasNext(LevelInfo li) {
            World world = Get(li.WorldId);
            World nextWorld;
            LevelInfo nextLevel;

            return TryGetNext(world, li, out nextWorld, out nextLevel);
        }

        /// <summary>
        /// Uses the id-based TryGetNext, which returns true whenever a next world exists, even one
        /// with no levels.
        /// </summary>
        public bool HasNext(int worldId, int levelId) {
            World nextWorld;
            LevelInfo nextLevel;

            return TryGetNext(worldId, levelId, out nextWorld, out nextLevel);
        }

        public bool TryGetPrevious(LevelInfo li, out World world, out LevelInfo level) {
            return TryGetPrevious(li.WorldId, li.Id, out world, out level);
        }

        /// <summary>
        /// Resolves both ids first and returns false with null outputs if either is unknown.
        /// </summary>
        public bool TryGetPrevious(int currentWorldId, int currentLevelId, out World world, out LevelInfo level) {
            level = null;
            world = null;

            World currentWorld = Get(currentWorldId);

            if (currentWorld == null) {
                return false;
            }

            LevelInfo currentLevel = currentWorld.Get(currentLevelId);

            if (currentLevel == null) {
                return false;
            }

            return TryGetPrevious(currentWorld, currentLevel, out world, out level);
        }

        /// <summary>
        /// Tries the previous level in the same world, then the last level of the previous world.
        /// An empty previous world gives false with world set and level null.
        /// </summary>
        public bool TryGetPrevious(World currentWorld, LevelInfo currentLevel, out World world, out LevelInfo level) {
            world = currentWorld;
            level = world.GetBefore(currentLevel.Id);

            if (level != null) {
                return true;
            }

            world = GetBefore(world);

            if (world != null) {
                if (world.Levels.Length != 0) {
                    level = world.Levels[world.Levels.Length - 1];
                }

                return (level != null);
            }

            return false;
        }

        public bool TryGetNext(LevelInfo li, out World world, out LevelInfo level) {
            World currentWorld = Get(li.WorldId);
            return TryGetNext(currentWorld, li, out world, out level);
        }

        /// <summary>
        /// Does not check that the level id exists: an unknown id finds no successor and moves to
        /// the next world. Returns true whenever a next world exists, even if it is empty and level
        /// stays null.
        /// </summary>
        public bool TryGetNext(int currentWorldId, int currentLevelId, out World world, out LevelInfo level) {
            world = Get(currentWorldId);
            if (world == null) {
                level = null;
                return false;
            }

            level = world.GetAfter(currentLevelId);
            if (level != null) {
                return true;
            }

            world = GetAfter(world);
            if (world != null) {
                if (world.Levels.Length != 0) {
                    level = world.Levels[0];
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// The out world stays the current world unless it has no later level. Returns true only
        /// when a level was found.
        /// </summary>
        public bool TryGetNext(World currentWorld, LevelInfo currentLevel, out World world, out LevelInfo level) {
            world = currentWorld;
            level = world.GetAfter(currentLevel.Id);

            if (level != null) {
                return true;
            }

            world = GetAfter(world);

            if (world != null) {
                if (world.Levels.Length != 0) {
                    level = world.Levels[0];
                }

                return (level != null);
            }

            return false;
        }

        /// <summary>
        /// Scans unlocked worlds in order and keeps the last unlocked level seen, so a later
        /// unlocked level wins even after locked ones. Falls back to the first level of the first
        /// world when nothing is unlocked. Returns null only when there are no worlds or the first
        /// world is empty.
        /// </summary>
        public LevelInfo GetLastUnlocked() {
            LevelInfo lastUnlocked = null;

            for (int i = 0; i < worlds.Length; ++i) {
                World world = worlds[i];

                if (!world.IsUnlocked) {
                    continue;
                }

                for (int j = 0; j < world.Levels.Length; ++j) {
                    LevelInfo level = world.Levels[j];

                    if (!level.IsUnlocked) {
                        continue;
                    }

                    lastUnlocked = level;
                }
            }

            if (lastUnlocked == null && worlds.Length != 0 && worlds[0].Levels.Length != 0) {
                lastUnlocked = worlds[0].Levels[0];
            }

            return lastUnlocked;
        }
        
        /// <summary>
        /// Sums the stars each level currently holds, as set by LoadPrefsData and the LevelInfo
        /// setters.
        /// </summary>
        public int GetStarCount() {
            int starCount = 0;

            for (int i = 0; i < worlds.Length; ++i) {
                starCount += worlds[i].GetStars();
            }

            return starCount;
        }

        /// <summary>
        /// Adds the level counts of every world.
        /// </summary>
        public int GetLevelCount() {
            int count = 0;

            for (int i = 0; i < Count; ++i) {
                count += worlds[i].Count;
            }

            return count;
        }

        #endregion

    }
}

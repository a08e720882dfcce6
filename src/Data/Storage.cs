/*
 * Loads JSON text assets from the Resources folder "Data/" and deserializes them with FFJson; the
 * resource is named after the requested type unless a filename is given. Each loader unloads the
 * text asset after deserializing it. When nothing is found it returns default(T), which is null
 * for a class.
 */
using UnityEngine;

namespace Data
{
    public static class Storage
    {
        #region Defaults

        /// <summary>
        /// Resources.Load expects paths without a file extension, which is why every loader asks
        /// GetPath for no extension.
        /// </summary>
        const string dataPath = "Data/";
        const string extension = ".txt";

        #endregion

        #region Methods

        /// <summary>
        /// Returns an deserialised object from the file at the database path.
        /// </summary>
        /// <typeparam name="T">The type of object to retrieve.</typeparam>
        /// <returns>The deserialised object.</returns>
        public static T Get<T>() where T : new()
        {
            string path = GetPath<T>(false);

            TextAsset asset = Resources.Load<TextAsset>(path);
            T value = default(T);

            if (asset != null)
            {
                value = FFJson.Json.Deserialize<T>(asset.text);
                Resources.UnloadAsset(asset);
            }

            return value;
        }

        public static T Get<T>(string filename) where T : new()
        {
            string path = GetPath<T>(filename, false);

            TextAsset asset = Resources.Load<TextAsset>(path);
            T value = default(T);

            if (asset != null)
            {
                value = FFJson.Json.Deserialize<T>(asset.text);
                Resources.UnloadAsset(asset);
            }

            return value;
        }

        /// <summary>
        /// Example: for a type named Level and id 3 the path becomes "Data/Level/Level3".
        /// </summary>
        public static T Get<T>(int id) where T : new()
        {
            string path = GetPath<T>(id, false);

            TextAsset asset = Resources.Load<TextAsset>(path);
            T value = default(T);

            if (asset != null)
            {
                value = FFJson.Json.Deserialize<T>(asset.text);
                Resources.UnloadAsset(asset);
            }

            return value;
        }

        /// <summary>
        /// LoadAll treats the path as a folder, so for a type named Level it loads every text asset
        /// under "Data/Level", in the order Resources returns them. An empty or missing folder
        /// gives an empty array.
        /// </summary>
        public static T[] GetAll<T>() where T : new()
        {
            string path = GetPath<T>(false);

            TextAsset[] assets = Resources.LoadAll<TextAsset>(path);
            T[] value = new T[assets.Length];

            for (int i = 0; i < assets.Length; i++)
            {
                value[i] = FFJson.Json.Deserialize<T>(assets[i].text);
                Resources.UnloadAsset(assets[i]);
            }

            return value;
        }

        /// <summary>
        /// Example: a type named Level gives "Data/Level", or "Data/Level.txt" when the extension
        /// is requested.
        /// </summary>
        static string GetPath<T>(bool includeExtension = false)
        {
            string filename = typeof(T).Name;
            return GetPath<T>(filename, includeExtension);
        }

        static string GetPath<T>(string filename, bool includeExtension = false)
        {
            string path = dataPath + filename;

            if (includeExtension)
            {
                path += extension;
            }

            return path;
        }

        /// <summary>
        /// Unlike the other two overloads, this one adds the extension by default; its only caller,
        /// Get(int), passes false.
        /// </summary>
        static string GetPath<T>(int id, bool includeExtension = true)
        {
            string filename = typeof(T).Name;
            filename = filename + "/" + filename + id;
            string path = dataPath + filename;

            if (includeExtension)
            {
                path += extension;
            }

            return path;
        }

        #endregion
    }
}

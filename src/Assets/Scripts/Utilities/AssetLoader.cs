using System.Collections;
using UnityEngine;
using Data;

/// <summary>
/// Asset loader/unloader helper
/// </summary>
public static class AssetLoader
{
    /// <summary>
    /// Reference to the locations
    /// </summary>
    private static Location[] locations = new Location[2] { new Location(), new Location() };

    /// <summary>
    /// Request an asset syncrone
    /// </summary>
    public static Object Get(Asset asset)
    {
        // The location enum is cast to an index into the two-entry locations array, so
        // EAssetLocation must only use the values 0 and 1. The cache is keyed by the stored path,
        // not by the resolved load path.
        Object obj = locations[(byte)asset.Location].Get(asset.Path);

        if (obj != null)
            return obj;

        // Get path
        string path = GetAssetPath(asset);
       
        // Switch the location
        if (asset.Location == EAssetLocation.resources)
            obj = Resources.Load(path);
        else
            Debug.LogWarning("Synchronous loading from StreamingAssets is now available!");

        // Add if found
        if (obj != null)
            locations[(byte)asset.Location].Add(asset.Path, obj);

        // This is null when the resource was not found or the asset is not in Resources; a null
        // result is never cached.
        return obj;
    }

    /// <summary>
    /// Get a asset async
    /// </summary>
    public static AsyncAssetRequest GetAsync(Asset asset)
    {
        Object obj = locations[(byte)asset.Location].Get(asset.Path);

        // Is the asset found within the cached items?
        if (obj != null)
            return new AsyncAssetRequest(obj);

        // Create async request
        AsyncAssetRequest request = new AsyncAssetRequest(asset);
        // An async result only enters the cache when a poll of IsDone finds the load finished and
        // successful.
        request.onAssetLoaded += OnAssetLoaded;
        return request;
    }

    /// <summary>
    /// Unload an object
    /// </summary>
    /// <param name="obj"></param>
    public static void Unload(Object obj)
    {
        for (int i = 0; i < locations.Length; i++)
        {
            // The slot index is turned back into its location. The search stops at the first
            // location that held the object.
            if (locations[i].Unload((EAssetLocation)(byte)i, obj))
                break;
        }
    }

    /// <summary>
    /// Called when an asset is async loaded
    /// </summary>
    /// <param name="asset"></param>
    /// <param name="obj"></param>
    /// <param name="success"></param>
    private static void OnAssetLoaded(Asset asset, Object obj, bool success)
    {
        if (!success)
            return;

        // Adding it to our cache
        locations[(byte)asset.Location].Add(asset.Path, obj);
    }

    /// <summary>
    /// Clear the entire asset list
    /// </summary>
    public static void Clear()
    {
        for (int i = 0; i < locations.Length; i++)
        {
            // Clear all known assets
            locations[i].Clear((EAssetLocation)(byte)i);
        }
    }

    /// <summary>
    /// Get the asset path
    /// </summary>
    /// <param name="asset"></param>
    /// <returns></returns>
    public static string GetAssetPath(Asset asset)
    {
        string path = asset.Path;

        // Switch the location
        if (asset.Location == EAssetLocation.resources)
        {
            // Resources.Load takes paths without a file extension. Only the last extension is
            // removed, e.g. "Ui/icon.png" becomes "Ui/icon".
            if (System.IO.Path.HasExtension(path))
                path = path.Remove(path.LastIndexOf('.'));
        }
        else
        {
            // Create filename and add streamingassets path
            path = Application.streamingAssetsPath + "/" + asset.Path;
        }

        return path;
    }

    /// <summary>
    /// Location structure
    /// </summary>
    private class Location
    {
        /// <summary>
        /// These are parallel lists: a path and its object share an index. Add and Unload must
        /// always change both together. Duplicate paths are allowed, and Get returns the first one.
        /// </summary>
        private ArrayList paths = new ArrayList();
        private ArrayList objects = new ArrayList();

        /// <summary>
        /// Add a new object
        /// </summary>
        /// <param name="path"></param>
        /// <param name="obj"></param>
        public void Add(string path, Object obj)
        {
            paths.Add(path);
            objects.Add(obj);
        }

        /// <summary>
        /// Get an asset
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public Object Get(string path)
        {
            // Get index IF is not in the cached items
            int index = paths.IndexOf(path);
            if (index != -1)
                return (Object)objects[index];
            return null;
        }

        /// <summary>
        /// Unload the asset
        /// </summary>
        /// <param name="obj"></param>
        public bool Unload(EAssetLocation location, Object obj)
        {
            // Only the first cached entry holding this object is removed.
            int index = objects.IndexOf(obj);
            if (index != -1)
            {
                // Remove from lists
                paths.RemoveAt(index);
                objects.RemoveAt(index);

                // Unload the item from memory when it is not included in a scene
                if (location == EAssetLocation.resources)
                {
                    // Resources.UnloadAsset does not accept GameObjects, so the local references
                    // are dropped and every unreferenced asset is released instead.
                    GameObject go = obj as GameObject;
                    if (go != null)
                    {
                        go = null;
                        obj = null;
                        Resources.UnloadUnusedAssets();
                    }
                    else
                        Resources.UnloadAsset(obj);
                }
            }

            return index != -1;
        }

        /// <summary>
        /// Clear this location
        /// </summary>
        public void Clear(EAssetLocation location)
        {
            if (location == EAssetLocation.resources)
            {
                // Unload all silently (ie the assets aren't in a scene or something like).
                for (int i = 0; i < objects.Count; i++)
                {
                    Object obj = (Object)objects[i];
                    // For Resources, only textures are unloaded on clear; other objects are left
                    // for Unity to release.
                    if (obj is Texture)
                        Resources.UnloadAsset(obj);
                }
            }
            else
            {
                // Objects from StreamingAssets were created by this loader, so they are destroyed
                // outright.
                for (int i = 0; i < objects.Count; i++)
                    Object.Destroy((Object)objects[i]);
            }

            paths.Clear();
            // TrimToSize also gives back the memory the lists had reserved.
            paths.TrimToSize();

            objects.Clear();
            objects.TrimToSize();
        }
    }
}

using UnityEngine;
using Data;

/// <summary>
/// Async asset request
/// </summary>
public class AsyncAssetRequest
{
    /// <summary>
    /// Lazy loaded object
    /// </summary>
    private Object cachedObject;

    /// <summary>
    /// Async request
    /// </summary>
    private ResourceRequest request;

    /// <summary>
    /// Resource requested
    /// </summary>
    private Object resourceObject;

    /// <summary>
    /// Wait for async request
    /// </summary>
    private WWW www;

    /// <summary>
    /// Reference
    /// </summary>
    private Asset asset;

    /// <summary>
    /// Called when an asset is loaded and ready to use
    /// </summary>
    public System.Action<Asset, Object, bool> onAssetLoaded;

    /// <summary>
    /// Is called once (for within editor when the component is heavily used)
    /// </summary>
    private bool isCalled;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="asset"></param>
    public AsyncAssetRequest(Asset asset)
    {
        // Get path
        string path = AssetLoader.GetAssetPath(asset);

        this.asset = asset;

        // Switch the location
        if (asset.Location == EAssetLocation.resources)
        {
            // LoadAsync is only used with a Pro license. Otherwise the load finishes here, and the
            // first IsDone call already reports done.
            if (Application.HasProLicense())
                request = Resources.LoadAsync(path);
            else
                resourceObject = Resources.Load(path);
        }
        else
        {
            www = new WWW(path);
        }
    }

    /// <summary>
    /// Constructor to load the item directly
    /// </summary>
    /// <param name="obj"></param>
    public AsyncAssetRequest(Object obj)
    {
        // The object is already cached, so no request, www or callback is involved.
        cachedObject = obj;
    }

    /// <summary>
    /// Is the asset request done
    /// </summary>
    /// <returns></returns>
    public bool IsDone()
    {
        // With neither a request nor a www, the object is already present, so the request counts
        // as done.
        bool done = true;

        if (request != null)
            done = request.isDone;
        else if (www != null)
            done = www.isDone;

        // isCalled makes onAssetLoaded fire at most once, even when IsDone is polled every frame.
        if (done && !isCalled)
        {
            isCalled = true;
            if (onAssetLoaded != null)
                onAssetLoaded(asset, Object, Object != null);
        }

        return done;
    }

    /// <summary>
    /// Gets the object when set
    /// </summary>
    public Object Object
    {
        get
        {
            // Are we a request?
            if (request != null)
                return request.asset;
            if (www != null)
                return null;

            // Running in free version?
            if (resourceObject)
                return resourceObject;

            return cachedObject;
        }
    }
}

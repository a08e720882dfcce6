/*
 * Narrator overlay that looks up a character by key, loads and instantiates its prefab under a
 * pivot, and shows text through the prefab's Narrator component. The button and Close dismiss it
 * only after delayInput seconds and while the form is not animating; it can also hide itself after
 * a set time. Hiding starts the narrator's reverse play, and only when that reverse completes is
 * the instance destroyed, the asset unloaded and the form hidden. Each Show unloads the previous
 * narrator first.
 */
using UnityEngine;

public class UIFormNarrator : UIForm
{
    [System.Serializable]
    public struct Character
    {
        [SerializeField]
        [Header("Asset")]
        public ENarrator key;
        [SerializeField]
        [PAAsset]
        public int assetId;
    }

    [SerializeField]
    [Header("Available Characters")]
    private Character[] characters = new Character[0];
    [SerializeField]
    [Header("Background")]
    private UIImageColorModifier backgroundModifier;
    [SerializeField]
    [Header("Pivot")]
    private RectTransform pivotTransform;

    [Header("Input")]
    [SerializeField]
    private UIButton button;
    [SerializeField]
    [Header("Time")]
    private float delayInput = 1f;
    private Character current;
    private Narrator currentNarrator;
    private GameObject loadedObject;
    private GameObject instantiatedObject;
    private bool isShowing;
    /// <summary>
    /// Uses realtimeSinceStartup, so the delays are not affected by Time.timeScale.
    /// </summary>
    private float showStartTime;
    
    private bool useAutoHide;
    private float autoHideTime;

    protected override void Awake()
    {
        base.Awake();

        backgroundModifier.Reset(false);
        button.onClicked += OnButtonClicked;
    }

    /// <summary>
    /// Auto-hide needs both delays to have passed, so it waits for the longer one. Example:
    /// delayInput 1 and autoHideTime 0.5 hide after 1 s. Hide clears isShowing, so this fires once.
    /// </summary>
    private void Update()
    {
        if (isShowing && useAutoHide && Time.realtimeSinceStartup > showStartTime + delayInput && Time.realtimeSinceStartup > showStartTime + autoHideTime)
        {
            Hide();
        }
    }

    public bool Show(ENarrator key, string text)
    {
        return Show(key, text, false, 0);
    }

    /// <summary>
    /// Returns false with nothing shown if the key has no character, the asset is missing, or the
    /// loader doesn't return a GameObject. Unload has already run by then, so any previous narrator
    /// is gone. The prefab must carry a RectTransform and a Narrator component.
    /// </summary>
    public bool Show(ENarrator key, string text, bool useAutoHideTime, float autoHideTime)
    {
        Unload();

        if (!TryGet(key, out current))
            return false;

        var asset = DataStorage.Assets.Get(current.assetId);

        if (asset == null)
            return false;

        loadedObject = AssetLoader.Get(asset) as GameObject;

        if (loadedObject == null)
            return false;

        instantiatedObject = Instantiate(loadedObject);

        var instantiatedTransform = instantiatedObject.GetComponent<RectTransform>();

        instantiatedTransform.SetParent(pivotTransform);
        instantiatedTransform.localScale = Vector3.one;
        instantiatedTransform.localPosition = Vector3.zero;

        currentNarrator = instantiatedObject.GetComponent<Narrator>();
        currentNarrator.onCompleted += OnNarratorCompleted;

        SetVisibility(true);

        currentNarrator.Show(text);
        isShowing = true;

        backgroundModifier.Reset(false);
        backgroundModifier.Go();

        // Both delays count from this moment.
        showStartTime = Time.realtimeSinceStartup;
        useAutoHide = useAutoHideTime;
        this.autoHideTime = autoHideTime;

        return true;
    }

    /// <summary>
    /// Does not unload anything; teardown waits for the reverse completion in OnNarratorCompleted.
    /// Clearing isShowing at once stops the button, Close and Update from hiding again.
    /// </summary>
    public void Hide()
    {
        backgroundModifier.Go(true);

        if (currentNarrator != null)
            currentNarrator.Hide();

        isShowing = false;
    }

    /// <summary>
    /// The first matching entry wins. On a miss, the out value is a default Character.
    /// </summary>
    public bool TryGet(ENarrator key, out Character character)
    {
        for (int i = 0; i < characters.Length; i++)
        {
            if (characters[i].key == key)
            {
                character = characters[i];
                return true;
            }
        }

        character = new Character();
        return false;
    }

    /// <summary>
    /// Releases the loaded asset, destroys the instance and detaches the completion handler. The
    /// fields are nulled, so a second call does nothing.
    /// </summary>
    void Unload()
    {
        if (loadedObject != null)
            AssetLoader.Unload(loadedObject);

        if (instantiatedObject != null)
            Destroy(instantiatedObject);

        if (currentNarrator != null)
            currentNarrator.onCompleted -= OnNarratorCompleted;

        loadedObject = null;
        instantiatedObject = null;
        currentNarrator = null;
    }

    private void OnButtonClicked(object[] objs)
    {
        if (isShowing && Time.realtimeSinceStartup > showStartTime + delayInput && !IsAnimating())
            Hide();
    }

    /// <summary>
    /// Only the reverse completion that follows Hide tears the narrator down; a forward completion
    /// is ignored.
    /// </summary>
    private void OnNarratorCompleted(bool isReverse)
    {
        if (isReverse)
        {
            Unload();
            SetVisibility(false);
        }
    }

    /// <summary>
    /// Replaces the base Close with the same gate as the button.
    /// </summary>
    public override void Close()
    {
        if (isShowing && Time.realtimeSinceStartup > showStartTime + delayInput && !IsAnimating())
            Hide();
    }
}

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Data;

public class UIFormMain : UIForm
{
	#region Unity fields
	/// <summary>
	/// Tap screen to start button reference.
	/// </summary>
	[SerializeField, Header("Button")]
	private UIButton buttonTapToStart;

	/// <summary>
	/// Developer button reference. Hidden in release builds.
	/// </summary>
	[Header("Buttons (Developer"), SerializeField]
	private UIButton devButtonUnlock;
	/// <summary>
	/// Developer button reference. Hidden in release builds.
	/// </summary>
	[SerializeField]
	private UIButton devButtonClear;
	#endregion

	#region Asset
	/// <summary>
	/// Loaded asset. This is instanced and the loaded asset persists in memory until the form is hidden.
	/// </summary>
	GameObject loadedAsset=null;

	/// <summary>
	/// Reference to start world data element. Off of this, we can are able to get UI elements such as player and layout
	/// elements.
	/// </summary>
	UIStartWorld startWorld = null;

	/// <summary>
	/// Id of start world prefab data. This is looked up and loaded in Setup.
	/// </summary>
	[PAAsset,SerializeField, Header("Asset")]
	private int assetWorldId=-1;
	#endregion

	#region Initialization
	/// <summary>
	/// Setup listeners and hide/show buttons based on debug build.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		buttonTapToStart.onClicked += OnTapToStartClicked;

		// Developer handlers are attached only in debug builds, and each handler re-checks the
		// build anyway.
		if (Debug.isDebugBuild) {
			devButtonUnlock.onClicked += OnDevButtonUnlockClicked;
			devButtonClear.onClicked += OnDevButtonClearClicked;
		} else {
			devButtonUnlock.gameObject.SetActive (false);
			devButtonClear.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Start this form.
	/// </summary>
	protected override void Start ()
	{
		base.Start ();
	}

	/// <summary>
	/// Load asset at this yield frame.
	/// 
	/// Specifically, we get the start world asset, instance it and get its component for UIStartWorld.
	/// </summary>
	public IEnumerator Setup () {
		// assetWorldId defaults to -1 and must be set for this lookup.
		Asset asset = DataStorage.Assets.Get(assetWorldId);
		loadedAsset = AssetLoader.Get(asset) as GameObject;
		GameObject instantiatedAsset = (GameObject)Instantiate (loadedAsset);
		startWorld = instantiatedAsset.GetComponent<UIStartWorld> ();								
		yield return null;
	}
	#endregion

	#region Close
	/// <summary>
	/// Closing the main form also quits the application.
	/// </summary>
	public override void Close ()
	{
		base.Close ();

		// Quit runs after the base close.
		Application.Quit ();
	}

    /// <summary>
    /// If animating, cant start game. Also, if the start world exists, its intro must have played.
    /// </summary>
    private void OnTapToStartClicked(object[] obj)
    {
		// && binds tighter than ||. Without a start world, only a running animation blocks the
		// tap.
		if (IsAnimating () || startWorld != null && !startWorld.HasIntroPlayed)
			return;

        Hide (false);

		if (startWorld != null)
			startWorld.Hide ();

		buttonTapToStart.GetComponentInChildren<Text> ().enabled = false;

		UIFormMainOverlay form = UIManager.Instance.GetForm<UIFormMainOverlay>();
		form.SetVisibility(true, false);
    }

	/// <summary>
	/// Show the startup interstitial and, once shown, switch over to the map.
	/// </summary>
	protected override void OnAnimationCompleted (bool visible)
	{
		base.OnAnimationCompleted (visible);

		// The startup interstitial is requested on every animation completion, whether showing or
		// hiding.
		if (AdsManager.Instance != null)
			AdsManager.Instance.ShowInterstitial (Data.EAdPlacement.startup, false);

		if (visible) {
			// Hiding immediately also destroys the start world through SetVisibility.
			SetVisibility (false, true);

			UIFormMainOverlay form = UIManager.Instance.GetForm<UIFormMainOverlay> ();
			form.SetVisibility (false, false);

			UIFormMap map = UIManager.Instance.GetForm<UIFormMap> ();
			map.SetVisibility (true, false);
			map.MapSetupIcons ();

			UIFormBase uiBase = UIManager.Instance.GetForm<UIFormBase> ();
			uiBase.SetVisibility (true,false);
		}
	}
	#endregion

	#region Developer Debug Builds
	private void OnDevButtonUnlockClicked(object[] objs)
    {
        if (!Debug.isDebugBuild)
            return;

		//1. For all worlds, set each and every world to unlocked.
		//2. For each level, set the level to unlocked in preferences
		//3. zero out levels points
		//4. Zero out level stars
        for (int i = 0; i < DataStorage.Worlds.Count; ++i)
        {
            World w = DataStorage.Worlds.GetAt(i);
            Prefs.SetWorldUnlocked(w.Id, true);

            for (int j = 0; j < w.Count; ++j)
            {
                LevelInfo l = w.GetAt(j);
                Prefs.SetLevelUnlocked(w.Id, l.Id, true);
                // Every level is unlocked, and its points and stars are reset to zero.
                Prefs.SetLevelPoints(w.Id, l.Id, 0);
                Prefs.SetLevelStars(w.Id, l.Id, 0);
            }
        }
        // Reloads the world data so it matches the changed prefs.
        DataStorage.Worlds.LoadPrefsData();

		//Unlock equipment too.
        for (int i = 0; i < DataStorage.Equipment.Count; ++i)
        {
            Equipment eq = DataStorage.Equipment.GetAt(i);;
            Prefs.SetEquipmentUnlocked(eq.Id, true);
        }
    }

    private void OnDevButtonClearClicked(object[] objs)
    {
        if (!Debug.isDebugBuild)
            return;

        // Wipes all saved prefs; the world data and the currency display are then reloaded from
        // the empty prefs.
        CPlayerPrefs.DeleteAll();

        DataStorage.Worlds.LoadPrefsData();

        UIFormBase form = UIManager.Instance.GetForm<UIFormBase>();
        form.SetCurrency(Prefs.GetSoftCurrency(), Prefs.GetHardCurrency(), true);
    }

    private void OnPopupErrorClosed()
    {
        UIFormMain form = UIManager.Instance.GetForm<UIFormMain>();
        form.SetVisibility(true);
    }
	#endregion

	#region Visibility
	/// <summary>
	/// Show or hide UI and destroy the start world when hidden.
	/// </summary>
	public override void SetVisibility (bool visible, bool immediately = false)
	{
		base.SetVisibility (visible, immediately);

		if (visible) {
			UIFormBase uiBase = UIManager.Instance.GetForm<UIFormBase> ();
			uiBase.EnableIAPButton (true);
			uiBase.SetVisibility (true);
		} else {
            //Limit the camera to the UI layer
            Camera.main.cullingMask = 1 << LayerMask.NameToLayer("UI");
			//Destroy/unload assets from previous level
			if (startWorld != null)
            {
				Destroy (startWorld.gameObject);
				startWorld = null;
				// The loaded asset is unloaded only together with the start world, so both are
				// released at once.
				AssetLoader.Unload(loadedAsset);
				loadedAsset = null;

                //Don't hook up referneces to destroyed assets here!
                Resources.UnloadUnusedAssets();
            }
		}
	}
	#endregion
}

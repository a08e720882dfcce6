using UnityEngine;
using System.Collections;

public class StartScene : Scene
{
	public override string Level { get { return "Start"; } }

	public override IEnumerator Prepare()
	{
		yield return StartCoroutine(base.Prepare());
		
		// Without a loading screen the coroutine ends here, which also skips the half-second wait
		// below.
		if(LoadingScreenStart.Instance == null) yield break;
		LoadingScreenStart.Instance.Show();
		
		// Wait before anything else
		yield return new WaitForSeconds(0.5f);
	}
	
	public override IEnumerator Load ()
	{
		yield return StartCoroutine(base.Load());
	}
	
	public override IEnumerator Post()
	{
		yield return StartCoroutine(base.Post());

		// Get our status for Playing the game
		int worldId, levelId;
		Prefs.GetLastPlayedLevel(out worldId, out levelId);
		// Both ids at -1 is read as no level played yet; that case later skips the main menu and
		// goes straight into world 0, level 0.
		bool isFirstPlay = worldId == -1 && levelId == -1;

		// Get our loading reference
		LoadingScreenStart loading = LoadingScreenStart.Instance;
		WebBackendFileHistory webFileHistory = WebBackendFileHistory.Instance;

		// Update our web backend file history first
		if(webFileHistory.Use)
		{
			// Not awaited: the loop below polls IsUpdatingFiles instead, so the loading bar can be
			// updated every frame.
			StartCoroutine(webFileHistory.UpdateFiles());

			// Set to 1,1 for the time being
			if(loading != null) loading.Set(LoadingScreenStart.EType.Downloading, 1, 1);

			// Wait until we show that the file history is done updating
			while(webFileHistory.IsUpdatingFiles)
			{
				// Set properly
				if(loading != null && webFileHistory.HasDownloadList)
					loading.Set(LoadingScreenStart.EType.Downloading, webFileHistory.FilesFinishedDownloading, webFileHistory.FilesToDownload);

				yield return null;
			}
		}

		// Ensure we finish the downloading bit before we move onto processing masks, loading assets, etc...
		if(webFileHistory.FilesToDownload != 0)
		{
			// Shows the final download count for a moment before the bar switches to Loading.
			if(loading != null) loading.Set(LoadingScreenStart.EType.Downloading, webFileHistory.FilesFinishedDownloading, webFileHistory.FilesToDownload);
			yield return new WaitForSeconds(0.25f);
		}

		// Afterwards, we load our asset bundles and temp files
		if(loading != null) loading.Set(LoadingScreenStart.EType.Loading, 0, 0);

		// Now, we load our data storage and localization 
		DataStorage.Load();
		Localization.Load();

		// Create our starter
		Starter starter = GameObject.FindObjectOfType<Starter>();
		// A Starter object must exist in the scene, or this call throws.
		starter.Create ();

		// Handles analytics events that were queued earlier.
		if(Analytics.Instance != null)
			Analytics.Instance.HandleMissingEvents();

		// Load our loading play UI
		AsyncOperation operation = Application.LoadLevelAsync("LoadingPlayUI");
		// Friends waits until the loaded level is no longer "Start", so its backend refresh only
		// starts once this load has run.
		while(!operation.isDone)
			yield return null;

		// Wait for a certain amount of time
		float waitTime = DataStorage.Configuration.SplashWaitTime;
		yield return new WaitForSeconds(waitTime);
		
		// Storing 0,0 here means later launches are no longer treated as a first play.
		if(isFirstPlay)
		{
			// Set
			Prefs.SetLastPlayedLevel(0, 0);
			(SceneChanger.Instance.GetScene(EScene.Game) as GameScene).Set(DataStorage.Worlds.Get(0).Get(0), true);

			// Change our scene
			SceneChanger.Instance.ChangeTo(EScene.Game, false);
		}
		else
		{
			// Change our scene
			SceneChanger.Instance.ChangeTo(EScene.Main, false);
		}
	}
}

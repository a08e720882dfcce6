using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs the whole Facebook connect: WebBackendHandler.Login (Facebook login, then backend user), then the
/// progress and achievement sync with the backend, then the login reward. The same sync runs alone through
/// GetProgress when logged in but the progress was never retrieved.
/// </summary>
public class FacebookLoginHandler : MonoSingleton<FacebookLoginHandler>
{
	#region Fields
	public Action<bool> onLoginProcessCompleted;
	public Action<bool> onAchievementsRecieved;

	private bool _isSynchronizing;
	#endregion

	#region Properties
	public bool IsLoggingIn { get; private set; }
	#endregion

	#region Unity
	protected override void Awake()
	{
		base.Awake();

		if (IsInstance(this))
			DontDestroyOnLoad(gameObject);
	}
	#endregion

	#region Public
	public void Login()
	{
		WebBackendHandler backend = MonoSingleton<WebBackendHandler>.Instance;
		if (IsLoggingIn || backend.IsLoggedIn)
			return;

		IsLoggingIn = true;
		backend.Login(OnLoginCompleted);
	}

	public void GetProgress()
	{
		if (_isSynchronizing || !MonoSingleton<WebBackendHandler>.Instance.IsLoggedIn)
			return;

		StartCoroutine(DoSynchronize(false));
	}
	#endregion

	#region Private
	private void OnLoginCompleted(bool success, string message)
	{
		if (!success)
		{
			Debug.Log("Facebook login failed: " + message);
			IsLoggingIn = false;
			if (onLoginProcessCompleted != null)
				onLoginProcessCompleted(false);
			return;
		}

		StartCoroutine(DoSynchronize(true));
	}

	private IEnumerator DoSynchronize(bool isLogin)
	{
		_isSynchronizing = true;
		WebBackendHandler backend = MonoSingleton<WebBackendHandler>.Instance;

		// Progress: take the server's, then upload what is only local.
		bool isWaiting = true;
		bool isSuccess = false;
		backend.GetLevelProgress(success => { isSuccess = success; isWaiting = false; });
		while (isWaiting)
			yield return null;

		if (isSuccess)
		{
			isWaiting = true;
			backend.SetLevelProgress(success => { isWaiting = false; });
			while (isWaiting)
				yield return null;
		}

		// Achievements: the same way round.
		isWaiting = true;
		bool isAchievementsSuccess = false;
		backend.GetAllAchievements(success => { isAchievementsSuccess = success; isWaiting = false; });
		while (isWaiting)
			yield return null;

		if (onAchievementsRecieved != null)
			onAchievementsRecieved(isAchievementsSuccess);

		if (isAchievementsSuccess)
			backend.SetAllAchievements(null);

		_isSynchronizing = false;

		if (!isLogin)
			yield break;

		IsLoggingIn = false;

		if (onLoginProcessCompleted != null)
			onLoginProcessCompleted(true);

		ShowLoginReward();
	}

	private void ShowLoginReward()
	{
		Data.Equipment reward = DataStorage.Equipment.Get(DataStorage.Configuration.LoginRewardEquipmentId);
		UIFormLoginReward form = MonoSingleton<UIManager>.Instance.GetForm<UIFormLoginReward>();
		if (reward != null && !reward.IsUnlocked && form != null)
			form.SetVisibility(true);
	}
	#endregion
}

/*
 * Interstitials and reward videos are gated so only one ad shows at a time, and none before
 * _firstOpenDelaySeconds after the first recorded launch. Both kinds wait in DoWaitAd for
 * _adDuration seconds of real time and then clear their flag. A finished reward video stores its
 * time per ad tag in Prefs and fires onRewardVideoCompleted; with a cooldown it also joins
 * _coolingDown, which Update polls to report availability once the cooldown reaches zero.
 * Interstitials are fetched on Start and again after each one closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Data;
using Heyzap;
using UnityEngine;

/// <summary>
/// Plain stand-in for the game's ads manager (its ad network cannot be had): interstitials go through the Heyzap
/// stand-in, reward videos come from Configuration.RewardVideos with their cooldown per ad tag kept in Prefs. An ad
/// shows and closes after _adDuration seconds; a reward video then reports its completion.
/// </summary>
public class AdsManager : MonoSingleton<AdsManager>
{
	#region Fields
	[Header("Heyzap")]
	[SerializeField]
	private string _publisherId = string.Empty;

	[Header("Interstitials")]
	[SerializeField]
	private float _firstOpenDelaySeconds = 300f;

	[Header("Display")]
	[SerializeField]
	private float _adDuration = 2f;

	/// <summary>
	/// In this class it is always invoked with true, together with the finished video.
	/// </summary>
	public Action<bool, RewardVideo> onRewardVideoCompleted;
	public Action<EAdPlacement, bool> onRewardVideoAvailabilityChanged;

	/// <summary>
	/// MarkShowOnLoad sets this flag, and it is cleared whenever a show-on-load interstitial is
	/// requested, allowed or not.
	/// </summary>
	private bool _showOnLoad;
	private bool _isShowingRewardVideo;
	/// <summary>
	/// This holds videos that finished with a positive cooldown; Update removes each one once its
	/// cooldown reaches zero.
	/// </summary>
	private List<RewardVideo> _coolingDown = new List<RewardVideo>();
	#endregion

	#region Properties
	public bool IsShowingInterstitial { get; private set; }
	#endregion

	#region Unity
	protected override void Awake()
	{
		base.Awake();

		// Setup stops on any object that IsInstance does not accept.
		if (!IsInstance(this))
			return;

		DontDestroyOnLoad(gameObject);

		// "AdsDelaySeconds": no interstitial during the first minutes after the very first launch.
		if (Prefs.GetFirstOpened().Ticks == new DateTime(1970, 1, 1).Ticks)
			Prefs.SetFirstOpened(DateTime.UtcNow);
	}

	private void Start()
	{
		HeyzapAds.Start(_publisherId, 0);
		HZInterstitialAd.Fetch();
	}

	private void Update()
	{
		// The loop runs backward so that RemoveAt does not skip the following entry.
		for (int i = _coolingDown.Count - 1; i >= 0; i--)
		{
			EAdPlacement placement = _coolingDown[i].Placement.placement;
			if (GetRewardVideoCooldown(placement) > 0)
				continue;

			_coolingDown.RemoveAt(i);
			if (onRewardVideoAvailabilityChanged != null)
				onRewardVideoAvailabilityChanged(placement, IsRewardVideoAvailable(placement));
		}
	}
	#endregion

	#region Interstitials
	public void MarkShowOnLoad(bool b)
	{
		_showOnLoad = b;
	}

	public bool ShouldShowInterstitial()
	{
		return _showOnLoad && IsInterstitialAllowed();
	}

	public void ShowInterstitial(EAdPlacement placement, bool isShowOnLoad)
	{
		if (isShowOnLoad)
			_showOnLoad = false;

		if (!IsInterstitialAllowed())
			return;

		StartCoroutine(DoShowInterstitial(placement));
	}

	private bool IsInterstitialAllowed()
	{
		if (IsShowingInterstitial || _isShowingRewardVideo)
			return false;

		// With the default 300 seconds, a player 120 seconds after first launch gets no
		// interstitial; a first-open time in the future also blocks it.
		if ((DateTime.UtcNow - Prefs.GetFirstOpened()).TotalSeconds < _firstOpenDelaySeconds)
			return false;

		return true;
	}

	private IEnumerator DoShowInterstitial(EAdPlacement placement)
	{
		IsShowingInterstitial = true;
		Debug.Log("Ads: interstitial <" + placement + "> shown");
		HZInterstitialAd.Show();

		yield return StartCoroutine(DoWaitAd());

		IsShowingInterstitial = false;
		Debug.Log("Ads: interstitial <" + placement + "> closed");

		HZInterstitialAd.Fetch();
	}
	#endregion

	#region Reward videos
	public RewardVideo GetRewardVideoByPlacement(EAdPlacement placement)
	{
		if (DataStorage.Configuration == null)
			return null;

		RewardVideo[] videos = DataStorage.Configuration.RewardVideos;
		for (int i = 0; i < videos.Length; i++)
		{
			if (videos[i].Placement.placement == placement)
				return videos[i];
		}
		return null;
	}

	public int GetRewardVideoCooldown(EAdPlacement placement)
	{
		RewardVideo video = GetRewardVideoByPlacement(placement);
		if (video == null)
			return 0;

		double seen = (DateTime.UtcNow - Prefs.GetLastRewardVideoTime(video.Placement.adTag)).TotalSeconds;
		// For example, with a 5-minute cooldown and 100.2 seconds elapsed, 300 - 100.2 = 199.8,
		// which rounds up to 200. Once the elapsed time exceeds the cooldown, the result stays 0.
		return Mathf.Max(0, Mathf.CeilToInt((float)(video.cooldownMinutes * 60 - seen)));
	}

	public bool IsRewardVideoAvailable(EAdPlacement placement)
	{
		return GetRewardVideoByPlacement(placement) != null
			&& !_isShowingRewardVideo
			&& !IsShowingInterstitial
			&& GetRewardVideoCooldown(placement) <= 0;
	}

	public void ShowRewardVideo(EAdPlacement placement)
	{
		if (!IsRewardVideoAvailable(placement))
			return;

		StartCoroutine(DoShowRewardVideo(GetRewardVideoByPlacement(placement)));
	}

	private IEnumerator DoShowRewardVideo(RewardVideo video)
	{
		// The flag is set before the wait, so interstitials and other reward videos are refused
		// until the wait ends.
		_isShowingRewardVideo = true;
		Debug.Log("Ads: reward video <" + video.Placement.placement + "> shown");

		yield return StartCoroutine(DoWaitAd());

		_isShowingRewardVideo = false;
		// The cooldown starts at completion time, not show time, and applies to every video
		// sharing this ad tag.
		Prefs.SetLastRewardVideoTime(video.Placement.adTag, DateTime.UtcNow);
		Debug.Log("Ads: reward video <" + video.Placement.placement + "> completed");

		if (onRewardVideoCompleted != null)
			onRewardVideoCompleted(true, video);

		// A zero cooldown leaves the video available at once and sends no availability change.
		if (video.cooldownMinutes > 0)
		{
			_coolingDown.Add(video);
			if (onRewardVideoAvailabilityChanged != null)
				onRewardVideoAvailabilityChanged(video.Placement.placement, false);
		}
	}
	#endregion

	private IEnumerator DoWaitAd()
	{
		// Real time is used, so the wait lasts _adDuration seconds even while Time.timeScale is 0.
		float end = Time.realtimeSinceStartup + _adDuration;
		while (Time.realtimeSinceStartup < end)
			yield return null;
	}
}

using UnityEngine;
using UnityEngine.UI;

// The social parts of the Main and Map scenes: the gift shop with its send and claim products, the friend picker,
// the login reward, and the friend icon prefab of the map.
public static partial class Scenes
{
	private static void RegisterSocial()
	{
		Host.RegisterPrefab("Player/SocialGiftClaim", BuildGiftClaim);
		Host.RegisterPrefab("Player/SelectableFriend", BuildSelectableFriend);
		Host.RegisterPrefab("Player/LeaderboardPlayer", BuildLeaderboardPlayer);
		Host.RegisterPrefab("Player/FriendIcon", () => Make<MapPlayerIcon>("FriendIcon").gameObject);
	}

	// The inviter first: the send product looks it up when it wakes.
	private static void BuildSocialForms(Transform root)
	{
		var inviter = Animated(Form<UIFormFriendsInviter>(root, false, true));
		Set(inviter, "selectableFriendsPrefab", Prefab<UISelectableFriend>("Player/SelectableFriend"));
		Set(inviter, "contentTransform", Make<RectTransform>("Content", inviter.transform));
		Set(inviter, "backButton", Button<UIButton>("BackButton", inviter.transform, "BTN_CLOSE"));
		Set(inviter, "sendButton", Button<UIButtonBehaviour>("SendButton", inviter.transform, null));

		var gifts = Animated(Form<UIFormShopSocialGifts>(root, false, true));
		var send = Make<UIProductSocialGiftSend>("SendGift", gifts.transform);
		Set(send, "button", send.gameObject.AddComponent<Button>());
		Set(send, "buttonText", Label("Text", send.transform, "Send gifts"));
		var timer = Make("Timer", send.transform);
		Set(send, "timeParent", timer);
		Set(send, "hoursText", Label("Hours", timer.transform, ""));
		Set(send, "minutesText", Label("Minutes", timer.transform, ""));
		Set(send, "secondsText", Label("Seconds", timer.transform, ""));
		Set(send, "buttonBehaviour", Button<UIButtonBehaviour>("SendButton", send.transform, null));
		Set(send, "sendCompleteKey", "GIFT_SENT");
		Set(gifts, "products", new UIProduct[] { send });
		Set(gifts, "_acceptGiftPrefab", Prefab<UIProductSocialGiftClaim>("Player/SocialGiftClaim"));
		Set(gifts, "contentTransform", Make<RectTransform>("Content", gifts.transform));
		Set(gifts, "backButton", Button<UIButton>("BackButton", gifts.transform, "BTN_CLOSE"));
		var wait = Make("PleaseWait", gifts.transform);
		Set(gifts, "pleaseWaitObject", wait);
		Set(gifts, "pleaseWaitText", Label("Text", wait.transform, "", "SHOP_FETCHING").GetComponent<UILocalizedText>());
		Set(gifts, "fetchingMessageKey", "SHOP_FETCHING");
		Set(gifts, "openingGiftKey", "GIFT_OPENING");
		Set(gifts, "openingFailedKey", "GIFT_OPEN_FAILED");

		var reward = Form<UIFormLoginReward>(root, false);
		Label("Label", reward.transform, "", "EQ4_NAME");
		Set(reward, "modifier", reward.gameObject.AddComponent<UIScaleModifier>());
		Set(reward, "claimButton", Button<UIButtonBehaviour>("ClaimButton", reward.transform, "LABEL_CLAIM"));
	}

	// A form that scales in and out: its OnAnimationCompleted fetches the gifts, lays out the friends.
	private static T Animated<T>(T form) where T : UIForm
	{
		var scale = form.gameObject.AddComponent<UIScaleModifier>();
		Set(scale, "_from", Vector3.zero);
		Set(scale, "_duration", 0.25f);
		Set(form, "_showModifiers", new[] { new UIForm.VModifier { modifier = scale } });
		Set(form, "_hideModifiers", new[] { new UIForm.VModifier { modifier = scale, isReverse = true } });
		return form;
	}

	// A level's leaderboard (level card, pause, results): a row per entry, filled from Leaderboard's entries; its
	// Connect button is shown while signed out.
	public static UILeaderboardContent LeaderboardContent(Transform parent, UIButtonBehaviour connect)
	{
		var content = Make<UILeaderboardContent>("Leaderboard", parent);
		Set(content, "contentTransform", Make<RectTransform>("Rows", content.transform));
		Set(content, "leaderboardPrefab", Prefab<UILeaderboardPlayer>("Player/LeaderboardPlayer"));
		var loggedIn = content.gameObject.AddComponent<UILockable>();
		Set(loggedIn, "lockedContent", connect.gameObject);
		Set(content, "loggedInLockable", loggedIn);
		return content;
	}

	// The social row of the pause form and the results page: the leaderboard, Connect and Invite.
	private static void SocialRow(Component form, string leaderboard, string connect, string invite)
	{
		var button = Button<UIButtonBehaviour>("FacebookButton", form.transform, "BTN_CONNECT");
		Set(form, connect, button);
		Set(form, leaderboard, LeaderboardContent(form.transform, button));
		Set(form, invite, Button<UIButtonBehaviour>("InviteButton", form.transform, "BTN_INVITE"));
	}

	private static GameObject BuildLeaderboardPlayer()
	{
		var row = new GameObject("LeaderboardPlayer", typeof(RectTransform)).AddComponent<UILeaderboardPlayer>();
		Set(row, "textName", Label("Name", row.transform, ""));
		Set(row, "textScore", Label("Score", row.transform, ""));
		Set(row, "ptsText", Label("Pts", row.transform, "pts"));
		return row.gameObject;
	}

	// The Google Play Games button of the achievements form: "Sign in", then "Achievements" once signed in.
	public static UIGameServicesContent GameServicesButton(Transform parent)
	{
		var go = Make("GameServices", parent);
		go.SetActive(false);
		var content = go.AddComponent<UIGameServicesContent>();
		var button = Button<UIButtonBehaviour>("Button", go.transform, null);
		Set(content, "contentInteraction", button);
		Set(content, "gameServiceText", button.transform.GetChild(0).GetComponent<Text>());
		Set(content, "authenticationErrorKey", "GS_AUTH_ERROR");
		foreach (var name in new[] { "googlePlayGamesUI", "gameCenterUI" })
			Set(content, name, Nested(typeof(UIGameServicesContent), "GameServiceUI", ("icon", Make<Image>(name, go.transform)),
				("loginText", "GS_LOGIN"), ("achievementsText", "GS_ACHIEVEMENTS")));
		go.SetActive(true);
		return content;
	}

	// A received gift: the sender's picture and name, the chest, and its Claim button.
	private static GameObject BuildGiftClaim()
	{
		var claim = new GameObject("SocialGiftClaim", typeof(RectTransform)).AddComponent<UIProductSocialGiftClaim>();
		Set(claim, "button", claim.gameObject.AddComponent<Button>());
		Set(claim, "_rtTransform", claim.transform);
		Set(claim, "receivedGiftText", Label("Text", claim.transform, ""));
		Set(claim, "buttonBehaviour", Button<UIButtonBehaviour>("ClaimButton", claim.transform, "LABEL_CLAIM"));
		Set(claim, "recievedGiftKey", "GIFT_RECEIVED");
		Set(claim, "present", Chest(claim.transform));
		Set(claim, "widthAnimationCurve", new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f)));
		Set(claim, "widthScaleDuration", 0.25f);
		return claim.gameObject;
	}

	// A friend in the picker: picture, name and the toggle that selects them (on, as the picker opens with all).
	private static GameObject BuildSelectableFriend()
	{
		var friend = new GameObject("SelectableFriend", typeof(RectTransform)).AddComponent<UISelectableFriend>();
		var toggle = Make<Toggle>("Toggle", friend.transform);
		toggle.isOn = true;
		Set(friend, "toggle", toggle);
		Set(friend, "nameText", Label("Name", friend.transform, ""));
		Set(friend, "rtTransform", friend.transform);
		return friend.gameObject;
	}
}

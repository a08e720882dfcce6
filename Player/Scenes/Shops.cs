using UnityEngine;
using UnityEngine.UI;

// The economy's parts of the scenes: the shops (energy refill and reward video, coin packs from the store, the
// character shop with weapons, outfits and rune upgrades, the buy-confirmation and please-wait forms they open), and
// in a level the rune orbs, the rune shop, the powers' prefabs and the camera shake they use.
public static partial class Scenes
{
	private static readonly string[] ProductIds = { "coins_small", "coins_large", "starter_pack", "energy_pack" };
	private static readonly string[] ProductKeys = { "IAP_COINS_SMALL", "IAP_COINS_LARGE", "IAP_STARTER", "IAP_ENERGY" };

	#region Energy and coin shops

	private static void BuildShopEnergy(Transform root)
	{
		var shop = Form<UIFormShopEnergy>(root, false, true);
		var t = shop.transform;
		Label("Title", t, "", "LABEL_OUT_OF_ENERGY");
		ShopParts(shop);

		// The refill: free while the data's free refills last and energy is 0, else the energy price in coins.
		var refill = Make<UIProductEnergy>("Refill", t);
		var r = refill.transform;
		Label("Title", r, "", "ENERGY");
		Set(refill, "valueText", Label("Value", r, ""));
		Set(refill, "softCurrencyText", Label("Price", r, ""));
		Set(refill, "freeText", Label("Free", r, "Free"));
		var full = Label("Full", r, "", "ENERGY_FULL").gameObject;
		var lockable = refill.gameObject.AddComponent<UILockable>();
		Set(lockable, "lockedContent", full);
		Set(refill, "fullLockable", lockable);
		Set(refill, "button", Button<Button>("Buy", r, "BTN_BUY"));

		// The reward video: the ad stand-in plays, then energy; the cooldown shows while it is locked.
		var video = Make<UIProductRewardVideo>("Video", t);
		var v = video.transform;
		var watch = Button<Button>("Watch", v, "VIDEO_INCENTIVE");
		Set(video, "button", watch);
		Set(video, "placement", Data.EAdPlacement.defaultPlacement);
		Set(video, "incentiveText", watch.GetComponentInChildren<Text>());
		Set(video, "incentiveKey", "VIDEO_INCENTIVE");
		var cooldown = Label("Cooldown", v, "");
		var videoLock = video.gameObject.AddComponent<UILockable>();
		Set(videoLock, "lockedContent", cooldown.gameObject);
		Set(video, "lockable", videoLock);
		Set(video, "cooldownText", cooldown);

		Set(shop, "products", new UIProduct[] { refill, video });
	}

	private static void BuildShopIAP(Transform root)
	{
		var shop = Form<UIFormShopIAP>(root, false, true);
		Label("Title", shop.transform, "", "COINS");
		ShopParts(shop);
		var list = Make<UIHorizontalScrollRect>("Products", shop.transform);
		Set(shop, "scrollRect", list);
		var products = new UIProduct[ProductIds.Length];
		for (int i = 0; i < products.Length; i++)
		{
			// Coin packs title their amount with the name; the starter pack also lists its runes, one text each.
			var product = ProductIds[i] == "energy_pack" ? Make<UIProductIAP>(ProductIds[i], list.transform)
				: ProductIds[i] == "starter_pack" ? Make<UIProductIAPStarter>(ProductIds[i], list.transform)
				: Make<UIProductIAPCoins>(ProductIds[i], list.transform);
			var p = product.transform;
			Set(product, "_productId", ProductIds[i]);
			Set(product, "titleText", Label("Title", p, ""));
			Set(product, "titleKey", ProductKeys[i]);
			Set(product, "priceText", Label("Price", p, ""));
			Set(product, "bestValueObject", Label("BestValue", p, "Best value").gameObject);
			Set(product, "bestSellerObject", Label("BestSeller", p, "Best seller").gameObject);
			Set(product, "errorMessageKey", "IAP_PURCHASE_FAILED");
			Set(product, "onlyBuyableOnce", ProductIds[i] == "starter_pack");
			Set(product, "button", Button<Button>("Buy", p, "BTN_BUY"));
			if (product is UIProductIAPStarter starter)
			{
				DataStorage.Configuration.TryGetProductAmount(ProductIds[i], out var content);
				var runes = new Text[content.consumables.Length];
				for (int r = 0; r < runes.Length; r++) runes[r] = Label("Rune" + r, p, "");
				Set(starter, "consumableTexts", runes);
			}
			products[i] = product;
		}
		Set(shop, "products", products);
		Set(shop, "productToFocus", products[2]);
	}

	// What both shops share: the close button and the message line (fetching, unavailable).
	private static void ShopParts(UIFormShop shop)
	{
		var wait = Make("Message", shop.transform);
		Set(shop, "pleaseWaitObject", wait);
		Set(shop, "pleaseWaitText", Label("Text", wait.transform, "", "SHOP_FETCHING").GetComponent<UILocalizedText>());
		Set(shop, "fetchingMessageKey", "SHOP_FETCHING");
		Set(shop, "productsUnavailableKey", "SHOP_UNAVAILABLE");
		Set(shop, "backButton", Button<UIButton>("Close", shop.transform, "BTN_CLOSE"));
	}

	private static void BuildBuyConfirmation(Transform root)
	{
		var confirm = Form<UIFormBuyConfirmation>(root, false, true);
		var t = confirm.transform;
		var price = Label("Price", t, "");
		var fitter = price.gameObject.AddComponent<UICustomFitter>();
		Set(fitter, "text", price);
		Set(confirm, "textPrice", price);
		Set(confirm, "priceFitter", fitter);
		Set(confirm, "buttonYes", Button<UIButtonBehaviour>("Yes", t, "BTN_BUY"));
		Set(confirm, "buttonClose", Button<UIButton>("Close", t, "BTN_CLOSE"));
	}

	private static void BuildPleaseWait(Transform root)
	{
		var wait = Form<UIFormPleaseWait>(root, false);
		var t = wait.transform;
		var text = Make("TextOnly", t);
		Set(wait, "contentTextOnlyObj", text);
		Set(wait, "contentTextOnly", Label("Text", text.transform, ""));
		var progress = Make("Progress", t);
		Set(wait, "contentProgressObj", progress);
		Set(wait, "contentProgressText", Label("Text", progress.transform, ""));
		Set(wait, "contentProgressImage", Make<Image>("Bar", progress.transform));
		var close = Button<UIButton>("Close", t, "BTN_CLOSE");
		Set(wait, "button", close);
		Set(wait, "buttonModifier", close.gameObject.AddComponent<UIScaleModifier>());
	}

	#endregion

	#region Character shop

	// The shopkeeper's screen: tabs, the item under Redbeard (dragged sideways to the next one), its text, price and
	// buttons. UIShopCharacterInteraction takes the drags and moves the tab's content (Redbeard, or the rune totems).
	private static void BuildCharacterShop(Transform root, UICharacter character)
	{
		var shop = Form<UIFormCharacter>(root, false, true);
		var t = shop.transform;
		Set(shop, "character", character);
		Set(shop, "tabs", new[] { Button<UIButtonTab>("WeaponsTab", t, "LABEL_WEAPONS"),
			Button<UIButtonTab>("OutfitsTab", t, "LABEL_OUTFITS"), Button<UIButtonTab>("RunesTab", t, "LABEL_RUNES") });
		Set(shop, "backButton", Button<UIButtonBehaviour>("Back", t, "BTN_CLOSE"));
		Set(shop, "itemTitle", Label("Title", t, "", "").GetComponent<UILocalizedText>());
		Set(shop, "itemDescription", Label("Description", t, "", "").GetComponent<UILocalizedText>());
		Set(shop, "itemAddition", Label("Addition", t, "", "").GetComponent<UILocalizedText>());
		Set(shop, "selectedOverlay", Label("Selected", t, "", "LABEL_SELECTED").gameObject);
		Set(shop, "maxOverlay", Label("Max", t, "", "LABEL_MAX").gameObject);
		Set(shop, "lockedOverlay", Label("Locked", t, "", "LABEL_LOCKED").gameObject);
		Set(shop, "selectButton", Button<UIButtonBehaviour>("Select", t, "BTN_SELECT"));

		var buy = Make("BuyContent", t);
		var price = Label("Price", buy.transform, "");
		var fitter = price.gameObject.AddComponent<UICustomFitter>();
		Set(fitter, "text", price);
		Set(shop, "itemSoftCurrencyObj", price.gameObject);
		Set(shop, "itemSoftCurrencyText", price);
		Set(shop, "itemSoftFitter", fitter);
		Set(shop, "buyButton", Button<UIButtonBehaviour>("Buy", buy.transform, "BTN_BUY"));
		Set(shop, "buyContent", buy);
		var facebook = Make("FacebookContent", t);
		Label("Label", facebook.transform, "", "LABEL_LOGIN_REWARD");
		Set(shop, "facebookButton", Button<UIButtonBehaviour>("Connect", facebook.transform, "BTN_CONNECT"));
		Set(shop, "facebookLoginContent", facebook);

		var list = Make<UIHorizontalScrollRect>("Items", t);
		var content = Make<HorizontalLayoutGroup>("Content", list.transform);
		Set(shop, "equipmentScrollRect", list);
		Set(shop, "equipmentContentTransform", content.transform);
		var icon = Make<UIItemRepresentation>("Icon", t);
		icon.gameObject.AddComponent<LayoutElement>().preferredWidth = 96f;
		Set(icon, "_icon", icon.gameObject.AddComponent<Image>());
		Set(icon, "_lockedObj", Make("Lock", icon.transform));
		Set(icon, "_tutorialObj", Make("New", icon.transform));
		icon.gameObject.SetActive(false);
		Set(shop, "iconPrefab", icon);
		Set(shop, "shopBanners", Make<UIShopBannerParent>("Banners", t));
		Set(shop, "background", Make<UIShopBackground>("Background", t));

		var drag = Make<UIShopCharacterInteraction>("Drag", t);
		drag.gameObject.AddComponent<Image>();
		((RectTransform)drag.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
		// The Runes tab: the selected rune's totem (runeIds: the AssetList's UI/Totems/Totem0..6, in the data's rune order),
		// loaded into this content; the totem's own entry modifier is found when it loads. Dragged in pixels.
		var runes = Make<UIRuneContent>("Runes", t);
		Set(runes, "runeIds", new[] { 80, 81, 82, 83, 84, 85, 86 });
		Set(runes, "modifiers", new UIModifier[0]);
		Set(runes, "runeParentTransform", runes.transform);
		Set(drag, "_contents", new[] { ShopContent(character.gameObject, 3f, 0.5f), ShopContent(character.gameObject, 3f, 0.5f),
			ShopContent(runes.gameObject, 300f, 10f) });
		Set(shop, "characterInteraction", drag);
	}

	// A drag moves the content sideways; that far out it changes to the next (left) or previous (right) item.
	private static UIShopContent ShopContent(GameObject go, float changePoint, float threshold)
	{
		var content = go.GetComponent<UIShopContent>() ?? go.AddComponent<UIShopContent>();
		Set(content, "leftChangePoint", new Vector2(-changePoint, 0f));
		Set(content, "rightChangePoint", new Vector2(changePoint, 0f));
		Set(content, "changeThreshold", threshold);
		return content;
	}

	// Rune i's totem (AssetList "UI/Totems/Totem<i>"): one level icon per skill level, lit up to the rune's level. It
	// grows in (its modifier), then its Animator plays the trigger UIRuneContent sets (Intro, Upgrade, UpgradeFinal).
	private static GameObject BuildTotem(int index)
	{
		var totem = Make("Totem" + index);
		totem.AddComponent<RectTransform>();
		var rune = DataStorage.Consumables.GetAt(index);
		var icons = new GameObject[rune.Descriptions.Length];
		for (int i = 0; i < icons.Length; i++) icons[i] = Make<Image>("Level" + i, totem.transform).gameObject;
		var ui = totem.AddComponent<UITotem>();
		Set(ui, "_consumableId", rune.Id);
		Set(ui, "_levelIcons", icons);
		totem.AddComponent<Animator>();
		var grow = totem.AddComponent<UIScaleModifier>();
		Set(grow, "_from", Vector3.zero);
		Set(grow, "_duration", 0.5f);
		return totem;
	}

	#endregion

	#region Runes

	// The rune orbs of the level HUD: one per rune of the data, named after it; UIFormGame shows the available ones.
	private static void BuildOrbs(UIFormGame game)
	{
		var root = Make("Orbs", game.transform);
		var background = Make<UIOrbBackground>("Background", root.transform);
		Set(game, "orbRootTransform", root.transform);
		Set(game, "orbBackground", background);
		Set(game, "defaultOrb", Orb("Orb", background.transform, -1));
		var runes = DataStorage.Consumables;
		var orbs = new UIOrb[runes.Count];
		var positions = new Vector2[runes.Count];
		for (int i = 0; i < orbs.Length; i++)
		{
			orbs[i] = Orb(runes.GetAt(i).AnalyticsName, background.transform, runes.GetAt(i).Id);
			positions[i] = new Vector2(-540f + 90f * i, -300f);
		}
		Set(game, "orbs", orbs);
		Set(game, "orbPositions", positions);
	}

	private static UIOrb Orb(string name, Transform parent, int id)
	{
		var button = Make<UIButtonBehaviour>(name, parent);
		var orb = button.gameObject.AddComponent<UIOrb>();
		Set(orb, "_consumableId", id);
		Set(orb, "button", button);
		Set(orb, "textNumber", Label("Count", button.transform, ""));
		Set(orb, "runeBase", RuneGlow(button.transform));
		button.gameObject.SetActive(false);
		return orb;
	}

	private static UIRuneBase RuneGlow(Transform parent)
	{
		var glow = Make<UIRuneBase>("Glow", parent);
		Set(glow, "_root", Make("Root", glow.transform));
		return glow;
	}

	// The rune shop a level opens on an empty orb: one button per unlocked rune, its price in coins.
	private static void BuildRuneShop(Transform root)
	{
		var shop = Form<UIFormConsumables>(root, false, true);
		var t = shop.transform;
		Label("Title", t, "", "LABEL_RUNES");
		Set(shop, "backButton", Button<UIButton>("Close", t, "BTN_CLOSE"));
		var content = Make("Content", t);
		Set(shop, "contentTransform", content.transform);
		Set(shop, "contentSizes", new[] { 200f, 400f, 600f });
		var runes = DataStorage.Consumables;
		var items = new UILockableConsumable[runes.Count];
		for (int i = 0; i < items.Length; i++)
		{
			var rune = runes.GetAt(i);
			var button = Make<Button>(rune.AnalyticsName, content.transform);
			var price = Label("Price", button.transform, "");
			Label("Title", button.transform, "", rune.Name);
			var number = Make<UIConsumableStoreNumber>("Bought", button.transform);
			Set(number, "text", Label("Text", number.transform, ""));
			Set(number, "prefix", "+");
			Set(number, "modifiers", new UIModifier[] { number.gameObject.AddComponent<UIScaleModifier>() });
			number.gameObject.SetActive(false);
			items[i] = button.gameObject.AddComponent<UILockableConsumable>();
			Set(items[i], "consumableId", rune.Id);
			Set(items[i], "textPrice", price);
			Set(items[i], "runeBase", RuneGlow(button.transform));
			Set(items[i], "textFeedback", number);
		}
		Set(shop, "items", items);
	}

	#endregion

	#region Powers

	// The rune powers' prefabs (AssetList "Powers/..."): a PowerAsset with the power objects it fires, and the trap.
	private static void RegisterPowers()
	{
		Host.RegisterPrefab("Powers/LightningStrike", () => Power<PAOLightningStrike>("LightningStrike").transform.parent.gameObject);
		Host.RegisterPrefab("Powers/IceStorm", () =>
		{
			var ice = Power<PAOIceStorm>("IceStorm");
			Set(ice, "stormParticles", Make<ParticleSystem>("Storm", ice.transform));
			return ice.transform.parent.gameObject;
		});
		Host.RegisterPrefab("Powers/DeathAxe", () =>
		{
			var axe = Power<PAODeathAxe>("DeathAxe");
			var sprite = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
			sprite.name = "DeathAxe";
			Set(axe, "weaponSprite", sprite);
			return axe.transform.parent.gameObject;
		});
		Host.RegisterPrefab("Powers/Trap", BuildTrap);
		Host.RegisterPrefab("Effects/Lightning", () => PowerEffect<Effect>("Lightning", 1f));
		Host.RegisterPrefab("Effects/DeathAxe", () => PowerEffect<Effect>("DeathAxe", 1f));
		// The ice block holds its unit until an axe breaks it ("Break") or its time is up.
		Host.RegisterPrefab("Effects/Ice", () => PowerEffect<EffectIce>("Ice", 5f, ("Break", "IceblockBreak")));
	}

	// An effect on a unit: its Spine animation on a child shown while it plays, back to the pool after its time.
	private static GameObject PowerEffect<T>(string name, float time, params (string key, string clip)[] more) where T : Effect
	{
		var root = Make(name);
		var visual = Make("Visual", root.transform);
		var data = SkeletonWith(visual, name, ("animation", time));
		var clips = new AnimationController.DynamicClip[more.Length + 1];
		clips[0] = Clip("animation", false);
		for (int i = 0; i < more.Length; i++)
		{
			data.AddAnimation(more[i].clip, 0.5f);
			clips[i + 1] = Clip(more[i].clip, false);
			clips[i + 1].key = more[i].key;
		}
		var animator = visual.AddComponent<SpineAnimationController>();
		Set(animator, "clips", clips);
		Set(animator, "initialClipName", "animation");
		if (typeof(T) == typeof(EffectIce)) root.AddComponent<BoxCollider2D>().isTrigger = true;
		var effect = root.AddComponent<T>();
		Set(effect, "effectObj", visual);
		Set(effect, "animator", animator);
		Set(effect, "time", time);
		return root;
	}

	private static T Power<T>(string name) where T : PowerAssetObject
	{
		var asset = Make<PowerAsset>(name);
		var power = Make<T>("Power", asset.transform);
		Set(asset, "objects", new PowerAssetObject[] { power });
		return power;
	}

	// A bear trap: it waits in a lane, snaps the first unit that walks over it and goes back to its pool.
	private static GameObject BuildTrap()
	{
		var trap = Make("Trap");
		SkeletonWith(trap, "Trap", ("Snap", 0.5f));
		var animator = trap.AddComponent<SpineAnimationController>();
		Set(animator, "clips", new[] { Clip("Snap", false) });
		Set(animator, "initialClipName", "Snap");
		var box = trap.AddComponent<BoxCollider2D>();
		box.isTrigger = true;
		box.size = new Vector2(1f, 1f);
		trap.AddComponent<Rigidbody2D>().isKinematic = true;
		trap.AddComponent<Trap>();
		return trap;
	}

	// Screen shakes of the powers: CameraShake on the level camera, within the bounds of a CameraController that keeps
	// the camera where the level put it (the view is the whole area, anchored in its middle).
	private static void BuildPowerParts(Camera camera)
	{
		var controller = camera.gameObject.AddComponent<CameraController>();
		float height = camera.orthographicSize * 2f, width = height * Screen.width / Screen.height;
		var bounds = new Bounds((Vector2)camera.transform.position, new Vector2(width, height));
		Set(controller, "bounds", bounds);
		Set(controller, "cameraShakeBounds", new Bounds(bounds.center, bounds.size + new Vector3(0.5f, 0.5f, 0f)));
		SetEnum(controller, "anchor", "MiddleCenter");
		SetEnum(controller, "fixedDimension", "Height");
		var shake = camera.gameObject.AddComponent<CameraShake>();
		Set(shake, "controller", controller);
		Set(shake, "curve", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f)));
	}

	private static void SetEnum(object target, string field, string value)
	{
		var f = target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		f.SetValue(target, System.Enum.Parse(f.FieldType, value));
	}

	#endregion
}

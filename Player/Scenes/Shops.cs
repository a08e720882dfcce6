using UnityEngine;
using UnityEngine.UI;

// The shops of the Main scene: energy refill and reward video, coin packs from the store, the character shop (weapons,
// outfits, rune upgrades), and the buy-confirmation and please-wait forms they open.
public static partial class Scenes
{
	public static readonly string[] ProductIds = { "coins_small", "coins_large", "starter_pack", "energy_pack" };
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
			var product = Make<UIProductIAP>(ProductIds[i], list.transform);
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
		var runes = Make("Runes", t);
		Set(drag, "_contents", new[] { ShopContent(character.gameObject), ShopContent(character.gameObject), ShopContent(runes) });
		Set(shop, "characterInteraction", drag);
	}

	// A drag moves the content sideways; 3 world units out it changes to the next (left) or previous (right) item.
	private static UIShopContent ShopContent(GameObject go)
	{
		var content = go.GetComponent<UIShopContent>() ?? go.AddComponent<UIShopContent>();
		Set(content, "leftChangePoint", new Vector2(-3f, 0f));
		Set(content, "rightChangePoint", new Vector2(3f, 0f));
		Set(content, "changeThreshold", 0.5f);
		return content;
	}

	#endregion
}

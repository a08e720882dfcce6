/*
 * A Unity shop screen for choosing, buying and equipping a character's weapons and outfits and for
 * upgrading consumables. It uses three tabs that share one horizontal scrolling strip of icons.
 * Awake builds one icon per item for each tab under the shared content transform. ShowTab then
 * switches which set is active, resizes the content, picks the starting item and refreshes the
 * preview character and the description panel. The shared index lastSelectedContent counts only
 * the current tab's viewable icons and is read by the buy, select, swipe and login handlers. The
 * unseen lists, filled in Start, choose the first item shown and drive the tab badges, and Update
 * rescales icons every frame by distance from the scroll centre.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Data;

public class UIFormCharacter : UIForm
{
	/// <summary>
	/// Each tab's array position is cast to ETab in Awake and used as a raw index by
	/// CheckForNewItems (0 for weapons, 1 for outfits) and TintTabs, so inspector order must follow
	/// the ETab order.
	/// </summary>
	[SerializeField]
	private UIButtonTab[] tabs = new UIButtonTab[3];

	[Header("Buttons")]
	[SerializeField]
	private UIButtonBehaviour backButton;
	[SerializeField]
	private UIButtonBehaviour selectButton;
	[SerializeField]
	private UIButtonBehaviour buyButton;
	[SerializeField]
	private UIButtonBehaviour facebookButton;

	[Header("Buy contents")]
	[SerializeField]
	private GameObject buyContent;
	[SerializeField]
	private GameObject facebookLoginContent;

	[Header("Overlays")]
	[SerializeField]
	private GameObject selectedOverlay;
	[SerializeField]
	private GameObject maxOverlay;
	[SerializeField]
	private GameObject lockedOverlay;
	
	[Header("Character")]
	[SerializeField]
	private UICharacter character;
	[SerializeField]
	private UIShopCharacterInteraction characterInteraction;

	[SerializeField]
	private UIShopBackground background;

	[Header("Prefab")]
	[SerializeField]
	private UIItemRepresentation iconPrefab;

	[Header("Description")]
	[SerializeField]
	private UILocalizedText itemTitle;
	[SerializeField]
	private UILocalizedText itemDescription;
	[SerializeField]
	private UILocalizedText itemAddition;
	
	[Header("Currency")]
	[SerializeField]
	private GameObject itemSoftCurrencyObj;
	[SerializeField]
	private Text itemSoftCurrencyText;
	[SerializeField]
	private UICustomFitter itemSoftFitter;

	[Header("List")]
	[SerializeField]
	private UIHorizontalScrollRect equipmentScrollRect;
	[SerializeField]
	private RectTransform equipmentContentTransform;
	/// <summary>
	/// UpdateIcons lerps from this scale at the scroll centre toward equipmentMinimumScale; with
	/// both defaults at 1.35, every icon gets the same scale until the inspector values differ.
	/// </summary>
	[SerializeField]
	private float equipmentMaximumScale = 1.35f;
	[SerializeField]
	private float equipmentMinimumScale = 1.35f;
	/// <summary>
	/// Distance in content-local x over which the scale moves from maximum to minimum; Mathf.Lerp
	/// clamps t, so icons farther than this stay at the minimum.
	/// </summary>
	[SerializeField]
	private float sizeSpread = 30f;

	[Header("Banners")]
	[SerializeField]
	private UIShopBannerParent shopBanners = null;

	[Header("Audio")]
	[SerializeField]
	private EAudioClip buySound;
	[SerializeField]
	private EAudioClip selectAxeSound;
	[SerializeField]
	private EAudioClip newAxeBoughtSound;
	[SerializeField]
	private EAudioClip selectOutfitSound;

	/// <summary>
	/// Raised with the consumable's id after OnBuyConsumable has raised its level and charged its
	/// price.
	/// </summary>
	public System.Action<int> onConsumableUpgraded;
	/// <summary>
	/// Raised at the end of ShowTab, once icons, preview and description match the new tab.
	/// </summary>
	public System.Action<ETab> onTabChanged;
	/// <summary>
	/// Raised by CheckForNewItems when unseen equipment exists, and also on the first visit after
	/// everything has been marked seen.
	/// </summary>
	public System.Action onFoundNewItems;
	

	/// <summary>
	/// These start empty and are assigned only in Awake, so later code indexes the same icon
	/// objects for the life of the form.
	/// </summary>
	private UIItemRepresentation[] weaponIcons = new UIItemRepresentation[0];
	private UIItemRepresentation[] outfitIcons = new UIItemRepresentation[0];
	private UIItemRepresentation[] consumableIcons = new UIItemRepresentation[0];
	/// <summary>
	/// Starts at the enum's default value; ShowTab returns early when asked for this same tab
	/// unless forced, which is why SetVisibility forces it.
	/// </summary>
	private ETab currentTab;

	/// <summary>
	/// Index into GetViewableIcons(currentTab), not into the full icon array, so hidden equipment
	/// is skipped when counting positions.
	/// </summary>
	private int lastSelectedContent = 0;

	/// <summary>
	/// Unseen Equipment entries in catalogue order; the first entry decides which item a tab opens
	/// on, and entries are removed once the character has finished loading that item.
	/// </summary>
	private ArrayList newWeapons = new ArrayList();
	private ArrayList newOutfits = new ArrayList();
	/// <summary>
	/// Set in CheckForNewItems and cleared by RemoveFromNewEquipment when the matching list
	/// empties; SetVisibility reads them to choose the opening tab.
	/// </summary>
	private bool hasNewWeapons = false;
	private bool hasNewOutfits = false;

	public UICharacter Character
	{
		get { return character; }
	}

	protected override void Awake()
	{
		base.Awake();

		// Icons must exist before the handlers and UpdateIcons below can touch them.
		weaponIcons = CreateIcons(EEquipmentType.Weapon);
		outfitIcons = CreateIcons(EEquipmentType.Outfit);
		consumableIcons = CreateConsumables();

		backButton.onClicked += OnBackButtonClicked;
		selectButton.onClicked += OnSelectButtonClicked;
		buyButton.onClicked += OnBuyButtonClicked;
		characterInteraction.onChangeItem += OnChangeItem;

		// Each tab stores its own index as an ETab parameter, which OnTabButtonClicked reads back
		// as objs[0].
		for (int i = 0; i < tabs.Length; i++)
		{
			UIButtonTab tab = tabs[i];
			tab.SetParameters(new object[] { (ETab)i });
			tab.onClicked += OnTabButtonClicked;
		}

		// Gives the default tab's icons a scale before the first frame is drawn.
		UpdateIcons();
	}

	protected override void Start()
	{
		base.Start();

		// Login listeners and the Facebook button handler are wired only when the player starts
		// out logged out.
		if (!MonoSingleton<WebBackendHandler>.Instance.IsLoggedIn)
		{
			MonoSingleton<WebBackendHandler>.Instance.onLoggedInChanged += OnLoggedInChanged;

			FacebookLoginHandler facebook = MonoSingleton<FacebookLoginHandler>.Instance;
			if (facebook != null)
			{
				facebook.onLoginProcessCompleted += OnLoginProcessCompleted;
			}

			facebookButton.onClicked += OnFacebookButtonClicked;
		}
		// Runs once per form instance, after Awake has built the icons.
		CheckForNewItems();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Drops the login-completion subscription made in Start if the handler instance still
		// exists.
		FacebookLoginHandler facebook = MonoSingleton<FacebookLoginHandler>.Instance;
		if (facebook != null)
		{
			facebook.onLoginProcessCompleted -= OnLoginProcessCompleted;
		}
	}

	private void OnEnable()
	{
		// Awake runs before OnEnable, so consumableIcons is filled here; tutorial flags are
		// recomputed each time the form is enabled because progress can change while it is hidden.
		RefreshConsumables();
	}

	private void Update()
	{
		// Rescales icons every frame so their size follows the live scroll position.
		UpdateIcons();
	}

	#region Equipments

	/// <summary>
	/// Collects unseen equipment into newWeapons and newOutfits and badges the matching tab. On the
	/// first visit (pref false), every item is marked seen instead, so nothing counts as new. For
	/// example, two unseen weapons and no unseen outfits set hasNewWeapons, fill newWeapons with
	/// both and badge tabs[0] only.
	/// </summary>
	private void CheckForNewItems()
	{
		if (!Prefs.GetHasShownShopCharacter())
		{
			MarkAllEquipmentAsSeen();

			if (onFoundNewItems != null)
			{
				onFoundNewItems();
			}
			return;
		}

		Equipment[] weaponEquipments = DataStorage.Equipment.GetArray(EEquipmentType.Weapon);
		Equipment[] outfitEquipments = DataStorage.Equipment.GetArray(EEquipmentType.Outfit);

		for (int i = 0; i < weaponEquipments.Length; i++)
		{
			Equipment equipment = weaponEquipments[i];

			if (!Prefs.GetHasSeenEquipment(equipment.Id))
			{
				hasNewWeapons = true;
				newWeapons.Add(equipment);
			}
		}

		for (int i = 0; i < outfitEquipments.Length; i++)
		{
			Equipment outfits = outfitEquipments[i];

			if (!Prefs.GetHasSeenEquipment(outfits.Id))
			{
				hasNewOutfits = true;
				newOutfits.Add(outfits);
			}
		}

		if (hasNewWeapons)
		{
			tabs[0].ShowNotification();
		}
		if (hasNewOutfits)
		{
			tabs[1].ShowNotification();
		}

		if (hasNewWeapons || hasNewOutfits)
		{
			if (onFoundNewItems != null)
			{
				onFoundNewItems();
			}
		}
	}

	private void MarkAllEquipmentAsSeen()
	{
		Equipment[] weaponEquipments = DataStorage.Equipment.GetArray(EEquipmentType.Weapon);
		Equipment[] outfitEquipments = DataStorage.Equipment.GetArray(EEquipmentType.Outfit);

		for (int i = 0; i < weaponEquipments.Length; i++)
		{
			Equipment equipment = weaponEquipments[i];
			Prefs.SetHasSeenEquipment(equipment.Id, true);
		}

		for (int i = 0; i < outfitEquipments.Length; i++)
		{
			Equipment equipment = outfitEquipments[i];
			Prefs.SetHasSeenEquipment(equipment.Id, true);
		}
	}

	/// <summary>
	/// Searches only the list for currentTab, removing the first entry with that id; an id not in
	/// that list leaves it unchanged. On the consumable tab it does nothing. When the list empties,
	/// the badge is hidden and the flag cleared.
	/// </summary>
	private void RemoveFromNewEquipment(int idToRemove)
	{
		switch (currentTab)
		{
			case ETab.Weapon:
				{
					for (int i = 0; i < newWeapons.Count; i++)
					{
						Equipment equipment = (Equipment)newWeapons[i];

						if (equipment.Id == idToRemove)
						{
							newWeapons.RemoveAt(i);
							break;
						}
					}

					if (newWeapons.Count == 0)
					{
						tabs[(int)currentTab].HideNotification();
						hasNewWeapons = false;
					}
				}
				break;

			case ETab.Outfit:
				{
					for (int i = 0; i < newOutfits.Count; i++)
					{
						Equipment equipment = (Equipment)newOutfits[i];

						if (equipment.Id == idToRemove)
						{
							newOutfits.RemoveAt(i);
							break;
						}
					}

					if (newOutfits.Count == 0)
					{
						tabs[(int)currentTab].HideNotification();
						hasNewOutfits = false;
					}
				}
				break;
		}
	}
	#endregion

	#region Visibility
	/// <summary>
	/// Rebuilds the strip for a tab and chooses its starting item. The order matters: old icons are
	/// hidden before currentTab changes, the content is sized from the viewable count, and only
	/// then are the index, scroll, preview and description set.
	/// </summary>
	public void ShowTab(ETab type, bool isForced = false)
	{
		if (type == currentTab && !isForced)
		{
			return;
		}

		for (int i = 0; i < tabs.Length; i++)
		{
			UIButtonTab tab = tabs[i];

			// The active tab's button is made non-interactable and hidden; the other buttons are
			// shown.
			tab.interactable = type == (ETab)i ? false : true;
			if (tab.interactable)
			{
				tab.Show(isForced);
			}
			else
			{
				tab.Hide(isForced);
			}
		}

		// currentTab still holds the previous tab here, so this hides the old set.
		UIItemRepresentation[] currentIcons = GetIcons(currentTab);
		UIItemRepresentation[] targetIcons = GetIcons(type);

		for (int i = 0; i < currentIcons.Length; i++)
		{
			UIItemRepresentation icon = currentIcons[i];
			icon.gameObject.SetActive(false);
		}

		for (int i = 0; i < targetIcons.Length; i++)
		{
			UIItemRepresentation icon = targetIcons[i];
			// Non-viewable equipment stays inactive but keeps its slot in the array.
			icon.gameObject.SetActive(IsItemViewable(type, icon.Id));

			// Consumables have no equipment record, so the lock lookup below is skipped for them.
			if (type == ETab.Consumable)
			{
				continue;
			}
			icon.SetLock(!DataStorage.Equipment.Get(icon.Id).IsUnlocked);
		}

		RectTransform scrollRect = equipmentScrollRect.GetComponent<RectTransform>();
		HorizontalLayoutGroup horizontalLayout = equipmentContentTransform.GetComponent<HorizontalLayoutGroup>();
		Vector2 contentSize = equipmentContentTransform.sizeDelta;
		contentSize.x = scrollRect.sizeDelta.x;

		// Width is the viewport plus (viewable count − 1) × (prefab preferred width + spacing).
		// For example, an 800 viewport, 5 viewable icons, width 200 and spacing 20 give 800 + 4 ×
		// 220 = 1680. The scrollable extra then equals the gap between the first and last icon
		// centres, which SetIconBar's index/(count−1) mapping depends on.
		if (targetIcons.Length != 0)
		{
			int space = ItemViewableCount(type) - 1;

			LayoutElement layout = iconPrefab.GetComponent<LayoutElement>();
			contentSize.x += space * layout.preferredWidth;
			contentSize.x += space * horizontalLayout.spacing;
		}

		equipmentContentTransform.sizeDelta = contentSize;

		currentTab = type;

		if (currentTab == ETab.Weapon)
		{
			// Starts from the saved slot-0 weapon, but the first unseen weapon wins if any exist;
			// GetViewableItemIndex applies the same override.
			int selectedId = Prefs.GetPlayerEquipment(0, EEquipmentType.Weapon);

			if (newWeapons.Count > 0)
			{
				Equipment firstToShow = (Equipment)newWeapons[0];
				selectedId = firstToShow.Id;
			}

			lastSelectedContent = GetViewableItemIndex(EEquipmentType.Weapon, selectedId);
			// The count passed is every weapon from GetArray, not just the viewable ones.
			characterInteraction.SetContent(currentTab, lastSelectedContent, DataStorage.Equipment.GetArray(EEquipmentType.Weapon).Length);
		}
		else if (type == ETab.Outfit)
		{
			int selectedId = Prefs.GetPlayerEquipment(0, EEquipmentType.Outfit);

			if (newOutfits.Count > 0)
			{
				Equipment firstToShow = (Equipment)newOutfits[0];
				selectedId = firstToShow.Id;
			}

			lastSelectedContent = GetViewableItemIndex(EEquipmentType.Outfit, selectedId);
			characterInteraction.SetContent(currentTab, lastSelectedContent, DataStorage.Equipment.GetArray(EEquipmentType.Outfit).Length);
		}
		else
		{
			// The consumable tab always opens on its first icon.
			lastSelectedContent = 0;
			characterInteraction.SetContent(currentTab, lastSelectedContent, DataStorage.Consumables.GetAvailable().Length);
		}

		// Keeps the index non-negative before it indexes the viewable icons below.
		if (lastSelectedContent == -1)
		{
			lastSelectedContent = 0;
		}

		// Snaps the scroll straight to the chosen index instead of animating there.
		SetIconBar(true);

		if (currentTab != ETab.Consumable)
		{
			SetEquipment();
		}

		// Requires at least one viewable icon in the tab.
		UIItemRepresentation item = GetViewableIcons(currentTab)[lastSelectedContent];
		SetItemDescription(item);
		TintTabs((int)currentTab);

		if (onTabChanged != null)
		{
			onTabChanged(currentTab);
		}
	}

	/// <summary>
	/// Maps an equipment id to its position among viewable icons, counting viewable icons before
	/// the match. With A (viewable), B (hidden) and C (viewable), asking for C returns 1, which is
	/// C's index in GetViewableIcons. If the id is not found, it returns 0. The first unseen item
	/// of that type overrides the requested id.
	/// </summary>
	private int GetViewableItemIndex(EEquipmentType type, int equipmentId)
	{
		ETab tab = type == EEquipmentType.Weapon ? ETab.Weapon : ETab.Outfit;

		UIItemRepresentation[] icons = GetViewableIcons(tab);

		int newIdToSelect = -1;

		if (type == EEquipmentType.Weapon)
		{
			if (newWeapons.Count > 0)
			{
				Equipment firstToShow = (Equipment)newWeapons[0];
				newIdToSelect = firstToShow.Id;
			}
		}

		if (type == EEquipmentType.Outfit)
		{
			if (newOutfits.Count > 0)
			{
				Equipment firstToShow = (Equipment)newOutfits[0];
				newIdToSelect = firstToShow.Id;
			}
		}

		if (newIdToSelect != -1)
		{
			equipmentId = newIdToSelect;
		}

		for (int i = 0, viewableIndex = 0; i < icons.Length; i++)
		{
			UIItemRepresentation icon = icons[i];

			if (icon.Id == equipmentId)
			{
				return viewableIndex;
			}

			if (IsItemViewable(tab, icon.Id))
			{
				viewableIndex++;
			}
		}
		return 0;
	}




	/// <summary>
	/// Equips the icon at lastSelectedContent on the preview character with a final argument of
	/// true, whereas the browsing previews pass false. It then refreshes the description and plays
	/// the equip animation and sound.
	/// </summary>
	private void SelectEquipment(bool justBought)
	{
		UIItemRepresentation[] icons = GetViewableIcons(currentTab);

		if (currentTab == ETab.Weapon)
		{
			character.SetWeapon(icons[lastSelectedContent].Id, true);
		}
		else
		{
			character.SetOutfit(icons[lastSelectedContent].Id, false, true);
		}

		UIItemRepresentation item = icons[lastSelectedContent];
		SetItemDescription(item);

		if (currentTab == ETab.Outfit)
		{
			character.PlayEquippedOutfit();

			if (UIAudioController.Instance != null)
			{
				UIAudioController.Instance.PlaySfx(selectOutfitSound);
			}
		}
		else if (currentTab == ETab.Weapon)
		{
			character.PlayEquippedAxe();

			if (UIAudioController.Instance != null)
			{
				// A fresh purchase plays its own sound instead of the plain select sound.
				UIAudioController.Instance.PlaySfx(justBought ? newAxeBoughtSound : selectAxeSound);
			}
		}
	}

	/// <summary>
	/// An equipment item counts as selected only when its id equals the saved slot-0 equipment of
	/// that type; playerId −1 never matches.
	/// </summary>
	private void SetItemDescription(UIItemRepresentation item)
	{
		if (currentTab == ETab.Consumable)
		{
			Consumable c = DataStorage.Consumables.Get(item.Id);
			SetConsumableDescription(c);
		}
		else
		{
			int playerId = -1;
			if (currentTab == ETab.Weapon)
			{
				playerId = Prefs.GetPlayerEquipment(0, EEquipmentType.Weapon);
			}
			else if (currentTab == ETab.Outfit)
			{
				playerId = Prefs.GetPlayerEquipment(0, EEquipmentType.Outfit);
			}

			bool isSelectedItem = playerId != -1 && playerId == item.Id;
			Equipment e = DataStorage.Equipment.Get(item.Id);
			SetEquipmentDescription(e, isSelectedItem);
		}
	}

	/// <summary>
	/// Shows the entry for the next level. With 4 descriptions (maxLevel 3), skill level 1 shows
	/// entry 2 with a buy button; skill level 3 shows entry 3, hides buy and shows the max overlay.
	/// </summary>
	private void SetConsumableDescription(Consumable c)
	{
		UIItemRepresentation[] icons = GetViewableIcons(currentTab);
		UIItemRepresentation iconRepresentation = icons[lastSelectedContent];
		int skillLevel = c.GetSkillLevel();
		int maxLevel = c.Descriptions.Length - 1;
		int nextSkillLevel = skillLevel < c.Descriptions.Length - 1 ? 1 : 0;

		string title;
		string description;
		Data.Price price;

		title = c.Descriptions[skillLevel + nextSkillLevel].Title;
		description = c.Descriptions[skillLevel + nextSkillLevel].Description;
		price = c.Descriptions[skillLevel + nextSkillLevel].Price;

		// The price stays hidden at max level or while the icon is locked.
		bool isBuyable = skillLevel < maxLevel && !iconRepresentation.IsLocked;

		itemSoftCurrencyText.text = string.Format("Price: " + price.Soft.ToString("#,##0"));
		itemSoftFitter.Set();

		// overlay
		lockedOverlay.SetActive(iconRepresentation.IsLocked);

		buyButton.gameObject.SetActive(skillLevel < maxLevel);
		maxOverlay.SetActive(skillLevel >= maxLevel);
		selectButton.gameObject.SetActive(false);
		selectedOverlay.SetActive(false);

		SetDescription(c.Id, title, description, string.Empty, price, isBuyable);
	}

	/// <summary>
	/// There are three states: owned and equipped shows the selected overlay with no button; owned
	/// but not equipped shows Select; not owned shows Buy with its price.
	/// </summary>
	private void SetEquipmentDescription(Equipment e, bool isSelected)
	{
		maxOverlay.SetActive(false);
		lockedOverlay.SetActive(false);

		if (e.IsUnlocked)
		{
			if (isSelected)
			{
				selectedOverlay.SetActive(true);
				selectButton.gameObject.SetActive(false);
				buyButton.gameObject.SetActive(false);
			}
			else
			{
				selectedOverlay.SetActive(false);
				selectButton.gameObject.SetActive(true);
				buyButton.gameObject.SetActive(false);
			}
		}
		else
		{
			selectedOverlay.SetActive(false);
			selectButton.gameObject.SetActive(false);
			buyButton.gameObject.SetActive(true);
		}

		SetDescription(e.Id, e.Name, e.Description, e.Additional, e.Price, !e.IsUnlocked);
	}

	/// <summary>
	/// While logged out, the configured login-reward item swaps the buy area for the Facebook login
	/// area. Prices use the "#,##0" group format with the current culture, so 12500 becomes 12,500
	/// with a comma separator and 0 stays 0.
	/// </summary>
	private void SetDescription(int id, string name, string description, string additional, Data.Price price, bool showPrice)
	{
		int facebookLoginEquipmentId = DataStorage.Configuration.LoginRewardEquipmentId;
		bool isFacebookReward = !MonoSingleton<WebBackendHandler>.Instance.IsLoggedIn
			&& id == facebookLoginEquipmentId;

		buyContent.SetActive(!isFacebookReward);
		facebookLoginContent.SetActive(isFacebookReward);

		itemTitle.Set(name, name);
		itemDescription.Set(description, description);
		itemAddition.Set(additional, additional);

		itemSoftCurrencyObj.SetActive(showPrice);
		itemSoftCurrencyText.text = string.Format(price.Soft.ToString("#,##0"));
		itemSoftFitter.Set();
	}
	#endregion

	#region Icons
	/// <summary>
	/// Finds the scroll centre in content-local x and scales each icon by its distance from it. For
	/// example, a content width of 1680 and a viewport of 800 give west −440 and east 440; position
	/// 0.5 gives a centre of 0. Clamping keeps overscroll from pushing the centre past either end.
	/// </summary>
	private void UpdateIcons()
	{
		RectTransform scrollRect = equipmentScrollRect.GetComponent<RectTransform>();
		float position = Mathf.Clamp01(equipmentScrollRect.horizontalNormalizedPosition);
		float west = -(equipmentContentTransform.sizeDelta.x - scrollRect.sizeDelta.x) * 0.5f;  
		float east = -west;
		float center = Mathf.Lerp(west, east, position);

		UIItemRepresentation[] icons = GetIcons(currentTab);

		foreach (UIItemRepresentation icon in icons)
		{
			RectTransform rectTransform = icon.GetComponent<RectTransform>();
			float distance = Mathf.Abs(rectTransform.localPosition.x - center);
			float weight = Mathf.Lerp(equipmentMaximumScale, equipmentMinimumScale, distance / sizeSpread);
			rectTransform.localScale = new Vector3(weight, weight, weight);
		}
	}

	/// <summary>
	/// Builds one inactive icon per item from GetArray(type, false) in ShopSortingOrder order,
	/// which becomes the strip order. Array.Sort is not stable, so items with equal sorting values
	/// may appear in either order.
	/// </summary>
	private UIItemRepresentation[] CreateIcons(EEquipmentType type)
	{

		Equipment[] equipments = DataStorage.Equipment.GetArray(type, false);

		Array.Sort(equipments, (Equipment e0, Equipment e1) =>
		{
			return e0.ShopSortingOrder.CompareTo(e1.ShopSortingOrder);
		});

		UIItemRepresentation[] result = new UIItemRepresentation[equipments.Length];

		for (int i = 0; i < equipments.Length; i++)
		{
			Equipment equipment = equipments[i];

			GameObject iconObject = Instantiate<GameObject>(iconPrefab.gameObject);
			RectTransform rectTransform = iconObject.GetComponent<RectTransform>();
			rectTransform.SetParent(equipmentContentTransform);
			// SetParent keeps world position by default, which can change the local scale, so it
			// is reset here.
			rectTransform.localScale = Vector3.one;

			UIItemRepresentation icon = iconObject.GetComponent<UIItemRepresentation>();
			icon.Setup(equipment.Id, type, equipment.IsUnlocked);
			icon.gameObject.SetActive(false);

			result[i] = icon;
		}

		return result;
	}

	/// <summary>
	/// Builds consumable icons in GetAvailable order with a tutorial flag. The flag stays true
	/// unless the item is unlocked and either progress is past its unlock level or its tutorial was
	/// seen. For example, unlocked at world 2 level 5 with last unlocked world 2 level 6 gives
	/// false; at world 2 level 5 it stays true unless seen. With no unlocked level, it stays true.
	/// </summary>
	private UIItemRepresentation[] CreateConsumables()
	{
		Consumable[] consumables = DataStorage.Consumables.GetAvailable();
		UIItemRepresentation[] result = new UIItemRepresentation[consumables.Length];

		for (int i = 0; i < consumables.Length; i++)
		{
			Consumable consumable = consumables[i];

			GameObject iconObject = Instantiate<GameObject>(iconPrefab.gameObject);
			RectTransform rectTransform = iconObject.GetComponent<RectTransform>();
			rectTransform.SetParent(equipmentContentTransform);
			rectTransform.localScale = Vector3.one;

			UIItemRepresentation icon = iconObject.GetComponent<UIItemRepresentation>();

			bool showTutorial = true;

			if (consumable.IsUnlocked())
			{
				LevelInfo lastUnlocked = DataStorage.Worlds.GetLastUnlocked();

				if (lastUnlocked != null)
				{
					if (lastUnlocked.WorldId > consumable.UnlockedAtWorldId)
					{
						showTutorial = false;
					}
					if (lastUnlocked.WorldId == consumable.UnlockedAtWorldId
						&& lastUnlocked.Id > consumable.UnlockedAtLevelId)
					{
						showTutorial = false;
					}
					if (Prefs.GetHasSeenPowerTutorial(consumable.Id))
					{
						showTutorial = false;
					}
				}
			}

			icon.Setup(consumable.Id, showTutorial);
			icon.gameObject.SetActive(false);

			result[i] = icon;
		}

		return result;
	}

	/// <summary>
	/// Reapplies the same tutorial rule to existing icons by position, so GetAvailable must return
	/// the same items in the same order as in Awake, or the icon indexing breaks.
	/// </summary>
	private void RefreshConsumables()
	{
		Consumable[] consumables = DataStorage.Consumables.GetAvailable();

		for (int i = 0; i < consumables.Length; i++)
		{
			Consumable consumable = consumables[i];
			UIItemRepresentation icon = consumableIcons[i];

			bool showTutorial = true;

			if (consumable.IsUnlocked())
			{
				LevelInfo lastUnlocked = DataStorage.Worlds.GetLastUnlocked();

				if (lastUnlocked != null)
				{
					if (lastUnlocked.WorldId > consumable.UnlockedAtWorldId)
					{
						showTutorial = false;
					}
					if (lastUnlocked.WorldId == consumable.UnlockedAtWorldId
						&& lastUnlocked.Id > consumable.UnlockedAtLevelId)
					{
						showTutorial = false;
					}
					if (Prefs.GetHasSeenPowerTutorial(consumable.Id))
					{
						showTutorial = false;
					}
				}
			}

			icon.Setup(consumable.Id, showTutorial);
		}
	}

	/// <summary>
	/// Any tab other than Weapon or Outfit maps to the consumable icons.
	/// </summary>
	private UIItemRepresentation[] GetIcons(ETab tab)
	{
		switch (tab)
		{
			case ETab.Weapon:
				return weaponIcons;
			case ETab.Outfit:
				return outfitIcons;
			default:
				return consumableIcons;
		}
	}

	/// <summary>
	/// Builds a new filtered array on each call; lastSelectedContent always indexes this filtered
	/// list, never the raw one.
	/// </summary>
	private UIItemRepresentation[] GetViewableIcons(ETab tab)
	{
		UIItemRepresentation[] icons = GetIcons(tab);
		ArrayList list = new ArrayList(icons.Length);

		for (int i = 0; i < icons.Length; i++)
		{
			UIItemRepresentation icon = icons[i];

			if (IsItemViewable(tab, icon.Id))
			{
				list.Add(icon);
			}
		}

		return (UIItemRepresentation[])list.ToArray(typeof(UIItemRepresentation));
	}

	/// <summary>
	/// Maps the index to a normalized scroll position: 5 icons at index 3 give 3/4 = 0.75, and
	/// fewer than two icons give 0. The target is always set, and the position is also set directly
	/// when immediate.
	/// </summary>
	private void SetIconBar(bool immediate)
	{
		UIItemRepresentation[] icons = GetViewableIcons(currentTab);
		float position = icons.Length < 2 ? 0f : lastSelectedContent / (icons.Length - 1f);

		if (immediate)
		{
			equipmentScrollRect.horizontalNormalizedPosition = position;
		}

		equipmentScrollRect.SetTarget(position);
	}
	#endregion



	private void OnSelectButtonClicked(object[] obj)
	{
		bool justBought = false;
		// An optional first parameter flags a just-completed purchase; without it, the plain
		// select sound is used.
		if (obj.Length > 0)
		{
			justBought = (bool)obj[0];
		}
		SelectEquipment(justBought);
	}

	/// <summary>
	/// Charges the next consumable level or the equipment price. If affordable in both currencies,
	/// it opens the confirmation form with a callback; otherwise it opens the in-app purchase form.
	/// </summary>
	private void OnBuyButtonClicked(object[] obj)
	{
		UIItemRepresentation[] icons = GetViewableIcons(currentTab);
		UIItemRepresentation iconRepresentation = icons[lastSelectedContent];

		if (currentTab == ETab.Consumable)
		{
			Consumable c = DataStorage.Consumables.Get(iconRepresentation.Id);
			int maxLevel = c.Descriptions.Length;
			Price price = c.Descriptions[c.GetSkillLevel() + 1].Price;

			if (price.IsAffordable(Prefs.GetSoftCurrency(), Prefs.GetHardCurrency())
				&& c.GetSkillLevel() < maxLevel)
			{
				UIFormBuyConfirmation confirmDialog = MonoSingleton<UIManager>.Instance
					.GetForm<UIFormBuyConfirmation>();
				confirmDialog.Set(price.Soft, OnBuyConsumable, c);
			}
			else
			{
				UIFormShopIAP iapForm = MonoSingleton<UIManager>.Instance
					.GetForm<UIFormShopIAP>();
				iapForm.SetVisibility(true);
			}
		}
		else
		{
			Equipment equipment = DataStorage.Equipment.Get(iconRepresentation.Id);

			if (equipment.Price.IsAffordable(Prefs.GetSoftCurrency(), Prefs.GetHardCurrency()))
			{
				UIFormBuyConfirmation confirmDialog = MonoSingleton<UIManager>.Instance
					.GetForm<UIFormBuyConfirmation>();
				confirmDialog.Set(equipment.Price.Soft, OnBuyEquipment, equipment);
			}
			else
			{
				UIFormShopIAP iapForm = MonoSingleton<UIManager>.Instance
					.GetForm<UIFormShopIAP>();
				iapForm.SetVisibility(true);
			}
		}
	}

	/// <summary>
	/// Runs only on a confirmed purchase. The item is unlocked, both currency prices are deducted,
	/// and the icon at the same index is unlocked. The index still points at the item because an
	/// unlocked item stays viewable.
	/// </summary>
	private void OnBuyEquipment(bool success, object obj)
	{
		Equipment equipment = obj as Equipment;
		if (!success || equipment == null)
		{
			return;
		}

		equipment.Unlock();
		Prefs.RemoveSoftCurrency(equipment.Price.Soft);
		Prefs.RemoveHardCurrency(equipment.Price.Hard);

		UIItemRepresentation[] icons = GetViewableIcons(currentTab);
		UIItemRepresentation iconRepresentation = icons[lastSelectedContent];
		iconRepresentation.SetLock(false);
        MonoSingleton<AchievementManager>.Instance.BoughtEquipment(equipment.Type);
        SelectEquipment(true);
		if (currentTab == ETab.Outfit)
		{
			Analytics.LogOutfitPurchase(equipment.Id, equipment.AnalyticsName);
		}
		else
		{
			Analytics.LogWeaponPurchase(equipment.Id, equipment.AnalyticsName);
		}

		if (UIAudioController.Instance != null)
		{
			UIAudioController.Instance.PlaySfx(buySound);
		}

		character.RemovePriceTag();
    }

	/// <summary>
	/// The price is read before the level rises, so buying at level 1 charges Descriptions[2].Price
	/// and leaves the level at 2.
	/// </summary>
	private void OnBuyConsumable(bool success, object obj)
	{
		Consumable consumable = obj as Consumable;
		if (!success || consumable == null)
		{
			return;
		}

		Price price = consumable.Descriptions[consumable.GetSkillLevel() + 1].Price;

		int level = consumable.GetSkillLevel();
		++level;
		consumable.SetSkillLevel(level);
		Prefs.RemoveSoftCurrency(price.Soft);
		Prefs.RemoveHardCurrency(price.Hard);

		Analytics.LogConsumableUpgrade(consumable.Id, consumable.GetSkillLevel(), consumable.AnalyticsName);
		if (onConsumableUpgraded != null)
		{
			onConsumableUpgraded(consumable.Id);
		}

		// Redraws the panel so it shows the following level, or the max state.
		SetConsumableDescription(consumable);

		if (UIAudioController.Instance != null)
		{
			UIAudioController.Instance.PlaySfx(buySound);
		}
	}

	private void OnBackButtonClicked(object[] obj)
	{
		Close();
	}

	/// <summary>
	/// Clears the scroll target before the tab change; the banner updates even when ShowTab returns
	/// early for the same tab.
	/// </summary>
	private void OnTabButtonClicked(object[] objs)
	{
		if (objs.Length != 1)
		{
			return;
		}

		ETab type = (ETab)objs[0];
		equipmentScrollRect.ResetTarget();
		ShowTab(type);

		shopBanners.ChangeBanner((int)currentTab);
	}

	/// <summary>
	/// A swipe moves the index by one within bounds, previews that equipment and refreshes the
	/// description; on the consumable tab, the preview call does nothing.
	/// </summary>
	private void OnChangeItem(bool increment)
	{
		SetLastSelectedContent(increment);

		UIItemRepresentation[] icons = GetViewableIcons(currentTab);
		UIItemRepresentation iconRepresentation = icons[lastSelectedContent];

		SetSpecificEquipment(new object[] { iconRepresentation.Id });
		SetItemDescription(iconRepresentation);
	}

	/// <summary>
	/// Keeps the index within 0..n−1; with 4 icons at index 3, incrementing leaves it at 3.
	/// Otherwise the scroll animates toward the new position.
	/// </summary>
	private void SetLastSelectedContent(bool increment)
	{
		UIItemRepresentation[] icons = GetViewableIcons(currentTab);

		if (!increment && lastSelectedContent == 0)
		{
			return;
		}
		if(increment && lastSelectedContent == icons.Length - 1)
		{
			return;
		}

		lastSelectedContent += increment ? 1 : -1;
		SetIconBar(false);
	}

	private void TintTabs(int index)
	{
		for (int i = 0; i < tabs.Length; i++)
		{
			tabs[i].SetSelected(i == index);
		}
	}

	private void SetEquipment()
	{
		StartCoroutine(DoSetEquipment());
	}

	/// <summary>
	/// Loads the saved weapon and outfit into the preview, except that the current tab's first
	/// unseen item replaces its saved id. It reloads only when either id differs from what the
	/// character shows. After loading finishes, both ids are removed from the current tab's unseen
	/// list.
	/// </summary>
	private IEnumerator DoSetEquipment()
	{
		int currentWeaponId = Prefs.GetPlayerEquipment(0, EEquipmentType.Weapon);
		int currentOutfitId = Prefs.GetPlayerEquipment(0, EEquipmentType.Outfit);

		if (currentTab == ETab.Weapon)
		{
			if (newWeapons.Count > 0)
			{
				Equipment firstToShow = (Equipment)newWeapons[0];
				currentWeaponId = firstToShow.Id;
			}
		}

		if (currentTab == ETab.Outfit)
		{
			if (newOutfits.Count > 0)
			{
				Equipment firstToShow = (Equipment)newOutfits[0];
				currentOutfitId = firstToShow.Id;
			}
		}

		if (currentWeaponId != character.WeaponId || currentOutfitId != character.OutfitId)
		{
			character.SetWeapon(currentWeaponId, false);
			character.SetOutfit(currentOutfitId, false, false);
		}

		// call for delayed animation set, because the model might not be initialized the first time
		characterInteraction.Enter();

		// Waits one frame before polling IsLoading.
		yield return null;

		// wait for load
		while (character.IsLoading())
		{
			yield return null;
		}

		RemoveFromNewEquipment(currentWeaponId);
		RemoveFromNewEquipment(currentOutfitId);

		yield return null;

		// call after equipment loaded as well!
		characterInteraction.Enter();
	}

	private void SetSpecificEquipment(object[] obj)
	{
		// The id always comes from the icon at lastSelectedContent; the consumable tab starts no
		// coroutine.
		UIItemRepresentation[] icons = GetViewableIcons(currentTab);

		if (currentTab == ETab.Weapon)
		{
			int weaponId = icons[lastSelectedContent].Id;
			StartCoroutine(DoSetSpecificEquipment(weaponId));
		}
		else if (currentTab == ETab.Outfit)
		{
			int outfitId = icons[lastSelectedContent].Id;
			StartCoroutine(DoSetSpecificEquipment(outfitId));
		}
	}

	/// <summary>
	/// Previews one item; once loading ends, the id leaves the unseen list.
	/// </summary>
	private IEnumerator DoSetSpecificEquipment(int id)
	{
		if (currentTab == ETab.Weapon)
		{
			character.SetWeapon(id, false);
		}
		else if (currentTab == ETab.Outfit)
		{
			character.SetOutfit(id, false, false);
		}

		yield return null;

		// wait for load
		while (character.IsLoading())
		{
			yield return null;
		}
		RemoveFromNewEquipment(id);

		if (newWeapons.Count == 0 || newOutfits.Count == 0)
		{
			tabs[(int)currentTab].HideNotification();
		}
	}

	/// <summary>
	/// Consumables are always shown; equipment is shown only when its record exists and it is owned
	/// or buyable.
	/// </summary>
	private bool IsItemViewable(ETab type, int id)
	{
		if (type == ETab.Consumable)
		{
			return true;
		}
        Equipment e = DataStorage.Equipment.Get(id);
		return e != null && (e.IsUnlocked || e.IsBuyable);
	}

	/// <summary>
	/// Applies the same filter as GetViewableIcons but returns only the count, which ShowTab uses
	/// for width.
	/// </summary>
	private int ItemViewableCount(ETab type)
	{
		int count = 0;
		UIItemRepresentation[] icons = GetIcons(type);

		for (int i = 0; i < icons.Length; i++)
		{
			if (IsItemViewable(type, icons[i].Id))
			{
				count++;
			}
		}
		return count;
	}

	#region Override
	public override void Close()
	{
		UIBookmark bookmark;
		// The form closes only when a bookmark can be popped; otherwise it stays open. The popped
		// form is shown before this one closes.
		if (!MonoSingleton<UIManager>.Instance.TryPopBookmark(out bookmark))
		{
			return;
		}
		bookmark.SetVisibility(true);
		base.Close();
	}

	public override void SetVisibility(bool visible, bool immediately = false)
	{
		base.SetVisibility(visible, immediately);
		background.SetVisibility(visible);

		// On show, sets up the base form's buttons and opens the outfit tab only when outfits
		// alone are new, otherwise the weapon tab. Forcing rebuilds the tab even if currentTab
		// already matches.
		if (visible)
		{
			UIFormBase form = MonoSingleton<UIManager>.Instance.GetForm<UIFormBase>();
			form.EnableIAPButton(true);
			form.EnableEnergyButton(false);
			form.Show();

			// show new ones
			if (hasNewOutfits && !hasNewWeapons)
			{
				ShowTab(ETab.Outfit, true);
				TintTabs((int)ETab.Outfit);

			}
			else
			{
				TintTabs((int)ETab.Weapon);
				ShowTab(ETab.Weapon, true);
			}

			shopBanners.ChangeBanner(0);
		}
		else
		{
			// On hide, the preview interaction is reset.
			characterInteraction.Reset();
		}
	}
	#endregion

	#region Facebook login

	private void OnFacebookButtonClicked(object[] objs)
	{
		if (MonoSingleton<FacebookLoginHandler>.Instance != null)
		{
			MonoSingleton<FacebookLoginHandler>.Instance.Login();
		}
	}

	private void OnLoggedInChanged(bool state)
	{
		// Once logged in by a route other than an active Facebook login, it stops waiting for that
		// login to complete.
		if (state)
		{
			FacebookLoginHandler facebook = MonoSingleton<FacebookLoginHandler>.Instance;
			if (facebook != null)
			{
				if (facebook.IsLoggingIn)
				{
					return;
				}
				facebook.onLoginProcessCompleted -= OnLoginProcessCompleted;
			}
		}
	}

	private void OnLoginProcessCompleted(bool success)
	{
		// Ignored on failure or while the form is hidden, so the subscription stays for a later
		// attempt.
		if (!success || !IsVisible)
		{
			return;
		}

		FacebookLoginHandler facebook = MonoSingleton<FacebookLoginHandler>.Instance;
		if (facebook != null)
		{
			facebook.onLoginProcessCompleted -= OnLoginProcessCompleted;
		}

		// Redraws the preview and description against the current login state, then unlocks the
		// icon at the current index.
		UIItemRepresentation[] icons = GetViewableIcons(currentTab);
		UIItemRepresentation iconRepresentation = icons[lastSelectedContent];
		SetSpecificEquipment(new object[] { iconRepresentation.Id });
		SetItemDescription(iconRepresentation);

		UIItemRepresentation[] itemIcons = GetViewableIcons(currentTab);
		UIItemRepresentation itemRepresentation = itemIcons[lastSelectedContent];
		itemRepresentation.SetLock(false);
	}
	#endregion
}

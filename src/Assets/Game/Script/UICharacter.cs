/*
 * Shows a Spine-animated character wearing the player's saved weapon and outfit, loading each
 * item's prefab asynchronously in a coroutine and putting it on the skeleton. Weapon and outfit
 * each load at most one at a time: the id is recorded when loading starts, and a loading flag
 * turns away further requests until the load is done and that frame has ended. After each load, a
 * price tag is pinned to a bone. When an animation completes, the character returns to its default
 * animation and the weapon sprite is reattached.
 */
using UnityEngine;
using System.Collections;

public class UICharacter : MonoBehaviour 
{
	private bool isLoadingWeapon;
	private bool isLoadingOutfit;
	
	[Header("References"), SerializeField] private SpineAnimationController controller;
	
	private SpineSpriteAttacher weaponAttacher;
	private SkeletonAnimation skeletonAnimation;

	[Header("Initial Equipment Prefabs"), SerializeField] private GameObject weaponPrefab;
	[SerializeField] private GameObject outfitPrefab;

	[Header("Price tag"), SerializeField] private CBoneFollower priceTagFollower;
	[SerializeField] private string priceTagWeaponBoneName = "right_wrist";
	[SerializeField] private string priceTagOutfitBoneName = "helm";

	[SerializeField] private GameObject priceTagSaleObj;
	[SerializeField] private GameObject priceTagSpecialObj;
	[SerializeField] private GameObject priceTagNewItemObj;
	[SerializeField] private ParticleSystem priceTagParticles;

	[Header("Animations"),SerializeField] private int weaponAnimationCount = 3;
	[SerializeField] private int outfitAnimationCount = 1;

	/// <summary>
	/// -1 matches no item id, so the first request for any item starts a load.
	/// </summary>
	private int weaponId = -1;
	public int WeaponId
	{
		get { return weaponId; }
	}
	private int outfitId = -1;
	public int OutfitId
	{
		get { return outfitId; }
	}
	private bool isVisible = true;
	
	private void Awake()
	{
		weaponAttacher = controller.GetComponent<SpineSpriteAttacher>();
		skeletonAnimation = controller.GetComponent<SkeletonAnimation>();
		
		// Both loads start here as separate coroutines; nothing is saved, since the ids were just
		// read from Prefs.
		SetOutfit(Prefs.GetPlayerEquipment(0, EEquipmentType.Outfit), true);
		SetWeapon(Prefs.GetPlayerEquipment(0, EEquipmentType.Weapon), false);
		controller.onAnimationCompleted += OnAnimationCompleted;
	}

	private void OnDisable()
	{
		StopAllCoroutines();
		// A load stopped here never finished: the next request for the same item loads it again.
		if(isLoadingWeapon)
			weaponId = -1;
		if(isLoadingOutfit)
			outfitId = -1;
		isLoadingWeapon = false;
		isLoadingOutfit = false;
	}
	
	public void SetWeapon(int id, bool saveWeapon = false)
	{
		var e = DataStorage.Equipment.Get(id);
		SetWeapon(e, saveWeapon);
	}
	
	public void SetWeapon(Data.Equipment e, bool saveWeapon)
	{
		if(saveWeapon)
			Prefs.SetPlayerEquipment(0, EEquipmentType.Weapon, e.Id);
		
		// The id is saved before this check, so a request made during a load is stored but not
		// shown.
		if(WeaponId == e.Id || isLoadingWeapon)
			return;

		StartCoroutine(DoSetWeapon(e));
	}
	
	private IEnumerator DoSetWeapon(Data.Equipment e)
	{
		// The id is set before loading finishes, so repeated requests for the same item are
		// ignored while it loads.
		weaponId = e.Id;
		isLoadingWeapon = true;
		yield return null;

		if(weaponPrefab != null)
		{
			// The old weapon is cleared and detached, and the skeleton is updated with zero time
			// so the removal takes effect before its prefab is unloaded.
			weaponAttacher.Clear();
			weaponAttacher.Detach();
			skeletonAnimation.Update(0);
			
			AssetLoader.Unload(weaponPrefab);

			weaponPrefab = null;
			SpriteAttachmentLoader.atlasTable.Clear();
		}
		
		var asset = DataStorage.Assets.Get(e.AssetId);
		AsyncAssetRequest request = AssetLoader.GetAsync(asset);
		while(!request.IsDone())
			yield return null;

		weaponPrefab = request.Object as GameObject;
		
		var sr = weaponPrefab.GetComponent<SpriteRenderer>();
		weaponAttacher.sprite = sr.sprite;
		weaponAttacher.Attach();

		// Only weapon-type equipment carries a size; any other type keeps a scale of 1.
		var ew = e as Data.EquipmentWeapon;
		float scale = 1;
		
		if(ew != null)
			scale = ew.Size;
		
		weaponAttacher.SetScale(scale);		
		SetupPriceTag(e, priceTagWeaponBoneName);

		// The flag clears only after the frame ends, so IsLoading stays true through the frame in
		// which the new weapon was attached.
		yield return new WaitForEndOfFrame();		
		isLoadingWeapon = false;
		yield return null;
	}
	
	public void SetOutfit(int id, bool isInitialOutfit, bool saveOutfit = false)
	{
		var e = DataStorage.Equipment.Get(id);
		SetOutfit(e, isInitialOutfit, saveOutfit);
	}
	
	public void SetOutfit(Data.Equipment e, bool isInitialOutfit, bool saveOutfit)
	{
		
		if(saveOutfit)
			Prefs.SetPlayerEquipment(0, EEquipmentType.Outfit, e.Id);
		
		if(OutfitId == e.Id || isLoadingOutfit)
			return;
		
		StartCoroutine(DoSetOutfit(e, isInitialOutfit));
	}
	
	private IEnumerator DoSetOutfit(Data.Equipment e, bool isInitialOutfit)
	{
		outfitId = e.Id;
		isLoadingOutfit = true;
		yield return null;
		
		var asset = DataStorage.Assets.Get(e.AssetId);
		
		AsyncAssetRequest request = AssetLoader.GetAsync(asset);

		while(!request.IsDone())
			yield return null;
		GameObject newOutfitObj = request.Object as GameObject;
		
		EIOutfit outfit = newOutfitObj.GetComponent<EIOutfit>();
		outfit.Setup(skeletonAnimation);
		
		controller.DoReset();
		
		// The old outfit is not unloaded if the loader returned that same object, which is now in
		// use.
		if(outfitPrefab != null && !newOutfitObj.Equals(outfitPrefab))
			AssetLoader.Unload(outfitPrefab);
		
		outfitPrefab = newOutfitObj;
		
		controller.PlayDefault();

		// The weapon sprite, if one is loaded, is attached again after the reset and the default
		// animation.
		if(weaponAttacher.sprite != null)
			weaponAttacher.Attach();
		
		SetupPriceTag(e, priceTagOutfitBoneName);
		
		yield return new WaitForEndOfFrame();
		
		isLoadingOutfit = false;
		yield return null;
	}
	
	private void SetupPriceTag(Data.Equipment e, string boneName)
	{
		priceTagParticles.Stop();

		// For example, a buyable item that is still locked shows the tag. An unlocked or unbuyable
		// item hides it and leaves the badges unchanged.
		bool hasPriceTag = e.IsBuyable && !e.IsUnlocked;
		priceTagFollower.gameObject.SetActive(hasPriceTag);

		bool hasSeenEquipment = Prefs.GetHasSeenEquipment(e.Id);
		
		if(hasPriceTag)
		{
			// Exactly one badge is shown: New if the item is unseen, otherwise Special or Sale.
			priceTagSaleObj.SetActive(!e.IsSpecialItem && hasSeenEquipment);
			priceTagSpecialObj.SetActive(e.IsSpecialItem && hasSeenEquipment);
			priceTagNewItemObj.SetActive(!hasSeenEquipment);
			
			priceTagFollower.boneName = boneName;
			priceTagFollower.offset = e.PriceTagOffset;
			priceTagFollower.zRotationOffset = e.PriceTagRotation;
		}
	}
	
	/// <summary>
	/// Only the badges are hidden; the follower stays active while the particles play.
	/// </summary>
	public void RemovePriceTag()
	{
		priceTagSaleObj.SetActive(false);
		priceTagSpecialObj.SetActive(false);
		priceTagNewItemObj.SetActive(false);
		priceTagParticles.Play();
	}

	
	private void OnAnimationCompleted(string clipname)
	{
		// IdleAxe and FaceLoop keep running; any other clip that completes returns the character
		// to the default animation.
		if(!clipname.Equals("IdleAxe") && !clipname.Equals("FaceLoop"))
		{
			controller.PlayDefault();

			if(weaponAttacher.sprite != null)
				weaponAttacher.Attach();
		}
	}

	public bool IsLoading()
	{
		return isLoadingWeapon || isLoadingOutfit;
	}

	public void PlayEquippedOutfit()
	{
		// Random.Range with ints excludes its maximum, so a count of 1 always gives "NewOutfit1".
		int randomId = Random.Range(1, outfitAnimationCount + 1);
		controller.Play("NewOutfit" + randomId.ToString());

		var sr = weaponPrefab.GetComponent<SpriteRenderer>();
		weaponAttacher.sprite = sr.sprite;
		weaponAttacher.Attach();
	}

	public void PlayEquippedAxe()
	{
		// With a count of 3, the ids run from 1 to 3, for example "NewAxe2".
		int randomId = Random.Range(1, weaponAnimationCount + 1);
		controller.Play("NewAxe" + randomId.ToString());
		
		var sr = weaponPrefab.GetComponent<SpriteRenderer>();
		weaponAttacher.sprite = sr.sprite;
		weaponAttacher.Attach();
	}

	public void SetVisibility(bool visible)
	{
		// This guard keeps repeated calls from stacking the 15-unit shift.
		if(isVisible == visible)
			return;
		isVisible = visible;

		if(isVisible)
		{
			transform.localPosition += new Vector3(15, 0, 0);
		}
		else
		{
			transform.localPosition -= new Vector3(15, 0, 0);

		}
	}
}

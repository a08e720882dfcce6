/*
 * A shop page that shows one rune totem at a time. SetIndex clears the old totem and starts a
 * coroutine that instantiates the totem for runeIds[index]. After a short delay the coroutine
 * plays the totem's UIModifier entrance and hands over to its Animator when the longest modifier
 * ends. Upgrades reported by UIFormCharacter play Upgrade or UpgradeFinal, and isAnimating queues
 * them behind any running one. Leaving the consumable tab stops coroutines and unloads the totem.
 */
using UnityEngine;
using System.Collections;

public class UIRuneContent : UIShopContent 
{
	/// <summary>
	/// Asset ids indexed by page index; the index given to SetIndex must be in range.
	/// </summary>
	[Header("Rune prefabs"), PAAsset, SerializeField] private int[] runeIds = new int[0];

	[SerializeField] private UIModifier[] modifiers;
	[SerializeField] private RectTransform runeParentTransform;

	private GameObject totemLoadedAsset;
	private GameObject totemReference;

	private UITotem currentTotem;
	private Animator currentAnimator;
	private bool isAnimating;

	[SerializeField, Header("Sounds")] private EAudioClip enterSound;
	[SerializeField] private EAudioClip upgradeSound;

	protected override void Start()
	{
		base.Start();
		var form = MonoSingleton<UIManager>.Instance.GetForm<UIFormCharacter>();
		form.onConsumableUpgraded += OnConsumableUpgraded;

		form.onTabChanged += OnTabChanged;
	}

	private void LoadTotem(int index)
	{
		StartCoroutine(DoLoad(index));
	}

	/// <summary>
	/// The asset is loaded synchronously, and the coroutine exists for the 0.4 second wait. The
	/// Animator starts disabled so only the modifiers drive the entrance; OnEnterCompleted turns it
	/// back on.
	/// </summary>
	private IEnumerator DoLoad(int index)
	{
		var totemAsset = DataStorage.Assets.Get(runeIds[index]);
		totemLoadedAsset = (GameObject)AssetLoader.Get(totemAsset);
		
		totemReference = Instantiate(totemLoadedAsset);
		var rt = totemReference.GetComponent<RectTransform>();
		rt.SetParent(runeParentTransform);
		rt.anchoredPosition = Vector2.zero;
		rt.localScale = Vector3.one;
		
		currentTotem = totemReference.GetComponent<UITotem>();
		currentTotem.SetIcons();
		
		ResetAnimations();
		
		currentAnimator = currentTotem.GetComponent<Animator>();
		currentAnimator.enabled = false;

		yield return new WaitForSeconds(0.4f);

		PlayEnterAnimations();

		if(MonoSingleton<UIAudioController>.Instance != null)
		{
			MonoSingleton<UIAudioController>.Instance.PlaySfx(enterSound);
			// Picks a per-totem clip by offset from RuneTotem0; index 2 gives the enum value two
			// past RuneTotem0.
			int audioInt = (int)EAudioClip.RuneTotem0 + index;
			EAudioClip clip = (EAudioClip)(byte)audioInt;
			MonoSingleton<UIAudioController>.Instance.PlaySfx(clip);
		}
	}

	/// <summary>
	/// Destroy takes effect at the end of the frame, so childCount does not shrink while the loop
	/// runs.
	/// </summary>
	public void UnloadPreviousTotem()
	{
		if(transform.childCount > 0)
		{
			for(int i = 0; i < transform.childCount;i ++)
			{
				if(transform.GetChild(i) != null)
				{
					
					Destroy(transform.GetChild(i).gameObject);
				}
			}
		}
		if(totemLoadedAsset != null)
			AssetLoader.Unload(totemLoadedAsset);
		totemLoadedAsset = null;
	}

	public override void DoUpdate(float moveProgress, bool isChanging)
	{
		base.DoUpdate(moveProgress, isChanging);
	}

	/// <summary>
	/// Moves by the screen-pixel delta, unlike the base class, which uses the world delta.
	/// </summary>
	public override void Drag(DragEventData data)
	{
		transform.localPosition += (Vector3)data.pixelDelta;
		lastDelta = data.pixelDelta;
	}

	/// <summary>
	/// Resets the modifiers and returns to origin instead of jumping to the opposite side.
	/// </summary>
	public override void SetToChangeTarget()
	{
		for(int i = 0;i < modifiers.Length;i++)
		{
			if(modifiers[i] != null)
				modifiers[i].Reset();
		}

		transform.localPosition = originPosition;
	}

	public override void SetChangeTarget(Vector2 target)
	{
		base.SetChangeTarget(target);
	}

	/// <summary>
	/// Stops pending loads and upgrade waits first, so a coroutine from the previous index cannot
	/// add a second totem.
	/// </summary>
	public override void SetIndex(int newIndex)
	{
		base.SetIndex(newIndex);

		StopAllCoroutines();
		isAnimating = false;

		UnloadPreviousTotem();
		if(transform.childCount > 0)
		{
			for(int i = 0; i < transform.childCount;i ++)
			{
				if(transform.GetChild(i) != null)
				{
					Destroy(transform.GetChild(i).gameObject);
				}
			}
		}

		LoadTotem(newIndex);
	}

	private void ResetAnimations()
	{
		if(modifiers.Length < 1 || modifiers != null)
			modifiers = totemReference.GetComponentsInChildren<UIModifier>(false);

		for(int i = 0;i < modifiers.Length;i++)
		{
			modifiers[i].Reset();
		}
	}

	/// <summary>
	/// Only the longest modifier is subscribed, so the handover to the Animator happens once, after
	/// all entrances finish.
	/// </summary>
	private void PlayEnterAnimations()
	{
		for(int i = 0; i < modifiers.Length;i++)
		{
			
			if(modifiers[i] != null)
				modifiers[i].Go(false, false);
		}

		var longestModifier = UIModifierUtility.GetLongestModifier(modifiers);
		longestModifier.onComplete += OnEnterCompleted;
	}

	/// <summary>
	/// The maximum level is the last description index; with 4 descriptions, level 3 plays
	/// UpgradeFinal and lower levels play Intro. The TotemBody layer weight is 0 in both cases.
	/// </summary>
	private void OnEnterCompleted(UIModifier modifier)
	{
		modifier.onComplete -= OnEnterCompleted;
		if(currentAnimator != null)
			currentAnimator.enabled = true;

		var data = DataStorage.Consumables.Get(currentTotem.ConsumableId);
		int currentLevel =  data.GetSkillLevel();

		if(currentLevel == data.Descriptions.Length - 1)
		{
			currentAnimator.SetLayerWeight(currentAnimator.GetLayerIndex("TotemBody"), 0);
			currentAnimator.SetTrigger("UpgradeFinal");
		}
		else
		{
			currentAnimator.SetLayerWeight(currentAnimator.GetLayerIndex("TotemBody"), 0);
			currentAnimator.SetTrigger("Intro");
		}
	}
	
	private void OnConsumableUpgraded(int consumableId)
	{
		StartCoroutine(DoOnConsumableUpgraded(consumableId));
	}
	
	/// <summary>
	/// Waits for any earlier upgrade to finish and then raises TotemBody to full weight. One frame
	/// passes so the Animator enters the triggered state before its length on layer 0 is read.
	/// isAnimating stays true for that length.
	/// </summary>
	private IEnumerator DoOnConsumableUpgraded(int consumableId)
	{
		while(isAnimating)
		{
			yield return null;
		}
		if(currentAnimator != null)
		{
			var data = DataStorage.Consumables.Get(consumableId);
			int currentLevel =  data.GetSkillLevel();
			currentAnimator.SetLayerWeight(currentAnimator.GetLayerIndex("TotemBody"), 1);
			if(currentLevel == data.Descriptions.Length - 1)
			{
				currentAnimator.SetTrigger("UpgradeFinal");
			}
			else
			{
				currentAnimator.SetTrigger("Upgrade");
			}
			
			isAnimating = true;
			MonoSingleton<UIAudioController>.Instance.PlaySfx(upgradeSound);
			
			yield return null;	
			var upgradeInfo = currentAnimator.GetCurrentAnimatorStateInfo(0);
			yield return new WaitForSeconds(upgradeInfo.length);
			isAnimating = false;
		}
	}

	private void OnTabChanged(ETab tab)
	{
		if(tab != ETab.Consumable)
		{
			isAnimating = false;
		    StopAllCoroutines();	  
			UnloadPreviousTotem();
		}
	}
	public override void Reset()
	{
		base.Reset();
		
		UnloadPreviousTotem();
	}
}

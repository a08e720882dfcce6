/*
 * A store button for the consumable found by consumableId. Awake fills in the name and price,
 * wires this button and any chained buttons to one click handler, and hides the whole object if
 * the consumable is locked. A click reports the id through onClicked and plays a sound.
 * PlayEffects starts the rune effect if it is hidden and plays a floating number from a pool built
 * in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[RequireComponent(typeof(Button))]
public class UILockableConsumable : MonoBehaviour 
{
	[SerializeField, Header("Identification")] private int consumableId;
	public int ConsumableId {
		get { return consumableId; }
	}
	[SerializeField,Header("Text")] private Text textPrice;
	[SerializeField] private Text textTitle;
	
	[SerializeField,Header("Effects")] private UIRuneBase runeBase;
	[SerializeField,Header("Text effect")]private UIConsumableStoreNumber textFeedback;
	[SerializeField] private int elementCount;
	[SerializeField,Header("Audio")] private EAudioClip clickedSound;



	private Data.Consumable consumable;

	public Action<UILockableConsumable,int> onClicked;

	private UIConsumableStoreNumber[] textElements = new UIConsumableStoreNumber[0];

	[SerializeField,Header("Additional")] private Button[] chainedButtons = new Button[0];

    private void Awake() 
	{
		consumable = DataStorage.Consumables.Get(consumableId);
		if(textTitle != null)
			textTitle.text = consumable.Name;

		if(textPrice != null)
			textPrice.text = consumable.Price.Soft.ToString("#,##0"); 

		var button = GetComponent<Button>();
        button.onClick.AddListener(OnClicked);
		for(int i = 0;i < chainedButtons.Length;i++)
			chainedButtons[i].onClick.AddListener(OnClicked);
		
		gameObject.SetActive(consumable.IsUnlocked());
		runeBase.Reset();
		CreateTextElements();
	}

	private void OnDisable()
	{
		runeBase.Reset();
	}
	/// <summary>
	/// Builds a pool of elementCount hidden copies at local origin under this object; an
	/// elementCount of 0 leaves it empty.
	/// </summary>
	private void CreateTextElements()
	{
		textElements = new UIConsumableStoreNumber[elementCount];
		for(int i = 0; i < elementCount;i++)
		{
			var element = textElements[i] = Instantiate(textFeedback);
			element.transform.SetParent(transform);
			element.transform.localPosition = Vector3.zero;
			element.Hide();
		}
	}


	private void OnClicked()
	{
		if(onClicked != null)
			onClicked(this, consumableId);

		if(MonoSingleton<UIAudioController>.Instance != null)
			MonoSingleton<UIAudioController>.Instance.PlaySfx(clickedSound);
	}

	public void PlayEffects()
	{
		if(!runeBase.IsVisible)
			runeBase.Play();
		
		var element = GetElement();
		element.Play();
	}

	/// <summary>
	/// Stops at the first inactive element. If none is inactive, the loop ends on the last element,
	/// which is reused while still playing. Only an empty pool yields a new instance, which is
	/// parented here but neither stored nor moved to local origin.
	/// </summary>
	private UIConsumableStoreNumber GetElement()
	{
		UIConsumableStoreNumber element = null; 
		for(int i = 0; i < textElements.Length;i++)
		{
			element = textElements[i];
			if(!element.gameObject.activeSelf)
				break;
		}
		if(element == null)
		{
			element = Instantiate(textFeedback);
			element.transform.SetParent(transform);
		}
		return element;
	}
}

/*
 * Shows a reward chest and its opening. Setup writes every reward text, using the localized name
 * or falling back to the key, and picks one content and particle material: consumable first, then
 * hard, then energy only when soft is 0, then soft. It also resets the chest to the closed state.
 * Open then plays the sequence: PreOpen restarts the effects and sound, and after openDelay
 * PostOpen swaps closed objects for open ones, shows the texts and bursts coins. Setup must come
 * before Open, because useTarget and the particle material come from it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UIChest : MonoBehaviour
{
	#region Get defined detail

	/// <summary>
	/// Delay between PreOpen and PostOpen in the animated open.
	/// </summary>
	public float OpenDelay { get { return openDelay; } }

	#endregion Get defined detail

	#region Field definition

	// Chest opening
	[SerializeField]
	private UIScaleModifier openEffectScaleModifier;
	[SerializeField]
	private UIRotationModifier openEffectRotationModifier;
	// Text modifiers
	[SerializeField]
	[Header("Text")]
	private GameObject textRootObj;
	[SerializeField]
	private UIModifier[] textModifiers;
	// Coin burst particles
	[SerializeField]
	[Header("Particles")]
	private EffectCoinParticles coinPs;
	// Audio
	[SerializeField]
	[Header("Audio controller")]
	private AudioController audioController;
	/// <summary>
	/// Set by Setup when the soft reward is nonzero, then passed to the coin burst.
	/// </summary>
	private bool useTarget;

	#endregion Field definition
    
	#region Content detail

	// Contents
	[SerializeField]
	[Header("Content")]
	private Content contentSoft = new Content();
	[SerializeField]
	private Content contentHard = new Content();
	[SerializeField]
	private Content contentEnergy = new Content();
	/// <summary>
	/// Energy takes its name from this key, not from contentEnergy.key.
	/// </summary>
	[SerializeField]
	[PALocalization]
	private string contentEnergyTextKey = "ENERGY";
	/// <summary>
	/// Matched against the consumable id through Content.id.
	/// </summary>
	[SerializeField]
	private Content[] contentConsumables = new Content[0];
    
	#endregion Content detail

	#region Opened detail

	[SerializeField]
	[Header("Open")]
	private float openDelay = 0.5f;
	[SerializeField]
	private GameObject[] openObjs = new GameObject[0];
	[SerializeField]
	private UIModifier[] openModifiers = new UIModifier[0];

	#endregion Opened detail

	#region Closed detail

	[SerializeField]
	[Header("Closed")]
	private GameObject[] closedObjs = new GameObject[0];
	[SerializeField]
	private UIModifier[] closedModifiers = new UIModifier[0];

	#endregion Closed detail

	#region Glow detail

	[SerializeField]
	[Header("Glow")]
	private GameObject[] glowObjs = new GameObject[0];

	#endregion Glow detail
	
	#region Setup & Rewards
    
	/// <summary>
	/// Setup this chest before showing.
	/// </summary>
	/// <param name="soft">Soft reward value</param>
	/// <param name="hard">Hard reward value</param>
	/// <param name="energy">Energy reward value</param>
	/// <param name="consumableId">Consumable reward id</param>
	/// <param name="consumable">Consumable reward value</param>
	/// <param name="consumableName">Consumable reward name</param>
	public void Setup(int soft, int hard, int energy, int consumableId, int consumable, string consumableName)
	{
		// Every consumable content and text is hidden first, so only the matching one can appear.
		for (int i = 0; i < contentConsumables.Length; i++)
		{
			var content = contentConsumables[i];

			content.SetContent(false);
			content.text.gameObject.SetActive(false);
		}

		var c = GetConsumable(consumableId);
		var sn = string.Empty;

		// When no translation exists, the raw key becomes the display name.
		if (!Localization.TryGet(contentSoft.key, out sn))
		{
			sn = contentSoft.key;
		}

		contentSoft.SetValue(soft, sn);
		var hn = string.Empty;

		if (!Localization.TryGet(contentHard.key, out hn))
		{
			hn = contentHard.key;
		}

		contentHard.SetValue(hard, hn);
		var en = string.Empty;

		if (!Localization.TryGet(contentEnergyTextKey, out en))
		{
			en = contentEnergyTextKey;
		}

		contentEnergy.SetValue(energy, en);

		// c is null when no entry matches consumableId, in which case the consumable reward is
		// ignored.
		if (c != null)
		{
			c.SetValue(consumable, consumableName);
		}

		// Set initial setup
		textRootObj.gameObject.SetActive(false);

		if (contentSoft != null)
		{ contentSoft.SetContent(false); }

		if (contentHard != null)
		{ contentHard.SetContent(false); }

		if (contentEnergy != null)
		{ contentEnergy.SetContent(false); }

		// Renderer of the coin particle system, whose material is swapped to match the reward
		// shown.
		var ps = coinPs != null ? coinPs.CoinParticleSystem.GetComponent<Renderer>() : null;

		// Priority example: soft 100, hard 0, energy 5 and no consumable skip the energy branch
		// because soft is nonzero, so the soft content is shown.
		if (c != null && consumable != 0)
		{
			c.SetContent(true);

			if (ps != null)
			{
				ps.sharedMaterial = c.particleMaterial;
			}
		}
		else if (hard != 0)
		{
			contentHard.SetContent(true);

			if (ps != null)
			{
				ps.sharedMaterial = contentHard.particleMaterial;
			}
		}
		else if (energy != 0 && soft == 0)
		{
			contentEnergy.SetContent(true);

			if (ps != null)
			{
				ps.sharedMaterial = contentEnergy.particleMaterial;
			}
		}
		else
		{
			contentSoft.SetContent(true);

			if (ps != null)
			{
				ps.sharedMaterial = contentSoft.particleMaterial;
			}
		}

		// Open objects are hidden with their modifiers paused, then closed objects are shown with
		// their modifiers started first immediately and then normally.
		SetActive(openObjs, openModifiers, false, true);
		SetActive(closedObjs, closedModifiers, true, true);
		SetActive(closedObjs, closedModifiers, true, false);

		useTarget = soft != 0;
	}

	/// <summary>
	/// Immediate opening runs both phases at once, with no delay, sound, text or particles.
	/// </summary>
	public void Open(bool isImmediate = false)
	{
		if (isImmediate)
		{
			PreOpen(true);
			PostOpen(true);
		}
		else
		{
			StartCoroutine(DoOpen());
		}
	}

	public void SetGlowVisibility(bool visible)
	{
		for (int i = 0; i < glowObjs.Length; i++)
		{
			glowObjs[i].SetActive(visible);
		}
	}

	/// <summary>
	/// The true flag includes inactive children, so hidden images are tinted as well.
	/// </summary>
	public void SetColor(Color color)
	{
		var images = GetComponentsInChildren<Image>(true);

		for (int i = 0; i < images.Length; i++)
		{
			images[i].color = color;
		}
	}
    
	#endregion Setup & Rewards

	#region Animation & Set active

	/// <summary>
	/// Play opening animation.
	/// </summary>
	/// <returns>Corotuine</returns>
	IEnumerator DoOpen()
	{
		PreOpen(false);

		yield return new WaitForSeconds(openDelay);

		PostOpen(false);

		yield return null;
	}

	/// <summary>
	/// Each effect is reset before Go, so it restarts from the beginning on every open.
	/// </summary>
	void PreOpen(bool isImmediate)
	{
		if (openEffectRotationModifier != null)
		{ openEffectRotationModifier.Reset(false); }

		if (openEffectScaleModifier != null)
		{ openEffectScaleModifier.Reset(false); }

		for (int i = 0; i < textModifiers.Length; i++)
		{ textModifiers[i].Reset(false); }

		if (openEffectRotationModifier != null)
		{ openEffectRotationModifier.Go(isImmediate: isImmediate); }

		if (openEffectScaleModifier != null)
		{ openEffectScaleModifier.Go(isImmediate: isImmediate); }

		// Only the immediate path swaps states here. The animated path waits for PostOpen.
		if (isImmediate)
		{
			SetActive(openObjs, openModifiers, true, false);
			SetActive(closedObjs, closedModifiers, false, false);
		}

		if (audioController != null && !isImmediate)
		{
			audioController.Play(EAudioClip.ChestOpen01);
		}
	}

	/// <summary>
	/// The reward texts and coin burst appear only in the animated path, so an immediate open
	/// leaves the text root hidden.
	/// </summary>
	void PostOpen(bool isImmediate)
	{
		SetActive(openObjs, openModifiers, true, false);
		SetActive(closedObjs, closedModifiers, false, false);
		textRootObj.SetActive(!isImmediate);

		if (!isImmediate)
		{
			for (int i = 0; i < textModifiers.Length; i++)
			{ textModifiers[i].Go(false, false); }

			if (coinPs != null)
			{ coinPs.Play(useTarget); }
		}
	}

	/// <summary>
	/// Deactivating pauses the modifiers rather than resetting them.
	/// </summary>
	void SetActive(GameObject[] objs, UIModifier[] modifiers, bool active, bool isImmediate)
	{
		for (int i = 0; i < objs.Length; i++)
		{ objs[i].SetActive(active); }

		for (int i = 0; i < modifiers.Length; i++)
		{
			if (active)
			{ modifiers[i].Go(isImmediate: isImmediate); }
			else
			{ modifiers[i].SetPauseState(true); }
		}
	}
    
	#endregion Animation & Set active

	#region Consumable helper

	/// <summary>
	/// Returns the first entry with a matching id, or null. The default id of -1 matches only a
	/// request for -1.
	/// </summary>
	Content GetConsumable(int id)
	{
		for (int i = 0; i < contentConsumables.Length; i++)
		{
			var c = contentConsumables[i];

			if (c.id == id)
			{
				return c;
			}
		}

		return null;
	}

	#endregion Consumable helper

	#region Visibility
	/// <summary>
	/// The show sound plays only when becoming visible.
	/// </summary>
	public void SetVisibility(bool visible)
	{
		gameObject.SetActive(visible);

		if (visible && audioController != null)
		{
			audioController.Play(EAudioClip.SFX_Chest_Show);
		}
	}
	#endregion Visibility

	#region Content holder

	/// <summary>
	/// One reward slot: its text styling, particle material, an optional content object, and the id
	/// and key used for matching and naming.
	/// </summary>
	[System.Serializable]
	class Content
	{
		[Header("Text")]
		public Text text;
		public Outline outline;
		[Header("Particle")]
		public Material particleMaterial;
		[Header("Content")]
		public GameObject content;
		[Header("Identification")]
		public int id = -1;
		[PALocalization]
		public string key = string.Empty;

		public Color textColor = Color.white;
		public Color outlineColor = Color.black;

		/// <summary>
		/// For example, a value of 1500 with the name "Coins" gives "+1,500 Coins", and an empty
		/// name omits the suffix. The text is hidden when the value is 0, independently of the
		/// content object.
		/// </summary>
		public void SetValue(int value, string name = "")
		{
			text.text = "+" + value.ToString("#,##0");
			if (!string.IsNullOrEmpty(name))
			{
				text.text += " " + name;
			}
			text.color = textColor;
			outline.effectColor = outlineColor;
			text.gameObject.SetActive(value != 0);
		}

		public void SetContent(bool enabled)
		{
			if (content != null)
			{ content.SetActive(enabled); }
		}
	}

	#endregion Content holder
}

/*
 * Pools floating number popups, one pool per EType. Set hands a free UINumber a world position, a
 * value and an optional prefix and postfix. Awake pads the configured elements with entries for
 * missing types when createMissingTypes is set, sorts them by type and instantiates every pool
 * under this form. LateUpdate refreshes active numbers only when continousUpdate is on, and a
 * level restart returns every number to its pool.
 */
using System;
using UnityEngine;

public class UIFormNumbers : UIForm {

	public enum ESpace : byte {
		World,
		Local
	}

	public enum EType : byte {
		Point,
		Longshot,
		CloseEncounter,
		BashPoint,
		SoftCurrency,
		HardCurrency,
		LightningRune,
		IceRune,
		DeathRune,
		Energy,

		/// <summary>
		/// Not a popup type. It serves as the number of types and as the default type of an
		/// element.
		/// </summary>
		Count
	}

	[Header("Options")]
	[SerializeField] private ESpace space;
	[SerializeField] private bool continousUpdate;

	[Header("Elements")]
	[SerializeField] private Element[] elements = new Element[0];
	[SerializeField] private bool createMissingTypes = true;

	#region - Unity methods -
	protected override void Awake() {
		base.Awake();

		int count = elements.Length;
		// Padding goes by count, not by which types exist. With 4 configured elements, slots 4
		// through 9 get types 4 through 9 whatever the first four hold. A padded element has count
		// 0, so its pool stays empty.
		if (createMissingTypes && count != (int)EType.Count) {
			ArrayUtility.Resize(ref elements, (int)EType.Count);
			for (int i = count; i < elements.Length; ++i) {
				elements[i] = new Element((EType)i);
			}
		}

		// Sorting by type orders the elements for Get's linear search. When types repeat, Get
		// returns whichever of them comes first.
		System.Array.Sort(elements, (Element e0, Element e1) => {
			return e0.Type.CompareTo(e1.Type);
		});

		RectTransform parent = GetComponent<RectTransform>();
		for (int i = 0; i < elements.Length; ++i) {
			elements[i].Create(parent);
		}
	}

	protected override void Start() {
		base.Start();

		if (LevelController.Instance != null) {
			LevelController.Instance.onLevelRestarted += OnLevelRestarted;
			LevelController.Instance.onLevelRestartedFrom += OnLevelRestartedFrom;
		}
	}

	protected override void OnDestroy() {
		base.OnDestroy();

		if (LevelController.Instance != null) {
			LevelController.Instance.onLevelRestarted -= OnLevelRestarted;
			LevelController.Instance.onLevelRestartedFrom -= OnLevelRestartedFrom;
		}
	}

	private void LateUpdate() {		
		if (!continousUpdate) {
			return;
		}
	
		for (int i = 0; i < elements.Length; ++i) {
			elements[i].DoUpdate();
		}
	}
	#endregion

	#region - Public methods -
	/// <summary>
	/// An unknown type, or a pool with every number in use, drops the popup. The inspector's space
	/// setting is passed on with the position.
	/// </summary>
	public void Set(EType type, Vector3 worldPosition, int value, string prefix = "", string postfix = "", Camera camera = null) {
		Element element		= Get(type);
		if (element != null) {
			UINumber number		= element.GetAvailable();
			if (number != null) {
				number.Set(worldPosition, value, prefix, postfix, space, camera);
			}
		}
	}

	private Element Get(EType type) {
		for (int i = 0; i < elements.Length; ++i) {
			Element element = elements[i];

			if (element.Type == type) {
				return element;
			}
		}
		return null;
	}

	private void OnLevelRestarted() {
		for (int i = 0; i < elements.Length; ++i) {
			elements[i].Return();
		}
	}

	private void OnLevelRestartedFrom(int index) {
		for (int i = 0; i < elements.Length; ++i) {
			elements[i].Return();
		}
	}
	#endregion

	#region - Nested types -
	[Serializable]
	private class Element {

		[SerializeField]
		[Header("Prefab")]
		private UINumber prefab;

		[SerializeField]
		private int count;

		private UINumber[] objects = new UINumber[0];

		[SerializeField]
		[Header("Type")]
		private EType _type = EType.Count;
		public EType Type {
			get {
				return _type;
			}
		}

		#region - Public methods -
		public Element() {}

		public Element(EType type) {
			_type = type;
		}

		public void DoUpdate() {
			for (int i = 0; i < objects.Length; ++i) {
				UINumber number = objects[i];
				if (!number.gameObject.activeSelf) {
					continue;
				}

				number.Refresh();
			}
		}

		public void Create(RectTransform parent) {
			objects = new UINumber[count];
			for (int i = 0; i < objects.Length; ++i) {
				UINumber	instance = Instantiate(prefab);

				RectTransform rectTransform = instance.GetComponent<RectTransform>();
				rectTransform.SetParent(parent);
				rectTransform.localScale = Vector3.one;
				rectTransform.localPosition = Vector3.zero;
				rectTransform.gameObject.SetActive(false);
				objects[i] = instance;
			}
		}

		/// <summary>
		/// Returns the first inactive number without activating it. Two calls with no activation in
		/// between return the same object.
		/// </summary>
		public UINumber GetAvailable() {
			for (int i = 0; i < objects.Length; ++i) {
				UINumber number = objects[i];

				if (!number.gameObject.activeSelf) {
					return number;
				}
			}
			
			return null;
		}

		/// <summary>
		/// Deactivates every number, freeing the whole pool.
		/// </summary>
		public void Return() {
			for (int i = 0; i < objects.Length; ++i) {
				objects[i].gameObject.SetActive(false);
			}
		}
		#endregion
	}
	#endregion
}

/*
 * Shows one consumable as a title, a row of level points and an upgrade button. Setup binds the
 * consumable, sets this view and its id as click parameters, and applies the stored level.
 * SetSkillPoints writes the level back to the consumable and recolors the points.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISkill : MonoBehaviour {
	[Header("Text")]
	[SerializeField]
	private Text title;

	[SerializeField]
	[Header("Button")]
	private UIButton _button;

	private Data.Consumable consumable;

	[Header("Points")]
	[SerializeField]
	private Image[] pointForegrounds = new Image[0];

	[SerializeField]
	private Image[] pointBackgrounds = new Image[0];

	private Color color = Color.white;

	private bool isMaxed;

	public UIButton Button {
		get {
			return _button;
		}
	}

	public int SkillLevel {
		get;
		private set;
	}

	private void Awake() {
		EnableButton(false);
	}

	public void Setup(Data.Consumable consumable) {
		this.consumable = consumable;
		_button.SetParameters(this, consumable.Id);
		title.text = consumable.Name;
		for (int i = 0; i < pointForegrounds.Length; i++) {
			pointForegrounds[i].color = color;
		}
		SetSkillPoints(consumable.GetSkillLevel());
	}

	public void SetSkillPoints(int points) {
		SkillLevel = points;
		consumable.SetSkillLevel(points);
		for (int i = 0; i < pointBackgrounds.Length; i++) {
			// Points fill from the end of the array: with 3 backgrounds and 1 point, only index 2
			// takes the color field, and indices 0 and 1 get white.
			Color color = (pointBackgrounds.Length - i - 1 >= points) ? Color.white : this.color;
			pointBackgrounds[i].color = color;
		}
		// The skill counts as maxed once its level reaches the number of descriptions;
		// EnableButton then keeps the button off.
		isMaxed = (points >= consumable.Descriptions.Length);
	}

	public bool EnableButton(bool enabled) {
		_button.interactable = (enabled && !isMaxed);
		return _button.interactable;
	}
}

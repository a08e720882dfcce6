/*
 * Exposes two Text labels as Title and Value strings, reading and writing them directly with no
 * caching or formatting.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILabelField : MonoBehaviour {
	[Header("References")]
	[SerializeField]
	private Text titleText;

	[SerializeField]
	private Text valueText;

	public string Title {
		get {
			return titleText.text;
		}
		set {
			titleText.text = value;
		}
	}

	public string Value {
		get {
			return valueText.text;
		}
		set {
			valueText.text = value;
		}
	}
}

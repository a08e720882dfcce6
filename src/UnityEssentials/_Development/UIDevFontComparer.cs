/*
 * Takes typed text, shows its lower- and upper-case forms in read-only fields, and outputs each
 * distinct upper-case character once, in first-seen order.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIDevFontComparer : MonoBehaviour
{
	[SerializeField][Header("UI elements")] private InputField inputField;
	[SerializeField] private InputField lowerField;
	[SerializeField] private InputField upperField;
	[SerializeField] private InputField outputField;
	[SerializeField] private Button compareButton;
	
	
	private void Start()
	{
		// The case fields are disabled so they only display results.
		lowerField.enabled = false;
		upperField.enabled = false;

		compareButton.onClick.AddListener(OnCompareClicked);
	}

	private void OnCompareClicked()
	{
		string str = inputField.text;
		string lower = str.ToLower();
		string upper = str.ToUpper();

		lowerField.text = lower;
		upperField.text = upper;

		ArrayList list = new ArrayList();

		// ArrayList.Contains compares boxed chars by value, so repeats are skipped; "Hello"
		// becomes "HELLO" and then "HELO".
		for(int i = 0; i < upper.Length; i++)
		{
			char c = upper[i];

			if(!list.Contains(c))
				list.Add(c);
		}

		char[] chars = new char[list.Count];

		for(int i = 0; i < list.Count; i++)
		{
			chars[i] = (char)list[i];
		}

		string output = new string(chars);
		
		outputField.text = output;

		Debug.Log("Output chars: " + output.Length);
	}
}

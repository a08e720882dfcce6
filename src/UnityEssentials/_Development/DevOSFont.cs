/*
 * Lists the OS-installed font names in a text. Each button click switches that text to the next OS
 * font from FontUtility, wrapping around at the end.
 */
using UnityEngine;

public class DevOSFont : MonoBehaviour 
{
	[SerializeField] private UnityEngine.UI.Text output;
	[SerializeField] private UIButton button;

	private int at;
	
	
	private void Awake()
	{
		GetOSFonts();

		button.onClicked += OnButtonClicked;
	}

	private void GetOSFonts()
	{
		string[] names = Font.GetOSInstalledFontNames();

		string str = string.Empty;
		for(int i = 0; i < names.Length; i++)
		{
			str += names[i] + "\n";
		}

		output.text = str;
	}

	private void OnButtonClicked(params object[] objs)
	{
		string[] names = FontUtility.GetOSFonts();

		// at starts at 0, so the first click shows index 1; the modulo wraps back to 0 after the
		// last name.
		at = (at + 1) % names.Length;

		// Fonts created earlier are unloaded before the next one is created.
		FontUtility.UnloadAllCreatedFonts();

		Font font = FontUtility.CreateOSDynamicFont(names[at], 18);

		output.font = font;
	}
}

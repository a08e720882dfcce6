/*
 * Shows one character three ways: in the default text, in the given font, and as that font's glyph
 * index in hex, which is 0 when the font reports no info for it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDevLanguageChar : MonoBehaviour
{
	[SerializeField] private Text textArial;
	[SerializeField] private Text textCustom;
	[SerializeField] private Text textHex;

	
	public void Setup(Font font, char c)
	{
		textArial.text = c.ToString();

		CharacterInfo characterInfo;
		if(!font.GetCharacterInfo(c, out characterInfo))
		{
			// A default CharacterInfo leaves index at 0, so missing glyphs show "0".
			characterInfo = new CharacterInfo();
		}

		// The font size is saved before the font is assigned and reapplied afterwards.
		int backup = textCustom.fontSize;
		
		textCustom.font = font;
		textCustom.text = c.ToString();

		textCustom.fontSize = backup;

		textHex.text = characterInfo.index.ToString("X");
	}
}

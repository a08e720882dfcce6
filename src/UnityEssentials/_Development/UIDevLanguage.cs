/*
 * Builds one language's panel: a title plus one UIDevLanguageFont block per font, each rendering
 * every distinct character the language's string values use. Setup collects the characters once
 * and creates the font blocks. It then sets its own LayoutElement height to their total plus a
 * fixed 38. GetHeight returns that height so a parent list can size itself.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIDevLanguage : MonoBehaviour
{
	[SerializeField][Header("Title")] private Text title;
	[SerializeField][Header("Font")] UIDevLanguageFont prefab;
	[SerializeField] private RectTransform contentTransform;

	
	public void Setup(Font[] fonts, Language language, LanguageInformation information)
	{
		title.text = language.Key.ToString();

		char[] chars = GetCharacters(language, information);

		float maxTB = 0f;

		for(int i = 0; i < fonts.Length; i++)
		{
			Font font = fonts[i];
			
			UIDevLanguageFont languageFont = Instantiate(prefab);
			languageFont.Setup(font, chars);

			RectTransform rectTransform = languageFont.GetComponent<RectTransform>();
			rectTransform.SetParent(contentTransform);
			rectTransform.localScale = Vector3.one;

			maxTB += languageFont.GetHeight();
			
			languageFont.gameObject.SetActive(true);
		}

		LayoutElement layoutElement = GetComponent<LayoutElement>();

		// Both min and preferred heights get the same value; two font blocks of 200 each give 438.
		layoutElement.preferredHeight = layoutElement.minHeight = maxTB + 38f;
	}

	public float GetHeight()
	{
		LayoutElement layoutElement = GetComponent<LayoutElement>();

		return layoutElement.preferredHeight;
	}
	
	/// <summary>
	/// Only LVString values contribute. When the information is non-null and AllCaps, each string
	/// is upper-cased first. Newlines, carriage returns and spaces are skipped, repeats are
	/// dropped, and the result is sorted by char code, so "ba ab" yields ['a', 'b'].
	/// </summary>
	private static char[] GetCharacters(Language language, LanguageInformation information)
	{
		ArrayList chars = new ArrayList();

		for(int i = 0; i < language.Values.Length; i++)
		{
			LVString lvString = language.Values[i] as LVString;
			if(lvString != null)
			{
				string str = lvString.Value;
				
				if(information != null && information.AllCaps)
					str = str.ToUpper();
				
				for(int j = 0; j < str.Length; j++)
				{
					char c = str[j];
					if(c == '\n' || c == '\r' || c == ' ')
						continue;

					if(!chars.Contains(c))
						chars.Add(c);
				}
			}
		}

		char[] array = (char[])chars.ToArray(typeof(char));
		
		System.Array.Sort(array);

		return array;
	}
}

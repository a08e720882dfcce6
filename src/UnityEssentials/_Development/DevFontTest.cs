/*
 * Fills a vertical list with one UIDevLanguage panel per language file that loads, then sizes the
 * content to fit them. Awake walks ELanguage values 0 to 43 and skips any whose file returns null.
 * It adds each panel's height to the layout's top and bottom padding, and adds spacing only
 * between panels.
 */
using UnityEngine;
using UnityEngine.UI;

public class DevFontTest : MonoBehaviour
{
	[Header("Prefab")]
	[SerializeField] private UIDevLanguage prefab;

	[SerializeField][Header("Content")] private RectTransform contentTransform;

	[Header("Fonts")]
	[SerializeField] private Font[] fonts = new Font[0];
	
	
	private void Awake()
	{
		VerticalLayoutGroup vertical = contentTransform.GetComponent<VerticalLayoutGroup>();
		float maxTB = vertical.padding.top + vertical.padding.bottom;

		int result = 0;

		Languages languages = DataStorage.LoadFile<Languages>();

		for (int i = 0; i < 44; i++)
		{
			ELanguage langType = (ELanguage)(byte)i;
			Language lang = DataStorage.LoadFile<Language>("Language/" + langType.ToString());
			
			if(lang == null)
				continue;

			UIDevLanguage uiLanguage = Instantiate(prefab);
			// Setup has to run before GetHeight, because the height is read from the LayoutElement
			// that Setup fills in.
			uiLanguage.Setup(fonts, lang, languages.Get(langType));

			maxTB += uiLanguage.GetHeight();
			
			RectTransform rectTransform = uiLanguage.GetComponent<RectTransform>();
			rectTransform.SetParent(contentTransform);
			rectTransform.localScale = Vector3.one;
			
			uiLanguage.gameObject.SetActive(true);

			result++;
		}

		// Counts only the gaps between panels: 3 panels give 2 gaps, and 0 panels give Clamp(-1,
		// 0, 0) = 0.
		maxTB += vertical.spacing * Mathf.Clamp(result - 1, 0, result);

		contentTransform.sizeDelta = new Vector2(contentTransform.sizeDelta.x, maxTB);
	}
}

/*
 * Renders one font's block: the font name as title and a grid cell per character. It then sets its
 * own LayoutElement height from the grid's row count, which the parent panel sums.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDevLanguageFont : MonoBehaviour
{
	[SerializeField][Header("Title")] private Text title;
	[SerializeField][Header("Chars")] private UIDevLanguageChar prefab;
	[SerializeField] private RectTransform contentTransform;


	public void Setup(Font font, char[] chars)
	{
		title.text = font.name;

		for(int i = 0; i < chars.Length; i++)
		{
			UIDevLanguageChar languageChar = Instantiate(prefab);
			languageChar.Setup(font, chars[i]);

			RectTransform rectTransform = languageChar.GetComponent<RectTransform>();
			rectTransform.SetParent(contentTransform);
			rectTransform.localScale = Vector3.one;
			
			languageChar.gameObject.SetActive(true);
		}

		LayoutElement layoutElement = GetComponent<LayoutElement>();

		layoutElement.minHeight = layoutElement.preferredHeight = GetHeight();
	}

	public float GetHeight()
	{
		GridLayoutGroup group = contentTransform.GetComponent<GridLayoutGroup>();

		// One child is left out of the count, and constraintCount is treated as cells per row: 21
		// children with 10 per row give 20 / 10 = 2 rows, and 22 children give 3.
		int rows = Mathf.CeilToInt((float)(contentTransform.childCount - 1) / (float)group.constraintCount);

		// Two rows of 40 with row spacing 5 and padding 10 and 10 give 80 + 5 + 24 + 20 = 129.
		return rows * group.cellSize.y + Mathf.Clamp(rows - 1, 0, rows) * group.spacing.y + 24 + group.padding.top + group.padding.bottom;
	}
}

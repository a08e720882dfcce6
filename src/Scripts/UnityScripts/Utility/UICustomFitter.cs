/*
 * Widens its own RectTransform to the rendered width of a Text plus some extra elements,
 * recomputed on enable and whenever the inspector changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICustomFitter : MonoBehaviour {

	[SerializeField]
	private Text text;
    private Font font;

	private RectTransform rectTransform;
    [Header("Elements")]
    [SerializeField]
	private RectTransform[] elements = new RectTransform[0];

	void Awake ()
	{
		rectTransform = GetComponent<RectTransform>();
	}

	void OnEnable ()
	{
		Set();	
	}

	void OnValidate()
	{
		if(rectTransform == null)
			rectTransform = GetComponent<RectTransform>();

		Set();
	}
	
	public void Set()
	{
        float width = 0;
        // With no font, the width is left unchanged.
        font = text.font;

        if (font == null)
        {
            return;
        }

        for (int i = 0; i < text.text.Length; i++)
        {
            CharacterInfo characterInfo;
            float factor = 1.0f;

            // Dynamic fonts give metrics at the requested size, while static fonts give them at
            // their own size, so advances are scaled: a 32 px font drawn at 16 uses a factor of
            // 0.5, turning an advance of 20 into 10.
            if (font.dynamic)
                font.GetCharacterInfo(text.text[i], out characterInfo, text.fontSize);
            else
            {
                font.GetCharacterInfo(text.text[i], out characterInfo);
                factor = (float)text.fontSize / (float)font.fontSize;
            }
            width += characterInfo.advance * factor;
        }

        // Each element adds its x offset and its width, so the fitted rect also covers icons or
        // gaps next to the text.
        for (int i = 0; i < elements.Length; i++)
		{
			width += elements[i].anchoredPosition.x;
			width += elements[i].rect.width;
		}

		rectTransform.sizeDelta = new Vector2(width, rectTransform.sizeDelta.y);
		rectTransform.anchoredPosition = Vector2.zero;
    }
}

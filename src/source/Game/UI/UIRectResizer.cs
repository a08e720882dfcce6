/*
 * Every frame, sets the root rect's width to the content's width plus padding on both sides and
 * keeps its height; for example, content 300 with padding 20 gives 340.
 */
using UnityEngine;

public class UIRectResizer : MonoBehaviour {

    [Header("Root Content")]
    [SerializeField] private RectTransform rootRectTransform;

    [SerializeField]
    private RectTransform contentRectTransform;
    [SerializeField]
    private float sidePadding;


	// Update is called once per frame
	void Update () {
        Vector2 newSizeDelta = new Vector2(this.contentRectTransform.rect.width + this.sidePadding * 2, this.rootRectTransform.sizeDelta.y);
        this.rootRectTransform.sizeDelta = newSizeDelta;
	}
}

/*
 * Once at start, scales this object so 512 reference units of content fill the screen height left
 * below a 116-unit top bar.
 */
using UnityEngine;

public class UIScale : MonoBehaviour
{
    [SerializeField]
    private Canvas canvas;

    private float topBtnHeight = 116;
    private float contentHeight = 512;

    private void Start()
    {
        float scaleFactor = canvas.scaleFactor;
        float scl = topBtnHeight * scaleFactor / Screen.height;
        float newHeight = (1 - scl) * Screen.height;

        float newScale = contentHeight * scaleFactor;

        // Example: screen height 1920 and scale factor 2 give (1920 - 232) / 1024, about 1.65.
        float ratio = newHeight / newScale;

        transform.localScale = new Vector3(ratio, ratio, 1);
    }
}

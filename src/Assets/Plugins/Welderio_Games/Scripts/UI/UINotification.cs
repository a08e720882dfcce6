/*
 * Shows or hides a badge by enabling its background image and text while leaving the GameObject
 * active; IsVisible mirrors the last call. With useNumbers set, the text shows the count passed to
 * Show, otherwise the fixed numberSubstitute, so Show() displays "1" or the substitute.
 */
using UnityEngine;
using UnityEngine.UI;

public class UINotification : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField]
    private Text notificationText = null;
    [SerializeField]
    private Image background = null;

    [Header("Text settings")]
    [SerializeField]
    private bool useNumbers = false;
    [SerializeField]
    private string numberSubstitute = string.Empty;

    private bool _isVisible = false;

    public bool IsVisible { get { return _isVisible; } }

    public void Show()
    {
        Show(1);
    }
    public void Show(int count)
    {
        _isVisible = true;
        SetElementsActive(true);

        if(useNumbers)
        {
            notificationText.text = count.ToString();
        }
        else
        {
            notificationText.text = numberSubstitute;
        }
    }
    public void Hide()
    {
        _isVisible = false;
        SetElementsActive(false);
    }

    private void SetElementsActive(bool active)
    {
        background.enabled = active;
        notificationText.enabled = active;
    }
}

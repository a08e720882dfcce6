/*
 * Error popup: Show fills in the message and reveals the popup with its background, and the button
 * hides both and then calls onClosed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIErrorPopup : MonoBehaviour {
    [SerializeField]
    private Text text;
    [SerializeField]
    private UIButton button;
    [SerializeField]
    private GameObject background;

    public Action onClosed;

    private void Awake () {
        button.onClicked += OnBackButtonClicked;
    }

    public void Show(string message)
    {
        text.text = message;
        background.SetActive(true);
        gameObject.SetActive(true);
    }

    private void OnBackButtonClicked(object[] obj)
    {
        gameObject.SetActive(false);
        background.SetActive(false);

        // onClosed runs after hiding, so a listener can call Show again.
        if(onClosed != null)
        {
            onClosed();
        }
    }
}

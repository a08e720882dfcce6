/*
 * Wraps a Unity Button so that clicks obey this component's own interactable flag rather than the
 * Button's. Awake copies the Button's state and then forces the Button to stay clickable, so
 * presses on an inactive button still arrive and play the inactive sound. A click is dropped
 * entirely when the nearest UIForm ancestor has input disabled. Otherwise a sound plays, and only
 * an interactable button passes the SetParameters values to onClicked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class UIButton : MonoBehaviour {
	public Action<object[]> onClicked;

	[SerializeField]
	[HideInInspector]
	protected Button button;

	private Text textObject;

	/// <summary>
	/// Passed unchanged to onClicked; stays empty until SetParameters is called.
	/// </summary>
	private object[] parameters = new object[0];

	[SerializeField]
	[Header("Audio")]
	private EAudioClip buttonPressSound = EAudioClip.UIButton;

	[SerializeField]
	private EAudioClip buttonInactivePressSound = EAudioClip.UIButtonInactive;

	private bool isInteractable = true;

	public string text {
		get {
			return GetText();
		}
		set {
			SetText(value);
		}
	}

	public virtual bool interactable {
		get {
			return isInteractable;
		}
		set {
			isInteractable = value;
		}
	}

	protected virtual void Awake() {
		if (button == null) {
			button = base.GetComponent<Button>();
		}
		button.onClick.AddListener(OnClickedButton);
		isInteractable = button.interactable;
		button.interactable = true;
		textObject = base.GetComponent<Text>();
		if (textObject == null) {
			textObject = base.GetComponentInChildren<Text>();
		}
	}

	public void SetParameters(params object[] objs) {
		parameters = objs;
	}

	private string GetText() {
		return (!(textObject != null)) ? string.Empty : textObject.text;
	}

	private void SetText(string str) {
		if (textObject != null) {
			textObject.text = str;
		}
	}

	public bool EnabledInHierarchy() {
		UIForm componentInRoot = this.GetComponentInRoot<UIForm>();
		// With no UIForm among the ancestors, the button counts as enabled.
		return !(componentInRoot != null) || componentInRoot.IsInputEnabled;
	}

	public void Click() {
		OnClickedButton();
	}

	private void OnClickedButton() {
		if (!EnabledInHierarchy()) {
			return;
		}
		if (MonoSingleton<UIAudioController>.Instance != null) {
			if (isInteractable && buttonPressSound != EAudioClip.None) {
				MonoSingleton<UIAudioController>.Instance.PlaySfx(buttonPressSound);
			}
			else if (!isInteractable && buttonInactivePressSound != EAudioClip.None) {
				MonoSingleton<UIAudioController>.Instance.PlaySfx(buttonInactivePressSound);
			}
		}
		if (isInteractable && onClicked != null) {
			onClicked(parameters);
		}
	}

	private T GetComponentInRoot<T>() where T : Component {
		// The search starts at the parent, so a UIForm on this object itself is skipped; the
		// nearest match walking upward wins.
		for (Transform transform = base.transform.parent; transform != null; transform = transform.parent) {
			T component = transform.GetComponent<T>();
			if (component != null) {
				return component;
			}
		}
		return null;
	}
}

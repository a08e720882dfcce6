using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Splash loading screen of the Start scene: shows what is being done (downloading files x/y, loading) and
/// stays over the game until the Main or Game scene hides it.
/// </summary>
public class LoadingScreenStart : MonoSingleton<LoadingScreenStart>
{
	public enum EType : byte
	{
		Downloading = 0,
		Loading
	}

	#region Fields
	[Header("Progress")]
	[SerializeField]
	private Text _text;
	[SerializeField]
	private Image _progressImage;

	[Header("Texts")]
	[PALocalization]
	[SerializeField]
	private string _downloadingKey = "Downloading";
	[PALocalization]
	[SerializeField]
	private string _loadingKey = "Loading";
	#endregion

	#region Unity
	protected override void Awake()
	{
		base.Awake();

		if (IsInstance(this))
			DontDestroyOnLoad(gameObject);
	}
	#endregion

	#region Public
	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void Set(EType type, int current, int total)
	{
		string key = type == EType.Downloading ? _downloadingKey : _loadingKey;
		string label;
		Localization.TryGet(key, out label, key);

		_text.text = type == EType.Downloading && total > 0 ? label + " " + current + "/" + total : label;
		_progressImage.fillAmount = total > 0 ? Mathf.Clamp01((float)current / total) : 0f;
	}
	#endregion
}

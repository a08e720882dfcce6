using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loading screen between Main and Game (scene "LoadingPlayUI"). Hidden until a scene change shows it;
/// when going into a level it shows the level's number, world and the enemy strip as the play form had it.
/// </summary>
public class LoadingScreenPlay : MonoSingleton<LoadingScreenPlay>
{
    #region Fields
    [Header("Level")]
    [SerializeField]
    private GameObject _levelRoot;
    [SerializeField]
    private Text _levelNumberText;
    [SerializeField]
    private Text _levelNameText;

    [Header("Enemies")]
    [SerializeField]
    private RectTransform _unitContent;
    [SerializeField]
    private ScrollRect _unitScrollRect;
    #endregion

    #region Unity
    protected override void Awake()
    {
        base.Awake();

        if (!IsInstance(this))
            return;

        DontDestroyOnLoad(gameObject);
        gameObject.SetActive(false);
    }
    #endregion

    #region Public
    public void Show()
    {
        _levelRoot.SetActive(false);
        gameObject.SetActive(true);
    }

    public void Show(Data.LevelInfo info, Data.Level level)
    {
        Data.World world = DataStorage.Worlds.Get(info.WorldId);

        _levelNumberText.text = info.GetAbsoluteLevelNumber().ToString();
        _levelNameText.text = world != null ? world.Title : string.Empty;
        _levelRoot.SetActive(true);
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void SetContentSize(Vector2 size)
    {
        _unitContent.sizeDelta = size;
    }

    public void SetEnemyScrollPosition(Vector2 position)
    {
        _unitScrollRect.normalizedPosition = position;
    }
    #endregion
}

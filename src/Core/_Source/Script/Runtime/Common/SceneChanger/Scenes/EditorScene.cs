/*
 * Scene step for the LevelEditor level. After loading, it adds GameUI additively, points the UI
 * canvas at the main camera and, if Set was called beforehand, sets up the level controller with
 * the chosen level.
 */
using System.Collections;
using UnityEngine;

public class EditorScene : Scene
{
    [HideInInspector]
    [SerializeField]
    private bool isLoadingLevel;
    [HideInInspector]
    [SerializeField]
    private Data.LevelInfo levelInfo;

    public override string Level
    {
        get
        {
            return "LevelEditor";
        }
    }

    public void Set(Data.LevelInfo levelInfo)
    {
        this.levelInfo = levelInfo;
        this.isLoadingLevel = true;
    }

    public override IEnumerator Post()
    {
        AsyncOperation operation = Application.LoadLevelAdditiveAsync("GameUI");

        while (!operation.isDone)
        {
            yield return null;
        }

        Canvas canvas = MonoSingleton<UIManager>.Instance.GetComponent<Canvas>();
        canvas.worldCamera = Camera.main;

        if (isLoadingLevel)
        {
            LevelController controller = FindObjectOfType<LevelController>();
            Data.Level level = DataStorage.GetLevel(levelInfo.LevelId);
            Data.Environment environment = DataStorage.GetEnvironment(levelInfo.EnvironmentId);

            controller.Setup(levelInfo, level, environment, null);
        }

        // Reset so a later editor load without Set opens no level.
        isLoadingLevel = false;

        yield return null;
    }
}

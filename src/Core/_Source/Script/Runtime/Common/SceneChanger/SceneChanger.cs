/*
 * Persistent singleton that switches between the scenes in its serialized array, indexed by EScene
 * value. ChangeTo starts a coroutine that waits for any running change, records the previous and
 * current scene, then runs the new scene's Prepare, the old scene's Unload, and the new scene's
 * Preload, Load and Post, firing the start and completion events around them. Awake forces a load
 * of the configured starting scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneChanger : MonoSingleton<SceneChanger>
{
    #region Fields

    private Scene current;

    [SerializeField]
    [Header("Delay")]
    private float delay;

    public Action<EScene, EScene> onSceneLoadingStarted;
    public Action<EScene> onSceneLoadedCompleted;

    private bool isLoading;

    #endregion

    #region Editable Fields

    [SerializeField]
    private Scene[] scenes = new Scene[] { };

    [Header("Scenes")]
    [SerializeField]
    private EScene currentScene = EScene.Main;
    [SerializeField]
    private EScene _previousScene = EScene.Main;

    #endregion

    #region Properties

    public EScene PreviousScene { get { return _previousScene; } }
    /// <summary>
    /// Counts as loading while the flag is set or while the current scene has not finished loading.
    /// </summary>
    public bool IsLoading { get { return current != null ? !current.IsDone || isLoading : isLoading; } }
    public float Progress { get { return current != null ? current.Progress : 0f; } }
    public bool IsDone { get { return current != null ? current.IsDone : false; } }
    public EScene Current { get { return currentScene; } }

    #endregion

    #region MonoSingleton

    protected override void Awake()
    {
        base.Awake();

        if (MonoSingleton<SceneChanger>.Instance != null && !MonoSingleton<SceneChanger>.Instance.Equals(this))
        {
            Destroy(this.gameObject);
            return;
        }

        DontDestroyOnLoad(this.gameObject);

        ChangeTo(currentScene, true);
    }

    #endregion

    #region Methods

    public void ChangeTo(EScene scene, bool isForced = false)
    {
        // isForced allows reloading the scene that is already current, as Awake does.
        if (currentScene != scene || isForced)
        {
            StartCoroutine(DoChangeTo(scene));
        }
    }

    public IEnumerator DoChangeTo(EScene scene)
    {
        // Changes run one at a time; a later request waits here until the running one finishes.
        while (IsLoading)
        {
            yield return null;
        }

        isLoading = true;

        if (onSceneLoadingStarted != null)
        {
            onSceneLoadingStarted(currentScene, scene);
        }

        // When the same scene is reloaded, PreviousScene keeps the last different scene.
        if (currentScene != scene)
        {
            this._previousScene = currentScene;
        }

        this.currentScene = scene;

        Scene previous = current;
        // The array order must match the EScene values.
        current = scenes[(byte)scene];

        yield return new WaitForSeconds(delay);

        // The new scene prepares before the old one unloads, so for example a loading screen can
        // already be shown.
        yield return StartCoroutine(current.Prepare());

        if (previous != null)
        {
            yield return StartCoroutine(previous.Unload());
        }

        if (scenes.Length <= (byte)scene)
        {
            yield break;
        }

        yield return StartCoroutine(current.Preload());
        yield return StartCoroutine(current.Load());
        yield return StartCoroutine(current.Post());

        if (onSceneLoadedCompleted != null)
        {
            onSceneLoadedCompleted(currentScene);
        }

        // The flag is cleared only here, after Post and the completion event.
        isLoading = false;
    }

    public Scene GetScene(EScene scene)
    {
        if (scenes.Length <= (byte)scene)
        {
            return null;
        }

        return scenes[(byte)scene];
    }

    private Scene GetCurrentScene()
    {
        for (int i = 0; i < scenes.Length; i++)
        {
            if (Application.loadedLevelName.Equals(scenes[i].Level))
            {
                return scenes[i];
            }
        }

        return null;
    }

    #endregion
}

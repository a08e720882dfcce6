/*
 * Base for the scene steps that SceneChanger runs in order: Prepare, Unload on the previous scene,
 * then Preload, Load and Post. Load reports Progress from 0 to 0.9 while loading the level and
 * fills the last tenth while unused assets are unloaded, then sets IsDone.
 */
using System;
using System.Collections;
using UnityEngine;

public abstract class Scene : MonoBehaviour
{
    public abstract string Level { get; }

    public float Progress { get; protected set; }
    public bool IsDone { get; protected set; }

    public virtual IEnumerator Unload()
    {
        yield return null;
    }

    public virtual IEnumerator Prepare()
    {
        Progress = 0f;
        IsDone = false;

        yield return null;
    }

    public virtual IEnumerator Preload()
    {
        yield return null;
    }

    public virtual IEnumerator Load()
    {
        AsyncOperation operation = null;

        // Skips the level load when that level is already loaded, so only the asset cleanup runs.
        if (!Application.loadedLevelName.Equals(Level))
        {
            operation = Application.LoadLevelAsync(Level);

            while (!operation.isDone)
            {
                // For example, level progress 0.5 shows as 0.45.
                Progress = operation.progress * 0.9f;
                yield return null;
            }
        }

        operation = Resources.UnloadUnusedAssets();

        while (!operation.isDone)
        {
            Progress = 0.9f + operation.progress * 0.1f;
            yield return null;
        }

        Progress = 1f;
        IsDone = true;

        yield return null;
    }

    public virtual IEnumerator Post()
    {
        Resources.UnloadUnusedAssets();
        GC.Collect();
        yield return null;
    }
}

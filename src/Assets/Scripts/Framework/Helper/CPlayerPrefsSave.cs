using UnityEngine;

// Flushes CPlayerPrefs to disk: important changes at once, others every few seconds, and always on pause and quit.
// Lives in the first scene; the first SetAutoSave call creates it when the scene has none.
public class CPlayerPrefsSave : MonoCreateSingleton<CPlayerPrefsSave>
{
    [SerializeField]
    private float _interval = 5f;

    private static bool autoSave = true;
    private float lastSaveTime;

    public static void SetAutoSave(bool enabled)
    {
        autoSave = enabled;
        if (Instance != null && enabled)
            Instance.Update();
    }

    protected override void Awake()
    {
        base.Awake();
        if (IsInstance(this))
            DontDestroyOnLoad(gameObject);
    }

    private void Update()
    {
        if (!autoSave || !CPlayerPrefs.IsDirty)
            return;
        if (CPlayerPrefs.SavePriority == CPlayerPrefs.EPriority.Important || Time.realtimeSinceStartup - lastSaveTime >= _interval)
            Save();
    }

    private void OnApplicationPause(bool paused)
    {
        if (paused)
            Save();
    }

    private void OnApplicationQuit()
    {
        CPlayerPrefs.SetAsDirty();
        Save();
    }

    private void Save()
    {
        CPlayerPrefs.Save();
        lastSaveTime = Time.realtimeSinceStartup;
    }
}

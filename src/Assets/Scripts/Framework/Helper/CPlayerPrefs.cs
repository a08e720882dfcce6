/*
 * Wraps PreviewLabs.PlayerPrefs with typed getters and setters that track whether anything
 * changed, so Save writes to storage only when needed. Each setter reads the old value, writes the
 * new one, and marks the store dirty only on a real change. SavePriority remembers whether any
 * pending change was Important until the next Save clears it.
 */
using UnityEngine;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public static class CPlayerPrefs
{
    public enum EPriority : byte
    {
        Normal,
        Important
    }

    public static EPriority SavePriority { get; private set; }
    public static bool IsDirty { get; private set; }
    /// <summary>
    /// When true, setters log each changed key, value and priority.
    /// </summary>
    private static bool printDebug = false;

    public static bool GetBoolean(string key, bool defaultValue = false)
    {
        return PlayerPrefs.GetBool(key, defaultValue);
    }

    public static byte GetByte(string key, byte defaultValue = 0)
    {
        // The value is stored as an int, and the cast keeps only the low byte, so a stored 300
        // reads back as 44.
        return (byte)GetInt(key, (int)defaultValue);
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static float GetFloat(string key, float defaultValue = 0F)
    {
        return PlayerPrefs.GetFloat(key, defaultValue);
    }

    public static string GetString(string key, string defaultValue = "")
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static void SetBoolean(string key, bool value, EPriority priority = EPriority.Normal)
    {
        // Old values are read with the type's default. Writing that default to a missing key
        // therefore stores it without marking dirty, as with SetInt on an absent key with 0.
        var oldValue = GetBoolean(key); // Default value is false
        PlayerPrefs.SetBool(key, value);

        // Set as dirty
        if (oldValue == value) return;
        SetAsDirty(priority);

        if (printDebug) Debug.Log(key + ": " + value + " (" + priority.ToString() + ")");
    }

    public static void SetByte(string key, byte value, EPriority priority = EPriority.Normal)
    {
        var oldValue = GetByte(key);
        SetInt(key, value);

        // Set as dirty
        if (oldValue == value) return;
        SetAsDirty(priority);

        if (printDebug) Debug.Log(key + ": " + value + " (" + priority.ToString() + ")");
    }

    public static void SetInt(string key, int value, EPriority priority = EPriority.Normal)
    {
        var oldValue = GetInt(key);
        PlayerPrefs.SetInt(key, value);

        // Set as dirty
        if (oldValue == value) return;
        SetAsDirty(priority);

        if (printDebug) Debug.Log(key + ": " + value + " (" + priority.ToString() + ")");
    }

    public static void SetFloat(string key, float value, EPriority priority = EPriority.Normal)
    {
        var oldValue = GetFloat(key);
        PlayerPrefs.SetFloat(key, value);

        // Set as dirty
        if (oldValue == value) return;
        SetAsDirty(priority);

        if (printDebug) Debug.Log(key + ": " + value + " (" + priority.ToString() + ")");
    }

    public static void SetString(string key, string value, EPriority priority = EPriority.Normal)
    {
        var oldValue = GetString(key);
        PlayerPrefs.SetString(key, value);

        // Set as dirty
        if (oldValue == value) return;
        SetAsDirty(priority);

        if (printDebug) Debug.Log(key + ": " + value + " (" + priority.ToString() + ")");
    }

    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(key);

        // Deleting always marks dirty with Normal priority, even if the key did not exist.
        SetAsDirty();
    }

    public static void DeleteAll()
    {
        // Flushes immediately instead of going through Save, so IsDirty and SavePriority keep
        // their previous values.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Flush();
    }

    public static void Save()
    {
        // Does nothing when no change has been recorded since the last flush.
        if (IsDirty == false) return;

        PlayerPrefs.Flush();

        IsDirty = false;
        SavePriority = EPriority.Normal;

        if (Debug.isDebugBuild || Application.isEditor)
            Debug.LogWarning("CPlayerPrefs: Flush!");
    }

    public static void SetAsDirty(EPriority priority = EPriority.Normal)
    {
        IsDirty = true;

        // Important is sticky: once set, later Normal calls cannot lower it until Save resets it.
        if (SavePriority != EPriority.Important)
            SavePriority = priority;
    }
}

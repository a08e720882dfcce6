/*
 * Reports the app version and the device identifier, either raw or passed through
 * CryptographyHelper's hash.
 */
using UnityEngine;

public static class DeviceUtility
{
    public static string GetVersion()
    {
        return Application.version;
    }

    public static string GetUniqueDeviceIdentifier(bool hashed)
    {
        string id = SystemInfo.deviceUniqueIdentifier;
        return hashed ? CryptographyHelper.CalculateMd5Hash(id) : id;
    }
}

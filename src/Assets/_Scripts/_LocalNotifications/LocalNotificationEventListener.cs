using UnityEngine;

/// <summary>
/// Start has an empty body, so this component does nothing at runtime.
/// </summary>
public class LocalNotificationEventListener : MonoBehaviour
{
    private void Start()
    {
    }
}

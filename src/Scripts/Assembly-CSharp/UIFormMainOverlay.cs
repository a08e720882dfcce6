/*
 * Empty UIForm subclass that the main form shows on tap-to-start and hides before opening the map.
 */
using UnityEngine;

public class UIFormMainOverlay : UIForm
{
}

/*
 * Scene step that loads the DevLevelSelection level with the base behavior.
 */
using UnityEngine;

public class DevLevelSelectionScene : Scene
{
    public override string Level
    {
        get
        {
            return "DevLevelSelection";
        }
    }
}

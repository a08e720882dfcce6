/*
 * Shows the remaining throws of a targets game mode, set in Setup and then updated from the
 * targets' throwUsed event.
 */
#region Using Directives

using UnityEngine;
using UnityEngine.UI;

#endregion

/// <summary>
/// The class controlling the targets form.
/// </summary>
public class UIFormGMTargets : UIForm
{
    #region Editor Properties

    [Header("Throw Counter")]
    [SerializeField]
    private Text throwsText;
    
    #endregion
    #region Public Functions

    public void Setup(GMCTargets targets)
    {
        throwsText.text = targets.ThrowsRemaining.ToString();
        targets.throwUsed += OnThrowUsed;
    }
    
    #endregion
    #region Private Functions

    private void OnThrowUsed(int throwsLeft)
    {
        throwsText.text = throwsLeft.ToString();
    }
    
    #endregion
}

/*
 * Flashes a white image when a level restarts from a wave, then fades its alpha back to zero over
 * scaled game time and hides the form once it is fully transparent.
 */
#region Using Directives

using UnityEngine;
using UnityEngine.UI;

#endregion

/// <summary>
/// The class handling the effect that happens when retrying a level.
/// </summary>
public class UIFormBlink : UIForm
{
    #region Editor Properties

    [SerializeField]
    private Image image;
    [SerializeField]
    private float disappearSpeed = 1.0f;
    
    #endregion
    #region Monobehaviour Functions

    protected override void Awake()
    {
        base.Awake();

        LevelController.Instance.onLevelRestartedFrom += OnLevelRestartedFrom;
    }
    
    private void Update()
    {
        // The fade follows the game's time scale as well as frame time; with disappearSpeed 1 and
        // a time scale of 1, a full white flash fades out in one second.
        float delta = Time.deltaTime * GameTime.TimeScale * disappearSpeed;

        Color color = image.color;
        color.a = Mathf.Clamp01(color.a - delta);
        image.color = color;
        
        // Clamp01 makes the alpha land exactly on zero, so this equality check is reached.
        if (color.a == 0.0f)
        {
            SetVisibility(false);
        }
    }

    #endregion
    #region Public Functions

    public override void SetVisibility(bool visible, 
                                       bool immediately = false)
    {
        base.SetVisibility(visible, immediately);
        
        // Resetting to opaque white on every show restarts the flash even if a previous fade had
        // not finished.
        if (visible)
        {
            image.color = Color.white;
        }
    }
    
    #endregion
    #region Private Functions

    private void OnLevelRestartedFrom(int waveIndex)
    {
        SetVisibility(true);
    }

    #endregion
}

/*
 * Draws a large objective card whose look follows the objective's collected and unlocked flags.
 * Awake and every Set call give each greyscale image its own copy of its material, so writing the
 * shader's _Scale float changes only this card. Set then picks the text and tint colours, the lock
 * overlay, and the locked or unlocked child from those two flags.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILargeObjective : MonoBehaviour
{
    [SerializeField, Header("Graphics")]
    private Image[] toGreyscale;
    [SerializeField] Image[] toTint;
    [SerializeField] UILockable lockable;
    [SerializeField, Header("Unlocked")]
    private GameObject  unlockObj;
    [SerializeField] Text   text;
    [SerializeField] Text   textPts;
    [SerializeField, Header("Locked")]
    private GameObject  lockedObj;
    [SerializeField, Header("Text Color")]
    private Color activeColor = Color.white;
    [SerializeField] private Color inactiveColor = Color.white;

    private Material copyMaterial;
    [SerializeField] Color notFulfilled = new Color();
    [SerializeField] Color fulfilled = new Color();

    #region MonoBehaviour Functions
    
    private void Awake()
    {
        for(int i = 0; i < toGreyscale.Length; i++) {
            copyMaterial = new Material(toGreyscale[i].material);
            toGreyscale[i].material = copyMaterial;
           }
    }

    private void OnDestroy()
    {
        Destroy(copyMaterial);
    }

    #endregion
    
    public void Set(Data.Objective objective, Data.ObjectiveInfo objectiveInfo)
    {
        for(int i = 0; i < toGreyscale.Length; i++) {
            copyMaterial = new Material(toGreyscale[i].material);
            toGreyscale[i].material = copyMaterial;
           }

        text.text = objective.GetDescription(objectiveInfo.Value);
        text.color = objective.IsCollected ? activeColor : inactiveColor;
        // The lock overlay stays on until the objective is collected, while lockedObj below
        // follows IsUnlocked instead, so the two can disagree.
        lockable.SetLock(!objective.IsCollected);

        // textPts is optional and only mirrors the main text colour.
        if (textPts!=null)
            textPts.color = text.color;

        for (int i = 0; i < toGreyscale.Length; i++)
        {
            // _Scale is 1 for a collected objective and 0 otherwise; what that value does depends
            // on the image's shader.
            toGreyscale[i].material.SetFloat("_Scale", objective.IsCollected ? 1.0f : 0.0f);
        }

        for (int i = 0; i < toTint.Length; i++)
        {
            toTint[i].color = objective.IsCollected ? fulfilled : notFulfilled;
        }

        // Both children are optional; when both are assigned, exactly one of them is active.
        if (lockedObj != null)
        {
            lockedObj.SetActive(!objective.IsUnlocked);
        }

        if (unlockObj != null)
        {
            unlockObj.SetActive(objective.IsUnlocked);
        }
    }

    #region Public Functions

    public void SetVisibility(bool visible)
    {
        gameObject.SetActive(visible);
    }

    #endregion
}

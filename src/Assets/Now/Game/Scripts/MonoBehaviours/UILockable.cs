/*
 * Toggles between an unlocked and a locked content root, skipping any root that is not assigned;
 * Set is an empty hook for subclasses.
 */
using UnityEngine;

public class UILockable : MonoBehaviour
{
    [Header("Content roots")]
    [SerializeField]
    private GameObject unlockedContent;
    [SerializeField]
    private GameObject lockedContent;

    public virtual void Set(params int[] ids)
    {

    }

    public virtual void SetLock(bool isLocked)
    {
        if (unlockedContent != null)
            unlockedContent.SetActive(!isLocked);

        if (lockedContent != null)
            lockedContent.SetActive(isLocked);
    }
}

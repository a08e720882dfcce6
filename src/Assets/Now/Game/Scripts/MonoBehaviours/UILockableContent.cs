/*
 * A lockable UI item with an id, an optional rotated image, and a button that is clickable only
 * while the item is unlocked.
 */
using UnityEngine.UI;
using UnityEngine;

public class UILockableContent : UILockable
{
    [SerializeField]
    [Header("Image")]
    private Image image;

    [SerializeField]
    [Header("Button")]
    private UIButton _button;

    private int _id;
    public int Id { get { return _id; } }

    public UIButton Button { get { return _button; } }

    public Vector3 Position
    {
        get
        {
            return GetComponent<RectTransform>().localPosition;
        }
    }

    public override void Set(params int[] ids)
    {
        base.Set(ids);

        // Only a single id is forwarded to the button; any other count of ids is ignored.
        if (ids.Length != 1)
            return;

        _button.SetParameters(ids[0]);
    }

    public void Set(int id, Sprite sprite, bool isUnlocked, float angle)
    {
        _id = id;

        // Routes the id through the params overload so the button receives it.
        Set(_id);

        if (image != null &&
           sprite != null)
        {
            image.sprite = sprite;
            // Rotates the image by angle degrees around the z axis.
            image.rectTransform.localRotation = Quaternion.AngleAxis(angle, new Vector3(0, 0, 1));
        }

        SetLock(!isUnlocked);
    }

    public override void SetLock(bool isLocked)
    {
        base.SetLock(isLocked);

        // Locking also disables the button, in addition to swapping the content roots.
        _button.interactable = !isLocked;
    }

    public void SetScale(float scale)
    {
        RectTransform rt = GetComponent<RectTransform>();
        rt.localScale = new Vector3(scale, scale, scale);
    }

    public void SetVisibility(bool visible)
    {
        gameObject.SetActive(visible);
    }
}

/*
 * Maps equipment types to Spine slot names through the inspector list. It then hides or shows a
 * slot by its colour alpha, and scales every sprite attacher bound to that slot name.
 */
using System;
using Spine;
using Spine.Unity;
using UnityEngine;

// Slots of a Spine unit: shows/hides the Spine slot that draws an equipment and scales the sprite attached to it.
public class SpineSlotController : SlotController
{
    [Serializable]
    public struct SlotName
    {
        public EEquipmentType type;
        public string slot;
    }

    #region Variables
    [SerializeField]
    private SlotName[] _slotNames = new SlotName[0];

    private SkeletonRenderer _skeletonRenderer;
    #endregion

    #region Methods
    public void SetSlotGraphicsVisibility(EEquipmentType type, bool visible)
    {
        Slot slot = FindSlot(type);
        // Alpha 0 hides the slot. RGB is set to white, so any earlier tint on the slot is lost.
        if (slot != null)
            slot.SetColor(new Color(1f, 1f, 1f, visible ? 1f : 0f));
    }

    public void SetSlotScale(EEquipmentType type, float scale)
    {
        string name = GetSlotName(type);
        if (name == null)
            return;

        // The search runs on every call, and GetComponentsInChildren leaves inactive children out
        // by default.
        SpineSpriteAttacher[] attachers = GetComponentsInChildren<SpineSpriteAttacher>();
        for (int i = 0; i < attachers.Length; i++)
        {
            if (attachers[i].slot == name)
                attachers[i].SetScale(scale);
        }
    }

    private string GetSlotName(EEquipmentType type)
    {
        for (int i = 0; i < _slotNames.Length; i++)
        {
            if (_slotNames[i].type == type)
                return _slotNames[i].slot;
        }
        return null;
    }

    private Slot FindSlot(EEquipmentType type)
    {
        string name = GetSlotName(type);
        // The renderer is looked up once and cached. A skeleton that is not built yet also yields
        // null.
        if (_skeletonRenderer == null)
            _skeletonRenderer = GetComponentInChildren<SkeletonRenderer>();
        if (name == null || _skeletonRenderer == null || _skeletonRenderer.skeleton == null)
            return null;
        return _skeletonRenderer.skeleton.FindSlot(name);
    }
    #endregion
}

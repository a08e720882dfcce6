/*
 * A Controls owner can be attached, and the sibling Collider2D can be toggled or reset to enabled;
 * trigger listeners receive this object's collider first and the entering one second.
 */
using System;
using UnityEngine;

// Sits beside a Collider2D and forwards its trigger enter to whoever listens, with the collider itself.
public class EventCollider2D : MonoBehaviour
{
    #region Variables
    private Controls _parent;
    private Collider2D _collider;

    public Action<Collider2D, Collider2D> onTriggerEnter;
    #endregion

    #region Properties
    public Controls Parent { get { return _parent; } }

    private Collider2D Collider
    {
        get
        {
            // Looked up on first use and cached; GetComponent runs again whenever none is found.
            if (_collider == null)
                _collider = GetComponent<Collider2D>();
            return _collider;
        }
    }
    #endregion

    #region Methods
    public void SetParent(Controls parent)
    {
        _parent = parent;
    }

    public void SetEnabled(bool enable)
    {
        if (Collider != null)
            Collider.enabled = enable;
    }

    public void Reset()
    {
        SetEnabled(true);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (onTriggerEnter != null)
            onTriggerEnter(Collider, other);
    }
    #endregion
}

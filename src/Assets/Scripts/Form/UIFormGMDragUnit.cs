/*
 * Relays drag events from a set of draggable unit buttons through one onDrag action. Setup hides
 * every button, then shows only those whose unit id appears in the given list and sets each one's
 * count. Ids with no matching button are skipped. Subscriptions made in Awake are removed in
 * OnDestroy, skipping buttons that have already been destroyed.
 */
#region Using Directives

using System;

using UnityEngine;

#endregion

/// <summary>
/// The class handling the UI for dragging units.
/// </summary>
public class UIFormGMDragUnit : UIForm
{
    #region Fields

    /// <summary>
    /// Receives the drag state, unit id and position from whichever button is dragged; while it is
    /// null, drag events are dropped.
    /// </summary>
    public Action<UIDraggableUnit.EDrag, int, Vector2> onDrag;

    #endregion
    #region Editor Properties

    [Header("Buttons")]
    [SerializeField]
    private UIDraggableUnit[] _buttons = new UIDraggableUnit[] { };

    #endregion
    #region Properties

    /// <summary>
    /// Gets the buttons.
    /// </summary>
    public UIDraggableUnit[] Buttons
    {
        get { return _buttons; }
    }

    #endregion
    #region Monobehaviour Functions

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        for (int i = 0; i < _buttons.Length; ++i)
        {
            _buttons[i].onDrag += OnDrag;
        }
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        for (int i = 0; i < _buttons.Length; ++i)
        {
            UIDraggableUnit button = _buttons[i];

            // Unity's overloaded null check also skips buttons destroyed before this form.
            if (button != null)
            {
                button.onDrag -= OnDrag;
            }
        }
    }

    #endregion
    #region Public Functions

    /// <summary>
    /// Sets up the specified units.
    /// </summary>
    /// <param name="units">Units.</param>
    public void Setup(Data.GMUnitDrag.Unit[] units)
    {
        for (int i = 0; i < _buttons.Length; ++i)
        {
            _buttons[i].gameObject.SetActive(false);
        }

        // If a unit id appears twice, the same button is found both times and the later count
        // replaces the earlier one.
        for (int i = 0; i < units.Length; ++i)
        {
            UIDraggableUnit button = GetButton(units[i].id);

            if (button != null)
            {
                button.SetValue(units[i].count);
                button.gameObject.SetActive(true);
            }
        }
    }
    
    /// <summary>
    /// Gets the button.
    /// </summary>
    /// <returns>The button.</returns>
    /// <param name="unitId">Unit identifier.</param>
    public UIDraggableUnit GetButton(int unitId)
    {
        // Returns the first button with a matching id, or null when none matches.
        for (int i = 0; i < _buttons.Length; ++i)
        {
            UIDraggableUnit button = _buttons[i];
            
            if (button.UnitId == unitId)
            {
                return button;
            }
        }

        return null;
    }
    
    #endregion
    #region Private Functions

    private void OnDrag(UIDraggableUnit.EDrag state, 
                        int unitId, 
                        Vector2 position)
    {
        if (onDrag != null)
        {
            onDrag(state, unitId, position);
        }
    }
    
    #endregion
}

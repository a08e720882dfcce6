using UnityEngine;

namespace Data {
  /// <summary>
  /// Prop asset.
  /// </summary>
  [System.Serializable]
  public class PropAsset : AData {
    [Header("Type")]
    [SerializeField]
    private EPropType _type = EPropType.None; // Default None

    [Header("Position")]
    [SerializeField]
    private bool _isPositionLocked = false; // Default: false
    /// <summary>
    /// The Unity Space value that goes with DefaultPosition.
    /// </summary>
    [SerializeField]
    private Space _defaultPositionSpace = Space.Self;
    [SerializeField]
    private Vector3 _defaultPosition = Vector3.zero;

    [Header("Layer")]
    [SerializeField]
    private int _defaultSortingOrder = 0; // Default 0
    [SerializeField]
    private bool _isSortingOrderLocked = false; // Default: false

    [Header("Atlas Index")]
    [SerializeField]
    private int _prefabIndex = -1;

    /// <summary>
    /// Prop sprite atlas index.
    /// </summary>
    public int PrefabIndex {
      get { return this._prefabIndex; }
    }

    /// <summary>
    /// Type.
    /// </summary>
    public EPropType Type {
      get { return this._type; }
    }

    /// <summary>
    /// Position lock state.
    /// </summary>
    public bool IsPositionLocked {
      get { return this._isPositionLocked; }
    }

    /// <summary>
    /// Default position space mode.
    /// </summary>
    public Space DefaultPositionSpace {
      get { return this._defaultPositionSpace; }
    }

    /// <summary>
    /// Default position.
    /// </summary>
    public Vector3 DefaultPosition {
      get { return this._defaultPosition; }
    }

    /// <summary>
    /// Default layer (sorting order).
    /// </summary>
    public int DefaultSortingOrder {
      get { return this._defaultSortingOrder; }
    }

    /// <summary>
    /// Is layer (sorting order) locked.
    /// </summary>
    public bool IsSortingOrderLocked {
      get { return this._isSortingOrderLocked; }
    }
  }
}

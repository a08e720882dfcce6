/*
 * Component placed on an atlas prefab. It holds an id and an ordered array of prop prefabs that
 * callers look up by index.
 */
using UnityEngine;

public class PropAtlasBehaviour : MonoBehaviour
{
    #region Variables

    [Header("Identification")]
    [SerializeField]
    private int _id = -1;

    [Header("Prefabs")]
    [SerializeField]
    private GameObject[] prefabs = new GameObject[0];

    #endregion

    #region Properties

    public int Id { get { return _id; } }
    public int Count { get { return prefabs.Length; } }

    #endregion

    /// <summary>
    /// Returns null past the end of the array; a negative index is not caught.
    /// </summary>
    public GameObject Get(int index)
    {
        return index < Count ? prefabs[index] : null;
    }
}

/*
 * Empty component marked to run in edit mode; it holds no members.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MapRootEditor : MonoBehaviour
{
}

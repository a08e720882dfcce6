/*
 * Axis-aligned rectangle given by a serialized centre and size, with derived edges, an overlap
 * test against a Bounds and a selected-only gizmo outline. Setup and DoUpdate are empty virtual
 * hooks for subclasses.
 */
using UnityEngine;

public class MapCameraElement : MonoBehaviour
{
    [SerializeField][Header("Bounds")] protected Vector2 _center = Vector2.zero;
    [SerializeField] protected Vector2 _size = Vector2.one;
    [SerializeField][Header("Debug")] Color debugColor = Color.green;

    public Vector2 Center
    {
        get
        {
            return _center;
        }
    }

    public Vector2 Size
    {
        get
        {
            return _size;
        }
    }

 

    /// <summary>
    /// Edges are the centre ± half the size; centre (0,0) with size (4,2) gives XMin −2, XMax 2,
    /// YMin −1 and YMax 1.
    /// </summary>
    public float XMin
    {
        get
        {
            return _center.x - (_size.x * 0.5f);
        }
    }
    
    public float XMax
    {
        get
        {
            return _center.x + (_size.x * 0.5f);
        }
    }
    
    public float YMin
    {
        get
        {
            return _center.y - (_size.y * 0.5f);
        }
    }
    
    public float YMax
    {
        get
        {
            return _center.y + (_size.y * 0.5f);
        }
    }
    
    public Bounds Bounds
    {
        get
        {
            return new Bounds(_center,_size);
        }
    }

    public virtual void Setup()
    {
        
    }
    
    public virtual void DoUpdate(Bounds bounds, float deltaTime)
    {
        
    }

    /// <summary>
    /// Comparisons are strict, so rectangles that only touch still count as colliding; XMax 3
    /// against bounds.min.x 3 returns true.
    /// </summary>
    public bool HasCollision(Bounds bounds)
    {
        if(XMax < bounds.min.x || XMin > bounds.max.x)
        {
            return false;
        }

        if(YMax < bounds.min.y || YMin > bounds.max.y)
        {
            return false;
        }



        return true;
    }

    /// <summary>
    /// Outlines the rectangle in debugColor only while the object is selected in the editor.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = debugColor;
        Gizmos.DrawLine(new Vector3(XMin, YMax), new Vector3(XMax, YMax));
        Gizmos.DrawLine(new Vector3(XMin, YMin), new Vector3(XMax, YMin));
        Gizmos.DrawLine(new Vector3(XMin, YMin), new Vector3(XMin, YMax));
        Gizmos.DrawLine(new Vector3(XMax, YMin), new Vector3(XMax, YMax));
    }

}

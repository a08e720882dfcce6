/*
 * Holds a map's full bounds and a smaller viewable area, both as centre and size. It turns a
 * camera's view size into the box the camera centre may occupy. SetViewableArea fits a requested
 * rectangle into the map bounds using the flexible and anchor flags. CalculateMovableArea uses the
 * stored viewable area. GetPoint clamps a camera position to that box, and OnDrawGizmos draws all
 * three rectangles. Nothing calls OnDrawGizmos automatically on this plain class, so its owner
 * must pass it through.
 */
using System;
using UnityEngine;

[Serializable]
public class MapRestrictions
{
    [Header("Flexible")]
    public bool useFlexibleWidth;

    public bool useFlexibleHeight = true;

    [Header("Anchor")]
    public bool isViewBottomAnchored;

    public bool isViewTopAnchored;

    public bool isViewLeftAnchored;

    public bool isViewRightAnchored;


    [Header("Bounds")]
    [SerializeField]
    private Vector2 size = Vector2.one;

    [SerializeField]
    private Vector2 center = Vector2.zero;

    [Header("Viewable")]
    [SerializeField]
    private Vector2 viewableSize = Vector2.one;

    [SerializeField]
    private Vector2 viewableCenter = Vector2.zero;



    /// <summary>
    /// The Min/Max properties turn centre and size into edges: centre 0 and size 10 give -5 and 5.
    /// </summary>
    public float XMin
    {
        get
        {
            return center.x - size.x * .5f;
        }
    }

    public float XMax
    {
        get
        {
            return center.x + size.x * .5f;
        }
    }

    public float YMin
    {
        get
        {
            return center.y - size.y * .5f;
        }
    }

    public float YMax
    {
        get
        {
            return center.y + size.y * .5f;
        }
    }

    public float ViewableXMin
    {
        get
        {
            return viewableCenter.x - viewableSize.x * .5f;
        }
    }

    public float ViewableXMax
    {
        get
        {
            return viewableCenter.x + viewableSize.x * .5f;
        }
    }

    public float ViewableYMin
    {
        get
        {
            return viewableCenter.y - viewableSize.y * .5f;
        }
    }

    public float ViewableYMax
    {
        get
        {
            return viewableCenter.y + viewableSize.y * .5f;
        }
    }

    public Vector2 GetPoint(MapCamera mapCamera, Vector2 position)
    {
        // In an orthographic camera, orthographicSize is half the view height, so the full view is
        // 2*size tall and that height times aspect wide.
        var camera = mapCamera.GetComponent<Camera>();

        var cameraWidth = camera.orthographicSize * camera.aspect * 2;

        var cameraHeight = camera.orthographicSize * 2;

        var bounds = CalculateMovableArea(new Vector2(cameraWidth, cameraHeight));

        position.x = Mathf.Clamp(position.x, bounds.min.x, bounds.max.x);

        position.y = Mathf.Clamp(position.y, bounds.min.y, bounds.max.y);

        return position;
    }

    /// <summary>
    /// On a flexible axis the requested edges are clamped into the map bounds; a fixed axis spans
    /// the whole map. Anchor flags then pin single edges to the map edge. For example, map X range
    /// -10..10, flexible width, request -15..4 and left anchor gives -10..4.
    /// </summary>
    public void SetViewableArea(float xMin, float xMax, float yMin, float yMax)
    {
        if (useFlexibleWidth)
        {
            xMin = Mathf.Clamp(xMin, XMin, XMax);

            xMax = Mathf.Clamp(xMax, XMin, XMax);
        }
        else
        {
            xMin = XMin;

            xMax = XMax;
        }

        if (useFlexibleHeight)
        {
            yMin = Mathf.Clamp(yMin, YMin, YMax);

            yMax = Mathf.Clamp(yMax, YMin, YMax);
        }
        else
        {
            yMin = YMin;

            yMax = YMax;
        }

        if (isViewBottomAnchored) yMin = YMin;

        if (isViewTopAnchored) yMax = YMax;

        if (isViewLeftAnchored) xMin = XMin;

        if (isViewRightAnchored) xMax = XMax;

        viewableCenter = new Vector2((xMax + xMin) * .5f, (yMax + yMin) * .5f);

        viewableSize = new Vector2(xMax - xMin, yMax - yMin);
    }

    public Bounds CalculateMovableArea(Vector2 size)
    {
        var freeSpace = new Vector2();
        // The free space is how far the camera centre can travel. Viewable width 20 and view width
        // 8 give 12, so the centre moves ±6. A view larger than the area gives 0, which fixes the
        // centre.
        freeSpace.x = Mathf.Clamp(viewableSize.x - size.x, 0, viewableSize.x);
        freeSpace.y = Mathf.Clamp(viewableSize.y - size.y, 0, viewableSize.y);

        var cameraCenter = viewableCenter;
        // Despite its name, top is the view's lower edge (centre minus half height), and bottom is
        // the upper edge.
        var top = cameraCenter.y - (size.y * .5f);
        var bottom = cameraCenter.y + (size.y * .5f);

        // This moves the centre by half the height difference when an edge passes the map bounds.
        // For example, viewable height 4 at y 1 with YMin 0 and view height 6: the edge is -2, so
        // the centre moves up by 1 to 2.
        if (top < YMin)
        {
            cameraCenter.y += (size.y - viewableSize.y) * .5f;
        }
        else if (bottom > YMax)
        {
            cameraCenter.y -= (size.y - viewableSize.y) * .5f;
        }

        return new Bounds
        {
            center = cameraCenter,
            size = freeSpace
        };
    }

    public float GetMaxOrthographicSize(Camera camera)
    {
        // This is the orthographic size at which the view just fits the map's width: half the
        // width divided by aspect. Taking the smaller of it and half the height fits both axes.
        // For example, a 20x10 map at aspect 2 gives min(5, 5) = 5.
        var sizeInCurrentAspect = size.x * .5f / camera.aspect;

        var height = size.y * .5f;

        return Mathf.Min(sizeInCurrentAspect, height);
    }

    public void OnDrawGizmos(MapCamera camera)
    {
        // Red marks the map bounds, yellow the viewable area, and blue the area the camera centre
        // may occupy.
        Gizmos.color = Color.red;

        Gizmos.DrawLine(new Vector3(XMin, YMax),
                        new Vector3(XMax, YMax));

        Gizmos.DrawLine(new Vector3(XMin, YMin),
                        new Vector3(XMax, YMin));

        Gizmos.DrawLine(new Vector3(XMin, YMin),
                        new Vector3(XMin, YMax));

        Gizmos.DrawLine(new Vector3(XMax, YMin),
                        new Vector3(XMax, YMax));

        Gizmos.color = Color.yellow;

        Gizmos.DrawLine(new Vector3(ViewableXMin, ViewableYMax),
                        new Vector3(ViewableXMax, ViewableYMax));

        Gizmos.DrawLine(new Vector3(ViewableXMin, ViewableYMin),
                        new Vector3(ViewableXMax, ViewableYMin));

        Gizmos.DrawLine(new Vector3(ViewableXMin, ViewableYMin),
                        new Vector3(ViewableXMin, ViewableYMax));

        Gizmos.DrawLine(new Vector3(ViewableXMax, ViewableYMin),
                        new Vector3(ViewableXMax, ViewableYMax));

        if (camera != null)
        {
            var _camera = camera.GetComponent<Camera>();

            if (_camera != null)
            {
                var width = _camera.orthographicSize * _camera.aspect * 2.0f;

                var height = _camera.orthographicSize * 2.0f;

                var bounds = CalculateMovableArea(new Vector2(width, height));

                Gizmos.color = Color.blue;

                Gizmos.DrawLine(new Vector3(bounds.min.x, bounds.max.y),
                                new Vector3(bounds.max.x, bounds.max.y));

                Gizmos.DrawLine(new Vector3(bounds.min.x, bounds.min.y),
                                new Vector3(bounds.max.x, bounds.min.y));

                Gizmos.DrawLine(new Vector3(bounds.min.x, bounds.min.y),
                                new Vector3(bounds.min.x, bounds.max.y));

                Gizmos.DrawLine(new Vector3(bounds.max.x, bounds.min.y),
                                new Vector3(bounds.max.x, bounds.max.y));
            }
        }
    }
}

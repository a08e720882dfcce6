/*
 * Pins an object's z coordinate to a fixed value every frame, in world or local space as chosen in
 * the inspector. LateUpdate runs after the Update of other scripts, so any z change they make is
 * overwritten.
 */
using UnityEngine;

public class ZFixed : MonoBehaviour
{
    [SerializeField]
    private Space space;
    [SerializeField]
    private float zValue;
    [SerializeField, HideInInspector]
    private Transform myTransform;
    
    private void Awake()
    {
        // Cached once so that LateUpdate does not fetch the transform every frame.
        myTransform = transform;
    }

    private void LateUpdate()
    {
        if(space == Space.World)
        {
            Vector3 position = myTransform.position;
            position.z = zValue;
            myTransform.position = position;
        }
        else
        {
            Vector3 position = myTransform.localPosition;
            position.z = zValue;
            myTransform.localPosition = position;
        }
    }
}

/*
 * Gives an object a z depth derived from its x and y, so its position decides the drawing order.
 * Refresh computes z from the position plus an offset and stores it. Update writes the stored z
 * back each frame, recomputing it first only in Update mode. Start can also force one sortingOrder
 * onto every sprite renderer on the object and its children.
 */
using UnityEngine;

public class ZSorting : MonoBehaviour
{
    public enum ERefreshState : byte
    {
        /// <summary>
        /// Startup mode refreshes only in Start, since Start refreshes in every mode.
        /// </summary>
        Startup,
        OnEnable,
        Update
    }

    private const float xOffsetConstant = 20f;

    private const float multiplierConstant = 0.01f;

    [SerializeField, Header("Override")]
    private bool isOverrideEnabled = false;

    public int sortingOrder = 110;

    [SerializeField]
    private Vector2 offset = Vector2.zero;

    [SerializeField, Header("Offset")]
    private ERefreshState state;

    private Transform myTransform;
    private float zValue;

    private void Awake()
    {
        myTransform = transform;
    }

    private void Start()
    {
        if(isOverrideEnabled)
        {
            SpriteRenderer sprite = GetComponent<SpriteRenderer>();
            if(sprite != null)
                sprite.sortingOrder = sortingOrder;

            // GetComponentsInChildren includes this object's own renderer as well.
            SpriteRenderer[] childSprites = GetComponentsInChildren<SpriteRenderer>();
            for(int i = 0; i < childSprites.Length; ++i)
            {
                childSprites[i].sortingOrder = sortingOrder;
            }
        }

        Refresh();
    }

    private void OnEnable()
    {
        // The first OnEnable comes after Awake, so myTransform is already cached.
        if (state == ERefreshState.OnEnable)
            Refresh();
    }

    private void Update()
    {
        if (state == ERefreshState.Update)
            Refresh();

        // Even without a refresh, z is reset to the last computed value each frame, so changes
        // made by other scripts do not last.
        Vector3 position = transform.position;
        position.z = zValue;
        transform.position = position;
    }

    public void Refresh()
    {
        Refresh(myTransform.position);
    }

    public void Refresh(Vector3 position)
    {
        Vector3 finalPosition = position;
        // y dominates and x breaks ties: x 0, y 3 and zero offset give 3 + (0 + 20) * 0.01 = 3.2.
        finalPosition.z = finalPosition.y + offset.y + ( finalPosition.x + offset.x + xOffsetConstant) * multiplierConstant;
        zValue = finalPosition.z;
        myTransform.position = finalPosition;
    }

	void OnDrawGizmosSelected()
	{
		// The gizmo is drawn only after Awake has cached the transform.
		if(myTransform != null)
		{
			Gizmos.color = Color.yellow;
			Gizmos.DrawSphere(myTransform.position + (Vector3)offset, 0.25f);
		}
	}
}

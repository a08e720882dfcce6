/*
 * Scrolls a set of cloud sprites horizontally across a box placed relative to this object. Awake
 * scatters them at random positions, retrying to avoid overlaps, and gives each a random speed.
 * Update moves them with game time; once a cloud has fully left the box on the exit side, it
 * respawns just past the opposite edge with a new speed.
 */
using UnityEngine;

public class Clouds : MonoBehaviour
{
	public enum EDirection : byte
	{
		Left,
		Right
	}

	[SerializeField]
	[Header("Animation")]
	private EDirection direction;

	[SerializeField]
	[Header("Clouds")]
	private Transform[] clouds = new Transform[0];

	[SerializeField]
	private float minimumSpeed = 1f;

	[SerializeField]
	private float maximumSpeed = 1f;

	[SerializeField]
	[Header("Boundary")]
	private Bounds bounds = default(Bounds);

	private float[] cloudSpeeds = new float[0];

	private void Awake()
	{
		cloudSpeeds = new float[clouds.Length];
		for (int i = 0; i < clouds.Length; i++)
		{
			Transform transform = clouds[i];
			SpriteRenderer cloudRenderer = transform.gameObject.GetComponent<SpriteRenderer>();
			transform.localPosition = GetRandomPosition();
			// Up to five tries to find a position that overlaps no other cloud's renderer bounds;
			// after the fifth try the last position is kept even if it overlaps.
			bool intersects = true;
			int attempts = 5;
			while (intersects && attempts > 0)
			{
				intersects = false;
				attempts--;
				for (int j = 0; j < clouds.Length; j++)
				{
					if (j == i)
					{
						continue;
					}
					SpriteRenderer component = clouds[j].gameObject.GetComponent<SpriteRenderer>();
					if (cloudRenderer.bounds.Intersects(component.bounds))
					{
						intersects = true;
						transform.localPosition = GetRandomPosition();
						break;
					}
				}
			}
			cloudSpeeds[i] = Random.Range(minimumSpeed, maximumSpeed);
		}
	}

	private void Update()
	{
		float deltaTime = Time.deltaTime * GameTime.TimeScale;
		Vector3 moveDirection = ((direction == EDirection.Left) ? Vector3.left : Vector3.right);
		for (int i = 0; i < clouds.Length; i++)
		{
			Transform transform = clouds[i];
			SpriteRenderer component = transform.GetComponent<SpriteRenderer>();
			component.sortingOrder = 1;
			if (!IsInsideBounds(component.bounds))
			{
				transform.position = GetSpawnPosition(component.bounds.size);
				cloudSpeeds[i] = Random.Range(minimumSpeed, maximumSpeed);
			}
			transform.position += moveDirection * cloudSpeeds[i] * deltaTime;
		}
	}

	/// <summary>
	/// Checks only the exit edge: moving left, a cloud counts as inside while its right edge is
	/// still right of the box's left edge.
	/// </summary>
	private bool IsInsideBounds(Bounds bounds)
	{
		if (direction == EDirection.Left && bounds.max.x > this.bounds.min.x + base.transform.position.x)
		{
			return true;
		}
		if (direction == EDirection.Right && bounds.min.x < this.bounds.max.x + base.transform.position.x)
		{
			return true;
		}
		return false;
	}

	private Vector2 GetSpawnPosition(Vector2 size)
	{
		float x = 0f;
		float y = 0f;
		if (direction == EDirection.Left)
		{
			// Example: box x from -10 to 10, this object at x 0, a cloud 4 wide moving left
			// respawns centred at x 11.6.
			x = base.transform.position.x + bounds.max.x + size.x * 0.4f;
			y = base.transform.position.y + Random.Range(bounds.min.y, bounds.max.y);
		}
		else
		{
			x = base.transform.position.x + bounds.min.x - size.x * 0.4f;
			y = base.transform.position.y + Random.Range(bounds.min.y, bounds.max.y);
		}
		return new Vector2(x, y);
	}

	private Vector2 GetRandomPosition()
	{
		return new Vector2(Random.Range(bounds.min.x, bounds.max.x), Random.Range(bounds.min.y, bounds.max.y));
	}

	private void OnDrawGizmosSelected()
	{
		Vector3 center = base.transform.position + bounds.center;
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(center, bounds.size);
	}
}

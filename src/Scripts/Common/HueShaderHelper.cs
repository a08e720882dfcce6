/*
 * Encodes a hue angle in the SpriteRenderer's color, with cosine in red and sine in green, both
 * mapped from -1..1 to 0..1.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class HueShaderHelper : MonoBehaviour
{
	[SerializeField]
	private float hue = 0f;


    public void SetHue(float hue)
    {
        this.hue = hue %= 360;

        SpriteRenderer rend = GetComponent<SpriteRenderer>();
        // Hue 90 gives red 0.5 and green 1.
        rend.color = new Color((Mathf.Cos(this.hue * Mathf.Deg2Rad) * 0.5f) + 0.5f, (Mathf.Sin(this.hue * Mathf.Deg2Rad) * 0.5f) + 0.5f, 0, 0);
    }
}

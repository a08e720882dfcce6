/*
 * Encodes a hue angle in the Graphic's color, with cosine in red and sine in green, both mapped to
 * 0..1.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Graphic))]
public class UIHueShaderHelper : MonoBehaviour
{
	[SerializeField]
	private float hue = 0f;
	public void SetHue(float hue)
    {
        this.hue = hue %= 360;

        Graphic graphic = GetComponent<Graphic>();
        // Hue 180 gives red 0 and green 0.5.
        graphic.color = new Color((Mathf.Cos(this.hue * Mathf.Deg2Rad) * 0.5f) + 0.5f, (Mathf.Sin(this.hue * Mathf.Deg2Rad) * 0.5f) + 0.5f, 0, 0);
    }
}

/*
 * Inspector attribute holding a front color and a back color. The three- and six-number
 * constructors set alpha to 1, and the single-color constructors use the same color for both.
 */
using UnityEngine;

public class PAColor : PropertyAttribute
{
    public PAColor(float r, float g, float b)
    {
        Front = new Color(r, g, b, 1f);
        Back = new Color(r, g, b, 1f);
    }

    public PAColor(float r, float g, float b, float a)
    {
        Front = new Color(r, g, b, a);
        Back = new Color(r, g, b, a);
    }

    public PAColor(float frontR, float frontG, float frontB, float backR, float backG, float backB)
    {
        Front = new Color(frontR, frontG, frontB, 1f);
        Back = new Color(backR, backG, backB, 1f);
    }

    public PAColor(float frontR, float frontG, float frontB, float frontA, float backR, float backG, float backB, float backA)
    {
        Front = new Color(frontR, frontG, frontB, frontA);
        Back = new Color(backR, backG, backB, backA);
    }

    public Color Front { get; private set; }

    public Color Back { get; private set; }
}

/*
 * Inspector attribute that records whether a value is shown as a plain float or as an angle.
 */
using UnityEngine;

public class PADotProduct : PropertyAttribute 
{
    public enum DrawType
    {
        Float,
        Angle
    }

    [SerializeField]
    private DrawType _type;

    public PADotProduct(DrawType type)
    {
        _type = type;
    }

    public DrawType Type
    {
        get { return _type; }
    }
}

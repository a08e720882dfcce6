/*
 * Inspector attribute naming an EEquipmentType, plus a path flag that defaults to false when the
 * second argument is left out.
 */
using UnityEngine;

public class PAEquipment : PropertyAttribute
{
    [SerializeField]
    private EEquipmentType _type;
    [SerializeField]
    private bool _includePath;

    public PAEquipment(EEquipmentType type, bool includePath = false)
    {
        _type = type;
        _includePath = includePath;
    }

    public EEquipmentType Type
    {
        get { return _type; }
    }

    public bool IncludePath
    {
        get { return _includePath; }
    }
}

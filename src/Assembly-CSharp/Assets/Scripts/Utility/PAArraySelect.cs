/*
 * Inspector attribute that carries the name of an array field and, optionally, the name of an
 * object field. UseObjectField is true only when the second name is non-empty, so the one-argument
 * constructor leaves it false.
 */
using UnityEngine;

public class PAArraySelect : PropertyAttribute 
{
    //_fieldname has to be the same as your array variable's name
    [SerializeField]
    private string _fieldname = string.Empty;
    [SerializeField]
    private string _objectFieldname = string.Empty;

    public PAArraySelect(string arrayFieldname)
    {
        _fieldname = arrayFieldname;
    }

    public PAArraySelect(string arrayFieldname, string objectFieldname)
    {
        _fieldname = arrayFieldname;
        _objectFieldname = objectFieldname;
    }

    public string Fieldname
    {
        get { return _fieldname; }
    }

    public string ObjectFieldname
    {
        get { return _objectFieldname; }
    }

    public bool UseObjectField
    {
        get { return !string.IsNullOrEmpty(_objectFieldname); }
    }
}

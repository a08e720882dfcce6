/*
 * Inspector attribute holding note text and a forceTop flag as public fields; forceTop is false
 * unless it is passed in.
 */
using UnityEngine;

public class PANote : PropertyAttribute 
{
    public bool forceTop = false;
    public string note = string.Empty;

    public PANote(string note, bool forceTop = false)
    {
        this.note = note;
        this.forceTop = forceTop;
    }
}

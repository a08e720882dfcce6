// Stand-in for spine-unity's inspector attributes [SpineAnimation], [SpineBone], [SpineSlot] (pickers, no runtime effect).
using UnityEngine;

public class SpineAnimation : PropertyAttribute
{
	/// <summary>
	/// Arguments discarded; spine-unity stores them.
	/// </summary>
	public SpineAnimation(string startsWith = "", string dataField = "") { }
}

public class SpineBone : PropertyAttribute
{
	public SpineBone(string startsWith = "", string dataField = "") { }
}

public class SpineSlot : PropertyAttribute
{
	public SpineSlot(string startsWith = "", string dataField = "", bool containsBoundingBoxes = false)
	{
	}
}

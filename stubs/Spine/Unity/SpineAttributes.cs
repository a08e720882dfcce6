// Stand-in for spine-unity's inspector attributes [SpineAnimation], [SpineBone], [SpineSlot] (pickers, no runtime effect).
using UnityEngine;

public class SpineAnimation : PropertyAttribute
{
	public string startsWith, dataField;
	public SpineAnimation(string startsWith = "", string dataField = "") { this.startsWith = startsWith; this.dataField = dataField; }
}

public class SpineBone : PropertyAttribute
{
	public string startsWith, dataField;
	public SpineBone(string startsWith = "", string dataField = "") { this.startsWith = startsWith; this.dataField = dataField; }
}

public class SpineSlot : PropertyAttribute
{
	public string startsWith, dataField;
	public bool containsBoundingBoxes;
	public SpineSlot(string startsWith = "", string dataField = "", bool containsBoundingBoxes = false)
	{
		this.startsWith = startsWith;
		this.dataField = dataField;
		this.containsBoundingBoxes = containsBoundingBoxes;
	}
}

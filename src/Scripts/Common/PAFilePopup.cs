using System;
using UnityEngine;

/// <summary>
/// Place this property directly above your string field that contains a file or 
/// directory ID. In the editor it will show a picker for the file/directory.
/// </summary>
public class PAFilePopup : PropertyAttribute
{
	/// <summary>
	/// Both values are read by the editor drawer; attribute arguments must be constants or typeof
	/// expressions.
	/// </summary>
	public Type type;
	public string path = string.Empty;
	//use for save path in scriptableobject. however in runtime, access is not working...orz
	public PAFilePopup(string path, Type type)
	{
		this.path = path;
		this.type = type;		
	}
}

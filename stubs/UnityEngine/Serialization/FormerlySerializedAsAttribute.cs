// Stand-in for Unity's UnityEngine.Serialization.FormerlySerializedAsAttribute (an old field name kept for loading).
using System;

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
	public class FormerlySerializedAsAttribute : Attribute
	{
		readonly string _oldName;
		public FormerlySerializedAsAttribute(string oldName) { _oldName = oldName; }
		public string oldName { get { return _oldName; } }
	}
}

/// <summary>
/// Maps each named element to an index from 0 to 5 and back. An unlisted enum value gives -1, and
/// any index outside 1–5 gives None. The other methods treat the enum as a byte bit set. HasElement
/// is true only when every bit of with is set in current, Add and AddElements OR the bits together,
/// with an empty array giving 0, and RemoveElement clears them.
/// </summary>
public static class EElementTypeUtility
{
	public static int Count
	{
		get
		{
			return 6;
		}
	}
	public static int GetIndex(EElementType current)
	{
		switch (current)
		{
			case EElementType.None:
				return 0;
			case EElementType.Fire:
				return 1;
			case EElementType.Ice:
				return 2;
			case EElementType.Lightning:
				return 3;
			case EElementType.Death:
				return 4;
			case EElementType.Nature:
				return 5;
			default:
				return -1;
		}
	}
	public static EElementType GetElement(int index)
	{
		switch (index)
		{
			case 1:
				return EElementType.Fire;
			case 2:
				return EElementType.Ice;
			case 3:
				return EElementType.Lightning;
			case 4:
				return EElementType.Death;
			case 5:
				return EElementType.Nature;
			default:
				return EElementType.None;
		}
	}
	public static bool HasElement(EElementType current, EElementType with)
	{
		return ((byte)current & (byte)with) == (byte)with;
	}
	public static EElementType AddElement(EElementType current, EElementType element)
	{
		return (EElementType)(byte)((byte)current | (byte)element);
	}
	public static EElementType AddElements(params EElementType[] elements)
	{
		int result = 0;
		for (int i = 0; i < elements.Length; i++)
		{
			result |= (byte)elements[i];
		}
		return (EElementType)(byte)result;
	}
	public static EElementType RemoveElement(EElementType current, EElementType element)
	{
		return (EElementType)(byte)((byte)current & ~(byte)element);
	}
}

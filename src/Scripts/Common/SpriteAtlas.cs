/*
 * Stores hidden serialized settings, either a texture or a path with a subfolder flag, and exposes
 * them through read-only properties. It also looks up sprites by name in a hidden array.
 */
using UnityEngine;

public class SpriteAtlas : MonoBehaviour
{
	public enum EType : byte
	{
		Texture,
		Path
	}

	[HeaderAttribute("Type")]
	[SerializeField]	
	[HideInInspector]
	private EType _type;		

	[SerializeField]
	[HideInInspector]	
	private Texture2D _texture;	
	
	[SerializeField]
	[HideInInspector]	
	private bool _includeSubFolders;	
	
	[SerializeField]	
	[HideInInspector]	
	private string _path = string.Empty;	

	public EType Type { get { return _type; } }
	public Texture2D Texture { get { return _texture; } }	
	public string Path { get { return _path; } }
	public bool IncludeSubFolders { get { return _includeSubFolders; } }
		
	[HideInInspector][HeaderAttribute("Sprites")][SerializeField]
	private Sprite[] sprites = new Sprite[0];

	public Sprite GetSprite(string name)
	{
		for(int i = 0; i < sprites.Length; i++)
		{
			Sprite sprite = sprites[i];
			// The match is exact and case-sensitive; the first sprite with that name wins, and
			// null comes back if none match.
			if(sprite.name.Equals(name))
			{
				return sprite;
			}
		}
		return null;
	}
}

/*
 * Creates a centred sprite whose shorter side spans size world units. On the longer axis only, it
 * reports a scale of long over short and an offset of -(scale-1)/2.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// 유틸 스프라이트
/// </summary>
public static class SpriteUtility
{			
	/// <summary>
	/// https://forum.unity.com/threads/create-sprite-with-exact-world-size.479479/
	/// </summary>	
	public static Sprite CreateSquare(Texture2D texture, float size, out Vector4 offset, out Vector2 scale)
	{	                  
		float twpu = 1f / size;
		float w = texture.width * twpu;
		float h = texture.height * twpu;
		float ppu = 0;		
		scale = Vector2.one;
        offset = Vector4.zero;
        if (Mathf.Approximately(w, h))
		{			
			ppu = Mathf.Max(w,h);
		}
		else if (w < h)
		{
			// ppu works out to the shorter of w and h: a 256x512 texture at size 2 gives ppu 128,
			// scale.y 2 and offset.y -0.5.
			ppu = h * (w/h);
			float m = h / w;			
			scale.y = m;                        
			offset.y = -(m-1)*0.5f;			
		}
		else
		{
			ppu = w * (h/w);
			float m = w / h;					
			scale.x = m;                     
			offset.x = -(m-1)*0.5f;			
		}          
		return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), ppu);
    }
}

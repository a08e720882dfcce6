/*
 * Builds a UI list showing, for each texture format tried in Start, whether the running device
 * reports support for it. Start calls Create once per format, so rows appear in call order. Each
 * call clones the prefab, fills its child texts "Format" and "Supported", and parents the clone
 * under the content transform. The prefab needs children with exactly those names, each carrying a
 * Text component, and a RectTransform on its root.
 */
using UnityEngine;
using UnityEngine.UI;

public class DevCompressionSupported : MonoBehaviour
{
	[SerializeField] private GameObject prefab;
	[SerializeField] private RectTransform contentTransform;
	
	/// <summary>
	/// The format list is fixed here; adding a row means adding one more Create call, and its
	/// position in this list sets where it appears.
	/// </summary>
	private void Start()
	{
		Create(TextureFormat.Alpha8);
		Create(TextureFormat.ARGB4444);
		Create(TextureFormat.RGB24);
		Create(TextureFormat.RGBA32);
		Create(TextureFormat.ARGB32);
		Create(TextureFormat.RGB565);
		Create(TextureFormat.R16);
		Create(TextureFormat.DXT1);
		Create(TextureFormat.DXT5);
		Create(TextureFormat.RGBA4444);
		Create(TextureFormat.BGRA32);
		Create(TextureFormat.RHalf);
		Create(TextureFormat.RGHalf);
		Create(TextureFormat.RGBAHalf); 
		Create(TextureFormat.RFloat);
		Create(TextureFormat.RGFloat);
		Create(TextureFormat.RGBAFloat);
		Create(TextureFormat.YUY2);
		Create(TextureFormat.PVRTC_RGB2);
		Create(TextureFormat.PVRTC_RGBA2);
		Create(TextureFormat.PVRTC_RGB4);
		Create(TextureFormat.PVRTC_RGBA4);
		Create(TextureFormat.ETC_RGB4);
		Create(TextureFormat.ATC_RGB4);
		Create(TextureFormat.ATC_RGBA8);
		Create(TextureFormat.EAC_R);
		Create(TextureFormat.EAC_R_SIGNED);
		Create(TextureFormat.EAC_RG);
		Create(TextureFormat.EAC_RG_SIGNED);
		Create(TextureFormat.ETC2_RGB);
		Create(TextureFormat.ETC2_RGBA1);
		Create(TextureFormat.ETC2_RGBA8);
		Create(TextureFormat.ASTC_RGB_4x4);
		Create(TextureFormat.ASTC_RGB_5x5);
		Create(TextureFormat.ASTC_RGB_6x6);
		Create(TextureFormat.ASTC_RGB_8x8);
		Create(TextureFormat.ASTC_RGB_10x10);
		Create(TextureFormat.ASTC_RGB_12x12);
		Create(TextureFormat.ASTC_RGBA_4x4);
		Create(TextureFormat.ASTC_RGBA_5x5);
		Create(TextureFormat.ASTC_RGBA_6x6);
		Create(TextureFormat.ASTC_RGBA_8x8);
		Create(TextureFormat.ASTC_RGBA_10x10);
		Create(TextureFormat.ASTC_RGBA_12x12);
	}
	
	/// <summary>
	/// The result text is the bool from SystemInfo.SupportsTextureFormat, so each row reads "True"
	/// or "False".
	/// </summary>
	private void Create(TextureFormat format)
	{
		GameObject obj = Instantiate(prefab);
		// Activated explicitly, so the template prefab may be kept inactive.
		obj.SetActive(true);
		obj.transform.FindChild("Format").GetComponent<Text>().text = format.ToString();
		obj.transform.FindChild("Supported").GetComponent<Text>().text = SystemInfo.SupportsTextureFormat(format).ToString();
		
		RectTransform rt = obj.GetComponent<RectTransform>();
		// SetParent keeps world position and scale by default, which can leave a non-unit local
		// scale under a scaled canvas; the next line resets it to one.
		rt.SetParent(contentTransform);
		rt.localScale = Vector3.one;
	}
}

/*
 * Takes screenshots at each listed resolution when C is released, toggles every Canvas when E is
 * released, and persists across scene loads. A capture freezes Time and GameTime. For each entry
 * it switches to that full-screen resolution, waits frames for it to settle, and saves a PNG
 * supersized by factor. At the end it restores both saved time scales.
 */
using System.Collections;

using UnityEngine;

public class ScreenCapture : MonoBehaviour
{
	[SerializeField]
	private Resolution[] resolutions = new Resolution[0];
	
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
	
	void Update()
	{
		if(Input.GetKeyUp(KeyCode.C))
		{
			Capture();
		}

		if(Input.GetKeyUp(KeyCode.E))		
		{
			ToggleUI();
		}
	}	

	public void Capture()
	{
		StopAllCoroutines();
		StartCoroutine(Go());
	}

	private bool uiEnabled = true;

	void ToggleUI()
	{
		Canvas[] canvases = FindObjectsOfType<Canvas>();
		uiEnabled = !uiEnabled;
		for(int i = 0; i < canvases.Length; i++)		
		{
			canvases[i].enabled = uiEnabled;
		}
	}
	
	IEnumerator Go()
	{	
		float ts = Time.timeScale;
		float gs = GameTime.OriginalTimeScale;		
		Time.timeScale = 0;
		GameTime.SetTimeScale(0);
		for(int i = 0; i < resolutions.Length; i++)		
		{
			Resolution r = resolutions[i];
			// Width 1280, height 720 and factor 2 name the file 2560x1440, which matches the
			// supersized image.
			string filename = r.width*r.factor +"x"+r.height*r.factor;

			Screen.SetResolution(r.width, r.height, true);
			yield return null;
			
			RefreshUI();
			yield return null;
			
			Application.CaptureScreenshot(filename+".png", r.factor);
			yield return null;
		}
		Time.timeScale = ts;
		GameTime.SetTimeScale(gs);
	}
	
	void RefreshUI()
	{				
	}

	[System.Serializable]
	struct Resolution
	{
		public int width;
		public int height;
		public int factor;
	}
}

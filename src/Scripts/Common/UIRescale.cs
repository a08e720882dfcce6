/*
 * Sets each listed RectTransform's local scale, once in Awake, by interpolating between two scales
 * according to where the main camera's aspect falls between two chosen ratios.
 */
using UnityEngine;

public class UIRescale : MonoBehaviour
{
	[HeaderAttribute("Options")]
	[SerializeField]
	private EAspectRatio fromAspectRatio;	
	
	[SerializeField]
	private EAspectRatio toAspectRatio = EAspectRatio.Aspect16by9;	
	
	[HeaderAttribute("Elements")]
	[SerializeField]
	private Element[] elements = new Element[0];	
	
	void Awake()
	{
		Rescale();
	}
	
	void Rescale()
	{
		float aspectRatioFrom = AspectRatioUtility.GetAspectRatio(fromAspectRatio);
		float aspectRatioTo = AspectRatioUtility.GetAspectRatio(toAspectRatio);
		
		float value = 0;

		// Equal ratios or a missing main camera leave value at 0, so every element takes its from
		// scale.
		if(fromAspectRatio != toAspectRatio && Camera.main != null)
		{	
			// Ratios 1.5 and 2.0 with aspect 2.0 give 1, which is the to scale.
			value = (Camera.main.aspect-aspectRatioFrom)/(aspectRatioTo-aspectRatioFrom);
		}
			
		for(int i = 0; i < elements.Length; i++)
		{
			elements[i].Rescale(value);
		}
	}

	[System.Serializable]
	protected class Element
	{				
		public RectTransform 	transform;
		public Vector3			from = Vector3.one;
		public Vector3			to = Vector3.one;			
		
		public virtual void Rescale(float normalizedValue)
		{
			transform.localScale = Vector2.Lerp(from, to, normalizedValue);
		}
	}	
}

/*
 * Moves each listed RectTransform's anchored position, once in Awake, between two positions
 * according to where the main camera's aspect falls between two chosen ratios.
 */
using UnityEngine;

public class UIRepositioning : MonoBehaviour
{
	[SerializeField][HeaderAttribute("Options")]
	private EAspectRatio fromAspectRatio;
	
	[SerializeField]
	private EAspectRatio toAspectRatio = EAspectRatio.Aspect16by9;
		
	[HeaderAttribute("Elements")][SerializeField]
	private Element[]	elements = new Element[0];	
	
	void Awake()
	{
		Reposition();
	}
	
	void Reposition()
	{
		float aspectRatioFrom = AspectRatioUtility.GetAspectRatio(fromAspectRatio);
		float aspectRatioTo = AspectRatioUtility.GetAspectRatio(toAspectRatio);
		
		float value = 0;
		// With equal ratios or no main camera, value stays 0 and every element sits at from.
		if(fromAspectRatio != toAspectRatio && Camera.main != null)
		{
			// Ratios 1.5 and 2.0 with aspect 1.6 give 0.2, and Lerp clamps any result outside 0 to
			// 1.
			value = (Camera.main.aspect-aspectRatioFrom)/(aspectRatioTo-aspectRatioFrom);
		}
			
		for(int i = 0; i < elements.Length; i++)
		{
			elements[i].Reposition(value);
		}
	}
	
	[System.Serializable]
	protected class Element
	{				
		public RectTransform	transform;
		public Vector2			from = Vector2.zero;
		public Vector2			to = Vector2.zero;			
		
		public virtual void Reposition(float normalizedValue)
		{
			transform.anchoredPosition = Vector2.Lerp(from, to, normalizedValue);
		}
	}	
}

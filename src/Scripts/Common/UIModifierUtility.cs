/*
 * Picks the modifier that finishes last, measured by Duration plus DelayLeft.
 */
using UnityEngine;

public static class UIModifierUtility 
{	
	public static UIModifier GetLongestModifier(UIModifier[] modifiers)
	{		
		// The array needs at least one modifier; on ties, the earliest one stays.
		UIModifier output = modifiers[0];
		for(int i = 0; i < modifiers.Length; i++)
		{
			UIModifier modifier = modifiers[i];
			if(modifier.Duration+modifier.DelayLeft >
				output.Duration+output.DelayLeft)
			{
				output = modifier;
			}
		}
		return output;
	}
}

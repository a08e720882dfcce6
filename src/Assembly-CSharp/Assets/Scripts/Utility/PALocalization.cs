/*
 * Marker attribute for fields; it stores nothing.
 */
using UnityEngine;

public class PALocalization : PropertyAttribute
{
	
}

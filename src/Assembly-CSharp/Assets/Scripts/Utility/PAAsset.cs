/*
 * Inspector attribute with no data; its presence on a field is the only information it carries.
 */
using UnityEngine;
	
public class PAAsset : PropertyAttribute
{

}

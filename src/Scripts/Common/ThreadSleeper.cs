/*
 * Holds two inspector settings, an update phase and a millisecond count, and defines no methods.
 */
using UnityEngine;

public class ThreadSleeper : MonoBehaviour
{
	enum EMethod : byte
	{
		Update,
		LateUpdate,
		FixedUpdate,
	}

	[HeaderAttribute("Method")]
	[SerializeField]
	private EMethod method;	
	
	[SerializeField][HeaderAttribute("Time")]
	private int milliseconds = 10;
}

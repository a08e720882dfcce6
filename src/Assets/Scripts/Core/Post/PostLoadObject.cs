/*
 * Registers itself with the PostLoader singleton on Start; the base Setup coroutine waits one
 * frame and then clears IsLoading.
 */
using UnityEngine;
using System.Collections;

public class PostLoadObject : MonoBehaviour
{
	protected bool _isLoading = true;

	public bool IsLoading
	{
		get
		{
			return _isLoading;
		}
	}

	protected virtual void Start()
	{
		MonoSingleton<PostLoader>.Instance.Add(this);
	}

	public virtual IEnumerator Setup()
	{
		yield return null;

		_isLoading = false;
	}
}

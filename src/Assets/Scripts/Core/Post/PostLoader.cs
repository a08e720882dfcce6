/*
 * Collects PostLoadObjects as they start. Setup runs all their Setup coroutines at once, waits
 * until every one reports it has finished loading, and then empties the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PostLoader : MonoSingleton<PostLoader>
{
	public bool IsEditor
	{
		get;
		set;
	}

	private List<PostLoadObject> objs = new List<PostLoadObject>(8);

	public IEnumerator Setup()
	{
		for (int i = 0; i < objs.Count; i++)
		{
			StartCoroutine(objs[i].Setup());
		}

		for (int i = 0; i < objs.Count; i++)
		{
			while (objs[i].IsLoading)
			{
				yield return null;
			}
		}

		objs.Clear();
		objs.TrimExcess();

		yield return null;
	}

	public void Add(PostLoadObject obj)
	{
		objs.Add(obj);
	}
}

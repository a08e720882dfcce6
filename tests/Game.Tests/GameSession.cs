extern alias player;
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// What the tests of a running game share: the Player's world of the test (torn down after it), the forms and texts
// on screen, frames run until something happens, and a finger's tap on a world point.
public abstract class GameSession : IDisposable
{
	protected player::World world;

	public void Dispose()
	{
		Host.Reset();
		if (world != null) world.Dispose();
	}

	protected static T Form<T>() where T : UIForm { return UIManager.Instance.GetForm<T>(); }

	protected static string Text(string path) { return GameObject.Find(path).GetComponent<Text>().text; }

	protected static void RunUntil(Func<bool> done, float seconds = 30f)
	{
		for (int i = 0; i < seconds * 60 && !done(); i++) Host.Frame();
		Assert.True(done());
	}

	// A finger down and up on a world point, as the Player's wtap does.
	protected static void Tap(Vector2 world)
	{
		Vector2 p = Camera.main.WorldToScreenPoint(world);
		Host.Touch(0, TouchPhase.Began, p);
		Host.Frame();
		Host.Touch(0, TouchPhase.Ended, p);
		Host.Run(30);
	}
}

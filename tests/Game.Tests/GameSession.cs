extern alias player;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// What the tests of a running game share: the Player's world of the test (torn down after it), the forms and texts
// on screen, clicks, frames run until something happens, a finger's tap and strokes on world points, and the
// steps of a level that many jobs pass through (level 1's tutorial, the throws, the rewards of a win).
public abstract class GameSession : IDisposable
{
	/// <summary>
	/// Started by each test's boot; it stays null until then, and Dispose skips it when no world
	/// was started.
	/// </summary>
	protected player::World world;

	/// <summary>
	/// xUnit calls this after every test, so the next test never finds this one's world or Host
	/// state.
	/// </summary>
	public void Dispose()
	{
		Host.Reset();
		if (world != null) world.Dispose();
	}

	// The next start as a new process: the game, the engine stand-in, the Player and the backend stand-in loaded afresh
	// in a load context of their own, so their static state is as at a start (DataStorage's data not loaded: its static
	// constructor loads it at the first touch outside the Start scene). Runs the named method of a new instance of this
	// test class there with the arguments given, then tears that instance down.
	protected void AsNewProcess(string method, params object[] args)
	{
		// A new context on every call, so nothing static carries over from an earlier call.
		var process = new NewProcess();
		using (process.EnterContextualReflection())
		{
			// Loaded by path into the new context, this is a different type from GetType() even
			// though it has the same name.
			Type type = process.LoadFromAssemblyPath(GetType().Assembly.Location).GetType(GetType().FullName);
			// The cast is to IDisposable, not GameSession. IDisposable comes from the core library
			// both contexts share, while GameSession here is the new context's own type, so a cast
			// to it would fail.
			var session = (IDisposable)Activator.CreateInstance(type);
			// Only non-public instance methods are found; a public or misspelt name gives null,
			// and Invoke then throws. The inner exception is rethrown with its own stack so the
			// real assertion is reported, and the instance is disposed whether it passed or
			// failed.
			try { type.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(session, args); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
			finally { session.Dispose(); }
		}
	}

	// Every assembly of the tests' folder but the test framework's is loaded again.
	private sealed class NewProcess : AssemblyLoadContext
	{
		/// <summary>
		/// Returning null leaves the name to the default context. xunit stays shared, so assertion
		/// failures are the types the runner knows, and assemblies not beside the tests, such as
		/// the runtime's, are never loaded twice.
		/// </summary>
		protected override Assembly Load(AssemblyName name)
		{
			string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
			return name.Name.StartsWith("xunit") || !File.Exists(path) ? null : LoadFromAssemblyPath(path);
		}
	}

	protected static T Form<T>() where T : UIForm { return UIManager.Instance.GetForm<T>(); }

	protected static string Text(string path) { return GameObject.Find(path).GetComponent<Text>().text; }

	// A click on the UI element at the path (it must be there), then a frame and the seconds given; true when taken.
	protected static bool Click(string path, float seconds = 0f)
	{
		var go = GameObject.Find(path);
		// The path is the assertion's message, so a missing element is named in the failure.
		Assert.True(go != null, path);
		bool taken = PointerInput.Click(go);
		// The frame and the wait run whether or not the click was taken.
		Host.Frame();
		Host.RunSeconds(seconds);
		return taken;
	}

	protected static void RunUntil(Func<bool> done, float seconds = 30f)
	{
		// At most seconds × 60 frames, so the default 30 allows 1800. done is checked again after
		// the loop, so a timeout fails here.
		for (int i = 0; i < seconds * 60 && !done(); i++) Host.Frame();
		Assert.True(done());
	}

	// A finger down and up on a world point, as the Player's wtap does.
	protected static void Tap(Vector2 world)
	{
		Vector2 p = Camera.main.WorldToScreenPoint(world);
		// The frame between Began and Ended lets the game see the finger down before it lifts.
		Host.Touch(0, TouchPhase.Began, p);
		Host.Frame();
		Host.Touch(0, TouchPhase.Ended, p);
		Host.Run(30);
	}

	// Today's daily reward already taken and the treasure just opened: nothing pops up over the map.
	protected static void NothingDue()
	{
		// The reward time is local and the treasure time UTC; MetaTests sets the same keys the
		// same way.
		Prefs.SetDateTime("Reward_Time", DateTime.Now, CPlayerPrefs.EPriority.Important);
		CPlayerPrefs.SetBoolean("Reward_Collected", true, CPlayerPrefs.EPriority.Normal);
		Prefs.SetDateTime("DailyTreasureTime", DateTime.UtcNow, CPlayerPrefs.EPriority.Important);
	}

	#region Levels

	/// <summary>
	/// Player 0's controls; the cast throws if they are not PlayerControls.
	/// </summary>
	protected static PlayerControls Hero { get { return (PlayerControls)Game.Instance.GetPlayer(0).Controls; } }

	/// <summary>
	/// Each read builds a new array, so one held in a variable is a snapshot.
	/// </summary>
	protected static AiControls[] Alive { get { return UnityEngine.Object.FindObjectsOfType<AiControls>().Where(a => a.State == AiControls.EState.Alive).ToArray(); } }

	protected static float LaneY(int lane) { return WaveUtility.GetLaneYPosition(lane); }

	// Level 1's tutorial (statistics off while it runs): its hand throws once, then "GO!" hands the level over.
	protected static void PassTutorial()
	{
		// Waits up to 60 s for the tutorial to turn statistics off and accept input.
		RunUntil(() => Game.Instance != null && !Game.Instance.Statistics.isEnabled && Form<UIFormTutorial>().IsInputEnabled, 60f);
		Click("GameUI/UIFormTutorial/Continue");
	}

	// A finger put down on the first world point, moved through the others a little each frame, held still, lifted.
	protected static void Stroke(params Vector2[] points)
	{
		Vector2 Screen(Vector2 p) { return Camera.main.WorldToScreenPoint(p); }
		// points[0] is read unconditionally, so at least one point is needed; with only one, no
		// Moved is sent.
		Host.Touch(0, TouchPhase.Began, Screen(points[0]));
		Host.Frame();
		// Each segment takes 20 one-frame steps, so three points take 1 + 2 × 20 + 2 = 43 frames.
		for (int i = 1; i < points.Length; i++)
			for (int s = 1; s <= 20; s++)
			{
				Host.Touch(0, TouchPhase.Moved, Screen(Vector2.Lerp(points[i - 1], points[i], s / 20f)));
				Host.Frame();
			}
		// A still frame at the last point comes before the lift.
		Host.Touch(0, TouchPhase.Stationary, Screen(points[points.Length - 1]));
		Host.Frame();
		Host.Touch(0, TouchPhase.Ended, Screen(points[points.Length - 1]));
		Host.Frame();
	}

	// A stroke from the hero to height y and along it to the right edge, then the axe's flight and return; false when
	// no axe was thrown.
	protected static bool ThrowAlong(float y)
	{
		Vector3 hero = player::Scenes.HeroPosition;
		// The start is kept within 1.9 of the hero's height, so it stays near him for far lanes.
		// With the hero at y 0 and y -3, the stroke starts at -1.9.
		Stroke(new Vector2(hero.x, Mathf.Clamp(y, hero.y - 1.9f, hero.y + 1.9f)), new Vector2(hero.x + 1.8f, y), new Vector2(12f, y));
		// Read right after the lift: an axe still held means the stroke threw nothing, and the
		// call returns without waiting.
		if (Hero.Weapon.State == EIWeapon.EState.Held) return false;
		RunUntil(() => Hero.Weapon.State == EIWeapon.EState.Held, 5f);
		return true;
	}

	// Level 3 (Targets, three throws) cleared: its first wave in one throw (back over the Brute), the second wave's
	// Brute in lane 0, the rest with the last throw (back over the other Brute).
	protected static void ClearTargetsLevel()
	{
		// The first wave is three units; the 2.5 s lets them come on.
		RunUntil(() => Alive.Length == 3);
		Host.RunSeconds(2.5f);
		Vector2 hero = player::Scenes.HeroPosition;
		Stroke(hero, new Vector2(-11f, -4f), new Vector2(4f, -6.2f), new Vector2(7.6f, LaneY(2)), new Vector2(8.85f, LaneY(4)), new Vector2(12f, -4.1f));
		// Four alive again means the second wave has arrived.
		RunUntil(() => Hero.Weapon.State == EIWeapon.EState.Held && Alive.Length == 4, 5f);
		Host.RunSeconds(2.5f);
		// The result is not checked; a missed throw shows up in the final wait.
		ThrowAlong(LaneY(0));
		Stroke(new Vector2(hero.x, LaneY(2)), new Vector2(7.59f, LaneY(2)), new Vector2(8.85f, LaneY(3)), new Vector2(10.11f, LaneY(5)), new Vector2(12f, -1.47f));
		RunUntil(() => Game.Instance.Current != Game.EState.Running, 5f);
	}

	// The results page of a win: each objective's reward that unlocks is claimed, then the highscore page comes.
	protected static void ClaimRewards()
	{
		RunUntil(() => Form<UIFormEndGame>().IsVisible, 10f);
		// Taken once, so index i must match the child named Objective{i}.
		var claims = Form<UIFormEndGame>().GetComponentsInChildren<UIObjectiveClaim>();
		// Fails after 10 s if no objective unlocks.
		RunUntil(() => claims.All(c => !c.IsAnimating) && claims.Any(c => c.CurrentState == UIObjectiveClaim.EState.Unlocked), 10f);
		for (int i = 0; i < claims.Length; i++)
			if (claims[i].CurrentState == UIObjectiveClaim.EState.Unlocked) Click("GameUI/UIFormEndGame/ClaimReward/Objective" + i + "/Claim", 0.1f);
		RunUntil(() => GameObject.Find("GameUI/UIFormEndGame/Highscore/Won/Next") != null, 10f);
	}

	#endregion
}

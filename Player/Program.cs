/*
 * Runs the player as a console loop. Main parses the options, starts the world and passes each
 * typed line to Execute until input ends or a command asks to quit. Execute splits the line into
 * words and drives Host frames, Screens output and PointerInput. Points and Swipe turn coordinates
 * into touches, and Find resolves object paths. A failing command only prints its error, and the
 * loop goes on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The Unity player's part: starts the first scene, runs frames and feeds typed commands as input.
public static class Program
{
	private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

	public static int Main(string[] args)
	{
		var options = Options.Parse(args);
		using (var world = World.Start(options))
		{
			Console.WriteLine("Game started (scene " + options.Scene + "). Type 'help' for the commands.");
			string line;
			// The loop stops on end of input, when ReadLine returns null, or once a command such
			// as quit has set Host.QuitRequested.
			while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
			{
				try { Execute(line.Trim()); }
				catch (Exception e) { Console.WriteLine("error: " + e.Message); }
			}
			// Running out of input counts as quitting too. One more frame then runs before the
			// world is disposed.
			if (!Host.QuitRequested) Host.Quit();
			Host.Frame();
		}
		Console.WriteLine("Bye.");
		return 0;
	}

	public static void Execute(string line)
	{
		// Blank lines and lines starting with # are skipped, so they can serve as comments in
		// piped input.
		if (line.Length == 0 || line.StartsWith("#")) return;
		// Removing empty entries keeps repeated spaces from shifting the argument indexes.
		string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (a[0].ToLowerInvariant())
		{
			case "help":
				Console.WriteLine("frames N | run SECONDS | screen | tree [PATH] | click PATH | drag PATH X1 Y1 X2 Y2 [STEPS]\n" +
					"tap X Y | swipe X1 Y1 X2 Y2 [X3 Y3 ...] [STEPS] | wtap X Y | wswipe X1 Y1 X2 Y2 [...] [STEPS] (w = world units)\n" +
					"type PATH TEXT | key escape|c|e | pause | resume | expire-token (the backend drops your Facebook token) | quit\n" +
					"(screen coordinates in pixels, 0,0 bottom left; a path part NAME[i] is the i-th active child of that name, as 'screen' prints it)");
				break;
			case "frames": Host.Run(int.Parse(a[1])); break;
			case "run": Host.RunSeconds(F(a[1])); break;
			case "screen": Console.Write(Screens.Print()); break;
			case "tree": Console.Write(Screens.Tree(a.Length > 1 ? Find(a[1]) : null)); break;
			case "click":
				Console.WriteLine(PointerInput.Click(Find(a[1])) ? "clicked" : "nothing took the click");
				Host.Frame();
				break;
			case "drag":
				PointerInput.Drag(Find(a[1]), new Vector2(F(a[2]), F(a[3])), new Vector2(F(a[4]), F(a[5])), a.Length > 6 ? int.Parse(a[6]) : 10,
					p => { Host.MousePosition = p; Host.Frame(); });
				Host.Frame();
				break;
			case "tap": Swipe(Points(a, false), 0); break;
			case "wtap": Swipe(Points(a, true), 0); break;
			// The command word plus coordinate pairs gives an odd count, so an even count means a
			// trailing STEPS. "swipe 0 0 100 0" gives 20 steps, and "swipe 0 0 100 0 5" gives 5.
			case "swipe": Swipe(Points(a, false), a.Length % 2 == 0 ? int.Parse(a[a.Length - 1]) : 20); break;
			case "wswipe": Swipe(Points(a, true), a.Length % 2 == 0 ? int.Parse(a[a.Length - 1]) : 20); break;
			case "type":
				// The text is everything after the first occurrence of the path in the line, so
				// inner spaces survive: "type A/Name hello world" gives "hello world".
				Find(a[1]).GetComponent<InputField>().text = line.Substring(line.IndexOf(a[1]) + a[1].Length).Trim();
				Host.Frame();
				break;
			case "key":
				// The key name is matched to KeyCode ignoring case, and then two frames run.
				Host.KeyPress((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true));
				Host.Run(2);
				break;
			case "pause": Host.Pause(true); Host.Frame(); break;
			case "resume": Host.Pause(false); Host.Frame(); break;
			case "expire-token": Social.ExpireToken(); Console.WriteLine("token expired on the backend"); break;
			case "quit": Host.Quit(); break;
			default: Console.WriteLine("unknown command '" + a[0] + "' (help lists them)"); break;
		}
	}

	// The points X1 Y1 X2 Y2 ... of a command (a trailing odd number is its STEPS), in screen pixels.
	private static Vector2[] Points(string[] a, bool world)
	{
		// Integer division drops a trailing STEPS. With 6 words there are (6-1)/2 = 2 points.
		var points = new Vector2[(a.Length - 1) / 2];
		for (int i = 0; i < points.Length; i++)
			points[i] = world ? ToScreen(F(a[1 + 2 * i]), F(a[2 + 2 * i])) : new Vector2(F(a[1 + 2 * i]), F(a[2 + 2 * i]));
		return points;
	}

	// A finger put down on the first point, moved through the others over 'steps' frames each, held still, then lifted.
	private static void Swipe(Vector2[] points, int steps)
	{
		// With steps 0, as for tap, the frames are Began and then Ended. With 2 points and 20
		// steps they are Began, 20 Moved, Stationary and Ended, which is 23 frames.
		Vector2 last = points[points.Length - 1];
		Host.Touch(0, TouchPhase.Began, points[0]);
		Host.MousePosition = points[0];
		Host.Frame();
		for (int k = 1; k < points.Length; k++)
			for (int i = 1; i <= steps; i++)
			{
				// i/steps reaches 1 on the last step, so each segment ends exactly on its point.
				// With steps 0 this line never runs, so there is no division by zero.
				Vector2 p = Vector2.Lerp(points[k - 1], points[k], (float)i / steps);
				Host.Touch(0, TouchPhase.Moved, p);
				Host.MousePosition = p;
				Host.Frame();
			}
		Host.Touch(0, steps > 0 ? TouchPhase.Stationary : TouchPhase.Ended, last);
		Host.Frame();
		if (steps > 0)
		{
			Host.Touch(0, TouchPhase.Ended, last);
			Host.Frame();
		}
	}

	private static Vector2 ToScreen(float x, float y)
	{
		var camera = Camera.main;
		if (camera == null) throw new InvalidOperationException("no camera in the scene");
		// The world point lies at z 0. The Vector3 result is turned into a Vector2, which drops
		// the depth.
		return camera.WorldToScreenPoint(new Vector3(x, y, 0f));
	}

	private static GameObject Find(string path)
	{
		// Paths with brackets need FindIndexed. All other paths go to GameObject.Find.
		var go = path.Contains("[") ? FindIndexed(path) : GameObject.Find(path);
		if (go == null) throw new ArgumentException("no active object at '" + path + "'");
		return go;
	}

	// A path from a root where a part NAME[i] picks the i-th active object of that name among its siblings.
	private static GameObject FindIndexed(string path)
	{
		Transform at = null;
		foreach (string part in path.Trim('/').Split('/'))
		{
			// The index is the text between '[' and the last character, so "Button[2]" gives name
			// "Button" and n 2. A part without brackets takes the first match, index 0.
			int b = part.IndexOf('['), n = b < 0 ? 0 : int.Parse(part.Substring(b + 1, part.Length - b - 2));
			string name = b < 0 ? part : part.Substring(0, b);
			Transform next = null;
			// The first part is matched among Host.Roots, and later parts among the children of
			// the previous match. n only counts down on active objects with that name, so it picks
			// the zero-based n-th of them.
			foreach (var go in Host.Roots)
				if (at == null && go.name == name && go.activeInHierarchy && n-- == 0) { next = go.transform; break; }
			for (int i = 0; at != null && i < at.childCount; i++)
				if (at.GetChild(i).name == name && at.GetChild(i).gameObject.activeInHierarchy && n-- == 0) { next = at.GetChild(i); break; }
			// A part that matches nothing ends the search with null, which Find reports as an
			// error.
			if ((at = next) == null) return null;
		}
		return at.gameObject;
	}

	/// <summary>
	/// The invariant culture makes "1.5" parse the same way whatever the machine's locale.
	/// </summary>
	private static float F(string s) { return float.Parse(s, Inv); }
}

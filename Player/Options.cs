/*
 * Holds the player's command-line settings with their defaults and fills them from name/value
 * pairs. Unknown names throw, and bad numbers throw from the number parsing.
 */
using System;
using System.IO;

// Command-line settings of the player: where saves go, which scene SceneChanger starts with, the local user.
public sealed class Options
{
	public string Save = Path.Combine(Environment.CurrentDirectory, "save");
	public string Scene = "Start";
	public long UserId = 1001;
	public string UserName = "Player";
	public int BackendPort;
	public string Patch;
	public int Level;

	public static Options Parse(string[] args)
	{
		var o = new Options();
		// Arguments are read in pairs, so a trailing name with no value is ignored; for example
		// "--scene Game --level" sets only Scene. A repeated name keeps its last value.
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			switch (args[i])
			{
				case "--save": o.Save = Path.GetFullPath(args[i + 1]); break;
				case "--scene": o.Scene = args[i + 1]; break;
				case "--user": o.UserId = long.Parse(args[i + 1]); break;
				case "--user-name": o.UserName = args[i + 1]; break;
				case "--backend-port": o.BackendPort = int.Parse(args[i + 1]); break;
				case "--patch": o.Patch = Path.GetFullPath(args[i + 1]); break;
				case "--level": o.Level = int.Parse(args[i + 1]); break;
				default: throw new ArgumentException("unknown option " + args[i] + " (--save DIR, --scene NAME, --user ID, --user-name NAME, --backend-port N, --patch DIR, --level ID)");
			}
		}
		return o;
	}
}

using System;
using System.IO;
using Backend;

// What the backend stand-in holds for a run: two friends of the local user with their progress and a gift from each
// (or, as --user 2001, Astrid's progress as the user's own and Bjorn as her friend),
// and with --patch DIR the folder's .txt files as data files (version = the file's write time, so an edit is newer).
public static class Social
{
	public static readonly long[] FriendIds = { 2001, 2002 };
	private static readonly string[] FriendNames = { "Astrid", "Bjorn" };

	private static BackendServer s_Server;
	private static Options s_Options;

	public static void Seed(BackendServer server, Options options)
	{
		s_Server = server;
		s_Options = options;
		for (int i = 0; i < FriendIds.Length; i++)
		{
			long id = FriendIds[i];
			for (int level = 0; level < 3 - i; level++)
				server.SetPoints(id, 0, level, 1200 - 300 * level - 400 * i, 3 - i, false);
			if (id == options.UserId)
				continue; // --user 2001: the user is Astrid, whose progress is then the user's cloud progress
			server.AddUser(id, FriendNames[i], server.ImageUrl(id));
			server.AddFriend(options.UserId, id);
			server.AddGift(id, options.UserId, 0, 1);
		}
		if (options.Patch == null) return;
		foreach (string file in Directory.GetFiles(options.Patch, "*.txt"))
		{
			int version = (int)(File.GetLastWriteTimeUtc(file) - DateTime.UnixEpoch).TotalSeconds;
			server.AddFile(Path.GetFileNameWithoutExtension(file), version, File.ReadAllText(file));
		}
	}

	// The local user's Facebook session ends on the server: the game's next call is answered "Invalid access token".
	public static void ExpireToken()
	{
		s_Server.AddUser(s_Options.UserId, s_Options.UserName, s_Server.ImageUrl(s_Options.UserId), string.Empty);
	}
}

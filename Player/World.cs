using System;
using Backend;
using UnityEngine;

// What the player sets up around the game: save folder, the web server stand-in, the local user, the scenes.
public sealed class World : IDisposable
{
	public BackendServer Server { get; private set; }
	public NtpServer Ntp { get; private set; }

	public static World Start(Options options)
	{
		var world = new World();
		Host.PersistentDataPath = options.Save;
		world.Server = new BackendServer(options.BackendPort);
		world.Server.Start();
		world.Ntp = new NtpServer();
		NTPTimeCheck.ntpServers = new[] { "127.0.0.1" };
		NTPTimeCheck.ntpPort = world.Ntp.Port;
		// The backend knows the user's Facebook token from earlier runs (a save that is signed in stays signed in).
		world.Server.AddUser(options.UserId, options.UserName, world.Server.ImageUrl(options.UserId), "token-" + options.UserId);
		Social.Seed(world.Server, options);
		Prime31.FacebookCombo.LocalUserId = options.UserId.ToString();
		Prime31.FacebookCombo.LocalUserName = options.UserName;
		Prime31.FacebookCombo.LocalAccessToken = "token-" + options.UserId;
		Prime31.PlayGameServices.LocalPlayerId = options.UserId.ToString();
		Prime31.PlayGameServices.LocalPlayerName = options.UserName;
		// A scene that is no EScene (the dev screens) is played directly, as from the editor; no SceneChanger then.
		bool direct = !Enum.TryParse(options.Scene, true, out EScene _);
		Scenes.EditorLevelId = options.Level;
		Scenes.Register(world.Server.Url, direct ? "Start" : options.Scene);
		Host.LoadFirstScene(direct ? options.Scene : "Start");
		return world;
	}

	public void Dispose()
	{
		Server.Dispose();
		Ntp.Dispose();
	}
}

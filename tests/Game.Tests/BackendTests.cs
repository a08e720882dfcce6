using System;
using System.IO;
using Backend;
using UnityEngine;
using Xunit;

public class BackendTests : IDisposable
{
	private readonly BackendServer server = new BackendServer();
	private readonly WebBackend backend;

	public BackendTests()
	{
		Host.Reset();
		Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		server.Start();
		server.AddUser(42, "Erik", string.Empty);
		backend = new GameObject("WebBackend").AddComponent<WebBackend>();
		typeof(WebBackend).GetField("_url", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(backend, server.Url);
	}

	public void Dispose()
	{
		server.Dispose();
	}

	private static T Wait<T>(Func<T> result) where T : class
	{
		for (int i = 0; i < 600 && result() == null; i++) Host.Frame();
		return result();
	}

	[Fact]
	public void PointsSetByAUserAreReadBack()
	{
		Prefs.SetFacebookId(42);
		WebRequest<WebData> created = null, set = null;
		backend.CreateUser(42, "token-42", r => created = r);
		Assert.False(Wait(() => created).IsError);

		backend.SetPoints(0, 1, 500, 2, false, r => set = r);
		Assert.False(Wait(() => set).IsError);

		WebRequest<WebDataLevelGet> points = null;
		backend.GetPoints(0, 1, 10, r => points = r);
		var entry = Assert.Single(Wait(() => points).Data.Entries);
		Assert.Equal(42, entry.Id);
		Assert.Equal(500, entry.Points);
	}

	[Fact]
	public void SignedRequestsCarryTheTokenHash()
	{
		server.AddUser(43, "Ingrid", string.Empty, "token-43");
		server.TokenKey = "X-Token";
		Prefs.SetFacebookId(43);
		var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
		typeof(WebBackend).GetField("_useToken", flags).SetValue(backend, true);
		typeof(WebBackend).GetField("_tokenKey", flags).SetValue(backend, "X-Token");

		WebRequest<WebDataLevelGetProgress> signed = null, forged = null;
		typeof(WebBackend).GetField("_token", flags).SetValue(backend, "token-43");
		backend.GetProgress(r => signed = r);
		Assert.False(Wait(() => signed).IsError);
		typeof(WebBackend).GetField("_token", flags).SetValue(backend, "token-44");
		backend.GetProgress(r => forged = r);
		Assert.True(Wait(() => forged).IsError);
	}

	[Fact]
	public void AnUnknownUserIsAnError()
	{
		Prefs.SetFacebookId(7);
		WebRequest<WebDataLevelGetProgress> progress = null;
		backend.GetProgress(r => progress = r);
		Assert.True(Wait(() => progress).IsError);
	}
}

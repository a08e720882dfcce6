using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Issue 8: the title screen and the map, booted through the Player's scene builders as a returning player.
public class MenuTests : IDisposable
{
	readonly World world;

	public MenuTests()
	{
		Host.Reset();
		Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "menu-tests-" + Guid.NewGuid().ToString("N"));
		Prefs.SetLastPlayedLevel(0, 0);
		world = World.Start(new Options { Save = Host.PersistentDataPath });
		Host.RunSeconds(6f);
	}

	public void Dispose()
	{
		Host.Reset();
		world.Dispose();
	}

	static T Form<T>() where T : UIForm { return UIManager.Instance.GetForm<T>(); }

	static string Text(string path) { return GameObject.Find(path).GetComponent<Text>().text; }

	static void Click(string path)
	{
		Assert.True(PointerInput.Click(GameObject.Find(path)), path);
		Host.RunSeconds(1f);
	}

	static void OpenMap()
	{
		Click("UI/UIFormMain/TapToStart");
		Host.RunSeconds(1f);
	}

	// A finger down and up on a world point of the map, as the Player's wtap does.
	static void Tap(Vector2 world)
	{
		Vector2 p = Camera.main.WorldToScreenPoint(world);
		Host.Touch(0, TouchPhase.Began, p);
		Host.Frame();
		Host.Touch(0, TouchPhase.Ended, p);
		Host.Run(30);
	}

	[Fact]
	public void J03_TapToStartOpensTheMapWithTheCurrencyBar()
	{
		Assert.True(Form<UIFormMain>().IsVisible);
		Assert.False(Form<UIFormMap>().IsVisible);
		OpenMap();
		Assert.False(Form<UIFormMain>().IsVisible);
		Assert.True(Form<UIFormMap>().IsVisible && Form<UIFormBase>().IsVisible);
		Assert.Equal(Prefs.GetSoftCurrency().ToString("#,##0"), Text("UI/UIFormBase/CurrencyButton/Text"));
		Assert.Equal("5", Text("UI/EnergyBar/EnergyButton/Text"));
	}
}

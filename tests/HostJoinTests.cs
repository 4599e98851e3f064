using UnityEngine;
using Xunit;

public class HostJoinTests : GameTest
{
	static void click(string a_text, int a_index = 0) => InGameMenuTests.click(a_text, a_index);

	// the main menu, logged in without Steam, with these rooms of other players in the lobby ("NAME MODE PLAYERS MAX")
	static void menu(params string[] a_rooms)
	{
		InGameMenuTests.logIn();
		foreach (string room in a_rooms)
			run("room " + room);
		run("wait 2");
	}

	// runs frames until the level has loaded
	static void play(string a_level)
	{
		run("wait 10");
		Assert.Equal(a_level, Application.loadedLevelName);
	}

	[Fact]
	public void hostThroughCreateGame()
	{
		menu();
		click("Create Game");
		click("Deathmatch");
		Assert.Contains("Button \"dm_Block\"", screen());
		click(DeathmatchLevel.NAME);
		click("Start Server");
		play(DeathmatchLevel.NAME);
		Assert.True(PhotonNetwork.isMasterClient);
		Assert.Equal("My game!", PhotonNetwork.room.name);
		Assert.Equal(CreateServer.GameModes.Deathmatch, PhotonNetwork.room.customProperties["gameMode"]);
		Assert.Contains("Label \"Match starts in:", screen());
	}

	[Fact]
	public void hostThroughHostPage()
	{
		menu();
		click("Host");
		// the one map fills the bar: dragging it leaves the maps where they are
		string[] v = InGameMenuTests.at("v").Split(' ');
		run("mouse " + v[0] + " " + v[1], "hold Mouse0", "wait 1", "mouse " + v[0] + " " + (int.Parse(v[1]) - 20), "wait 1", "release Mouse0", "wait 1");
		Assert.Equal(0f, Object.FindObjectOfType<PageHost>().mapSelections.Scroller.ScrollPosition);
		click("Deathmatch");
		click("Orbit");
		click("Private");
		click("Shredder");
		click("US");
		// a changed region reconnects first
		run("click " + InGameMenuTests.at("Host game"), "wait 1");
		Assert.Contains("Text \"Changing Master Server\"", screen());
		play(DeathmatchLevel.NAME);
		Assert.True(PhotonNetwork.isMasterClient);
		Assert.Equal(CloudServerRegion.US, Options.Region);
		Room room = PhotonNetwork.room;
		Assert.Equal("Pilot*'s game", room.name);
		Assert.False(room.visible);
		Assert.Equal(8, room.maxPlayers);
		Assert.Equal((int)GameState.GameMode.DEATH_MATCH, room.customProperties["gameMode"]);
		Assert.Equal(0f, room.customProperties["ping"]);
		Assert.Equal(20, ServerData.ScoreLimit);
		Assert.Contains("ChainGun", ServerData.getInstance().getAvailableWeapons());
		Assert.DoesNotContain("Shredder", ServerData.getInstance().getAvailableWeapons());
	}

	[Fact]
	public void hostPageAsksForWholeNumbers()
	{
		menu();
		click("Host");
		click("Deathmatch");
		click("Orbit");
		// a score limit of "20a", then an empty max players: each is refused with a message, and no room is made
		click("20");
		run("type a", "wait 1");
		click("Host game");
		Assert.Contains("Text \"Max players and score limit must be whole numbers\"", screen());
		click("OK");
		click("20a");
		run("press Backspace", "wait 1");
		click("8");
		run("press Backspace", "wait 1");
		click("Host game");
		Assert.Contains("Text \"Max players and score limit must be whole numbers\"", screen());
		run("wait 10");
		Assert.False(PhotonNetwork.inRoom);
	}

	[Fact]
	public void joinThroughJoinGame()
	{
		menu("Alpha 0 2 8", "Bravo 1 1 4");
		click("Join Game");
		click("Search for Games");
		Assert.Contains("Button \"Alpha - 2 / 8 - Deathmatch\"", screen());
		click("Bravo - 1 / 4 - Orbital Warfare");
		Assert.Contains("TextArea \"Bravo\"", screen());
		click("Connect");
		play(SiegeLevel.NAME);
		Assert.Equal("Bravo", PhotonNetwork.room.name);
		Assert.Equal(2, PhotonNetwork.room.playerCount);
	}

	[Fact]
	public void joinThroughJoinPage()
	{
		// Bravo is the seventh room: the six rows show it once the bar beside them (its foot "v") is clicked
		menu("Alpha 0 2 8", "C 0 0 8", "D 0 0 8", "E 0 0 8", "F 0 0 8", "G 0 0 8", "Bravo 1 1 4");
		click("Join");
		Assert.Contains("Text \"2/8\"", screen());
		Assert.DoesNotContain("Text \"1/4\"", screen());
		click("v");
		Assert.Contains("Text \"1/4\"", screen());
		// a filter that leaves fewer rooms than rows, while scrolled down, shows them from the top
		click("Orbital Warfare");
		click("Refresh");
		Assert.Contains("Text \"1/4\"", screen());
		Assert.DoesNotContain("Text \"2/8\"", screen());
		click("Bravo");
		Assert.Equal("Bravo", Object.FindObjectOfType<PageJoin>().filterName.storedString);
		click("Join game");
		Assert.Contains("Text \"Connecting to Bravo...\"", screen());
		play(SiegeLevel.NAME);
		Assert.Equal("Bravo", PhotonNetwork.room.name);
	}

	[Fact]
	public void filtersAndQuickJoin()
	{
		menu("Alpha 0 2 8", "Bravo 1 4 4", "Charlie 0 0 6");
		click("Join");
		string[] all = { "Alpha", "Bravo", "Charlie" };
		(string[] clicks, string[] shown)[] filters =
		{
			(new[] { "Deathmatch" }, new[] { "Alpha", "Charlie" }),
			(new[] { "Hide" }, new[] { "Alpha" }),
			(new[] { "Orbital Warfare", "Show" }, new[] { "Bravo" }),
			(new[] { "All", "Hide|1" }, new[] { "Alpha", "Charlie" }),
		};
		foreach (var filter in filters)
		{
			foreach (string c in filter.clicks)
				click(c.Split('|')[0], c.Contains("|") ? 1 : 0);
			click("Refresh");
			foreach (string room in all)
				Assert.Equal(System.Array.IndexOf(filter.shown, room) >= 0, screen().Contains("Text \"" + room + "\""));
		}

		// Bravo, the only Orbital Warfare game, is full
		click("Quick Orbital Warfare");
		Assert.Contains("Text \"No open game was found\"", screen());
		click("OK");
		click("Quick Deathmatch");
		play(DeathmatchLevel.NAME);
		Assert.Equal("Alpha", PhotonNetwork.room.name);
	}
}

using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Scene 1, "MainMenu": MainMenu's IMGUI menu (it adds its own pages and forms) with LocalPlayerProfile, the level names
/// (ReadSceneNames), ServerData and LevelLoader with their PhotonViews, the SteamManager and LanguageManager objects; and
/// the 3D menu: a camera, the tabs Menu / Host / Join (TabSelection: the IMGUI menu, PageHost, PageJoin) below the IMGUI
/// buttons, and the two pages with their grids, fields, buttons and popups. Camera-local units: 10 ahead the view is about
/// 20.5 x 11.5 (1 unit = 62 pixels).
/// </summary>
public static class MenuScene
{
	const string BUTTON = "Prefabs/MenuButton", ROW = "Prefabs/RoomRow";

	internal static void build()
	{
		EngineHost.registerPrefab(BUTTON, () => selectionButton("MenuButton", 2.6f, 0));
		EngineHost.registerPrefab(ROW, () => selectionButton("RoomRow", 13, 4));

		new GameObject("LocalPlayerProfile").AddComponent<LocalPlayerProfile>();

		// the levels are the registered scenes after the menu
		string[] levels = EngineHost.sceneNames.Skip(2).ToArray();
		ReadSceneNames names = new GameObject("ReadSceneNames").AddComponent<ReadSceneNames>();
		names.m_scenes = levels;
		names.m_levelData = levels.Select(l => new LevelData { m_sceneName = l, m_name = l.Substring(l.IndexOf('_') + 1), m_background = new Texture2D(), m_shape = new Texture2D() }).ToArray();

		GameObject serverData = new GameObject("ServerData");
		serverData.AddComponent<PhotonView>().viewID = 997;
		serverData.AddComponent<ServerData>();
		GameObject levelLoader = new GameObject("LevelLoader");
		levelLoader.AddComponent<PhotonView>().viewID = 998;
		levelLoader.AddComponent<LevelLoader>();
		SteamObject.add();
		new GameObject("LanguageManager").AddComponent<LanguageManager>();

		GameObject mainMenu = new GameObject("MainMenu");
		mainMenu.AddComponent<MainMenu>();

		GameObject cam = new GameObject("MenuCamera") { tag = "MainCamera" };
		cam.AddComponent<Camera>().fieldOfView = 60;
		cam.AddComponent<AudioListener>();
		GameObject menu3d = Prefabs.child(cam, "Menu3D", new Vector3(0, 0, 10));
		TabSelection tabs = grid<TabSelection>(menu3d, "Tabs", new Vector3(-8.5f, -0.3f, 0), BUTTON, 1, 3, "Menu", "Host", "Join");
		tabs.setPage(mainMenu, 0);
		tabs.setPage(hostPage(menu3d), 1);
		tabs.setPage(joinPage(menu3d), 2);
		Prefabs.setLayer(menu3d, LayerMask.NameToLayer("UI"));
	}

	static GameObject hostPage(GameObject a_parent)
	{
		GameObject page = Prefabs.child(a_parent, "HostPage", Vector3.zero);
		GameObject content = Prefabs.child(page, "Content", Vector3.zero);
		// the page's script on a leaf: buttons broadcast their clicks to the listener's children, grids included
		PageHost host = Prefabs.child(page, "PageHost", Vector3.zero).AddComponent<PageHost>();
		host.gameModeSelection = labelledGrid<SingleSelectionGrid>(content, "Game mode", 5, 2, 1, "Orbital Warfare", "Deathmatch");
		host.serverAccessSelection = labelledGrid<SingleSelectionGrid>(content, "Access", 4.3f, 2, 1, "Public", "Private");
		RegionSelectionGrid region = labelledGrid<SingleSelectionGrid>(content, "Region", 3.6f, 4, 1, "EU", "US", "Asia", "Japan").gameObject.AddComponent<RegionSelectionGrid>();
		host.mapSelections = scrolled(labelledGrid<MultiSelectionGrid>(content, "Maps", 2.9f, 4, 2), 10.4f);
		host.weaponSelections = scrolled(labelledGrid<MultiSelectionGrid>(content, "Weapons", 1.5f, 4, 4), 10.4f);
		host.utilitySelections = scrolled(labelledGrid<MultiSelectionGrid>(content, "Utilities", -1.3f, 4, 1), 10.4f);
		host.serverName = field(content, "Name", -2.2f, "");
		host.maxPlayers = field(content, "Max players", -2.9f, "8");
		host.scoreLimit = field(content, "Score limit", -3.6f, "20");
		host.hostGame = button(content, "Host game", new Vector3(6, -4.5f, 0));
		host.hostErrorPopup = popup(page, content, "HostError", true);
		host.creatingRoomPopup = popup(page, content, "CreatingRoom", false);
		region.m_changingMasterPopup = host.creatingRoomPopup;
		return page;
	}

	static GameObject joinPage(GameObject a_parent)
	{
		GameObject page = Prefabs.child(a_parent, "JoinPage", Vector3.zero);
		GameObject content = Prefabs.child(page, "Content", Vector3.zero);
		PageJoin join = Prefabs.child(page, "PageJoin", Vector3.zero).AddComponent<PageJoin>();
		join.m_gameModeFilter = labelledGrid<SingleSelectionGrid>(content, "Game mode", 5, 3, 1, "All", "Deathmatch", "Orbital Warfare");
		join.filterEmpty = labelledGrid<SingleSelectionGrid>(content, "Empty games", 4.3f, 2, 1, "Show", "Hide");
		join.filterFull = labelledGrid<SingleSelectionGrid>(content, "Full games", 3.6f, 2, 1, "Show", "Hide");
		labelledGrid<MultiSelectionGrid>(content, "Regions", 2.9f, 4, 1, "EU", "US", "Asia", "Japan").gameObject.AddComponent<RegionMultiSelectionGrid>();
		join.refreshList = button(content, "Refresh", new Vector3(6.5f, 5, 0));
		string[] columns = { "Game", "Mode", "Players", "Ping" };
		for (int i = 0; i < columns.Length; i++)
			Prefabs.text(content, columns[i], new Vector3(new[] { -4.6f, 0.9f, 4.4f, 6.9f }[i], 2.2f, 0), columns[i], 0.05f, TextAnchor.MiddleLeft);
		join.serverSelection = scrolled(grid<SingleSelectionGrid>(content, "Rooms", new Vector3(-4.6f, 1.6f, 0), ROW, 1, 6), 13.6f);
		join.filterName = field(content, "Join", -2.6f, "");
		join.joinButton = button(content, "Join game", new Vector3(6, -2.6f, 0));
		join.quickJoinDM = button(content, "Quick Deathmatch", new Vector3(-3.2f, -3.6f, 0));
		join.quickJoinOW = button(content, "Quick Orbital Warfare", new Vector3(0.5f, -3.6f, 0));
		join.joinErrorPopup = popup(page, content, "JoinError", true);
		join.joiningInProgressPopup = popup(page, content, "Joining", false);
		join.m_switchMasterPopup = popup(page, content, "SwitchingMaster", false);
		return page;
	}

	// a scroll bar a_x right of the grid beside its rows, with a "v" at its foot: a click on the bar scrolls the grid there
	static T scrolled<T>(T a_grid, float a_x) where T : SelectionButtonGrid
	{
		Rect rows = a_grid.ButtonArea;
		GameObject bar = Prefabs.child(a_grid.gameObject, "ScrollBar", new Vector3(a_x, 0, 0));
		Prefabs.text(bar, "Foot", new Vector3(0, rows.yMin - 0.2f, 0), "v", 0.05f, TextAnchor.MiddleCenter);
		a_grid.Scroller = bar.AddComponent<ScrollBar>();
		a_grid.Scroller.BarArea = new Rect(-0.25f, rows.yMin - 0.3f, 0.5f, rows.height + 0.6f);
		return a_grid;
	}

	// a label at the left and a grid of menu buttons (a_columns a row, a_rows rows 0.7 apart) with these texts
	static T labelledGrid<T>(GameObject a_parent, string a_label, float a_y, int a_columns, int a_rows, params string[] a_texts) where T : SelectionButtonGrid
	{
		Prefabs.text(a_parent, a_label, new Vector3(-7, a_y, 0), a_label, 0.05f, TextAnchor.MiddleLeft);
		return grid<T>(a_parent, a_label + " grid", new Vector3(-3.2f, a_y, 0), BUTTON, a_columns, a_rows, a_texts);
	}

	static T grid<T>(GameObject a_parent, string a_name, Vector3 a_position, string a_prefab, int a_columns, int a_rows, params string[] a_texts) where T : SelectionButtonGrid
	{
		T grid = Prefabs.child(a_parent, a_name, a_position).AddComponent<T>();
		Scenes.set(grid, "buttonPrefab", Prefabs.asset(a_prefab).GetComponent<SelectionButton>());
		Scenes.set(grid, "buttonSeparation", 2.8f);
		float rowSeparation = a_prefab == ROW ? 0.6f : 0.7f;
		Scenes.set(grid, "rowSeparation", rowSeparation);
		Scenes.set(grid, "buttonArea", new Rect(0, -rowSeparation * (a_rows - 1), 2.8f * (a_columns - 1) + 0.01f, rowSeparation * (a_rows - 1)));
		Scenes.set(grid, "m_buttons", new SelectionButton[a_columns * a_rows]);
		Scenes.set(grid, "buttonProps", new List<ButtonProp>());
		// as Unity deserializes the inspector's default button: empty arrays, not null
		ButtonProp empty = new ButtonProp { textures = new Texture[0], isExpression = new bool[0], floatShaderParams = new float[0] };
		empty.setTexts(new string[0]);
		Scenes.set(grid, "defaultProp", empty);
		grid.ButtonCount = a_texts.Length;
		for (int i = 0; i < a_texts.Length; i++)
			grid.setButtonText(i, a_texts[i]);
		return grid;
	}

	// a selection button of a_width with a_columns texts (one in the middle when 0), and ">" while pressed
	static GameObject selectionButton(string a_name, float a_width, int a_columns)
	{
		GameObject g = new GameObject(a_name);
		g.AddComponent<BoxCollider>().size = new Vector3(a_width, 0.55f, 0.1f);
		SelectionButton button = g.AddComponent<SelectionButton>();
		if (a_columns == 0)
			Prefabs.text(g, "Label", Vector3.zero, "", 0.05f, TextAnchor.MiddleCenter);
		else
		{
			g.GetComponent<BoxCollider>().center = new Vector3(a_width / 2 - 0.2f, 0, 0);
			for (int i = 0; i < a_columns; i++)
				Prefabs.text(g, "Column" + i, new Vector3(new[] { 0, 5.5f, 9, 11.5f }[i], 0, 0), "", 0.05f, TextAnchor.MiddleLeft);
		}
		GameObject pressed = Prefabs.text(g, "Pressed", new Vector3(a_columns == 0 ? -a_width / 2 : -0.2f, 0, 0), ">", 0.05f, TextAnchor.MiddleRight).gameObject;
		pressed.SetActive(false);
		button.activeOnPressed = new[] { pressed };
		return g;
	}

	static Button button(GameObject a_parent, string a_text, Vector3 a_position)
	{
		GameObject g = Prefabs.child(a_parent, a_text, a_position);
		g.AddComponent<BoxCollider>().size = new Vector3(3.4f, 0.55f, 0.1f);
		Prefabs.text(g, "Label", Vector3.zero, a_text, 0.05f, TextAnchor.MiddleCenter);
		return g.AddComponent<Button>();
	}

	// a labelled text field: its collider and text to the right of the label
	static TextField field(GameObject a_parent, string a_label, float a_y, string a_text)
	{
		Prefabs.text(a_parent, a_label, new Vector3(-7, a_y, 0), a_label, 0.05f, TextAnchor.MiddleLeft);
		GameObject g = Prefabs.child(a_parent, a_label + " field", new Vector3(-3.2f, a_y, 0));
		BoxCollider box = g.AddComponent<BoxCollider>();
		box.size = new Vector3(7, 0.55f, 0.1f);
		box.center = new Vector3(3.5f, 0, 0);
		Prefabs.text(g, "Text", Vector3.zero, a_text, 0.05f, TextAnchor.MiddleLeft);
		return g.AddComponent<TextField>();
	}

	// a hidden popup in the middle of the page that hides the page's content while shown, with an OK button if asked
	static Popup popup(GameObject a_page, GameObject a_content, string a_name, bool a_ok)
	{
		GameObject g = Prefabs.child(a_page, a_name, Vector3.zero);
		Popup popup = g.AddComponent<Popup>();
		popup.hideWhenShown = a_content;
		popup.textHolder = Prefabs.text(g, "Text", new Vector3(0, 1, 0), "", 0.06f, TextAnchor.MiddleCenter);
		popup.alternativeButtons = new Button[0];
		if (a_ok)
			popup.closeButton = button(g, "OK", new Vector3(0, -0.5f, 0));
		g.SetActive(false);
		return popup;
	}

	/// <summary>
	/// A lobby room that stands for another player's (host command `room`); its master plays the first level of its
	/// game mode (0 Deathmatch, 1 Orbital Warfare), which a joining player loads.
	/// </summary>
	public static void addRoom(string a_name, int a_gameMode, int a_players, int a_maxPlayers)
	{
		PhotonNetwork.hostAddRoom(a_name, a_gameMode, a_players, a_maxPlayers).customProperties["curScn"] =
			EngineHost.sceneNames.First(n => n.StartsWith(a_gameMode == 0 ? "dm_" : "os_"));
	}
}

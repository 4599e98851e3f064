using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What a level's Main object holds for the player's menus, built as the Unity editor would have saved it: the player
/// camera (with its Bloom, image effects configurator and music) under Main, and in front of it the in-game menu
/// (GameMenu: Resume, Options, Quit match, Quit to desktop) and the options menu (OptionsMenu: key bindings, volume
/// sliders, option grids, resolution pop-up, language, back); the screen capturer on Main. Also the avatar's tutorial
/// texts. Camera-local units: 9.8 ahead the view is about 20 x 11.3.
/// </summary>
public static class GameMenus
{
	/// <summary>
	/// The menus' 3D button (a prefab, as the option grids instantiate it).
	/// </summary>
	public const string BUTTON = "Prefabs/OptionButton";

	static readonly string[] KEYS = { "PrimaryFire", "SecondaryFire", "UtilityKey", "JumpKey", "UpKey", "DownKey", "LeftKey", "RightKey", "UseKey", "ChangeTeamKey" };

	/// <summary>
	/// Adds the menus to a level (in place of bare GameMenu and OptionsMenu objects): puts its player camera under its
	/// Main object, as Main.Awake finds the menus among its children, and builds the menus in front of the camera.
	/// </summary>
	public static void add(GameObject a_main, GameObject a_camera)
	{
		EngineHost.registerPrefab(BUTTON, () => button<SelectionButton>(null, "OptionButton", Vector3.zero, 1.6f, null).gameObject);
		a_main.AddComponent<ScreenCapturer>();
		a_camera.transform.parent = a_main.transform;
		a_camera.AddComponent<Bloom>();
		a_camera.AddComponent<ImageEffectsConfigurator>();
		foreach (AudioSource sound in a_camera.GetComponentsInChildren<AudioSource>(true))
			sound.gameObject.AddComponent<SoundOptionsLoader>();
		GameObject music = Prefabs.child(a_camera, "Music", Vector3.zero);
		AudioSource source = music.AddComponent<AudioSource>();
		source.clip = Resources.Load<AudioClip>("Sounds/music");
		source.loop = true;
		music.AddComponent<MusicOptionsLoader>();

		GameObject menu = Prefabs.child(a_camera, "GameMenu", new Vector3(0, 0, 9.8f));
		menu.AddComponent<GameMenu>();
		label(menu, "Title", new Vector3(0, 2.2f, 0), "menu_title", TextAnchor.MiddleCenter).characterSize = 0.08f;
		button<Button>(menu, "Resume", new Vector3(0, 1.2f, 0), 4, "menu_resume").gameObject.AddComponent<ResumeButtonScript>();
		button<Button>(menu, "Options", new Vector3(0, 0.4f, 0), 4, "menu_options").gameObject.AddComponent<OptionsButtonScript>();
		button<Button>(menu, "QuitMatch", new Vector3(0, -0.4f, 0), 4, "menu_quit_match").gameObject.AddComponent<QuitGameButtonScript>();
		button<Button>(menu, "QuitDesktop", new Vector3(0, -1.2f, 0), 4, "menu_quit_desktop").gameObject.AddComponent<QuitDesktopButtonScript>();
		GameObject options = optionsMenu(a_camera);
		foreach (GameObject g in new[] { menu, options })
		{
			Prefabs.setLayer(g, LayerMask.NameToLayer("UI"));
			g.SetActive(false);
		}
	}

	/// <summary>
	/// The avatar's tutorial texts (PlayerTutorial shows them for the local player) and its sound loader.
	/// </summary>
	public static void addToAvatar(GameObject a_avatar)
	{
		a_avatar.AddComponent<SoundOptionsLoader>();
		GameObject tutorial = Prefabs.child(a_avatar, "PlayerTutorial", Vector3.zero);
		tutorial.AddComponent<PlayerTutorial>();
		string[] tips = { "tutorial_move", "tutorial_jump", "tutorial_shoot", "tutorial_toggle" };
		for (int i = 0; i < tips.Length; i++)
		{
			TextMesh tip = label(tutorial, tips[i], new Vector3(0, 3.5f - 0.7f * i, 0), tips[i], TextAnchor.MiddleCenter);
			tip.characterSize = 0.15f;
			tip.gameObject.SetActive(false);
		}
	}

	static GameObject optionsMenu(GameObject a_camera)
	{
		GameObject menu = Prefabs.child(a_camera, "OptionsMenu", new Vector3(0, 0, 9.8f));
		menu.AddComponent<OptionsMenu>();
		GameObject page = Prefabs.child(menu, "Page", Vector3.zero);
		label(page, "Title", new Vector3(0, 5.1f, 0), "menu_options", TextAnchor.MiddleCenter).characterSize = 0.08f;

		// key bindings: a row each, the binding and its alternative
		label(page, "KeyBindings", new Vector3(-9.6f, 4.4f, 0), "options_keys", TextAnchor.MiddleLeft);
		for (int i = 0; i < KEYS.Length; i++)
		{
			Vector3 row = new Vector3(-9.6f, 3.7f - 0.65f * i, 0);
			label(page, KEYS[i], row, "key_" + KEYS[i], TextAnchor.MiddleLeft);
			rebinder(page, KEYS[i], row + new Vector3(4.4f, 0, 0));
			rebinder(page, "Alt" + KEYS[i], row + new Vector3(6.2f, 0, 0));
		}
		Button restore = button<Button>(page, "RestoreDefaults", new Vector3(-5.2f, -3.2f, 0), 3.6f, "options_restore_keys");
		restore.gameObject.AddComponent<RestoreDefaultKeybinds>();
		restore.buttonListeners = new[] { restore.gameObject };
		TextMesh hint = label(page, "Hint", new Vector3(-9.6f, -4, 0), null, TextAnchor.UpperLeft);
		TextMeshLineWrapper wrapper = hint.gameObject.AddComponent<TextMeshLineWrapper>();
		wrapper.expression = "options_keys_hint";
		Scenes.set(wrapper, "maxWidth", 8f);

		// sound sliders: volume in per cent
		for (int i = 0; i < 2; i++)
		{
			string option = i == 0 ? "SfxVolume" : "MusicVolume";
			GameObject g = Prefabs.child(page, option, new Vector3(0.5f, 4.4f - 0.7f * i, 0));
			label(g, "Label", Vector3.zero, i == 0 ? "options_sfx_volume" : "options_music_volume", TextAnchor.MiddleLeft);
			GameObject bar = Prefabs.child(g, "Bar", new Vector3(6.2f, 0, 0));
			bar.transform.localEulerAngles = new Vector3(0, 0, 90); // a horizontal bar: its top (none) is on the left
			ScrollBar scroll = bar.AddComponent<ScrollBar>();
			Scenes.set(scroll, "barArea", new Rect(-0.25f, -2, 0.5f, 4));
			Scenes.set(scroll, "maxScroll", 100f);
			Scenes.set(scroll, "scrollHeight", 0.05f);
			scroll.scrollTextFormat = "{1}%";
			Scenes.set(scroll, "scrollText", Prefabs.text(g, "Value", new Vector3(8.6f, 0, 0), "0%", 0.05f, TextAnchor.MiddleLeft));
			ScrollOption slider = bar.AddComponent<ScrollOption>();
			slider.optionName = option;
			slider.lerpZeroOne = true;
		}

		optionGrid(page, "ShowNameplates", 0, 3, "options_nameplates", "option_on", "option_off");
		optionGrid(page, "ShowKillText", 1, 3, "options_kill_popup", "option_on", "option_off");
		optionGrid(page, "WindowMode", 2, 3, "options_window_mode", "window_mode_0", "window_mode_1", "window_mode_2");

		// the resolution button opens the pop-up with the resolutions, which hides the page while it shows
		label(page, "Resolution", new Vector3(0.5f, 0.6f, 0), "options_resolution", TextAnchor.MiddleLeft);
		Button resolution = button<Button>(page, "ResolutionButton", new Vector3(6.8f, 0.6f, 0), 3.4f, null);
		ResolutionSettingAction action = resolution.gameObject.AddComponent<ResolutionSettingAction>();
		action.button = resolution;
		GameObject popupObject = Prefabs.child(menu, "ResolutionPopup", Vector3.zero);
		Popup popup = popupObject.AddComponent<Popup>();
		popup.hideWhenShown = page;
		popup.alternativeButtons = new Button[0];
		popup.onHide = p => { Options.applyResolution(); Options.saveOptionsFile(); }; // the chosen resolution applies and saves as the other options do
		label(popupObject, "Title", new Vector3(0, 2.5f, 0), "options_resolution", TextAnchor.MiddleCenter);
		ResolutionDropdown resolutions = grid<ResolutionDropdown>(popupObject, "ResolutionDropdown", new Vector3(-2.7f, 1.5f, 0), 4, 2);
		Scenes.set(resolutions, "allowZeroSelections", true);
		popup.closeButton = button<Button>(popupObject, "Close", new Vector3(0, -0.5f, 0), 3, "options_close");
		action.resolutionDropdown = popup;
		popupObject.SetActive(false);

		// the language choice and the button that applies it (SetLanguage finds the drop-down beside it)
		GameObject language = Prefabs.child(page, "Language", new Vector3(0.5f, -0.2f, 0));
		label(language, "Label", Vector3.zero, "options_language", TextAnchor.MiddleLeft);
		grid<LanguageDropdown>(language, "LanguageDropdown", new Vector3(4.5f, 0, 0), 2, 1);
		button<Button>(language, "Apply", new Vector3(8.1f, 0, 0), 1.6f, "options_apply").gameObject.AddComponent<SetLanguage>();

		button<Button>(page, "Back", new Vector3(8, -4.6f, 0), 3, "options_back").gameObject.AddComponent<OptionsBackButton>();
		return menu;
	}

	// a key binding button: takes the next key once clicked
	static void rebinder(GameObject a_parent, string a_option, Vector3 a_position)
	{
		SelectionButton b = button<SelectionButton>(a_parent, a_option, a_position, 1.6f, null);
		b.buttonListeners = new[] { b.gameObject };
		KeyRebinder rebinder = b.gameObject.AddComponent<KeyRebinder>();
		rebinder.m_optionName = a_option;
		rebinder.enabled = false;
	}

	// a labelled grid that sets an option of Options: one button per value (expressions), in row a_row of the right side
	static void optionGrid(GameObject a_parent, string a_option, int a_row, int a_columns, string a_label, params string[] a_values)
	{
		GameObject g = Prefabs.child(a_parent, a_option, new Vector3(0.5f, 2.8f - 0.7f * a_row, 0));
		label(g, "Label", Vector3.zero, a_label, TextAnchor.MiddleLeft);
		SingleSelectionGrid grid = grid<SingleSelectionGrid>(g, "Grid", new Vector3(4.5f, 0, 0), a_columns, 1);
		grid.ButtonCount = a_values.Length;
		for (int i = 0; i < a_values.Length; i++)
		{
			grid.setButtonText(i, a_values[i]);
			grid.setIsExpression(i, 0, true);
		}
		grid.gameObject.AddComponent<SingleOptionGrid>().optionName = a_option;
	}

	// a selection grid of 3D buttons, 1.8 apart in rows 0.7 apart
	static T grid<T>(GameObject a_parent, string a_name, Vector3 a_position, int a_columns, int a_rows) where T : SingleSelectionGrid
	{
		T grid = Prefabs.child(a_parent, a_name, a_position).AddComponent<T>();
		Scenes.set(grid, "buttonPrefab", Prefabs.asset(BUTTON).GetComponent<SelectionButton>());
		Scenes.set(grid, "buttonSeparation", 1.8f);
		Scenes.set(grid, "rowSeparation", 0.7f);
		Scenes.set(grid, "buttonArea", new Rect(0, -0.7f * (a_rows - 1), 1.8f * (a_columns - 1) + 0.01f, 0.7f * (a_rows - 1)));
		Scenes.set(grid, "m_buttons", new SelectionButton[a_columns * a_rows]);
		Scenes.set(grid, "buttonProps", new List<ButtonProp>());
		grid.m_clickSound = Prefabs.clips("click")[0];
		return grid;
	}

	// a 3D button: a box collider and its label (an expression of the language file, or set by the game when null);
	// a selection button shows ">" while pressed
	static T button<T>(GameObject a_parent, string a_name, Vector3 a_position, float a_width, string a_expression) where T : Button
	{
		GameObject g = Prefabs.child(a_parent, a_name, a_position);
		g.AddComponent<BoxCollider>().size = new Vector3(a_width, 0.55f, 0.1f);
		T b = g.AddComponent<T>();
		b.clickSound = Prefabs.clips("click")[0];
		label(g, "Label", Vector3.zero, a_expression, TextAnchor.MiddleCenter);
		if (b is SelectionButton selection)
		{
			GameObject pressed = Prefabs.text(g, "Pressed", new Vector3(-a_width / 2, 0, 0), ">", 0.05f, TextAnchor.MiddleRight).gameObject;
			pressed.SetActive(false);
			selection.activeOnPressed = new[] { pressed };
		}
		return b;
	}

	// a text, in the language of the options when it has an expression
	static TextMesh label(GameObject a_parent, string a_name, Vector3 a_position, string a_expression, TextAnchor a_anchor)
	{
		TextMesh t = Prefabs.text(a_parent, a_name, a_position, "", 0.05f, a_anchor);
		if (a_expression != null)
			t.gameObject.AddComponent<TextMeshLanguageFetcher>().expression = a_expression;
		return t;
	}
}

using UnityEngine;
using System;
using System.Globalization;

/// <summary>
/// This class manages the options for the game, this includes reading them from file and saving them.
/// </summary>
public static class Options {
	const float MIN_RESOLUTION_RATIO = 1.3f;
	
	/// <summary>
	/// This runs on the first use of Options and calls into Unity (Screen, QualitySettings,
	/// FindObjectsOfType), so that first use has to happen on Unity's main thread.
	/// </summary>
	static Options () {
		// Defaults are set before the file is read, so missing lines, empty values and values that
		// fail to parse keep them. When no file exists, these defaults are what saveOptionsFile
		// writes and this loop reads back.
		setDefaultOptions();
		setDefaultKeyBindings();
		
		// Writing and reading both use this relative path, which resolves against the process
		// working directory.
		if (!System.IO.File.Exists("options.ini")) {
			// no options file found, attempt to create one
			saveOptionsFile();
		}
		
		// read options file (NOT USING UnityEngine.PlayerPrefs due to WebPlayers using a cookie too thin to handle all the data, also it is ugly to read XML)
		using(System.IO.StreamReader reader = new System.IO.StreamReader("options.ini")) { 
			string line;
			while ((line=reader.ReadLine())!=null) {
				// parts[1] is only the text between the first and second '='.
				string[] parts = line.Split('=');
				for (int i = 0; i < parts.Length; i++) {
					parts[i] = parts[i].Trim();
				}
				
				// Trimming makes whitespace-only lines empty, and '#' counts only as the first
				// non-blank character.
				if (parts[0].Length == 0 || parts[0][0] == '#') continue; // skip empty lines and lines starting with a comment sign (#)
				
				// see if there exists a method to parse this option
				System.Reflection.MethodInfo method = typeof(Options).GetMethod("parse" + parts[0]);
				// A line without '=' has a single part and is skipped.
				if (method != null && parts.Length > 1) {
					object[] parameters = {parts[1]};
					// A line such as "Key =" with nothing after it keeps the default.
					if (!string.IsNullOrEmpty((string)parameters[0])) {
						try {
							// Invoke wraps whatever the parser throws in
							// TargetInvocationException. An unknown enum name, a non-hex colour or
							// an int that overflows therefore leaves that option at its default,
							// and loading goes on with the next line.
							method.Invoke(null, parameters);
						} catch (System.Reflection.TargetInvocationException) {
							// a value that does not parse leaves the option at its default
						}
					}
				}
			}
		}
		
		// set resolution, since void parseResolutionWidth(string) and void parseResolutionHeight(string) only set the width and height of the Resolution struct
		{
			// Resolution is a struct and CurrentResolution a property, so the value is copied,
			// changed and assigned back. Assigning CurrentResolution.width directly would not
			// compile.
			Resolution res = CurrentResolution;
			// readInt returns 0 for an unreadable value, and a ResolutionWidth or ResolutionHeight
			// of 0 makes applyResolution throw. Thrown inside this static constructor, that
			// becomes a TypeInitializationException on the first use of Options.
			res.width = ResolutionWidth;
			res.height = ResolutionHeight;
			CurrentResolution = res;
		}
		// always keep res and graphics settings within range by re-applying all graphical options
		applyGraphicsOptions();
		
		// clear up temporary options from last round
		TemporaryOptions.loadDefaultOptions();
		
		// register lua method
		LuaVM.getInstance().registerMethod("getSfxVolume", null, typeof(Options).GetMethod("getSfxVolume"));
	}
	
	// chat window size
	public static float ChatWindowWidth {
		get;
		set;
	}
	public static float ChatWindowHeight {
		get;
		set;
	}
	
	// chat window position (bottom left)
	public static float ChatWindowX {
		get;
		set;
	}
	public static float ChatWindowY {
		get;
		set;
	}
	
	// filter text settings
	public static int ChatFontSize {
		get;
		set;
	}
	public static Color ChatFontColor {
		get;
		set;
	}
	
	public static bool ChatAddFromAbove {
		get;
		set;
	}
	
	// chat appearance and fade
	public static float ChatFadeoutDelay {
		get;
		set;
	}
	
	public static float ChatFadeoutDuration {
		get;
		set;
	}

	// audio
	public static float MasterVolume {
		get;
		set;
	}
	public static bool SfxMuted {
		get;
		set;
	}
	public static float SfxVolume {
		get;
		set;
	}
	public static bool MusicMuted {
		get;
		set;
	}
	public static float MusicVolume {
		get;
		set;
	}
	
	// show/hide HUD nameplates
	public static bool ShowNameplates {
		get;
		set; 
	}
	
	// whether to show own nameplate above soldier
	public static bool ShowOwnNameplate {
		get;
		set;
	}
	
	// camera settings
	public static bool AnisotrophicFiltering {
		get;
		set;
	}
	public static int AntiAliasLevel {
		get;
		set;
	}
	
	// framerate display
	public static bool ShowFps {
		get;
		set;
	}
	
	// window mode
	/// <summary>
	/// 0: Windowed
	/// 1: Fullscreen
	/// 2: Maximized window
	/// </summary>
	public static int WindowMode {
		get;
		set;
	}
	
	// the amount of pixel lights
	// 0: least
	// 1: default
	// 2: most
	public static int PixelLightCount {
		get;
		set;
	}
	
	public static bool ConfineCursor {
		get;
		set;
	}
	
	// width of resolution
	public static int ResolutionWidth {
		get;
		private set;
	}
	
	// height of resolution
	public static int ResolutionHeight {
		get;
		private set;
	}
	
	// setting for bloom image effect
	// 0: at half resolution
	// 1: at full resolution
	public static int BloomQuality {
		get;
		set;
	}

	// bloom iterations (effect setting->reflection)
	public static int BloomIterations {
		get;
		set;
	}
	
	// sync framerate to monitor refreshrate
	public static bool VerticalSync {
		get;
		set;
	}
	
	// kills being broadcast to chat
	public static bool ShowKillText {
		get;
		set;
	}
	
	public static string MasterServerIp {
		get;
		private set;
	}

	public static KeyCode PrimaryFire {
		get;
		set;
	}
	public static KeyCode SecondaryFire {
		get;
		set;
	}
	public static KeyCode UtilityKey {
		get;
		set;
	}
	public static KeyCode JumpKey {
		get;
		set;
	}
	public static KeyCode UpKey {
		get;
		set;
	}
	public static KeyCode DownKey {
		get;
		set;
	}
	public static KeyCode LeftKey {
		get;
		set;
	}
	public static KeyCode RightKey {
		get;
		set;
	}
	public static KeyCode UseKey {
		get;
		set;
	}
	public static KeyCode ChangeTeamKey {
		get;
		set;
	}

	// alternate key bindings
	public static KeyCode AltPrimaryFire {
		get;
		set;
	}
	public static KeyCode AltSecondaryFire {
		get;
		set;
	}
	public static KeyCode AltUtilityKey {
		get;
		set;
	}
	public static KeyCode AltJumpKey {
		get;
		set;
	}
	public static KeyCode AltUpKey {
		get;
		set;
	}
	public static KeyCode AltDownKey {
		get;
		set;
	}
	public static KeyCode AltLeftKey {
		get;
		set;
	}
	public static KeyCode AltRightKey {
		get;
		set;
	}
	public static KeyCode AltUseKey {
		get;
		set;
	}
	public static KeyCode AltChangeTeamKey {
		get;
		set;
	}
	
	public static bool SkipIntro {
		get;
		set;
	}
	
	public static bool ShowTutorials {
		get;
		set;
	}

	/// <summary>
	/// Selected datacenter location.
	/// </summary>
	public static CloudServerRegion Region {
		get;
		set;
	}
	
	public static AvailableLanguage Language {
		get;
		set;
	}
	
	public static Resolution CurrentResolution {
		get;
		set;
	}
	
	/// <summary>
	/// Special function for external classes, used by Lua (see static constructor)
	/// </summary>
	/// <returns>
	/// The sfx volume.
	/// </returns>
	public static float getSfxVolume () {
		// Muted gives 0; otherwise the volume is the product, e.g. SfxVolume 0.6 with MasterVolume
		// 0.5 gives 0.3. The Lua registration looks this name up by reflection, so renaming it
		// breaks that lookup.
		return SfxMuted ? 0 : SfxVolume * MasterVolume;
	}
	
	public static float getMusicVolume () {
		return MusicMuted ? 0 : MusicVolume * MasterVolume;
	}
	
	#region parser methods for changing individual options
	/// <summary>
	/// Region, SkipIntro and VerticalSync are not set here, so they stay at enum value 0 and false
	/// unless the file sets them.
	/// </summary>
	static void setDefaultOptions () {
		// chat window settings
		ChatWindowWidth = 400;
		ChatWindowHeight = 200;
		ChatWindowX = 0;
		ChatWindowY = 300;
		ChatFontSize = 14;
		ChatFontColor = Color.white;
		ChatAddFromAbove = false;
		ChatFadeoutDelay = 4;
		ChatFadeoutDuration = 1;

		// audio
		MasterVolume = 1;
		SfxMuted = false;
		SfxVolume = 0.6f;
		MusicMuted = false;
		MusicVolume = 0.4f;
		
		// HUD visibility
		ShowNameplates = true;

		// whether to show own nameplate above soldier
		ShowOwnNameplate = false;

		// camera settings
		AnisotrophicFiltering = false;
		AntiAliasLevel = 0;
		
		// framerate display
		ShowFps = false;

		// pixel lights
		PixelLightCount = 1;

		// window mode
		WindowMode = 0;
		ConfineCursor = false;
		
		// resolution
		ResolutionWidth = 1280;
		ResolutionHeight = 720;
		
		// setting for bloom image effect
		// 0: at half resolution
		// 1: at full resolution
		BloomQuality = 1;
		
		// bloom iterations (effect setting->reflection)
		BloomIterations = 2;
		
		// kills being broadcast to chat
		ShowKillText = true;
		
		// ip of master server
		MasterServerIp = "203.0.113.10";

		ShowTutorials = true;
		
		// language
		Language = AvailableLanguage.English;
	}
	
	public static void setDefaultKeyBindings () {
		// primary key bindings
		PrimaryFire = KeyCode.Mouse0;
		SecondaryFire = KeyCode.Mouse1;
		UtilityKey = KeyCode.Mouse2;
		JumpKey = KeyCode.Space;
		UpKey = KeyCode.W;
		DownKey = KeyCode.S;
		LeftKey = KeyCode.A;
		RightKey = KeyCode.D;
		UseKey = KeyCode.E;
		ChangeTeamKey = KeyCode.M;
		
		// alternate key bindings
		AltPrimaryFire = KeyCode.None;
		AltSecondaryFire = KeyCode.None;
		AltUtilityKey = KeyCode.LeftShift;
		AltJumpKey = KeyCode.None;
		AltUpKey = KeyCode.UpArrow;
		AltDownKey = KeyCode.DownArrow;
		AltLeftKey = KeyCode.LeftArrow;
		AltRightKey = KeyCode.RightArrow;
		AltUseKey = KeyCode.Keypad0;
		AltChangeTeamKey = KeyCode.None;
	}
	
	public static void applyConfineCursor () {
		// With no ConfineMouse in the scene this does nothing.
		ConfineMouse script = GameObject.FindObjectOfType<ConfineMouse>();
		if (script != null)
			script.updateConfine();
	}
	
	public static void applyAntiAlias () {
		// anti alias level, in pixels, must be (1, 2, 4, 8) or (0 to disable)
		int AA = 0;
		// Level 0 gives 0 directly. A negative level gives a power below 1, which truncates to 0.
		if (AntiAliasLevel != 0)
			AA = (int) Math.Pow(2.0, AntiAliasLevel); // AntiAliasLevel=2 -> AA=4
		// 0 passes this check, since 0 & -1 is 0. Levels 0 to 3 give 0, 2, 4 and 8, and level 4
		// gives 16, which the range check drops to 0.
		if ((AA & (AA-1)) != 0) {
			// check if AA is pow2, if not log an error and set const to 0 (disables AA)
			Debug.Log("Anti-Alias level was not a power of 2. Value sent as parameter was: " + AA);
			AA = 0;
		}
		if (AA < 0 || AA > 8) {
			// AA out of range, log the error and set AA to 0 again
			Debug.Log("Anti-Alias level was out of range for Unity, it must be between 0 and 8. Value sent as parameter was: " + AA);
			AA = 0;
		}
		QualitySettings.antiAliasing = AA;
	}
	
	public static void applyAnisoLevel () {
		QualitySettings.anisotropicFiltering = AnisotrophicFiltering ? AnisotropicFiltering.Enable : AnisotropicFiltering.Disable;
	}
	
	public static void applyResolution () {
		// This check runs before SetResolution, so nothing changes when it throws.
		if (CurrentResolution.width == 0 || CurrentResolution.height == 0)
			throw new InvalidOperationException("Can not set resolution width or height to 0");
		
		// Only WindowMode 1 requests fullscreen. Modes 0 and 2 both go in windowed here, at a
		// requested refresh rate of 60.
		Screen.SetResolution(CurrentResolution.width, CurrentResolution.height, WindowMode == 1, 60);
		// Written back so that ResolutionWidth and ResolutionHeight, which saveOptionsFile stores,
		// follow the applied resolution.
		ResolutionWidth = CurrentResolution.width;
		ResolutionHeight = CurrentResolution.height;
		
		// let everyone know
		foreach (GameObject go in GameObject.FindObjectsOfType<GameObject>()) {
			go.BroadcastMessage("OnResolutionChanged", CurrentResolution, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Applies the graphics options: anti alias (MSAA) level, anisotrophic filtering level, resolution, vertical sync, maximum allowed number of pixel lights.
	/// </summary>
	public static void applyGraphicsOptions () {
		// anti alias level, in pixels, must be (1, 2, 4, 8) or (0 to disable)
		applyAntiAlias();
		// anisotrophic filtering level
		applyAnisoLevel();
		// resolution
		applyResolution();
		
		// vertical sync, 0 : no sync, 1: v-sync to framerate is half of display hz, 2: v-sync to framerate is display hz
		QualitySettings.vSyncCount = VerticalSync ? 1 : 0;
		
		// max allowed number of pixel lights (relative to number of affecting lights)
		QualitySettings.pixelLightCount = PixelLightCount*3;
	}
	
	public static void saveOptionsFile () {
		// create/overwrite options file
		using(System.IO.StreamWriter output = new System.IO.StreamWriter("options.ini")) {
			// Loading is by key, so the line order GetMethods gives does not matter. Only property
			// getters start with "get_", so each public static property gives one line, including
			// those with private setters. getSfxVolume and getMusicVolume lack the underscore and
			// are not written.
			foreach (System.Reflection.MethodInfo method in typeof(Options).GetMethods()) {
				if (method.Name == "get_CurrentResolution") // CurrentResolution is stored through ResolutionWidth and ResolutionHeight
					continue;
				
				if (method.Name.StartsWith("get_")) {
					object value = method.Invoke(null, null);
					// ToString uses the current culture, so on some systems the file holds a comma
					// as the decimal separator; readFloat accepts both. Three decimals are kept,
					// e.g. 0.6 is written as "0.600" and 0.6666 as "0.667".
					if (value is float) { // floats require special care to make them locale independent
						output.WriteLine(method.Name.Substring(4) + " = " + ((float)value).ToString("0.000"));
					} else if (value is Color) { // colours are read back as RRGGBBAA
						// Components become bytes 0 to 255, so white is written as "FFFFFFFF", the
						// format parseChatFontColor reads.
						Color32 c = (Color)value;
						output.WriteLine(method.Name.Substring(4) + " = " + c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2") + c.a.ToString("X2"));
					} else {
						// Bools are written as "True"/"False" and enums by name (KeyCode.Mouse0 as
						// "Mouse0"), which bool.Parse and Enum.Parse read back.
						output.WriteLine(method.Name.Substring(4) + " = " + value.ToString());
					}
				}
			}		
		}
	}
	
	/// <summary>
	/// Parses the a float from a string with either dot or comma as separator
	/// </summary>
	/// <param name="a_value">
	/// A <see cref="System.String"/>
	/// </param>
	static float readFloat (string a_value) {
		try {
			// "1,5" and "1.5" both give 1.5. A value with both separators, such as "1,234.5",
			// fails and returns 0, not the previous value.
			return Convert.ToSingle(a_value.Replace(',', '.'), CultureInfo.InvariantCulture);
		} catch (FormatException e) {
			Debug.Log(e.Message + " Could not parse float, string value was: \"" + a_value + "\"");
			return 0;
		}
	}
	
	static bool readBool (string a_value) {
		try {
			// bool.Parse ignores case and surrounding blanks. Anything other than true or false
			// gives false.
			return bool.Parse(a_value);
		} catch (FormatException e) {
			Debug.Log(e.Message + " Could not parse bool, string value was: \"" + a_value + "\"");
			return false;
		}
	}
	
	static int readInt (string a_value) {
		try {
			// Only FormatException is caught here. A number beyond int range throws
			// OverflowException to the caller.
			return int.Parse(a_value);
		} catch (FormatException e) {
			Debug.Log(e.Message + " Could not parse int, string value was: \"" + a_value + "\"");
			return 0;
		}
	}
	#region individual parser methods
	public static void parseChatWindowWidth (string a_value) {
		ChatWindowWidth = readFloat(a_value);
	}
	public static void parseChatWindowHeight (string a_value) {
		ChatWindowHeight = readFloat(a_value);
	}
	
	public static void parseChatWindowX (string a_value) {
		ChatWindowX = readFloat(a_value);
	}
	public static void parseChatWindowY (string a_value) {
		ChatWindowY = readFloat(a_value);
	}
	
	/// <summary>
	/// Parses the chat font size.
	/// </summary>
	/// <param name="a_value">
	/// A <see cref="System.String"/> that must have a valid font size in the range of allowed sizes [fontsizes available in ChatText.font]
	/// </param>
	public static void parseChatFontSize (string a_value) {
		try {
			// Unlike readInt, a failed parse here keeps the current size instead of setting 0.
			ChatFontSize = int.Parse(a_value);
		} catch (FormatException e) {
			Debug.Log(e.Message + " Could not parse value for chat window font size, string value was: \"" + a_value + "\"");
		}
	}
	
	/// <summary>
	/// Parses the color of the chat text
	/// </summary>
	/// <param name="a_value">
	/// A <see cref="System.String"/> with color info in the format "RRGGBB" or "RRGGBBAA" where R, G, B and A are the hexadecimal values of red, green, blue and alpha component of the colour
	/// </param>
	public static void parseChatFontColor (string a_value) {
		if (a_value.Length != 6 && a_value.Length != 8)
			return;
		
		// 6 hex digits give 3 bytes and full alpha, and 8 give 4, e.g. "FF000080" is red at alpha
		// 128. A non-hex pair makes byte.Parse throw FormatException, which is not caught here.
		byte[] nums = new byte[a_value.Length/2];
		for (int i = 0; i < nums.Length; i++)
			nums[i] = byte.Parse(a_value.Substring(i*2, 2), NumberStyles.HexNumber);
		
		// save result
		if (nums.Length == 3)
			ChatFontColor = new Color32(nums[0], nums[1], nums[2], 255);
		else
			ChatFontColor = new Color32(nums[0], nums[1], nums[2], nums[3]);
	}
	
	public static void parseChatAddFromAbove (string a_value) {
		ChatAddFromAbove = readBool(a_value);
	}
	public static void parseChatFadeoutDelay (string a_value) {
		ChatFadeoutDelay = readFloat(a_value);
	}
	public static void parseChatFadeoutDuration (string a_value) {
		ChatFadeoutDuration = readFloat(a_value);
	}
	public static void parseMasterVolume (string a_value) {
		MasterVolume = readFloat(a_value);
	}
	public static void parseSfxMuted (string a_value) {
		SfxMuted = readBool(a_value);
	}
	public static void parseSfxVolume (string a_value) {
		SfxVolume = readFloat(a_value);
	}
	public static void parseMusicMuted (string a_value) {
		MusicMuted = readBool(a_value);
	}
	public static void parseMusicVolume (string a_value) {
		MusicVolume = readFloat(a_value);
	}
	public static void parseShowNameplates (string a_value) {
		ShowNameplates = readBool(a_value);
	}
	public static void parseShowOwnNameplate (string a_value) {
		ShowOwnNameplate = readBool(a_value);
	}
	
	/// <summary>
	/// Parses the anti alias level.
	/// </summary>
	/// <param name="a_value">
	/// A <see cref="System.Int32"/> with AA level between 0 and 3. These values are then converted into AA levels 0, 2, 4 and 8 pixels.
	/// </param>
	public static void parseAntiAliasLevel (string a_value) {
		// anti alias level, in pixels, must be (1, 2, 4, 8) or (0 to disable)
		int level = readInt(a_value);
		int AA = (int) Math.Pow(2.0, level); // level=2 -> antiAliasing=4
		// A negative level truncates to 0, passes both checks and is stored as is; applyAntiAlias
		// turns it into 0 again. Level 4 gives 16 and resets to 0.
		if ((AA & (AA-1)) != 0) {
			// check if AA is pow2, if not log an error and set the level to 0 (disables AA)
			Debug.Log("Anti-Alias level was not a power of 2. Value sent as parameter was: " + level);
			level = 0;
		}
		if (AA < 0 || AA > 8) {
			// AA out of range, log the error and set the level to 0 again
			Debug.Log("Anti-Alias level was out of range for Unity, it must be between 0 and 8. Value sent as parameter was: " + level);
			level = 0;
		}
		AntiAliasLevel = level;
	}
	public static void parseAnisotrophicFiltering (string a_value) {
		AnisotrophicFiltering = readBool(a_value);
	}
	/// <summary>
	/// Parse pixel light count.
	/// </summary>
	public static void parsePixelLightCount (string a_value) {
		PixelLightCount = readInt(a_value);
	}
	public static void parseShowFps (string a_value) {
		ShowFps = readBool(a_value);
	}
	public static void parseWindowMode (string a_value) {
		int mode = readInt(a_value);
		// Clamps the mode to 0..2, e.g. 5 becomes 2 and -1 becomes 0.
		if (mode > 2)
			mode = 2;
		else if (mode < 0)
			mode = 0;
		WindowMode = mode;
	}
	public static void parseConfineCursor (string a_value) {
		ConfineCursor = readBool(a_value);
	}
	public static void parseBloomQuality (string a_value) {
		BloomQuality = readInt(a_value);
	}
	
	public static void parseBloomIterations (string a_value) {
		BloomIterations = readInt(a_value);
	}
	
	// parse screen resolution
	public static void parseResolutionWidth (string a_value) {
		ResolutionWidth = readInt(a_value);
	}
	
	public static void parseResolutionHeight (string a_value) {
		ResolutionHeight = readInt(a_value);
	}

	public static void parseVerticalSync (string a_value) {
		VerticalSync = readBool(a_value);
	}
	public static void parseShowKillText (string a_value) {
		ShowKillText = readBool(a_value);
	}
	public static void parseMasterServerIp (string a_value) {
		MasterServerIp = a_value;
	}
	
	// parse key bindings
	public static void parsePrimaryFire (string a_value) {
		// There is no catch here. An unknown key name throws ArgumentException, which the loader
		// catches, so the default binding stays.
		PrimaryFire = (KeyCode) Enum.Parse(typeof(KeyCode), a_value);
	}
	public static void parseSecondaryFire (string a_value) {
		SecondaryFire = (KeyCode) Enum.Parse(typeof(KeyCode), a_value);
	}
	public static void parseUtilityKey (string a_value) {
		UtilityKey = (KeyCode) Enum.Parse(typeof(KeyCode), a_value);
	}
	public static void parseUpKey (string a_value) {
		UpKey = (KeyCode) Enum.Parse(typeof(KeyCode), a_value);
	}
	public static void parseDownKey (string a_value) {
		DownKey = (KeyCode) Enum.Parse(typeof(KeyCode), a_value);
	}
	public static void parseLeftKey (string a_value) {
		LeftKey = (KeyCode) Enum.Parse(typeof(KeyCode), a_value);
	}
	public static void parseRightKey (string a_value) {
		RightKey = (KeyCode) Enum.Parse(typeof(KeyCode), a_value);
	}
	public static void parseJumpKey (string a_value) {
		JumpKey = (KeyCode) Enum.Parse(typeof(KeyCode), a_value);
	}
	public static void parseUseKey (string a_value) {
		UseKey = (KeyCode) Enum.Parse(typeof(KeyCode), a_value);
	}
	public static void parseChangeTeamKey (string a_value) {
		ChangeTeamKey = (KeyCode) Enum.Parse(typeof(KeyCode), a_value);
	}
	// alternative keybinds
	public static void parseAltPrimaryFire (string a_value) {
		AltPrimaryFire = (KeyCode) Enum.Parse(typeof(KeyCode), a_value);
	}
	public static void parseAltSecondaryFire (string a_value) {
		AltSecondaryFire = (KeyCode) Enum.Parse(typeof(KeyCode), a_value);
	}
	public static void parseAltUtilityKey (string a_value) {
		AltUtilityKey = (KeyCode) Enum.Parse(typeof(KeyCode), a_value);
	}
	public static void parseAltUpKey (string a_value) {
		AltUpKey = (KeyCode) Enum.Parse(typeof(KeyCode), a_value);
	}
	public static void parseAltDownKey (string a_value) {
		AltDownKey = (KeyCode) Enum.Parse(typeof(KeyCode), a_value);
	}
	public static void parseAltLeftKey (string a_value) {
		AltLeftKey = (KeyCode) Enum.Parse(typeof(KeyCode), a_value);
	}
	public static void parseAltRightKey (string a_value) {
		AltRightKey = (KeyCode) Enum.Parse(typeof(KeyCode), a_value);
	}
	public static void parseAltJumpKey (string a_value) {
		AltJumpKey = (KeyCode) Enum.Parse(typeof(KeyCode), a_value);
	}
	public static void parseAltUseKey (string a_value) {
		AltUseKey = (KeyCode) Enum.Parse(typeof(KeyCode), a_value);
	}
	public static void parseAltChangeTeamKey (string a_value) {
		AltChangeTeamKey = (KeyCode) Enum.Parse(typeof(KeyCode), a_value);
	}
	
	public static void parseSkipIntro (string a_value) {
		SkipIntro = readBool(a_value);
	}
	
	public static void parseShowTutorials (string a_value) {
		ShowTutorials = readBool(a_value);
	}
	
	// photon
	public static void parseRegion (string a_value) {
		Region = (CloudServerRegion) Enum.Parse(typeof(CloudServerRegion), a_value);
	}
	
	public static void parseLanguage (string a_value) {
		try {
			// Enum.Parse is case sensitive, and an unknown name falls back to English.
			Language = (AvailableLanguage) Enum.Parse(typeof(AvailableLanguage), a_value);
		} catch (ArgumentException) {
			Language = AvailableLanguage.English;
		}
	}

	#endregion
	#endregion

	/// <summary>
	/// Return an array of all possible resolutions allowed.
	/// </summary>
	public static Resolution[] getAllAllowedResolutions () {
		return CollHelper.whereArray<Resolution>(Screen.resolutions, resolutionIsAllowed);
	}
	
	private static bool resolutionIsAllowed (Resolution res) {
		// 1280x720 gives 1.78 and 1024x768 gives 1.33, so both are kept; 1280x1024 gives 1.25 and
		// is left out.
		return ((float) res.width / res.height) >= MIN_RESOLUTION_RATIO;
	}

}

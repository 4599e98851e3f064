/*
 * Checks that Options values survive being saved and read back, and that the settings and in-game
 * option pages change, apply and save them. Persistence tests write through the live Options class
 * and then read static properties by reflection from the Type that freshOptions returns, so the
 * read-back goes through a separate load. The menu tests use the click, openMenu and logIn helpers
 * imported from InGameMenuTests, and check both the Options values and the text of options.ini.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static InGameMenuTests;

public class OptionsTests : GameTest
{
	/// <summary>
	/// Reads a public static property by name and returns it boxed, so a misspelled name makes
	/// GetProperty return null and GetValue throw. Assert.Equal against a boxed value only passes
	/// when the literal has the property's exact type: 3 matches an int property, 42f a float.
	/// </summary>
	static object fresh(Type a_options, string a_name)
	{
		return a_options.GetProperty(a_name).GetValue(null);
	}

	[Fact]
	public void savedOptionsComeBackFromAFreshLoad()
	{
		Options.SfxMuted = true;
		Options.SfxVolume = 0.25f;
		Options.SkipIntro = true;
		Options.saveOptionsFile();
		// This local Type named fresh hides the fresh helper for the rest of the method, which is
		// why the properties are read with GetProperty directly.
		System.Type fresh = freshOptions();
		Assert.True((bool)fresh.GetProperty("SfxMuted").GetValue(null));
		Assert.Equal(0.25f, (float)fresh.GetProperty("SfxVolume").GetValue(null));
		Assert.True((bool)fresh.GetProperty("SkipIntro").GetValue(null));
	}

	[Fact]
	public void everyKindOfValueSurvivesTheFile()
	{
		Options.ShowKillText = false;
		Options.AntiAliasLevel = 3;
		Options.ChatWindowX = 120.5f;
		Options.ChatWindowY = 42;
		Options.ChangeTeamKey = KeyCode.K;
		Options.AltChangeTeamKey = KeyCode.F5;
		Options.ChatFontColor = new Color32(255, 128, 0, 200);
		Options.Language = AvailableLanguage.Swedish;
		Options.Region = CloudServerRegion.US;
		Options.CurrentResolution = new Resolution { width = 1600, height = 900 };
		Options.applyResolution();
		Options.saveOptionsFile();

		Type options = freshOptions();
		Assert.False((bool)fresh(options, "ShowKillText"));
		Assert.Equal(3, fresh(options, "AntiAliasLevel"));
		Assert.Equal(120.5f, fresh(options, "ChatWindowX"));
		Assert.Equal(42f, fresh(options, "ChatWindowY"));
		Assert.Equal(KeyCode.K, fresh(options, "ChangeTeamKey"));
		Assert.Equal(KeyCode.F5, fresh(options, "AltChangeTeamKey"));
		// The loaded property holds a Color, so it is cast back to Color32 and compared as text.
		// This avoids comparing the floats of two Color structs.
		Assert.Equal(new Color32(255, 128, 0, 200).ToString(), ((Color32)(Color)fresh(options, "ChatFontColor")).ToString());
		Assert.Equal("Swedish", fresh(options, "Language").ToString());
		Assert.Equal(CloudServerRegion.US, fresh(options, "Region"));
		Resolution resolution = (Resolution)fresh(options, "CurrentResolution");
		Assert.Equal(1600, resolution.width);
		Assert.Equal(900, resolution.height);
		// Level 3 expects 8 samples here, and level 2 expects 4 in the settings test, which fits 2
		// raised to the level.
		Assert.Equal(8, QualitySettings.antiAliasing);
	}

	[Fact]
	public void badLinesOfTheFileKeepTheirDefaults()
	{
		// a fresh install has no file: the defaults, one pixel light step
		Assert.Equal(1, fresh(freshOptions(), "PixelLightCount"));

		// Each line is bad in a different way: a misspelled key name, an unknown region, a colour
		// that is not hex, and a line with no "=". The valid last line proves that parsing goes on
		// past the bad ones.
		File.WriteAllText("options.ini", "JumpKey = Spcae\nRegion = Mars\nChatFontColor = GG8000\nSfxMuted\nSfxVolume = 0.25\n");
		Type options = freshOptions();
		Assert.Equal(KeyCode.Space, fresh(options, "JumpKey"));
		Assert.Equal(CloudServerRegion.EU, fresh(options, "Region"));
		Assert.Equal(Color.white, fresh(options, "ChatFontColor"));
		Assert.False((bool)fresh(options, "SfxMuted"));
		Assert.Equal(0.25f, fresh(options, "SfxVolume"));
	}

	[Fact]
	public void settingsPageAppliesAndSavesTheChoices()
	{
		logIn();
		// Choosing 0x and then 4x leaves AntiAliasLevel at 2, which the next asserts expect to
		// give 4 samples.
		foreach (string control in new[] { "Settings", "Mute Sound Effects", "Show Kill Popup", "0x Anti-Alias", "4x Anti-Alias", "Apply Changes" })
			click(control);
		Assert.True(Options.SfxMuted);
		Assert.False(Options.ShowKillText);
		Assert.Equal(2, Options.AntiAliasLevel);
		Assert.Equal(4, QualitySettings.antiAliasing);
		Assert.Contains("SfxMuted = True", File.ReadAllText("options.ini"));
		Assert.Contains("Logged in as: Pilot*", screen());

		// a second start with that file: click 140 320 is MainMenu's fourth button, Settings
		string next = runProgram(File.ReadAllText("options.ini"), LOG_IN_COMMANDS.Concat(new[] { "click 140 320", "wait 2", "screen" }).ToArray());
		Assert.Contains("Toggle [x] \"Mute Sound Effects\"", next);
		Assert.Contains("Toggle [ ] \"Show Kill Popup\"", next);
		Assert.Contains("\"4x Anti-Alias\"", next);
	}

	[Fact]
	public void keyBindingsTakeTheNextKeyAndDefaultsComeBack()
	{
		openMenu();
		click("Options");
		click("Space");
		run("press J", "wait 2");
		Assert.Equal(KeyCode.J, Options.JumpKey);
		Assert.Contains("JumpKey = J", File.ReadAllText("options.ini"));

		// a key goes from the action that had it; Backspace unbinds; Escape keeps the binding (and leaves the menu)
		click("W");
		run("press J", "wait 2");
		Assert.Equal(KeyCode.J, Options.UpKey);
		Assert.Equal(KeyCode.None, Options.JumpKey);
		click("E");
		run("press Backspace", "wait 2");
		Assert.Equal(KeyCode.None, Options.UseKey);
		click("Restore defaults");
		Assert.Equal(KeyCode.Space, Options.JumpKey);
		Assert.Equal(KeyCode.W, Options.UpKey);
		Assert.Contains("Text \"Space\"", screen());
		// The alternate use key is bound while Escape is pressed. Escape keeps that binding, and
		// in the same step it closes the options page.
		click("Keypad0");
		run("press Escape", "wait 2");
		Assert.Equal(KeyCode.Keypad0, Options.AltUseKey);
		Assert.Contains("Text \"Quit match\"", screen());

		// Back from the options page returns to the in-game menu, not to the key bindings page.
		click("Options");
		click("Back");
		Assert.Contains("Text \"Quit match\"", screen());
		Assert.DoesNotContain("Text \"Key bindings\"", screen());
	}

	[Fact]
	public void slidersGridsAndTheResolutionPopupSetTheirOptions()
	{
		openMenu();
		click("Options");
		// the volume bar spans 4 units from x 4.7 (0 %) of the page; 63.6 pixels a unit, 9.8 ahead of the camera
		run("click " + (640 + 7.7 * 63.6) + " " + (360 - 4.4 * 63.6), "wait 2");
		Assert.Equal(0.75f, Options.SfxVolume, 2);
		Assert.Contains("Text \"75%\"", screen());

		click("Off");
		click("Borderless");
		Assert.False(Options.ShowNameplates);
		Assert.Equal(2, Options.WindowMode);
		Assert.Contains("WindowMode = 2", File.ReadAllText("options.ini"));

		// Opening the resolution popup hides the key bindings page. The chosen size is only
		// checked after Close.
		click("1280 x 720");
		Assert.DoesNotContain("Text \"Key bindings\"", screen());
		click("1600 x 900");
		click("Close");
		Assert.Equal(1600, Options.CurrentResolution.width);
		Assert.Equal(900, Options.CurrentResolution.height);
		Assert.Contains("ResolutionWidth = 1600", File.ReadAllText("options.ini")); // a fresh start reads it
		Assert.Contains("Text \"1600 x 900\"", screen());
		Assert.Contains("Text \"Key bindings\"", screen());
	}

	[Fact]
	public void optionGridsSetTemporaryOptionsWithoutSaving()
	{
		TemporaryOptions.loadDefaultOptions();
		run("scene " + DeathmatchLevel.NAME, "wait 5");
		// the kill popup's grid, set in the inspector to a temporary option before it first wakes
		SingleOptionGrid grid = Main.getInstance().OptionsMenu.GetComponentsInChildren<SingleOptionGrid>(true)[1];
		grid.optionName = "ManualGameStart";
		grid.m_saveOptionsOnChange = false;
		// The file is deleted first, so the File.Exists check below shows that nothing was
		// written.
		File.Delete("options.ini");
		run("press Escape", "wait 10");
		click("Options");
		// The second control labelled "On" is the retargeted grid. ShowKillText staying true shows
		// the click did not reach the saved option.
		click("On", 1);
		Assert.True(TemporaryOptions.ManualGameStart);
		Assert.True(Options.ShowKillText);
		Assert.False(File.Exists("options.ini"));
	}

	[Fact]
	public void setLanguageShowsTheNewLanguageEverywhere()
	{
		openMenu();
		click("Options");
		click("Swedish");
		// Picking a language only selects it; Options.Language changes when Apply is clicked.
		Assert.Equal(AvailableLanguage.English, Options.Language);
		click("Apply");
		Assert.Equal(AvailableLanguage.Swedish, Options.Language);
		Assert.Contains("Language = Swedish", File.ReadAllText("options.ini"));
		string s = screen();
		foreach (TextMeshLanguageFetcher text in Main.getInstance().GetComponentsInChildren<TextMeshLanguageFetcher>(true))
			Assert.NotEqual(text.expression, LanguageManager.Instance.tryGetExpression(text.expression, false));
		Assert.Contains("Text \"Tangenter\"", s);
		Assert.Contains("Text \"Klicka på en tangent", s);
		click("Tillbaka");
		Assert.Contains("Text \"Lämna matchen\"", screen());
	}

	[Fact]
	public void soundAndBloomFollowTheOptions()
	{
		Options.SfxMuted = true;
		Options.MusicVolume = 0.5f;
		Options.MasterVolume = 0.8f;
		Options.BloomQuality = 2;
		Options.BloomIterations = 3;
		// The options are set before the scene loads, so the loaders and the camera's Bloom start
		// with them.
		run("scene " + DeathmatchLevel.NAME, "wait 2");
		AudioSource sound = UnityEngine.Object.FindObjectOfType<SoundOptionsLoader>().audio;
		AudioSource music = UnityEngine.Object.FindObjectOfType<MusicOptionsLoader>().audio;
		Assert.True(sound.mute);
		Assert.Equal(0f, sound.volume);
		Assert.False(music.mute);
		// The expected music volume is music 0.5 times master 0.8, which is 0.4.
		Assert.Equal(0.4f, music.volume, 3);
		Bloom bloom = Camera.main.GetComponent<Bloom>();
		Assert.Equal(Bloom.BloomQuality.High, bloom.quality);
		// BloomIterations 3 is expected to show as 4 blur iterations.
		Assert.Equal(4, bloom.bloomBlurIterations);

		Options.SfxMuted = false;
		Options.MusicMuted = true;
		Options.BloomQuality = 0;
		// Sound changes are picked up within a frame on the live sources. Bloom quality 0 is only
		// checked after the scene reloads.
		run("wait 1");
		Assert.False(sound.mute);
		Assert.Equal(0.6f * 0.8f, sound.volume, 3);
		Assert.True(music.mute);
		run("scene " + DeathmatchLevel.NAME, "wait 2");
		Assert.False(Camera.main.GetComponent<Bloom>().enabled);
	}
}

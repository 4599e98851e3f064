using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: a fresh engine with the host's scenes and default options, in an empty working directory
/// (options.ini lives there).
/// </summary>
public abstract class GameTest
{
	protected GameTest()
	{
		Directory.SetCurrentDirectory(newDirectory());
		EngineHost.reset();
		// the game keeps its settings, match settings and menu state in statics: each test starts as a fresh start does
		foreach (Type type in new[] { typeof(Options), typeof(ServerData), typeof(TemporaryOptions), typeof(GameMenu), typeof(Gui3d), typeof(TutorialText) })
			foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
				if (!field.IsLiteral && !field.IsInitOnly)
					field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
		typeof(Options).GetMethod("setDefaultOptions", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
		Options.setDefaultKeyBindings();
		Options.CurrentResolution = new Resolution { width = Options.ResolutionWidth, height = Options.ResolutionHeight };
		Options.parseMasterServerIp("127.0.0.1"); // the account server of the tests is on this machine
		Scenes.registerAll();
	}

	static string newDirectory()
	{
		string dir = Path.Combine(Path.GetTempPath(), "orbitalgear-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>
	/// The Options class as a fresh start of the game loads it from options.ini.
	/// </summary>
	protected static Type freshOptions()
	{
		AssemblyLoadContext context = new AssemblyLoadContext("fresh start", true);
		return context.LoadFromAssemblyPath(typeof(Options).Assembly.Location).GetType("Options");
	}

	/// <summary>
	/// Runs host commands as the program reads them from standard input.
	/// </summary>
	protected static void run(params string[] a_commands)
	{
		foreach (string c in a_commands)
			Assert.True(Program.runCommand(c), c);
	}

	/// <summary>
	/// Starts the program itself in a new working directory with the given options.ini, feeds it the commands and returns
	/// what it printed.
	/// </summary>
	protected static string runProgram(string a_optionsIni, params string[] a_commands)
	{
		string dir = newDirectory();
		File.WriteAllText(Path.Combine(dir, "options.ini"), "MasterServerIp = 127.0.0.1\n" + a_optionsIni);
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(Program).Assembly.Location + "\"")
		{
			WorkingDirectory = dir, RedirectStandardInput = true, RedirectStandardOutput = true
		};
		using (Process p = Process.Start(start))
		{
			p.StandardInput.Write(string.Join("\n", a_commands) + "\n");
			p.StandardInput.Close();
			string output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			return output;
		}
	}

	/// <summary>
	/// Holds the fire key for the frames while the mouse follows the target, as a person aiming.
	/// </summary>
	protected static void fire(string a_key, Component a_target, int a_frames)
	{
		run("hold " + a_key);
		for (int i = 0; i < a_frames; i++)
		{
			Vector3 s = Camera.main.WorldToScreenPoint(a_target.transform.position);
			EngineHost.mouse(s.x, Screen.height - s.y);
			EngineHost.step();
		}
		run("release " + a_key, "wait 1");
	}

	protected static string screen()
	{
		return string.Join("\n", EngineHost.screen());
	}
}

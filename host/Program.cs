using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The program's start: does the engine's part. Registers the scenes and prefabs, loads scene 0 and runs frames,
/// feeding the device stand-in with the commands read from standard input (one a line, see README.md).
/// </summary>
public static class Program
{
	public static int Main(string[] a_args)
	{
		Scenes.registerAll();
		Application.LoadLevel(0);
		string line;
		while (!EngineHost.quitRequested && (line = Console.ReadLine()) != null)
		{
			try
			{
				if (!runCommand(line.Trim()))
					Console.WriteLine("unknown command: " + line);
			}
			catch (Exception e)
			{
				Console.WriteLine("command failed: " + line + ": " + e.Message);
			}
		}
		return 0;
	}

	/// <summary>
	/// Carries out one host command; false when the command is unknown.
	/// </summary>
	public static bool runCommand(string a_line)
	{
		string[] parts = a_line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0)
			return true;
		string arg = parts.Length > 1 ? parts[1] : "";
		string[] args = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		switch (parts[0])
		{
			case "press": EngineHost.press(key(arg)); break;
			case "hold": EngineHost.hold(key(arg)); break;
			case "release": EngineHost.release(key(arg)); break;
			case "mouse": EngineHost.mouse(number(args[0]), number(args[1])); break;
			case "click": EngineHost.click(number(args[0]), number(args[1]), args.Length > 2 && args[2] == "right"); break;
			case "type": EngineHost.type(arg); break;
			case "wait": EngineHost.step(args.Length > 0 ? int.Parse(args[0]) : 1); break;
			case "screen":
				foreach (string l in EngineHost.screen())
					Console.WriteLine(l);
				break;
			case "scene":
				int index;
				if (int.TryParse(arg, out index))
					Application.LoadLevel(index);
				else
					Application.LoadLevel(arg);
				break;
			case "room": MenuScene.addRoom(args[0], int.Parse(args[1]), int.Parse(args[2]), int.Parse(args[3])); break;
			case "player": Scenes.joinPlayer(arg); break;
			case "quit": Application.Quit(); break;
			default: return false;
		}
		return true;
	}

	static KeyCode key(string a_name)
	{
		return (KeyCode)Enum.Parse(typeof(KeyCode), a_name, true);
	}

	static float number(string a_text)
	{
		return float.Parse(a_text, CultureInfo.InvariantCulture);
	}
}

using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A screen line for each player's health as the master keeps it, so that a run shows hits and deaths of any player:
/// `Health of "name": 80/100` or `Health of "name": dead`.
/// </summary>
public static class PlayerHealth
{
	/// <summary>
	/// Adds the lines to the engine stand-in's screen.
	/// </summary>
	public static void register()
	{
		Scenes.addScreenLines(lines);
	}

	static IEnumerable<string> lines()
	{
		foreach (Player p in Object.FindObjectsOfType<Player>())
			yield return "Health of \"" + p.name + "\": " + (p.getIsDead() ? "dead" : p.getCurrentHealth() + "/" + p.getMaxHealth());
	}
}

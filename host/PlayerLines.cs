using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Screen lines for what a person sees of the players that no control or text shows: where each live player is
/// (`Player "name" (x,y) on Planet` or `in the air`), what it holds (`Hands of "name": left ChainGun, right Hornets,
/// utility Mines`, the scripts' names, "-" for an empty hand) and each player's health as the master keeps it
/// (`Health of "name": 80/100` or `dead`).
/// </summary>
public static class PlayerLines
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
		Main main = Object.FindObjectOfType<Main>();
		if (main != null)
			foreach (Player p in main.getAllPlayers())
				if (p != null && !p.getIsDeadOrInactive())
					yield return string.Format(CultureInfo.InvariantCulture, "Player \"{0}\" ({1:0.00},{2:0.00}) {3}",
						p.name, p.transform.position.x, p.transform.position.y, p.CurrentPlanet == null ? "in the air" : "on " + p.CurrentPlanet.name);
		Player[] players = Object.FindObjectsOfType<Player>();
		foreach (Player p in players)
			if (!p.getIsDeadOrInactive())
				yield return "Hands of \"" + p.name + "\": left " + held(p.m_weaponSystem.getLeft()) + ", right " + held(p.m_weaponSystem.getRight()) + ", utility " + held(p.Utility);
		foreach (Player p in players)
			yield return "Health of \"" + p.name + "\": " + (p.getIsDead() ? "dead" : p.getCurrentHealth() + "/" + p.getMaxHealth());
	}

	static string held(LuaComponent a_component)
	{
		return a_component == null ? "-" : a_component.getLuaFileName();
	}
}

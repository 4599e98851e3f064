using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A screen line for each live player's weapons and utility (what a person sees in its hands):
/// `Hands of "name": left ChainGun, right Hornets, utility Mines` (the scripts' names; "-" for an empty hand).
/// </summary>
public static class PlayerHands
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
			if (!p.getIsDeadOrInactive())
				yield return "Hands of \"" + p.name + "\": left " + held(p.m_weaponSystem.getLeft()) + ", right " + held(p.m_weaponSystem.getRight()) + ", utility " + held(p.Utility);
	}

	static string held(LuaComponent a_component)
	{
		return a_component == null ? "-" : a_component.getLuaFileName();
	}
}

/*
 * Drives the siege spectator lists: one selection grid per team shows the other players with
 * health, ammo, weapon icons and core count, and picking a name makes the spectator follow that
 * player. Update finds the SiegeMode lazily and rebuilds both grids each frame while the mode
 * reports spectating, keeping the selection on the same player by name. A selection in one grid
 * clears the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SiegeSpectating : Spectating
{
	public SingleSelectionGrid cubePlayerGrid;
	public SingleSelectionGrid prismPlayerGrid;

	private SiegeMode mode;
	/// <summary>
	/// Team of the followed player, used to tell whether a deselection concerns the current follow.
	/// </summary>
	private Team teamOfFollowingPlayer;

	public void Awake()
	{
		if(cubePlayerGrid != null){
			cubePlayerGrid.selectionListener += onSelectionChange;}
		if(prismPlayerGrid != null){
			prismPlayerGrid.selectionListener += onSelectionChange;}
	}

	/// <summary>
	/// A negative newSelection means the grid was cleared. The team is recorded before the other
	/// grid is cleared, so if that clearing reports a deselection its team no longer matches and
	/// the new follow stays; only clearing the followed team's grid drops it.
	/// </summary>
	public void onSelectionChange(SingleSelectionGrid grid, int newSelection, int prevSelection)
	{
		if (newSelection >= 0){
			SingleSelectionGrid otherGrid;
			if (grid == cubePlayerGrid) {
				otherGrid = prismPlayerGrid;
				teamOfFollowingPlayer = Team.Cube;
			}
			else if (grid == prismPlayerGrid) {
				otherGrid = cubePlayerGrid;
				teamOfFollowingPlayer = Team.Prism;
			}
			else
				return;

			if (otherGrid != null)
				otherGrid.SelectedID = -1;

			FollowingPlayer = Main.getInstance().getPlayer(grid.getButtonText(newSelection));
		}
		else if (grid == cubePlayerGrid && teamOfFollowingPlayer == Team.Cube || grid == prismPlayerGrid && teamOfFollowingPlayer == Team.Prism){
			teamOfFollowingPlayer = Team.Unteamed;
			FollowingPlayer = null;
		}
	}

	public void Update()
	{
		// Waits until Main exists and its mode is a SiegeMode; the mode is then cached.
		if (mode == null)
		{
			Main main = Main.getInstance();
			if (main == null || (mode = main.getCurrentGameMode() as SiegeMode) == null)
				return;
		}

		bool visible = mode.IsSpectating;
		updateTeam(Team.Cube, cubePlayerGrid, visible);
		updateTeam(Team.Prism, prismPlayerGrid, visible);
	}

	private static Texture getWeaponTextureOrDefault(Weapon weapon)
	{
		return weapon == null ? null : weapon.UiPicture;
	}

	/// <summary>
	/// Returns an empty string for no weapon or a weapon with MaxAmmo of 0 or less.
	/// </summary>
	private static string getWeaponAmmoOrNull(Weapon weapon)
	{
		return weapon == null || weapon.MaxAmmo <= 0 ? string.Empty : weapon.CurrentAmmo.ToString();
	}

	private void updateTeam(Team team, SingleSelectionGrid grid, bool visible)
	{
		if (grid != null)
		{
			grid.gameObject.SetActive(visible);
			if (visible)
			{
				List<Player> teamList = new List<Player>(mode.getTeamList(team).Where(x => shouldAppearInSpecatorList(x, team)));

				// Keeps the selection on the same player across rebuilds: the selected name is
				// looked up in the new list, so Bob moving from index 2 to 0 stays selected, while
				// a player who left gives -1 and clears it.
				int selectedID = grid.SelectedID;
				if (selectedID >= 0)
				{
					string previousSelection = grid.getButtonText(selectedID);
					selectedID = teamList.FindIndex(x => x.name.Equals(previousSelection));
				}

				grid.ButtonCount = teamList.Count;
				for (int i = 0; i < teamList.Count; ++i)
				{
					grid.setButtonTexts(i, playerToStringArr(teamList[i]));
					grid.setButtonTextures(i, playerToTextureArr(teamList[i]));
					grid.setShaderParameter(i, playerToFloatParameterArr(teamList[i]));
				}

				grid.SelectedID = selectedID;
			}
		}

	}

	private bool shouldAppearInSpecatorList(Player player, Team team)
	{
		return player != null
		    && player != Main.getInstance().getLocalPlayer()
		    && player.getTeam() == team;
	}

	/// <summary>
	/// Button texts: name, health rounded up (12.3 shows 13), left ammo, right ammo.
	/// </summary>
	private string[] playerToStringArr(Player p)
	{
		return new[] { p.name,
					   Mathf.CeilToInt(p.getCurrentHealth()).ToString(),
					   getWeaponAmmoOrNull(p.m_weaponSystem.getLeft()),
					   getWeaponAmmoOrNull(p.m_weaponSystem.getRight()) };
	}

	private Texture[] playerToTextureArr(Player p)
	{
		return new[] { getWeaponTextureOrDefault(p.m_weaponSystem.getLeft()),
					   getWeaponTextureOrDefault(p.m_weaponSystem.getRight()) };
	}

	/// <summary>
	/// Shader values for the button: raw health and energy core count.
	/// </summary>
	private float[] playerToFloatParameterArr(Player p)
	{
		return new[] { p.getCurrentHealth(),
					   p.GetComponent<EnergyCoreCarrier>().NumberOfCores };
	}
}

/*
 * Each fixed step, reads the left or right weapon of the local player's weapon system and writes
 * its ammo fraction, reload progress and textures into the materials of two renderer sets.
 * FixedUpdate computes the two floats once, and both per-set methods call the shared
 * updateRenderer, which hides renderers when there is no weapon and otherwise shows them and sets
 * the floats.
 */
using UnityEngine;

/// <summary>
/// This Class takes care of updating the meshes representing the weapons that are on the player's back.
/// </summary>
public class WeaponGUI : Gui3d
{
	public const string SHADER_LIMIT_NAME = "_limit";
	public const string SHADER_LOADED_NAME = "_loaded";
	
	public const string SHADER_TEXTURE_SHAPE = "_shape";
	public const string SHADER_TEXTURE_RAMP = "_ramp";
	public const string SHADER_TEXTURE_GLOW = "_glow";

    /// <summary>
    /// Chooses which side of the weapon system this element shows.
    /// </summary>
    public bool leftWeapon = false;
    public Renderer[] weaponRenderers;
    public Renderer[] ammoRenderers;

    /// <summary>
    /// Cached after the first successful lookup and never cleared in this class, so later calls
    /// reuse the same weapon system.
    /// </summary>
    private TwoWeaponSystem weaponSystem;

    /// <summary>
    /// Returns the weapon for this GUI element.
    /// </summary>
    public Weapon getWeapon()
    {
        if(weaponSystem == null)
        {
            Player player = Main.getInstance().getLocalPlayer();
            // The assignment inside the condition fills the cache; if the player or its system is
            // null, null is returned and the lookup repeats on the next call.
            if(player == null || (weaponSystem = player.m_weaponSystem) == null)
                return null;
        }

        return leftWeapon ?  weaponSystem.getLeft() : weaponSystem.getRight();
    }

    /// <summary>
    /// Updates the Gui.
    /// </summary>
    public void FixedUpdate()
    {
   		if (this.ElementDisabled)
			return;

        Weapon weapon = getWeapon();
		// Zero when there is no weapon or too little ammo for one shot, 1 when MaxAmmo is 0 or
		// less, and otherwise the clamped fraction: 6 of 8 rounds at 1 per shot gives 0.75.
		float loaded = weapon == null || weapon.CurrentAmmo < weapon.AmmoPerShot ? 0 :
								   weapon.MaxAmmo <= 0 ? 1 : Mathf.Clamp01((float)weapon.CurrentAmmo / (float)weapon.MaxAmmo);
		// Reload progress from the end time: a 2 s reload ending 0.5 s from now gives 1 - 0.5/2 =
		// 0.75; with no reload it is 1.
		float limit = weapon != null && weapon.IsReloading ? 1-(weapon.ReloadEndTime - Time.time)/weapon.ReloadTime : 1;
        
        if(weaponRenderers != null)
            foreach(Renderer renderer in weaponRenderers)
                updateWeaponRenderer(renderer, weapon, loaded, limit);
        if(ammoRenderers != null)
            foreach(Renderer renderer in ammoRenderers)
                updateAmmoRenderer(renderer, weapon, loaded, limit);
	}
	
	/// <summary>
	/// Returns true only when the renderer exists and the weapon is non-null, which lets callers
	/// read weapon textures without another null check.
	/// </summary>
	private static bool updateRenderer(Renderer renderer, Weapon weapon, float loaded, float limit)
	{
		if(renderer != null)
		{
			if(weapon == null)
				renderer.enabled = false;
			else
			{
				renderer.enabled = true;
				renderer.material.SetFloat(SHADER_LIMIT_NAME, limit);
				renderer.material.SetFloat(SHADER_LOADED_NAME,  loaded);
				return true;
			}
		}
		return false;
	}	
	
	private static bool updateWeaponRenderer(Renderer renderer, Weapon weapon, float loaded, float limit)
	{
		if(updateRenderer(renderer, weapon, loaded, limit))
		{
			renderer.material.SetTexture(SHADER_TEXTURE_SHAPE, weapon.UiPicture);
			renderer.material.SetTexture(SHADER_TEXTURE_RAMP, weapon.RampPicture);
			renderer.material.SetTexture(SHADER_TEXTURE_GLOW, weapon.BackgroundPicture);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Ammo renderers get the weapon's ammo textures in the same three shader slots the weapon
	/// renderers use.
	/// </summary>
	private static bool updateAmmoRenderer(Renderer renderer, Weapon weapon, float loaded, float limit)
	{
		if(updateRenderer(renderer, weapon, loaded, limit))
		{
			renderer.material.SetTexture(SHADER_TEXTURE_SHAPE, weapon.AmmoUi);
			renderer.material.SetTexture(SHADER_TEXTURE_RAMP, weapon.AmmoRamp);
			renderer.material.SetTexture(SHADER_TEXTURE_GLOW, weapon.AmmoBackground);
			return true;
		}
		return false;
	}
}

/*
 * Each fixed step, reads the local player's utility and writes its ammo fraction, reload progress
 * and textures into the materials of two renderer sets. FixedUpdate computes both floats once, and
 * the per-set methods share updateRenderer, which hides renderers when there is no utility and
 * otherwise shows them and sets the floats.
 */
using UnityEngine;

public class UtilityGUI : Gui3d
{
	/// <summary>
	/// Names of the float properties set on each renderer's material.
	/// </summary>
	public const string SHADER_LIMIT_NAME = "_limit";
	public const string SHADER_LOADED_NAME = "_loaded";
	
	public const string SHADER_TEXTURE_SHAPE = "_shape";
	public const string SHADER_TEXTURE_RAMP = "_ramp";
	public const string SHADER_TEXTURE_GLOW = "_glow";
	
    public Renderer[] utilityRenderers;
    public Renderer[] ammoRenderers;

	/// <summary>
	/// Returns null when there is no local player; otherwise returns the player's Utility, which
	/// may itself be null.
	/// </summary>
	public Utility getUtility()
	{	
		Player p = Main.getInstance().getLocalPlayer();
		return p == null ? null: p.Utility;
	}
	


	public void FixedUpdate()
	{
		if (this.ElementDisabled)
			return;

		Utility utility = getUtility();
		// Ammo fraction clamped to 0..1, so 3 of 4 gives 0.75; with no utility or a max of 0 it is
		// 1, which avoids dividing by zero.
		float loaded = utility == null || utility.getMaxAmmo() == 0 ? 1 : Mathf.Clamp01((float)utility.getCurrentAmmo() / (float)utility.getMaxAmmo());
		float limit = 1.0f;
		if(utility != null)
		{
			// Reload progress: with 2 s of a 4 s reload left this is 0.5; a utility that cannot
			// reload gives 0, and otherwise it stays 1.
			if(utility.isReloading())
				limit = 1 - utility.getRemainingReloadTime() / utility.getReloadTime();
			else if(!utility.CanReload)
				limit = 0;
		}
		
		if(utilityRenderers != null)
			foreach(Renderer renderer in utilityRenderers)
				updateUtilityRenderer(renderer, utility, loaded, limit);
		if(ammoRenderers != null)
			foreach(Renderer renderer in ammoRenderers)
				updateAmmoRenderer(renderer, utility, loaded, limit);
	}
	
	/// <summary>
	/// Returns true only when the renderer exists and the utility is non-null, so callers can read
	/// utility textures safely after it.
	/// </summary>
	private static bool updateRenderer(Renderer renderer, Utility utility, float loaded, float limit)
	{
		if(renderer != null)
		{
			if(utility == null)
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
	
	private static bool updateUtilityRenderer(Renderer renderer, Utility utility, float loaded, float limit)
	{
		if(updateRenderer(renderer, utility, loaded, limit))
		{
			renderer.material.SetTexture(SHADER_TEXTURE_SHAPE, utility.m_uiPicture);
			renderer.material.SetTexture(SHADER_TEXTURE_RAMP, utility.m_rampPicture);
			renderer.material.SetTexture(SHADER_TEXTURE_GLOW, utility.m_bgPicture);
			return true;
		}
		return false;
	}
	
	private static bool updateAmmoRenderer(Renderer renderer, Utility utility, float loaded, float limit)
	{
		// Hides the renderer when there is no ammo texture; a null renderer falls through to
		// updateRenderer, which returns false.
		if((utility == null || utility.m_ammoUi == null) && renderer != null)
			renderer.enabled = false;
		else if(updateRenderer(renderer, utility, loaded, limit))
		{
			renderer.material.SetTexture(SHADER_TEXTURE_SHAPE, utility.m_ammoUi);
			renderer.material.SetTexture(SHADER_TEXTURE_RAMP, utility.m_ammoRamp);
			renderer.material.SetTexture(SHADER_TEXTURE_GLOW, utility.m_ammoBg);
			return true;
		}
		return false;
	}
}

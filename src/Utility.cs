using UnityEngine;
using LuaInterface;

/// <summary>
/// Lua-scripted utility. Server hooks (OnEquip, OnFireDown and so on) run only on the master
/// client; OnLocal* hooks run on every peer.
/// </summary>
public class Utility : LuaComponent
{
	public const PlayerInputs.Button FIRE_BUTTON = PlayerInputs.Button.Fire2;

	public Texture2D m_uiPicture;
	public Texture2D m_bgPicture;
	public Texture2D m_rampPicture;
	
	public Texture2D m_ammoUi;
	public Texture2D m_ammoBg;
	public Texture2D m_ammoRamp;

	// Variable containing the initialization values
	private float m_cooldown;
	private float m_cooldownEndTime;
	private bool m_isAutomatic;
	private bool m_increaseCharge;
	private float m_currentCharge;
	private float m_chargeTime;
	private float m_delayTime;
	private int m_currentAmmo;
	private int m_maxAmmo;
	private float m_reloadTime;
	private float m_reloadEndTime;

	private LoadedUtility m_loadedUtility;


	// Lua functions
	private LuaFunction m_equipFunc;
	private LuaFunction m_unequipFunc;
	private LuaFunction m_fireDownFunc;
	private LuaFunction m_fireUpFunc;
	private LuaFunction m_activateFunc;
	private LuaFunction m_localEquipFunc;
	private LuaFunction m_localUnequipFunc;
	private LuaFunction m_localFireDownFunc;
	private LuaFunction m_localFireUpFunc;
	private LuaFunction m_localActivateFunc;

	// Variables used for drawing
	private UtilityGuiElement m_utilityGui;

	private bool m_canReload = true;

	private bool m_activationEnabeled;

	public bool ActivationEnabled
	{
		get
		{
			return m_activationEnabeled;
		}
		set
		{
			// Disabling while Fire3 is held sends a fire-up first, so the script always sees a
			// release for its press.
			if(!value && OwningPlayer.getInputs().isButtonDown(PlayerInputs.Button.Fire3)) {
				fireBtnUp(transform.position, OwningPlayer.getInputs().getMousePosition());
			}
			m_activationEnabeled = value;
		}
	}

	public bool CanReload
	{
		get
		{
			return m_canReload;
		}
		set
		{
			// The assignment happens inside the condition. Enabling restarts a full reload only
			// when ammo is short and no reload is under way.
			if((m_canReload = value))
			{
				if(!isReloading() && m_currentAmmo < m_maxAmmo)
					setRemainingReloadTime(m_reloadTime);
			} else 
			{
				// Infinity keeps Update from refilling and makes isReloading report false.
				m_reloadEndTime = float.PositiveInfinity;
			}
		}
	}
	
	public override void OnDestroy()
	{
		m_utilityGui = null;
	}

	/**
	 * Copy the script into a LuaTable which will be used by LuaVM.
	 */
	public override void bindLuaFunctions(LuaTable a_this)
	{
		base.bindLuaFunctions(a_this);

		try
		{
			// Server hooks are bound only on the master. Elsewhere they stay null, so the
			// master-only calls below do nothing there.
			if(PhotonNetwork.isMasterClient)
			{
				m_equipFunc = (LuaFunction)m_luaTable["OnEquip"];
				m_unequipFunc = (LuaFunction)m_luaTable["OnUnequip"];
				m_fireDownFunc = (LuaFunction)m_luaTable["OnFireDown"];
				m_fireUpFunc = (LuaFunction)m_luaTable["OnFireUp"];
			}
			// bound on clients too: activate() sends the activation to the master when the script has it
			m_activateFunc = (LuaFunction)m_luaTable["OnActivate"];
			
			m_localEquipFunc = (LuaFunction)m_luaTable["OnLocalEquip"];
			m_localUnequipFunc = (LuaFunction)m_luaTable["OnLocalUnequip"];
			m_localFireDownFunc = (LuaFunction)m_luaTable["OnLocalFireDown"];
			m_localFireUpFunc = (LuaFunction)m_luaTable["OnLocalFireUp"];
			m_localActivateFunc = (LuaFunction)m_luaTable["OnLocalActivate"];
		}
		catch (LuaException ex) {
			LuaVM.printLuaError("Weapon::bindLuaFunctions()", ex);
		}
	}

	/**
	 * Called once per frame, updates the timers.
	 */
	public override void Update()
	{
		// Call to superclass update()
		base.Update();
		
		// Update weapon charge level
		if (m_increaseCharge)
			increaseCharge();
		else
			decreaseCharge();
		
		// Update ammo
		if (m_currentAmmo < m_maxAmmo && Time.time >= m_reloadEndTime)
		{
			// Reload is all-or-nothing: ammo jumps straight to the maximum once the end time
			// passes.
			m_currentAmmo = m_maxAmmo;
		}

		// Automatic utilities resend fire-down every frame while Fire3 is held.
		if(OwningPlayer != null && m_activationEnabeled && m_isAutomatic && OwningPlayer.getInputs().isButtonDown(PlayerInputs.Button.Fire3))
		{
			fireBtnDown(transform.position, OwningPlayer.getInputs().getMousePosition());
		}
	}

	private void OnGUI()
	{
		if(m_utilityGui != null)
			m_utilityGui.show();
	}

	public virtual void equip()
	{
		try
			{
				if(PhotonNetwork.isMasterClient && m_equipFunc != null)
					m_equipFunc.Call();
				
				if(m_localEquipFunc != null)
					m_localEquipFunc.Call();
			}
		catch (LuaException ex)
		{
			LuaVM.printLuaError("Weapon::equip()", ex);
		}
	}

	public virtual void unequip()
	{
		try
		{
			if(PhotonNetwork.isMasterClient && m_unequipFunc != null)
				m_unequipFunc.Call();
			
			if(m_localUnequipFunc != null)
				m_localUnequipFunc.Call();
		} catch(LuaException ex) {
			LuaVM.printLuaError("Weapon::unequip()", ex);
		}

		transform.parent = null;
	}

	public void onButtonStateChanged(bool down)
	{
		if(m_activationEnabeled)
		{
			if(down)
			{
				fireBtnDown(transform.position, OwningPlayer.getInputs().getMousePosition());
			}else{
				fireBtnUp(transform.position, OwningPlayer.getInputs().getMousePosition());
			}
		}
	}
	
	public virtual void fireBtnDown(Vector2 a_position, Vector2 a_mousePosition)
	{
		if(OwningPlayer == null)
		{
			Debug.LogError("utility " + m_luaFileName + " has no owner");
			return;
		}

		// Charge accumulates only on the master; other peers receive it through setCurrentCharge.
		if(PhotonNetwork.isMasterClient)
		{
			m_increaseCharge = true;
			if(m_fireDownFunc != null)
			{
				try
				{
					m_fireDownFunc.Call(a_position, a_mousePosition);
				} catch(System.Exception e)
				{
					Debug.LogError("Error during server side fire button down");
					Debug.LogException(e);
				}
			}
		}

		if(m_localFireDownFunc != null)
		{
			try
			{
				m_localFireDownFunc.Call(a_position, a_mousePosition);
			} catch(System.Exception e)
			{
				Debug.LogError("Error during local side fire button down");
				Debug.LogException(e);
			}
		}
	}

	public virtual void fireBtnUp(Vector2 a_position, Vector2 a_mousePosition)
	{
		if(PhotonNetwork.isMasterClient)
		{
			m_increaseCharge = false;
			if(m_fireUpFunc != null)
			{
				try {
					m_fireUpFunc.Call(a_position, a_mousePosition);
				} catch(System.Exception e)
				{
					Debug.LogError("Error during server side fire up in " + m_luaFileName, this);
					Debug.LogException(e);
				}
			}
		}

		if(m_localFireUpFunc != null)
		{
			try
			{
				m_localFireUpFunc.Call(a_position, a_mousePosition);
			} catch(System.Exception error)
			{
				Debug.LogError("Error during local side fire up in " + m_luaFileName, this);
				Debug.LogException(error);
			}
		}
	}

	public void activate(Vector2 a_source, Vector2 a_target)
	{
		if(m_localActivateFunc != null)
		{
			// With a local hook, every peer must run activateRPC. The master runs it directly and
			// tells the others; a client sends it to All, itself included.
			if(PhotonNetwork.isMasterClient)
			{
				activateRPC(a_source, a_target);
				photonView.RPC("activateRPC", PhotonTargets.Others, a_source, a_target);
			}
			else
				photonView.RPC("activateRPC", PhotonTargets.All, a_source, a_target);

		}
		else if(m_activateFunc != null)
		{
			// With only a server hook, only the master needs to run it.
			if(PhotonNetwork.isMasterClient)
				activateRPC(a_source, a_target);
			else
				photonView.RPC("activateRPC", PhotonTargets.MasterClient, a_source, a_target);
		}
	}

	[RPC]
	protected virtual void activateRPC(Vector2 a_source, Vector2 a_target)
	{
		if(PhotonNetwork.isMasterClient && m_activateFunc != null)
		{
			try
			{
				m_activateFunc.Call(a_source, a_target);
			} catch(System.Exception err)
			{
				Debug.LogError("Error during server activate in " + m_luaFileName, this);
				Debug.LogException(err, this);
			}
		}

		if(m_localActivateFunc != null)
		{
			try
			{
				m_localActivateFunc.Call(a_source, a_target);
			} catch(System.Exception e)
			{
				Debug.Log("error during local activate in " + m_luaFileName, this);
				Debug.LogException(e, this);
			}
		}
	}

	public void invokeCooldown()
	{
		setRemainingCooldown(m_cooldown);
	}

	/**
	 * Resets the cooldown.
	 */
	public void resetCooldown()
	{
		setRemainingCooldown(0.0f);
	}
	
	/**
	 * Sets the player owning the weapon.
	 * 
	 * @param a_player the owner of the weapon
	 */
	public override void setOwningPlayer(Player a_player)
	{
		base.setOwningPlayer(a_player);
		if(OwningPlayer == null)
		{
			Debug.LogError("Utility, " + m_luaFileName + ", was set to having no owner", this);
			transform.parent = null;
		}
		else
		{
			// Snap to the owner's origin with neutral scale and rotation so the utility follows
			// the player.
			transform.parent = OwningPlayer.transform;
			transform.localPosition = Vector3.zero;
			transform.localScale = Vector3.one;
			transform.localEulerAngles = Vector3.zero;
		}
	}

	[RPC]
	public void setOwningPlayerFromId(int id)
	{
		setOwningPlayer(PhotonView.Find(id).GetComponent<Player>());
	}
	
	/**
	 * Uses the utility and sets the timers to wait for cooldown and reload.
	 * 
	 * return whether the utility activatet
	 */
	public bool activateIfAble(Vector2 source, Vector2 targetPosition)
	{
		// Each use needs ammo and an elapsed cooldown and restarts the full reload timer. With a 3
		// s reload, uses at t=0 and t=1 refill at t=4.
		if(m_currentAmmo > 0 && Time.time >= m_cooldownEndTime)
		{
			activate(source, targetPosition);
			
			m_currentAmmo--;
			// This is a no-op while CanReload is false, so ammo is not refilled afterwards.
			setRemainingReloadTime(m_reloadTime);
			setRemainingCooldown(m_cooldown);
			
			return true;
		}
		return false;
	}
	
	/**
	 * @return the m_cooldown
	 */
	public float getCooldown()
	{
		return m_cooldown;
	}
	
	/**
	 * Set the value of m_cooldown
	 * 
	 * @param a_value is the value to set m_cooldown to
	 */
	[RPC]
	public void setCooldown(float a_value)
	{
		if (PhotonNetwork.isMasterClient){
            photonView.RPC("setCooldown", PhotonTargets.Others, a_value);
        }

		m_cooldown = a_value;
	}
	
	/**
	 * @return the m_isAutomatic
	 */
	public bool getIsAutomatic()
	{
		return m_isAutomatic;
	}
	
	/**
	 * Set the value of m_isAutomatic
	 * 
	 * @param a_value is the value to set m_isAutomatic to
	 */
	[RPC]
	public void setIsAutomatic(bool a_value)
	{
		if (PhotonNetwork.isMasterClient){
            photonView.RPC("setIsAutomatic", PhotonTargets.Others, a_value);
        }
		
		m_isAutomatic = a_value;
	}
	
	/**
	 * @return the m_chargeTime
	 */
	public float getChargeTime()
	{
		return m_chargeTime;
	}
	
	/**
	 * Set the value of m_chargeTime
	 * 
	 * @param a_chargeTime is the value to set m_chargeTime to
	 */
	[RPC]
	public void setChargeTime(float a_chargeTime)
	{
		if (PhotonNetwork.isMasterClient){
            photonView.RPC("setChargeTime", PhotonTargets.Others, a_chargeTime);
        }
		
		m_chargeTime = a_chargeTime;
	}
	
	/**
	 * @return the m_delayTime
	 */
	public float getDelay()
	{
		return m_delayTime;
	}
	
	/**
	 * Set the value of m_delayTime 
	 * 
	 * @param a_delay is the value to set m_delayTime to
	 */
	[RPC]
	public void setDelay(float a_delay)
	{
		if (PhotonNetwork.isMasterClient){
            photonView.RPC("setDelay", PhotonTargets.Others, a_delay);
        }
		
		m_delayTime = a_delay;
	}
	
	/**
	 * @return the remainingCooldown
	 */
	public float getRemainingCooldown()
	{
		// Negative once the cooldown has passed.
		return m_cooldownEndTime - Time.time;
	}

	/**
	 * Sets the remaining cooldown
	 * 
	 * @param a_value is the remaining cooldown time
	 */
	[RPC]
	public void setRemainingCooldown(float a_value)
	{
		if (PhotonNetwork.isMasterClient){
            photonView.RPC("setRemainingCooldown", PhotonTargets.Others, a_value);
        }

		// Peers receive a duration and add their own Time.time, so each peer's end time is
		// relative to when it got the RPC.
		m_cooldownEndTime = Time.time + a_value;
	}

	/**
	 * Gets the current charge level
	 * 
	 * @return the current charge level
	 */
	public double getCurrentCharge()
	{
		return m_currentCharge;
	}
	
	/**
	 * @return the remaining reload time
	 */
	public float getRemainingReloadTime()
	{
		// Infinite while CanReload is false.
		return m_reloadEndTime - Time.time; }
	
	[RPC]
	public void setRemainingReloadTime(float a_value)
	{
		// While reloading is disabled, the call is neither applied nor forwarded, keeping the
		// infinite end time.
		if(m_canReload)
		{
			
			if (PhotonNetwork.isMasterClient){
				photonView.RPC("setRemainingReloadTime", PhotonTargets.Others, a_value);
			}
			m_reloadEndTime = Time.time + a_value;
		}
	}
	
	/**
	 * Sets the current charge level
	 * 
	 * a_value is the value to set m_currentCharge to
	 */
	[RPC]
	public void setCurrentCharge(float a_value)
	{
		if (PhotonNetwork.isMasterClient){
            photonView.RPC("setCurrentCharge", PhotonTargets.Others, a_value);
        }
		
		m_currentCharge = a_value;
	}
	
	/**
	 * @return m_currentAmmo
	 */
	public int getCurrentAmmo()
	{
		return m_currentAmmo;
	}
	
	/**
	 * Sets the value of m_currentAmmo
	 * 
	 * @param a_value is the value to set m_currentAmmo to
	 */
	[RPC]
	public void setCurrentAmmo(int a_value)
	{
		if (PhotonNetwork.isMasterClient){
            photonView.RPC("setCurrentAmmo", PhotonTargets.Others, a_value);
        }
		
		m_currentAmmo = a_value;
	}
	
	/**
	 * @return m_maxAmmo
	 */
	public int getMaxAmmo()
	{
		return m_maxAmmo;
	}

	/**
	 * Sets the value of m_maxAmmo
	 * 
	 * @param a_value is the value to set m_maxAmmo to
	 */
	[RPC]
	public void setMaxAmmo(int a_value)
	{
		if (PhotonNetwork.isMasterClient){
            photonView.RPC("setMaxAmmo", PhotonTargets.Others, a_value);
        }
		
		m_maxAmmo = a_value;
	}
	
	/**
	 * @return m_reloadTime
	 */
	public float getReloadTime()
	{
		return m_reloadTime;
	}

	/**
	 * Sets the value of m_reloadTime
	 * 
	 * @param a_value is the value to set m_reloadTime to
	 */
	[RPC]
	public void setReloadTime(float a_value)
	{
		if (PhotonNetwork.isMasterClient){
            photonView.RPC("setReloadTime", PhotonTargets.Others, a_value);
        }

		m_reloadTime = a_value;
	}
	
	/**
	 * Gets the name of the game object holding the script
	 * 
	 * @return the name of the utility
	 */
	public string getName()
	{
		return name;
	}

	/**
	 * Sets the name of the utility
	 * 
	 * @param a_name is the name to set
	 */
	public void setName(string a_name)
	{
		name = a_name;
	}

	/**
	 * @return true if the utility is currently reloading
	 */
	public bool isReloading()
	{
		// The infinity check is needed because Time.time < infinity is always true and would read
		// as reloading forever.
		return !float.IsPositiveInfinity(m_reloadEndTime) && Time.time < m_reloadEndTime;
	}
	
	[RPC]
	protected override Projectile[] instantiateMultipleProjectilesWithRandomPosition(string a_projectile, Vector2 a_originPosition, Vector2 a_velocity, float positionSpreadRadius, int[] a_photonIds, float a_creationTime)
	{
		Projectile[] projectiles = base.instantiateMultipleProjectilesWithRandomPosition(a_projectile, a_originPosition, a_velocity, positionSpreadRadius, a_photonIds, a_creationTime);
		if(projectiles != null)
		{
			foreach(Projectile p in projectiles)
			{
				// Null entries are skipped; the rest are stamped with this utility's Lua file
				// name.
				if(p != null)
					p.setSourceWeaponName(m_luaFileName);
			}
		}
		return projectiles;
	}
	
	[RPC]
	protected override Projectile[] instantiateMultipleProjectiles(string a_projectile, Vector2 a_position, float a_theta, float a_spread, float a_spreadAccuracy, float a_velocity, float a_velocitySpread, int[] a_photonIds, float a_creationTime)
	{
		Projectile[] projectiles = base.instantiateMultipleProjectiles(a_projectile, a_position, a_theta, a_spread, a_spreadAccuracy, a_velocity, a_velocitySpread, a_photonIds, a_creationTime);
		if(projectiles != null)
		{
			foreach(Projectile p in projectiles)
			{
				if(p != null)
					p.setSourceWeaponName(m_luaFileName);
			}
		}
		return projectiles;
	}
	
	public override Projectile instantiateProjectileWithNameAndRotation(string a_name, Vector2 a_position, Vector2 velocity)
	{
		Projectile projectile = base.instantiateProjectileWithNameAndRotation(a_name, a_position, velocity);
		if(projectile != null)
			projectile.setSourceWeaponName(m_luaFileName);
		return projectile;
	}
	
	public override Projectile instantiateProjectile(string a_projectile, Vector2 a_position, Vector2 a_target, float a_velocity)
	{
		Projectile projectile = base.instantiateProjectile(a_projectile, a_position, a_target, a_velocity);
		if(projectile != null)
			projectile.setSourceWeaponName(m_luaFileName);
		return projectile;
	}

	protected override LuaTable getNewTable(LoadedLuaComponent loaded)
	{
		if(loaded is LoadedUtility){
			return ((LoadedUtility)loaded).getNewInstance(this);
		}
		// Only a LoadedUtility can back a Utility; any other loaded type throws.
		throw new System.ArgumentException("Tried to create a utility from " + loaded.GetType() + " called " + loaded.getLuaFileName());
	}

	protected void increaseCharge()
	{
		// The charge can overshoot by one frame, then snaps to m_chargeTime. With 1.0 max, 0.99
		// plus 0.016 gives 1.006, then 1.0. Once at the cap, no further set or RPC happens.
		if (m_currentCharge < m_chargeTime)
			setCurrentCharge(m_currentCharge + Time.deltaTime);
		else if (m_currentCharge != m_chargeTime)
			setCurrentCharge(m_currentCharge = m_chargeTime);
	}
	
	protected void decreaseCharge()
	{
		// Same on the way down: it can dip below zero for one frame, then snaps to 0 and stops
		// sending.
		if (m_currentCharge > 0.0f)
			setCurrentCharge(m_currentCharge - Time.deltaTime);
		else if (m_currentCharge != 0)
			setCurrentCharge(m_currentCharge = 0.0f);
	}
}

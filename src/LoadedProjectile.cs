/*
 * Keeps one projectile type's settings, filled in through the public properties and collide-with
 * list, and stamps them onto each new Projectile. getNewInstance copies the stats, attaches the
 * prefab, mesh and texture, then calls the Lua "new" function inherited from LoadedLuaComponent
 * and returns its first result as the instance's LuaTable. loadProjectile runs the Lua load
 * function separately. Settings changed after an instance is made reach only later instances.
 */
using System;
using System.Collections.Generic;
using DataStructures;
using UnityEngine;
using LuaInterface;


public class LoadedProjectile : LoadedLuaComponent {

	private float m_lifeTime      = 5.0f;
	/// <summary>
	/// Kept as an int, so the Damage setter truncates its float, e.g. 2.9 becomes 2.
	/// </summary>
	private int   m_damage        = 0;
	private float m_dps           = 0;
	private bool  m_canBeKilled   = false;
	private bool  m_hasCollider   = true;
	private bool  m_friendlyFire  = false;
	private bool  m_canHurtOwner  = false;
	private float m_gravityMass   = 0;
	private float m_gravityStrength = 0;
	private ProjectileTypes m_projectileType = ProjectileTypes.NotSet;
	private string m_prefabName   = null;
	private string m_name         = null;
	/// <summary>
	/// Created in both constructors so the collide methods never see null; duplicates are allowed.
	/// </summary>
	private List<String> m_collideWith;
	private string m_presetMesh   = null;
	private string m_texture = null;
	private float m_knockback     = 0;
	private float m_rayWidth      = 1;      //"thickness" for line projectiles
	private bool m_stopsFriendlyProjectiles = false;
	private bool m_onlyDealDamageOnce = true;
	private bool m_rotateWithPlayer = false;
	private bool m_followSource = true;

    #region Constructors
    public LoadedProjectile (string a_name) : base (a_name) {
		m_name = a_name;
		// The prefab name defaults to the projectile name; getNewInstance clears it if no
		// preloaded prefab exists.
		m_prefabName = a_name;
		m_collideWith = new List<String> ();
	}

	public LoadedProjectile (string a_name, bool a_nnProjectile) : base (a_name, a_nnProjectile) {
		m_name = a_name;
		m_prefabName = a_name;
		m_collideWith = new List<String> ();
	}
	#endregion

	public LuaTable getNewInstance (Projectile a_projectile) {
		// Stats go on first so the projectile is already configured when the Lua "new" function
		// receives it.
		setProjectileStats (a_projectile);
		if (!string.IsNullOrEmpty (m_prefabName)) {
            // A missing preloaded prefab empties the shared name, so every later instance skips
            // this lookup too.
            if (getPreloadedProjectile(m_prefabName) != null) {
                a_projectile.instantiateProjectilePrefab(m_prefabName);
            } else {
                m_prefabName = string.Empty;
            }
		}
		if (!string.IsNullOrEmpty (m_presetMesh)) {
			a_projectile.setMesh (m_presetMesh);
		}
		if (!string.IsNullOrEmpty (m_texture)) {
			a_projectile.setTexture (m_texture);
		}
		try {
			if (m_newFunc != null) {
				// Only the first Lua return value is used; a non-table result is logged and null
				// is returned.
				return (LuaTable) m_newFunc.Call (a_projectile)[0];
			}
		} catch (InvalidCastException e) {
			Debug.Log ("Error casting the results of \"new\" in the projectile \""+a_projectile.getLuaFileName()+"\" to a LuaTable, is the return value correct?");
			Debug.Log (e.Message);
		} catch (LuaException e) {
			LuaVM.printLuaError ("LoadedProjectile::getNewInstance("+a_projectile+")", e);
		}
		return null;
	}

	/// <summary>
	/// Unlike getNewInstance, this applies no stats, prefab, mesh or texture and catches nothing,
	/// so Lua or cast errors reach the caller.
	/// </summary>
	public LuaTable getNewLuaTable (Projectile a_projectile) {
		if (m_newFunc != null) {
			return (LuaTable) m_newFunc.Call (a_projectile)[0];
		}
		return null;
	}

	/// <summary>
	/// Any exception from the Lua load function is logged with the file name and not rethrown.
	/// </summary>
	public void loadProjectile () {
		if (m_loadFunc != null) {
			try {
				m_loadFunc.Call ();
			} catch (Exception e) {
				Debug.Log ("Error while loading "+m_luaFileName);
				Debug.LogException(e);
			}
		}
	}

	//getters

	public float Lifetime {
		get { return m_lifeTime; }
		set { m_lifeTime = value; }
	}

	public float Damage {
		get { return m_damage; }
		// Reads back the truncated int, so setting 2.9 then reading gives 2.
		set { m_damage = (int) value; }
	}

	public float Dps {
		get { return m_dps; }
		set { m_dps = value; }
	}

	public float GravityMass {
		get { return m_gravityMass; }
		set { m_gravityMass = value; }
	}

	public bool CanBeKilled {
		get { return m_canBeKilled; }
		set { m_canBeKilled = value; }
	}

	public string PrefabName {
		get { return m_prefabName; }
		set { m_prefabName = value; }
	}

	public string Name {
		get { return m_name; }
		set { m_name = value; }
	}

	public string PresetMesh {
		get { return m_presetMesh; }
		set { m_presetMesh = value; }
	}

	public string Texture {
		get { return m_texture; }
		set { 
			Debug.Log ("set texture to "+value);
			m_texture = value; }
	}

	public float GravityStrength {
		get { return m_gravityStrength; }
		set { m_gravityStrength = value; }
	}

	public bool FriendlyFire {
		get { return m_friendlyFire; }
		set { m_friendlyFire = value; }
	}

	public bool CanHurtOwner {
		get { return m_canHurtOwner; }
		set { m_canHurtOwner = value; }
	}

	public bool HasCollider {
		get { return m_hasCollider; }
		set { m_hasCollider = value; }
	}

	public float Knockback {
		get { return m_knockback; }
		set { m_knockback = value; }
	}

	public float RayWidth {
		get { return m_rayWidth; }
		set { m_rayWidth = value; }
	}

	public bool StopsFriendlyProjectiles {
		get { return m_stopsFriendlyProjectiles; }
		set { m_stopsFriendlyProjectiles = value; }
	}

	public bool OnlyDealDamageOnce {
		get { return m_onlyDealDamageOnce; }
		set { m_onlyDealDamageOnce = value; }
	}


	public bool RotateWithPlayer {
		get { return m_rotateWithPlayer; }
		set { m_rotateWithPlayer = value; }
	}

	public bool FollowSource {
		get { return m_followSource; }
		set { m_followSource = value; }
	}

	//getters and setters required for Lua projectile type setting

	public string ProjectileType {
		get { return m_projectileType.ToString (); }
		// Enum.Parse is case-sensitive: "Melee" works, "melee" throws and is logged, and the
		// previous type stays. A numeric string such as "2" gives Line.
		set {
			try {
				m_projectileType = (ProjectileTypes) Enum.Parse (typeof(ProjectileTypes), value);
			} catch (ArgumentException) {
				Debug.Log ("Invalid argument as projectile type: "+value);
			} catch (InvalidCastException) {
				Debug.Log ("Could not cast result of parsing to ProjectileTypes: "+value);
			}
		}
	}

	public ProjectileTypes getProjectileType () {
		return m_projectileType;
	}

	public void addCollideWith (String a_objectType) {
		m_collideWith.Add (a_objectType);
	}
	
	/// <summary>
	/// Removes only the first matching entry, so a name added twice still collides after one
	/// removal.
	/// </summary>
	public void rmCollideWith (String a_objectType) {
		m_collideWith.Remove (a_objectType);
	}
	
	public bool getCollideWith (String a_objectType) {
		// Plain string equality, so the match is case-sensitive.
		return m_collideWith.Exists (x => x == a_objectType);
	}
	
	//private methods

	private void setProjectileStats (Projectile a_projectile) {
		a_projectile.setLifetime (m_lifeTime);
		a_projectile.setDamage (m_damage);
		a_projectile.setCanBeKilled (m_canBeKilled);
		a_projectile.setHasCollider (m_hasCollider);
		a_projectile.setFriendlyFire (m_friendlyFire);
		a_projectile.setCanHurtOwner (m_canHurtOwner);
		a_projectile.setDps (m_dps);
		a_projectile.setKnockback (m_knockback);
		// Gravity values of zero or below are not passed on, so the projectile keeps its own
		// value.
		if (m_gravityMass > 0) {
			a_projectile.setGravityMass (m_gravityMass);
		}
		if (m_gravityStrength > 0) {
			a_projectile.setGravityStrength (m_gravityStrength);
		}
		// Exactly one branch runs, by the projectile's runtime type; a plain Projectile gets none
		// of these settings.
		if (a_projectile is LineProjectile) {
			((LineProjectile)a_projectile).RayWidth = m_rayWidth;
		} else if (a_projectile is MeleeProjectile) {
			((MeleeProjectile)a_projectile).setRotateWithPlayer(m_rotateWithPlayer);
			((MeleeProjectile)a_projectile).setFollowMouse(m_followSource);
			((MeleeProjectile)a_projectile).setOnlyDealDamageOnce(m_onlyDealDamageOnce);
		} else if (a_projectile is ShieldProjectile) {
			((ShieldProjectile)a_projectile).StopsFriendlyProjectiles = m_stopsFriendlyProjectiles;
		}
		// Entries are appended to the projectile without checking what it already holds.
		foreach (String ss in m_collideWith) {
			a_projectile.addCollideWith (ss);
		}
	}

	/// <summary>
	/// NotSet is the default until ProjectileType is assigned a valid name.
	/// </summary>
	public enum ProjectileTypes {
		NotSet, Bullet, Line, Melee, Shield
	}
}

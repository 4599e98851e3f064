using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using LuaInterface;

/// <summary>
/// Basis for any object moving around other than a controlled player object.
/// </summary>
public abstract class Projectile : LuaComponent {

	public const float DEFAULT_TERRAIN_LIMIT = 42f;

	/// <summary>
	/// Default projectile layer.
	/// </summary>
	public static readonly int projectileLayer = LayerMask.NameToLayer("Projectile");

	/// <summary>
	/// Default projectile tag, used when objects collide with <see cref="m_collideWith"/> contains <see cref="PROJECTILE_TAG"/>.
	/// </summary>
	public const string PROJECTILE_TAG = "Projectile";

	/// <summary>
	/// List of all active projectiles.
	/// </summary>
	protected static HashSet<Projectile> projectiles = new HashSet<Projectile>();

	/// <summary>
	/// Determines the position of the previous frame.
	/// </summary>
	public Vector2 PreviousPosition { get; protected set; }

	private float m_timeSinceLastUpdate;

	private float m_creationTime;
	protected bool m_hasCollider;	// Whether the projectile has a collider attached to it.
	protected float m_lifeTime;	// Amount of time until projectile is supposed to be killed.
	protected float m_livedFor; // Amount of time the projectile has lived.
	protected string m_sourceName; // Name of the weapon that launched this projectile.
	protected int m_damage; // Amount of damage done on collision.
	protected bool m_canBeKilled; // Whether the projectile can be destroyed when shot.
	protected bool m_friendlyFire; // If the projectile can hit players in the same team as this projectiles owner.
	protected bool m_canHurtOwner; // If the projectile can hit its onwer
	protected float m_dps; // Amount of damage per second; damage-over-time.
	protected bool m_isDead; // Whether the destroy function has been executed. Is true until the object is destroyed. Call kill-functions to destroy.
	protected float m_knockback;
	protected List<string> m_collideWith = new List<string>(); // Tags of objects this projectile collides with.

	// Lua function references

	protected LuaFunction m_createFunc;
	protected LuaFunction m_hitFunc;
	protected LuaFunction m_destroyFunc;
	protected LuaFunction m_hitRepeatFunc;
	protected LuaFunction m_localCreateFunc;
	protected LuaFunction m_localDestroyFunc;
	protected LuaFunction m_localHitFunc;
	protected LuaFunction m_localHitRepeatFunc;

	/// <summary>
	/// One entry is kept per nonzero hit, with repeated hits on the same target kept separately.
	/// The damage queries below read this list.
	/// </summary>
	private LinkedList<DamageEntry> damageHistory = new LinkedList<DamageEntry>();

	public abstract void createDefaultMesh();

	public abstract void createCollider();

	public virtual void Awake() {
		gameObject.tag = PROJECTILE_TAG;
		gameObject.layer = projectileLayer;

		if (this.rigidbody == null) {
			gameObject.AddComponent<Rigidbody>();
		}

		this.rigidbody.useGravity = false;
		// These constraints keep the body in the XY plane without spinning from physics contacts.
		this.rigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ;
	}

	[RPC]
	public override void setLuaFileName(string a_name) {
		base.setLuaFileName(a_name);
        // The source name comes from the first loaded weapon whose projectile matches this Lua
        // file. If none matches, m_sourceName is left as it was.
        foreach (LoadedWeapon weapon in WeaponCreator.getInstance().getLoadedWeaponList()) {
            if (weapon.Projectile == m_luaFileName) {
                m_sourceName = weapon.getLuaFileName();
                break;
            }
        }
	}

	/// <summary>
	/// Called when the object is ready to be disposed of. 
	/// Cleans up the projectile list.
	/// </summary>
	public override void OnDestroy() {
		base.OnDestroy();

		// On the master, buffered RPCs for this view are removed so they are not replayed for the
		// dead object. In offline mode there is nothing to remove.
		if (PhotonNetwork.isMasterClient && !PhotonNetwork.offlineMode) {
			PhotonNetwork.RemoveRPCs(photonView);
		}
		
		PhotonNetwork.UnAllocateViewID(photonView.viewID);
		projectiles.Remove(this);
	}

	/// <returns>The <see cref="m_isDead"/>.</returns>
	public bool getIsDead() {
		return m_isDead;
	}

	public override void bindLuaFunctions(LuaTable a_luaTable) {
		base.bindLuaFunctions(a_luaTable);

		try {
			// Server callbacks are bound only on the master client, so on other clients they stay
			// null and are never called. Local callbacks are bound everywhere.
			if (PhotonNetwork.isMasterClient) {
				m_createFunc = (LuaFunction)m_luaTable["OnCreate"];
				m_destroyFunc = (LuaFunction)m_luaTable["OnDestroy"];
				m_hitFunc = (LuaFunction)m_luaTable["OnHit"];
				m_hitRepeatFunc = (LuaFunction)m_luaTable["OnHitRepeat"];
			}
			m_localCreateFunc = (LuaFunction)m_luaTable["OnLocalCreate"];
			m_localDestroyFunc = (LuaFunction)m_luaTable["OnLocalDestroy"];
			m_localHitFunc = (LuaFunction)m_luaTable["OnLocalHit"];
			m_localHitRepeatFunc = (LuaFunction)m_luaTable["OnLocalHitRepeat"];
		}
		catch (LuaException e) {
			LuaVM.printLuaError(this + "::bindLuaFunctions(" + a_luaTable + ") Instance: " + m_luaFileName, e, false);
		}
	}

	public virtual Vector2 getPosition() {
		return transform.position;
	}

	[RPC]
	/// <summary>
	/// Instantiates the server-side LUA method OnCreate.
	/// Instantiates the client-side LUA method OnLocalCreate.
	/// </summary>
	public virtual void create(float a_creationTime) {

		m_creationTime = a_creationTime;
		PreviousPosition = transform.position;

		enabled = true;

		if (PhotonNetwork.isMasterClient) {
			if (m_createFunc != null) {
				try {
					m_createFunc.Call();
				} catch (System.Exception e) {
					Debug.LogError("Error during server create in " + m_luaFileName, this);
					Debug.LogException(e);
				}
			}

			// The master relays its creation time to the other clients. Their create call is not
			// on the master, so it never relays again. The server OnCreate runs before the relay,
			// and the local OnLocalCreate runs after it.
			photonView.RPC("create", PhotonTargets.Others, a_creationTime);
		}

		if (m_localCreateFunc != null) {
			try {
				m_localCreateFunc.Call();
			} catch (System.Exception e) {
				Debug.LogError("Error during local create in " + m_luaFileName, this);
				Debug.LogException(e);
			}
		}

		if (collider != null) {
			// The new projectile is only checked against shields already in the set. It is added
			// to the set below, so it never checks itself.
			foreach (var proj in projectiles) {
				// Type must be ShieldProjectile: other types of projectiles must not be passable.
				ShieldProjectile shield = proj as ShieldProjectile;
				if (shield != null && shield.collider != null && shield.canProjectilePass(this)) {
					Physics.IgnoreCollision(this.collider, shield.collider);
				}
			}
		}

		// Membership here is what lets later projectiles find shields. OnDestroy removes the
		// projectile again.
		projectiles.Add(this);
	}

	/// <summary>
	/// Updates once every frame.
	/// If the projectile has lived for longer than <see cref="Projectile.m_lifeTime"/> then it will die.
	/// </summary>
	public override void Update() {
		// kill() only sets m_isDead, and the GameObject is destroyed on the next Update. The Lua
		// destroy callbacks run first, and collisions in between are ignored.
		if (m_isDead) {
			Destroy(gameObject);
			return;
		}

		// Lifetime advances on every client, but only the master client kills. Other clients keep
		// updating until the master's kill RPC arrives, so RemainingLifeTime can go negative
		// there.
		if ((m_livedFor += Time.deltaTime) > m_lifeTime && PhotonNetwork.isMasterClient) {
			kill();
		}
		else {
			// This is stored before base.Update moves anything, so hit callbacks receive the
			// position from the start of this frame.
			PreviousPosition = transform.position;

			base.Update();
		}
	}

	/// <summary>
	/// Triggers a collision with an object.
	/// If the object is a player, the player will be damaged.
	/// </summary>
	public virtual void OnCollisionEnter(Collision a_collision) {

		if (m_isDead) {
			return;
		}
		else if (!m_collideWith.Contains(a_collision.collider.tag)) {
			return;
		}

		DamageEntry? damage = null;

		DamageableEntity deObject = a_collision.gameObject.GetComponent<DamageableEntity>();

		// Can't check for < 0, might return the player a second time
		if (deObject != null) {
			if (deObject.getIsDeadOrInactive()) {
				return;
			}

			// Damage is dealt only on the master client. Other clients still run the local hit
			// callback.
			if (PhotonNetwork.isMasterClient && this.shouldHitEntity(deObject)) {
				damage = this.dealDefaultDamage(deObject);
			}
		}

		// A hit on a dead projectile skips both hit callbacks. Any damage to a DamageableEntity on
		// the same object was already dealt above.
		if (a_collision.collider.tag == PROJECTILE_TAG) {
			Projectile proj = a_collision.collider.GetComponent<Projectile>();
			if (proj != null && proj.m_isDead) {
				return;
			}
		}

		if (PhotonNetwork.isMasterClient && m_hitFunc != null) {
			try {
				if (damage.HasValue) {
					// The server hit callback receives the DamageEntry when damage was dealt, or
					// false when no damage was dealt.
					m_hitFunc.Call(a_collision, a_collision.collider.tag, PreviousPosition, damage);
				} else {
					m_hitFunc.Call(a_collision, a_collision.collider.tag, PreviousPosition, false);
				}
			} catch (System.Exception e) {
				Debug.LogError("Error during server hit function in " + m_luaFileName);
				Debug.LogException(e);
			}
		}

		if (m_localHitFunc != null) {
			try {
				m_localHitFunc.Call(a_collision, a_collision.collider.tag, PreviousPosition);
			} catch (System.Exception e) {
				Debug.LogError("Error during local hit function in " + m_luaFileName);
				Debug.LogException(e);
			}
		}
	}

	public virtual void OnTriggerEnter(Collider a_collider) {
		if (!m_collideWith.Contains(a_collider.tag)) {
			return;
		}

		DamageEntry? damage = null;

		if (PhotonNetwork.isMasterClient) {
			// Can't check for < 0, might return the player a second time
			DamageableEntity deObject = a_collider.GetComponent<DamageableEntity>();
			if (deObject != null) {
				if (deObject.getIsDeadOrInactive()) {
					return;
				}
				if (this.shouldHitEntity(deObject)) {
					damage = this.dealDefaultDamage(deObject);
				}
			}

			if (m_hitFunc != null) {
				try {
					if (damage.HasValue) {
						m_hitFunc.Call(a_collider, a_collider.tag, PreviousPosition, damage);
					} else {
						m_hitFunc.Call(a_collider, a_collider.tag, PreviousPosition, false);
					}
				} catch (System.Exception e) {
					Debug.LogError("Error during server OnTriggerEnter in " + m_luaFileName, this);
					Debug.LogException(e, this);
				}
			}
		}

		if (m_localHitFunc != null) {
			try {
				m_localHitFunc.Call(a_collider, a_collider.tag, PreviousPosition);
			} catch (System.Exception e) {
				Debug.LogError("Error during local OnTriggerEnter in " + m_luaFileName, this);
				Debug.LogException(e, this);
			}
		}
	}

	public virtual void OnTriggerStay(Collider a_collider) {
		if (m_collideWith.Contains(a_collider.tag)) {

			DamageEntry? damage = null;
			if (PhotonNetwork.isMasterClient) {

				// Can't check for < 0, might return the player a second time
				DamageableEntity deObject = a_collider.GetComponent<DamageableEntity>();
				if (deObject != null) {
					if (deObject.getIsDeadOrInactive()) {
						return;
					}
					if (this.shouldHitEntity(deObject)) {
						// Damage over time is scaled per frame. For example, 30 dps at a 0.02 s
						// frame deals 0.6 per call.
						damage = this.dealDps(deObject);
					}
				}

				if (m_hitRepeatFunc != null) {
					try {
						if (damage.HasValue) {
							m_hitRepeatFunc.Call(a_collider, a_collider.tag, PreviousPosition, damage);
						} else {
							m_hitRepeatFunc.Call(a_collider, a_collider.tag, PreviousPosition, false);
						}
					} catch (System.Exception e) {
						Debug.LogError("Error during server OnTriggerStay in " + m_luaFileName, this);
						Debug.LogException(e, this);
					}
				}
			}

			if (m_localHitRepeatFunc != null && m_collideWith.Contains(a_collider.tag)) {
				try {
					m_localHitRepeatFunc.Call(a_collider, a_collider.tag, PreviousPosition);
				} catch (System.Exception e) {
					Debug.LogError("Error during local OnTriggerStay in " + m_luaFileName, this);
					Debug.LogException(e, this);
				}
			}
		}
	}

	public virtual bool shouldHitEntity(DamageableEntity a_deObject) {
		// Null instance
		if (a_deObject == null) {
			return false;
		}

		LuaComponent luaComp = a_deObject.GetComponent<LuaComponent>();

		// The object is a part of the owner instance
		if ((luaComp != null && luaComp.OwningPlayer == OwningPlayer) || a_deObject == OwningPlayer) {
			return m_canHurtOwner;
		} else if (a_deObject.getTeam() == Team.NoTeam) {
			return true;
		} else if (a_deObject.getTeam() == OwningPlayer.getTeam()) {
			return m_friendlyFire;
		}

		return true;
	}

	public DamageEntry? dealDefaultDamage(DamageableEntity a_deObject) {
		return this.dealDamage(a_deObject, m_damage);
	}

	public DamageEntry? dealDps(DamageableEntity a_deObject) {
		// For example, m_dps 30 with Time.deltaTime 0.02 gives 0.6.
		return this.dealDamage(a_deObject, m_dps * Time.deltaTime);
	}

	public DamageEntry? dealDamage(DamageableEntity a_deObject, float a_damage) {
		if (!a_deObject.getIsDeadOrInactive()) {
			float realDamage = a_deObject.receiveDamage(a_damage, OwningPlayer, m_sourceName);
			// Zero real damage is not recorded and returns null. An entry is lethal when the
			// target's health is at or below 0 after the hit.
			if (realDamage != 0f) {
				var dmgEntry = new DamageEntry(a_deObject, realDamage, a_deObject.getCurrentHealth() <= 0f);
				this.damageHistory.AddLast(dmgEntry);
				return dmgEntry;
			}
		}
		return null;
	}

	public virtual void setMaterial(string a_material) {
		// A missing renderer is created through createDefaultMesh before the material is set.
		if (renderer == null) {
			createDefaultMesh();
		}
		renderer.material = new Material(Shader.Find(a_material));
	}

	public void setPhysicsMaterial(string a_name) {
		if (collider != null) {
			collider.material = Resources.Load<PhysicMaterial>("PhysicsMaterials/" + a_name);
		}
	}

	public virtual void setShader(string a_shader) {
		if (renderer == null) {
			createDefaultMesh();
		}
		renderer.material.shader = Shader.Find(a_shader);
	}

	public virtual void setTexture(string a_texture) {
		if (renderer == null || renderer.material == null) {
			createDefaultMesh();
		}
		// A material without a shader falls back to "Unlit/Texture" before the texture is applied.
		if (renderer.material.shader == null) {
			renderer.material.shader = Shader.Find("Unlit/Texture");
		}

		renderer.material.mainTexture = ProjectileCreator.getInstance().getProjectileTexture(this, a_texture);
	}

	public string getTextureName() {
		try {
			// Any missing renderer, material or texture gives an empty name.
			return gameObject.renderer.sharedMaterial.mainTexture.name;
		} catch (System.NullReferenceException) {
			return string.Empty;
		}
	}

	public Texture2D getTexture2D() {
		try {
			return (Texture2D)gameObject.renderer.sharedMaterial.mainTexture;
		} catch (System.NullReferenceException) {
			return null;
		}
	}

	public string getMaterialName() {
		try {
			return gameObject.renderer.material.ToString();
		} catch (System.NullReferenceException) {
			return string.Empty;
		}
	}

	public Vector3 CenterOfMass {
		get { return rigidbody != null ? rigidbody.centerOfMass : Vector3.zero; }
		set { rigidbody.centerOfMass = value; }
	}

	public float getGravityMass() {
		Stats stat = GetComponent<Stats>();
		return stat == null ? 0f : stat.getStat("gravityMass");
	}

	[RPC]
	public void setGravityMass(float a_gravityMass) {
		if (PhotonNetwork.isMasterClient && m_pastFirstLoad) {
			photonView.RPC("setGravityMass", PhotonTargets.Others, a_gravityMass);
		}

		Stats stat = GetComponent<Stats>();
		if (stat == null) {
			// Stats is created on demand, so getGravityMass returns 0 until a mass has been set.
			stat = gameObject.AddComponent<Stats>();
		}
		stat.setBaseStat("gravityMass", a_gravityMass);

		// A GravityBody is added only for a nonzero mass. Setting the mass back to 0 leaves an
		// existing GravityBody in place.
		if (a_gravityMass != 0 && GetComponent<GravityBody>() == null) {
			// New gravity bodies get the default terrain limit.
			gameObject.AddComponent<GravityBody>().terrainLimit = DEFAULT_TERRAIN_LIMIT;
		}
	}

	[RPC]
	public virtual void setPosition(Vector2 a_position) {
		// Position, rotation and look-at are relayed whenever the master sets them, regardless of
		// m_pastFirstLoad.
		if (PhotonNetwork.isMasterClient) {
			photonView.RPC("setPosition", PhotonTargets.Others, a_position);
		}

		transform.position = a_position;
	}

	public virtual Vector2 getVelocity() {
		// Kinematic bodies report zero velocity.
		return (rigidbody != null && !rigidbody.isKinematic) ? rigidbody.velocity : Vector3.zero;
	}
	
	[RPC]
	/// <summary>
	/// If the projectile has a rigidbody the velocity will be effected.
	/// </summary>
	public virtual void setVelocity(Vector2 a_velocity, bool sendToOthers) {
		// m_pastFirstLoad gates the relay, so values set before it are applied only locally.
		if (PhotonNetwork.isMasterClient && sendToOthers && m_pastFirstLoad) {
			// Receivers get false so the value is not re-sent. Kinematic bodies or projectiles
			// without a rigidbody ignore the velocity.
			photonView.RPC("setVelocity", PhotonTargets.Others, a_velocity, false);
		}

		if (rigidbody != null && !rigidbody.isKinematic) {
			rigidbody.velocity = a_velocity;
		}
	}

	/// <summary>
	/// Sets the velocity of the projectile in the direction specified by the source and target vectors.
	/// </summary>
	public virtual void setVelocityFromFloat(Vector2 a_source, Vector2 a_target, float a_velocity, bool a_sendToOthers) {
		this.setVelocity(GameMathHelper.getInstance().polarToCartesian(GameMathHelper.getInstance().getDirectionBetween(a_source, a_target), a_velocity), a_sendToOthers);
	}

	[RPC]
	public void setRotation(Quaternion a_rotation) {
		if (PhotonNetwork.isMasterClient) {
			photonView.RPC("setRotation", PhotonTargets.Others, a_rotation);
		}

		transform.rotation = a_rotation;
	}

	/// <summary>
	/// Sets the velocity to zero.
	/// </summary>
	public void stopMoving() {
		setVelocity(Vector2.zero, true);
	}

	public virtual Vector3 getAngularVelocity() {
		return rigidbody != null ? rigidbody.angularVelocity : Vector3.zero;
	}

	[RPC]
	public virtual void setAngularVelocity(Vector3 a_velocity) {
		if (rigidbody != null && !rigidbody.isKinematic) {
			// This is only relayed when the value changes. Kinematic bodies or projectiles without
			// a rigidbody neither relay nor apply it.
			if (PhotonNetwork.isMasterClient && m_pastFirstLoad && rigidbody.angularVelocity != a_velocity) {
				photonView.RPC("setAngularVelocity", PhotonTargets.Others, a_velocity);
			}
			rigidbody.angularVelocity = a_velocity;
		}
	}

	public virtual Vector2 getAngularVelocity2D() {
		return rigidbody != null ? new Vector2(rigidbody.angularVelocity.x, rigidbody.angularVelocity.y) : Vector2.zero;
	}

	public virtual void setAngularVelocity2D(Vector2 a_velocity) {
		// This requires a rigidbody, because its z angular velocity is read and kept as it is.
		setAngularVelocity(new Vector3(a_velocity.x, a_velocity.y, rigidbody.angularVelocity.z));
	}

	public bool getIsKinematic() {
		// A projectile without a rigidbody counts as kinematic.
		return rigidbody == null || rigidbody.isKinematic;
	}

	[RPC]
	public void setIsKinematic(bool a_value) {
		if (rigidbody != null) {
			// This is only relayed when the flag actually changes.
			if (PhotonNetwork.isMasterClient && m_pastFirstLoad && a_value != rigidbody.isKinematic) {
				photonView.RPC("setIsKinematic", PhotonTargets.Others, a_value);
			}
			rigidbody.isKinematic = a_value;
		}
	}

	/// <summary>
	/// If the projectile has a <see cref="GravityPoint"/> then get its gravity strength.
	/// </summary>
	public float getGravityStrength() {
		GravityPoint gravity = GetComponentInChildren<GravityPoint>();
		return gravity == null ? 0 : gravity.strength;
	}

	[RPC]
	public void setGravityStrength(float a_strength) {
		if (PhotonNetwork.isMasterClient && m_pastFirstLoad) {
			photonView.RPC("setGravityStrength", PhotonTargets.Others, a_strength);
		}

		this.GetOrAddComponent<LinearGravityPoint>().strength = a_strength;
	}

	/// <summary>
	/// The name of the weapon which launched this projectile.
	/// </summary>
	public string getSourceWeaponName() {
		return m_sourceName;
	}

	[RPC]
	/// <summary>
	/// Set the name of the weapon which launched this projectile.
	/// </summary>
	public void setSourceWeaponName(string a_name) {
		// This is only relayed when the name changes.
		if (PhotonNetwork.isMasterClient && m_pastFirstLoad && m_sourceName != a_name) {
			photonView.RPC("setSourceWeaponName", PhotonTargets.Others, a_name);
		}

		m_sourceName = a_name;
	}

	/// <summary>
	/// This will become the parent of this projectile, which will move with that object.
	/// </summary>
	[RPC]
	public void setParentFromId(int a_viewId) {
		PhotonView view = PhotonView.Find(a_viewId);
		// An unknown view id is ignored and the parent stays unchanged.
		if (view != null) {
			setParent(view.transform);
		}
	}

	/// <summary>
	/// This will become the parent of this projectile, which will move with that object. This function is faster if the viewid is known.
	/// </summary>
	public void setParent(Transform a_transform) {
		// This is only relayed when the new parent has a PhotonView and differs from the current
		// parent. Receivers resolve it by view id.
		if (PhotonNetwork.isMasterClient && m_pastFirstLoad && a_transform.GetComponent<PhotonView>() != null && transform.parent != a_transform) {
			photonView.RPC("setParentFromId", PhotonTargets.Others, a_transform.GetComponent<PhotonView>().viewID);
		}
		transform.parent = a_transform;
	}

	public void kill(string a_cause, Player a_causeOwner) {
		// Stats are only counted for a cause of "Shield" or the projectile tag. a_causeOwner must
		// be non-null in those cases.
		if (SteamManager.IsInitialized && m_loadedLuaComponent.NightNodeComponent && PhotonNetwork.isMasterClient) {
			if (a_cause == "Shield") {
				if (a_causeOwner.photonView.isMine) {
					SteamManager.Stats.incrementShieldBlocks();
				} else {
					SteamManager.Instance.photonView.RPC("incrementShieldBlocks", a_causeOwner.photonView.owner);
				}
			} else if (a_cause == PROJECTILE_TAG) {
				if (a_causeOwner.photonView.isMine) {
					SteamManager.Stats.incrementDestroyedProjectiles();
				} else {
					SteamManager.Instance.photonView.RPC("incrementDestroyedProjectiles", a_causeOwner.photonView.owner);
				}
			}
		}
		this.kill();
	}

	[RPC]
	/// <summary>
	/// Calls the server-side LUA method OnDestory.
	/// Calls the client-side LUA method OnLocalDestroy.
	/// </summary>
	public virtual void kill() {
		// The flag is set before the callbacks so that collisions during them are ignored.
		m_isDead = true;
		// Achievements and stats are only counted on the master. They are incremented directly
		// when the owner is local, and otherwise sent to the owner's client.
		if (PhotonNetwork.isMasterClient) {

			if (SteamManager.IsInitialized && m_loadedLuaComponent.NightNodeComponent) {
				if (m_luaFileName == "LightningLine") {
					if (this.numberOfPlayersHit() >= 2) {
						if (OwningPlayer.photonView.isMine) {
							SteamManager.Instance.BroadcastMessage("awardVoltBringer");
						} else {
							SteamManager.Instance.photonView.RPC("awardVoltBringer", OwningPlayer.photonView.owner);
						}
					}
				} else if (m_luaFileName == "ChainSawHitBox") {
					if (this.numberOfPlayersHit() >= 2) {
						if (OwningPlayer.photonView.isMine) {
							SteamManager.Stats.awardQuantumPusher();
						} else {
							SteamManager.Instance.photonView.RPC("awardQuantumPusher", OwningPlayer.photonView.owner);
						}
					}
				} else if (m_luaFileName == "Mine") {
					// One increment per lethal damage entry on a player, so a player counted twice
					// in the history is counted twice here.
					for (int i = 0; i < this.numberOfPlayerKills(); i++) {
						if (OwningPlayer.photonView.isMine) {
							SteamManager.Stats.incrementMineKills();
						} else {
							SteamManager.Instance.photonView.RPC("incrementMineKills", OwningPlayer.photonView.owner);
						}
					}
				}
			}
			
			// Other clients run kill() without the master's achievement checks and server
			// OnDestroy, but they do run OnLocalDestroy.
			photonView.RPC("kill", PhotonTargets.Others);

			if (m_destroyFunc != null) {
				try {
					m_destroyFunc.Call();
				} catch (System.Exception e) {
					Debug.LogError("Error during server sided OnDestroy in " + m_luaFileName, this);
					Debug.LogException(e);
				}
			}
		}

		if (m_localDestroyFunc != null) {
			try {
				m_localDestroyFunc.Call();
			} catch (System.Exception e) {
				Debug.LogError("Error during local OnDestroy in " + m_luaFileName, this);
				Debug.LogException(e);
			}
		}
	}

	/// <returns>The <see cref="Projectile.m_lifeTime"/>.</returns>
	public float getLifetime() {
		return m_lifeTime;
	}

	[RPC]
	public void setLifetime(float a_lifetime) {
		if (PhotonNetwork.isMasterClient && m_pastFirstLoad) {
			photonView.RPC("setLifetime", PhotonTargets.Others, a_lifetime);
		}

		m_lifeTime = a_lifetime;
	}

	public float RemainingLifeTime {
		get {
			// This is negative once the lifetime has passed but the projectile has not yet been
			// killed.
			return m_lifeTime - m_livedFor;
		}
		set {
			// This keeps m_livedFor within 0..m_lifeTime. With m_lifeTime 5, setting 2 gives
			// m_livedFor 3, setting 7 gives 0, and setting -1 gives 5.
			m_livedFor = Mathf.Clamp(m_lifeTime - value, 0, m_lifeTime);
		}
	}

	/// <returns>The <see cref="Projectile.m_damage"/>.</returns>
	public float getDamage() {
		return m_damage;
	}

	[RPC]
	public void setDamage(int a_damage) {
		if (PhotonNetwork.isMasterClient && m_pastFirstLoad) {
			photonView.RPC("setDamage", PhotonTargets.Others, a_damage);
		}

		m_damage = a_damage;
	}

	/// <returns>The <see cref="Projectile.m_dps"/>.</returns>
	public float getDps() {
		return m_dps;
	}

	[RPC]
	public void setDps(float a_dps) {
		if (PhotonNetwork.isMasterClient && m_pastFirstLoad) {
			photonView.RPC("setDps", PhotonTargets.Others, a_dps);
		}

		m_dps = a_dps;
	}

	/// <returns>The <see cref="Projectile.m_friendlyFire"/>.</returns>
	public bool getFriendlyFire() {
		return m_friendlyFire;
	}

	[RPC]
	public void setFriendlyFire(bool a_status) {
		if (PhotonNetwork.isMasterClient && m_pastFirstLoad) {
			photonView.RPC("setFriendlyFire", PhotonTargets.Others, a_status);
		}

		m_friendlyFire = a_status;
	}

	/// <returns>The <see cref="Projectile.m_canHurtOwner"/>.</returns>
	public bool getCanHurtOwner() {
		return m_canHurtOwner;
	}

	[RPC]
	public void setCanHurtOwner(bool a_value) {
		if (PhotonNetwork.isMasterClient && m_pastFirstLoad) {
			photonView.RPC("setCanHurtOwner", PhotonTargets.Others, a_value);
		}
		m_canHurtOwner = a_value;
	}

	/// <returns>The <see cref="Projectile.m_canBeKilled"/>.</returns>
	public bool getCanBeKilled() {
		return m_canBeKilled;
	}

	[RPC]
	public void setCanBeKilled(bool a_value) {
		if (PhotonNetwork.isMasterClient && m_pastFirstLoad) {
			photonView.RPC("setCanBeKilled", PhotonTargets.Others, a_value);
		}

		m_canBeKilled = a_value;
	}

	/// <returns>The <see cref="Projectile.m_hasCollider"/>.</returns>
	public virtual bool getHasCollider() {
		return m_hasCollider;
	}

	[RPC]
	public void setHasCollider(bool a_value) {
		if (PhotonNetwork.isMasterClient && m_pastFirstLoad) {
			photonView.RPC("setHasCollider", PhotonTargets.Others, a_value);
		}

		// Turning this off destroys an existing collider. Turning it on does not create one.
		if (!a_value && collider) {
			Destroy(collider);
		}

		m_hasCollider = a_value;
	}

	public float getKnockback() {
		return m_knockback;
	}

	[RPC]
	public void setKnockback(float a_value) {
		// This is only relayed when the value changes.
		if (PhotonNetwork.isMasterClient && m_pastFirstLoad && m_knockback != a_value) {
			photonView.RPC("setKnockback", PhotonTargets.Others, a_value);
		}

		m_knockback = a_value;
	}

	/// <returns>The <see cref="Projectile.m_livedFor"/>.</returns>
	public float getLivedFor() {
		return m_livedFor;
	}

	[RPC]
	public void setLivedFor(float a_value) {
		if (PhotonNetwork.isMasterClient && m_pastFirstLoad) {
			photonView.RPC("setLivedFor", PhotonTargets.Others, a_value);
		}

		m_livedFor = a_value;
	}

	public float getCreationTime() {
		return m_creationTime;
	}

	/// <summary>
	/// Adding collision between the current object and objects with tag <see cref="a_type"/>.
	/// </summary>
	public void addCollideWith(string a_type) {
		// Duplicates are allowed. rmCollideWith removes one occurrence, so each add needs its own
		// remove.
		m_collideWith.Add(a_type);
	}

	/// <summary>
	/// Removing collision between the current object and objects with tag <see cref="a_type"/>.
	/// </summary>
	public void rmCollideWith(string a_type) {
		m_collideWith.Remove(a_type);
	}
	
	/// <summary>
	/// Converts <see cref="m_collideWith"/> to an array.
	/// </summary>
	public string[] getCollideWith() {
		// This returns a copy, so changing the array does not change m_collideWith.
		string[] names = new string[m_collideWith.Count];
		for (int i = 0; i < m_collideWith.Count; i++) {
			names[i] = m_collideWith[i];
		}
		return names;
	}

	/// <summary>
	///		Determines whether the projectile is set to check for collision with an object
	///		that has the tag <see cref="a_type"/>.
	/// </summary>
	/// <returns>
	///		<c>true</c> if the projectile is set to check the objects with tag <see cref="a_type"/>.
	/// </returns>
	public bool collidesWith(string a_type) {
		return m_collideWith.Contains(a_type);
	}

	/// <summary>
	/// Sets the <paramref name="a_size"/> of a new <see cref="BoxCollider"/>.
	/// </summary>
	public virtual BoxCollider createBoxCollider(Vector3 a_size) {
		BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
		boxCollider.size = a_size;

		// Colliders made here are triggers, so hits arrive through OnTriggerEnter and
		// OnTriggerStay rather than OnCollisionEnter.
		boxCollider.isTrigger = true;
		return boxCollider;
	}

	/// <summary>
	/// Sets the <paramref name="a_radius"/> of a new <see cref="SphereCollider"/>.
	/// </summary>
	public virtual SphereCollider createSphereCollider(float a_radius) {
		SphereCollider sphereCollider = gameObject.AddComponent<SphereCollider>();
		sphereCollider.radius = a_radius;
		
		sphereCollider.isTrigger = true;
		return sphereCollider;
	}

	/// <summary>
	/// Sets the <paramref name="a_height"/> and <paramref name="a_radius"/> of a new <see cref="CapsuleCollider"/>.
	/// </summary>
	public virtual CapsuleCollider createCapsuleCollider(float a_radius, float a_height) {
		CapsuleCollider capsuleCollider = gameObject.AddComponent<CapsuleCollider>();
		capsuleCollider.radius = a_radius;
		capsuleCollider.height = a_height;

		capsuleCollider.isTrigger = true;
		return capsuleCollider;
	}
	
	/// <summary>
	/// Sets the <paramref name="mesh"/> of a new <see cref="MeshCollider"/>.
	/// </summary>
	public virtual MeshCollider createMeshCollider(Mesh mesh) {
		// A null mesh is rejected before any collider component is added.
		if (mesh == null) {
			throw new System.ArgumentNullException();
		}
		MeshCollider meshCollider = gameObject.AddComponent<MeshCollider>();
		meshCollider.sharedMesh = mesh;

		meshCollider.isTrigger = true;
		return meshCollider;
	}
	
	/// <summary>
	/// This passes the already loaded mesh to <see cref="createMeshCollider(Mesh)"/>.
	/// </summary>
	public MeshCollider createMeshColliderFromName(string name) {
		// The mesh must already be preloaded. A null result throws in createMeshCollider.
		return createMeshCollider(m_loadedLuaComponent.getPreloadedMesh(name));
	}

	public override Projectile instantiateProjectileWithNameAndRotation(string a_name, Vector2 a_position, Vector2 velocity) {
		Projectile p = base.instantiateProjectileWithNameAndRotation(a_name, a_position, velocity);
		if (p != null) {
			// Child projectiles inherit the source weapon name so their damage is credited to the
			// same weapon.
			p.setSourceWeaponName(m_sourceName);
		}
		return p;
	}

	/// <summary>
	/// Overwrites the method from LuaComponent to inherit all possible damage settings.
	/// </summary>
	public Explosion createExplosion(Vector3 a_position, float a_damage, float a_radius, float a_knockback) {
		Explosion explosion = this.createExplosionWithSource(a_position, a_damage, a_radius, a_knockback, m_sourceName);
		// Explosions take the projectile's friendly fire and owner-hurt settings.
		explosion.friendlyFire = m_friendlyFire;
		explosion.canHurtOwner = m_canHurtOwner;
		return explosion;
	}

	/// <summary>
	/// Overwrites the method from LuaComponent to inherit all possible damage settings.
	/// </summary>
	public Explosion createExplosionAtThis(float a_damage, float a_radius, float a_knockback) {
		Explosion explosion = this.createExplosionWithSource(transform.position, a_damage, a_radius, a_knockback, m_sourceName);
		explosion.friendlyFire = m_friendlyFire;
		explosion.canHurtOwner = m_canHurtOwner;
		return explosion;
	}

	[RPC]
	public GameObject instantiateProjectilePrefab(string a_prefabName, bool a_network = false) {
		if (PhotonNetwork.isMasterClient && a_network) {
			// Receivers get false so they spawn the prefab locally without relaying it. Each
			// client parents its own instance to this projectile.
			photonView.RPC("instantiateProjectilePrefab", PhotonTargets.Others, a_prefabName, false);
		}

		GameObject g = (GameObject)Instantiate(m_loadedLuaComponent.getPreloadedProjectile(a_prefabName), transform.position, transform.rotation);

		if (g != null) {
			g.transform.parent = transform;
		}
		
		return g;
	}

	[RPC]
	public void setLookAt(Vector3 a_target, Vector3 a_worldUp) {
		if (PhotonNetwork.isMasterClient) {
			photonView.RPC("setLookAt", PhotonTargets.Others, a_target, a_worldUp);
		}
		transform.LookAt(a_target, a_worldUp);
	}

	public bool hasDealtDamageTo(DamageableEntity dmgEntity) {
		return dmgEntity != null && damageHistory.Any(x => x.target == dmgEntity);
	}

	public float amountOfDamageDealtTo(DamageableEntity dmgEntity) {
		return dmgEntity == null ? 0f : damageHistory.Sum(x => x.target == dmgEntity ? x.damage : 0f);
	}

	public float amountOfDamageDealt() {
		return damageHistory.Sum(x => x.damage);
	}

	public float amountOfDamageDealtToPlayers() {
		return damageHistory.Where(x => x.target is Player).Sum(x => x.damage);
	}

	public int numberOfKills() {
		return damageHistory.Count(x => x.lethal);
	}

	public int numberOfPlayerKills() {
		return damageHistory.Count(x => x.lethal && x.target is Player);
	}

	public bool hasKilled(DamageableEntity dmgEntity) {
		return dmgEntity != null && damageHistory.Any(x => x.lethal && x.target == dmgEntity);
	}

	public int numberOfEntitiesHit() {
		// OnTriggerStay adds one entry per frame, so this groups entries by target to count each
		// target once.
		return damageHistory.GroupBy(x => x.target).Count();
	}

	public int numberOfPlayersHit() {
		return damageHistory.GroupBy(x => x.target).Count(x => x.Key is Player);
	}

	protected override LuaTable getNewTable(LoadedLuaComponent loaded) {
		return ((LoadedProjectile)loaded).getNewInstance(this);
	}
}

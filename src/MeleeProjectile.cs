/*
 * Keeps a melee hitbox attached to its owning player and recomputes its local position every
 * frame. The position is either one unit from the player toward the mouse, or the stored offset
 * negated when the player faces right. On the master, the setters for visuals and position forward
 * each value to other clients, and the three behaviour flags do so only once m_pastFirstLoad is
 * set. Damage is dealt only on the master; with m_onlyDealDamageOnce set, an entity can be hit
 * again only while the damage already dealt to it is below m_damage. The Lua m_hitFunc runs on the
 * master, and m_localHitFunc runs on each client.
 */
using UnityEngine;
using System;

public class MeleeProjectile : Projectile {
	private Vector2 m_localPos;
	private bool m_rotateWithPlayer;
	private bool m_followMouse;
	private bool m_onlyDealDamageOnce;


	[RPC] public override void create(float a_creationTime) {
		// The position is placed before base.create, and in the non-mouse mode
		// getRotationAndPosition also parents the object to the owner.
		transform.localPosition = getRotationAndPosition();
		base.create(a_creationTime);
		// It is made kinematic so that only the per-frame position update moves it, not physics
		// forces.
		rigidbody.isKinematic = true;
	}
	
	public override void Update() {
		base.Update();
		setLocalPosition(getRotationAndPosition());
	}


	public override void createDefaultMesh() {
		if(gameObject.GetComponent<MeshRenderer>() == null) {
			gameObject.AddComponent<MeshRenderer>();
			// The renderer now exists, so setMaterial will not call back into this method; on the
			// master it also forwards the material to others.
			setMaterial("Unlit/Texture");
		}

		MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
		if(meshFilter == null)
			meshFilter = gameObject.AddComponent<MeshFilter>();

		Mesh mesh = new Mesh();
		// This is a 2×2 quad centred on the origin. Its u coordinate runs from 1 on the left to 0
		// on the right, so textures appear mirrored horizontally.
		mesh.vertices = new Vector3[] {new Vector3(-1,-1,0), new Vector3(-1,1,0),
			new Vector3(1,1,0), new Vector3(1,-1,0)};
		mesh.triangles = new int[] {0, 3, 2, 2, 1, 0};
		mesh.uv = new Vector2[] {
			new Vector2(1, 0),
			new Vector2(1, 1),
			new Vector2(0, 1),
			new Vector2(0, 0)
		};
		meshFilter.mesh = mesh;

		if(m_hasCollider)
			createBoxCollider(meshFilter.mesh.bounds.size);
	}

	[RPC] public override void setMaterial(string a_material) {
		if(PhotonNetwork.isMasterClient) {
			photonView.RPC("setMaterial", PhotonTargets.Others, a_material);
		}
		if(renderer == null)
			createDefaultMesh();
		// The argument is used as a shader name, and a new material is built from that shader.
		renderer.material = new Material(Shader.Find(a_material));
	}

	[RPC] public override void setShader(string a_shader) {
		if(PhotonNetwork.isMasterClient) {
			photonView.RPC("setShader", PhotonTargets.Others, a_shader);
		}
		if(renderer == null)
			createDefaultMesh();
		renderer.material.shader = Shader.Find(a_shader);
	}

	[RPC] public override void setTexture(string a_texture) {
		if(PhotonNetwork.isMasterClient) {
			photonView.RPC("setTexture", PhotonTargets.Others, a_texture);
		}
		if(renderer == null || renderer.material == null)
			createDefaultMesh();
		if(renderer.material.shader == null)
			renderer.material.shader = Shader.Find("Unlit/Texture");
		renderer.material.mainTexture = ProjectileCreator.getInstance().getProjectileTexture(this, a_texture);
	}


	public override void createCollider() {
		createSphereCollider(1f);
	}


	/// <summary>
	/// This is the local position, which is relative to the player once the object is parented.
	/// </summary>
	public override Vector2 getPosition() {
		return transform.localPosition;
	}
	
	[RPC] public override void setPosition(Vector2 a_position) {
		if(PhotonNetwork.isMasterClient) {
			photonView.RPC("setPosition", PhotonTargets.Others, a_position);
		}
		m_localPos = a_position;
		
		// The offset is always stored for getRotationAndPosition, but the transform is only moved
		// while an owner exists.
		if(OwningPlayer != null) {
			transform.localPosition = m_localPos;
		}
	}
	
	public bool getRotateWithPlayer() {
		return m_rotateWithPlayer;
	}
	
	[RPC] public void setRotateWithPlayer(bool a_value) {
		if(PhotonNetwork.isMasterClient && m_pastFirstLoad) {
			photonView.RPC("setRotateWithPlayer", PhotonTargets.Others, a_value);
		}
		m_rotateWithPlayer = a_value;
	}


	public bool getFollowMouse() {
		return m_followMouse;
	}

	[RPC] public void setFollowMouse(bool a_value) {
		if(PhotonNetwork.isMasterClient && m_pastFirstLoad) {
			photonView.RPC("setFollowMouse", PhotonTargets.Others, a_value);
		}
		m_followMouse = a_value;
	}
	

	public bool getOnlyDealDamageOnce() {
		return m_onlyDealDamageOnce;
	}
	
	[RPC] public void setOnlyDealDamageOnce(bool a_value) {
		if(PhotonNetwork.isMasterClient && m_pastFirstLoad) {
			photonView.RPC("setOnlyDealDamageOnce", PhotonTargets.Others, a_value);
		}
		m_onlyDealDamageOnce = a_value;
	}


	/// <summary>
	/// In mouse mode the result is the player's position plus a unit vector at the angle between
	/// the mouse and the player. Otherwise the object is reparented to the owner on every call and
	/// the offset is returned, negated on both axes when the player faces right: for example,
	/// (1,0.5) becomes (-1,-0.5).
	/// </summary>
	public Vector2 getRotationAndPosition() {
		if(m_followMouse) {
			float theta = GameMathHelper.getInstance().getDirectionBetween(
				OwningPlayer.getInputs().getMousePosition(), OwningPlayer.transform.position);

			return (Vector2)OwningPlayer.transform.position +
				GameMathHelper.getInstance().polarToCartesian(theta, 1f);
		}
		else {
			transform.parent = OwningPlayer.transform;
			if(OwningPlayer.isFacingRight()) {
				return -m_localPos;
			}
			return m_localPos;
		}

	}

	public override void OnCollisionEnter(Collision a_collision) {
		if(m_isDead == false &&
			m_collideWith.Contains(a_collision.collider.tag)) {
			
			DamageableEntity damageableHit = a_collision.gameObject.GetComponent<DamageableEntity>();
			if(damageableHit != null) {
				// A dead or inactive target makes the method return early, so neither Lua handler
				// runs for it.
				if(damageableHit.getIsDeadOrInactive())
					return;
				if(PhotonNetwork.isMasterClient && shouldHitEntity(damageableHit)) {
					// Example: with m_damage 10, an entity that has already received 10 from this
					// projectile is skipped, while one that has received 5 is hit again.
					if(!m_onlyDealDamageOnce || amountOfDamageDealtTo(damageableHit) < m_damage)
						dealDefaultDamage(damageableHit);
				}
			}
			if(a_collision.collider.tag == PROJECTILE_TAG) {
				Projectile other = a_collision.collider.GetComponent<Projectile>();
				// Touching a dead projectile skips both hit handlers.
				if(other != null && other.getIsDead())
					return;
			}

			if(PhotonNetwork.isMasterClient && m_hitFunc != null) {
				try {
					m_hitFunc.Call(a_collision, a_collision.collider.tag, PreviousPosition);
				}
				catch(Exception e) {
					Debug.LogError("Error during server hit function in " + m_luaFileName);
					Debug.LogException(e);
				}
			}
			if(m_localHitFunc != null) {
				try {
					m_localHitFunc.Call(a_collision, a_collision.collider.tag, PreviousPosition);
				}
				catch(Exception e) {
					Debug.LogError("Error during local hit function in " + m_luaFileName);
					Debug.LogException(e);
				}
			}
		}
	}

	/// <summary>
	/// Unlike OnCollisionEnter, this has no check that the projectile or the target is dead, and it
	/// skips the damage lookup entirely when m_damage is 0.
	/// </summary>
	public override void OnTriggerEnter(Collider a_collider) {
		if(m_collideWith.Contains(a_collider.tag)) {
			if(PhotonNetwork.isMasterClient) {
				if(m_damage != 0) {
					DamageableEntity damageableHit = a_collider.GetComponent<DamageableEntity>();
					if(damageableHit != null && shouldHitEntity(damageableHit)) {
						if(!m_onlyDealDamageOnce || amountOfDamageDealtTo(damageableHit) < m_damage)
							dealDefaultDamage(damageableHit);
					}
				}

				if(m_hitFunc != null) {
					try {
						m_hitFunc.Call(a_collider, a_collider.tag, PreviousPosition);
					}
					catch(Exception e) {
						Debug.LogError("Error during server OnTriggerEnter in " + m_luaFileName, this);
						Debug.LogException(e, this);
					}
				}
			}
			if(m_localHitFunc != null) {
				try {
					m_localHitFunc.Call(a_collider, a_collider.tag, PreviousPosition);
				}
				catch(Exception e) {
					Debug.LogError("Error during local OnTriggerEnter in " + m_luaFileName, this);
					Debug.LogException(e, this);
				}
			}
		}
	}
	
	private void setLocalPosition(Vector3 a_position) {
		transform.localPosition = a_position;
	}
}

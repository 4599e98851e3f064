/*
 * Acts as a shield projectile: on creation the master client runs the shared Lua create hook and
 * forwards the create RPC to other clients, and every client runs the local create hook. It then
 * tells physics to ignore collisions between its collider and each listed BulletProjectile allowed
 * to pass, and registers itself in the shared projectile list. Whether a projectile passes comes
 * from an optional Lua canProjectilePass function, with a team and tag rule as fallback.
 */
using UnityEngine;
using LuaInterface;
using System;

public class ShieldProjectile : Projectile {

	public const float BOUNDING_BORDER_LENGTH = 1f;

	public bool StopsFriendlyProjectiles {
		get;
		set;
	}

	protected LuaFunction m_canProjectilePassFunc;

	public static readonly int shieldLayer = LayerMask.NameToLayer ( "Shield" );
	public const string TAG = "Shield";

	public override void Awake () {
		gameObject.layer = shieldLayer;
		gameObject.tag = TAG;
	}

	public override void bindLuaFunctions ( LuaTable a_luaTable ) {
		base.bindLuaFunctions ( a_luaTable );

		// Null when the Lua table has no function under this key; canProjectilePass then uses only
		// the fallback rule.
		m_canProjectilePassFunc = m_luaTable ["canProjectilePass"] as LuaFunction;
	}

	[RPC]
	public override void create ( float a_creationTime ) {
		PreviousPosition = transform.position;
		enabled = true;

		if ( PhotonNetwork.isMasterClient ) {
			if ( m_createFunc != null ) {
				try {
					m_createFunc.Call ();
				} catch ( Exception ex ) {
					Debug.Log ( "Error during create in " + m_luaFileName);
					Debug.LogException ( ex );
				}
			}
			// Receiving clients are not master, so they skip the shared hook and do not
			// re-broadcast, but still run the local hook below.
			photonView.RPC ( "create", PhotonTargets.Others, a_creationTime );
		}

		if ( m_localCreateFunc != null ) {
			try {
				m_localCreateFunc.Call ();
			} catch ( Exception ex ) {
				Debug.Log ( "Error during create in " + m_luaFileName);
				Debug.LogException ( ex );
			}
		}

		if ( collider != null ) {
			// Covers only projectiles already registered when this shield is created.
			foreach ( var projectile in Projectile.projectiles ) {
				if ( projectile is BulletProjectile ) {
					if ( projectile.collider != null ) {
						if ( canProjectilePass ( projectile ) ) {
							Physics.IgnoreCollision ( collider, projectile.collider );
						}
					}
				}
			}
		}

		// Added after the loop, so the shield is never checked against itself.
		Projectile.projectiles.Add ( this );
	}

	public bool canProjectilePass ( Projectile projectile ) {
		if ( m_canProjectilePassFunc != null ) {
			try {
				object[] returns = m_canProjectilePassFunc.Call ( projectile );
				// A bool is used as-is and any other non-null value means true; nil, no return
				// value or an exception falls through to the default rule.
				if ( returns.Length > 0 ) {
					if ( returns [ 0 ] is bool ) { // Lua doesn't necessarily know when we're sending a boolean
						return ( bool ) returns [ 0 ];
					}
					else if ( returns [ 0 ] != null ) { //If we're not trying to return a boolean, it wants to return true
						return true;
					}
				}
			}
			catch ( Exception ex ) {
				Debug.LogError ( "Error during canProjectilePass in " + m_luaFileName, this );
				Debug.LogException ( ex, this );
			}
		}

		// For example, with StopsFriendlyProjectiles false, a same-team projectile passes whatever
		// its tags.
		return ( !StopsFriendlyProjectiles && sharesTeamWith ( projectile ) ) || !projectile.collidesWith ( tag );
	}

	public override void createDefaultMesh () {
		//Creating MeshRenderer if necessary
		if ( gameObject.GetComponent<MeshRenderer> () == null ) {
			// The material is set only on a newly added renderer, so an existing renderer keeps
			// its own.
			gameObject.AddComponent<MeshRenderer> ();
			setMaterial ( "Unlit/Texture" );
		}

		MeshFilter mesh = gameObject.GetComponent<MeshFilter> ();
		if ( mesh == null ) {
			mesh = gameObject.AddComponent<MeshFilter> ();
		}
	}

	public override void createCollider () {
		// Adding only when no collider exists keeps repeated calls from stacking spheres.
		if ( collider == null ) {
			gameObject.AddComponent<SphereCollider> ();
		}
	}

	public override BoxCollider createBoxCollider ( Vector3 a_size ) {
		BoxCollider boxCollider = gameObject.AddComponent<BoxCollider> ();
		boxCollider.size = a_size;
		return boxCollider;
	}

	public override SphereCollider createSphereCollider ( float a_radius ) {
		SphereCollider sphereCollider = gameObject.AddComponent<SphereCollider> ();		
		sphereCollider.radius = a_radius;
		return sphereCollider;
	}

	public override CapsuleCollider createCapsuleCollider ( float a_radius, float a_height ) {

		CapsuleCollider capsuleCollider = gameObject.AddComponent<CapsuleCollider> ();
		capsuleCollider.radius = a_radius;
		capsuleCollider.height = a_height;
		return capsuleCollider;
	}

	public override MeshCollider createMeshCollider ( Mesh mesh ) {
		if ( mesh == null ) {
			// Checked before AddComponent, so a null mesh leaves no empty MeshCollider behind.
			throw new ArgumentNullException ();
		}

		MeshCollider meshCollider = gameObject.AddComponent<MeshCollider> ();
		meshCollider.sharedMesh = mesh;
		return meshCollider;
	}
}

/*
 * Models an instant beam drawn as a two-point line from a start point to a target point. On the
 * master client, create casts a ray along that segment and sorts the hits nearest first. It
 * damages and knocks back each eligible entity, then asks the Lua OnRaycastHit handler whether the
 * beam goes on; any answer other than "pass" cuts the beam at that hit through setTarget. The
 * position and target setters keep m_startPoint, m_endPoint and the line's two vertices matching,
 * and forward each change to other clients when run on the master. setTransformForCollider then
 * centres and rotates the object on the segment so a trigger box can cover it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LuaInterface;

public class LineProjectile : Projectile {
	/// <summary>
	/// Only create's raycast uses this mask; castRayBetween casts against every layer.
	/// </summary>
	public static int layerMask = LayerMask.GetMask(new string[]{"Environment", "Shield", "Player", "Projectile", "Building"});
	protected LineRendererWrapper m_lineRW;
	protected LuaFunction m_raycastHitFunc;
	protected Vector2 m_startPoint;
	protected Vector2 m_endPoint;
	protected Ray m_firedRay;
	protected RaycastHit[] m_raycastHits;
	protected float m_lineWidth = 1f;
	protected float m_lineLength;


	public override void Awake() {
		tag = PROJECTILE_TAG;
		m_collideWith = new List<string>();
		// The spawn position becomes the beam's origin, and the line is grown to two vertices
		// first so that index 0 and index 1 both exist.
		m_startPoint = transform.position;

		if(m_lineRW != null) {
			if(m_lineRW.GetVertexCount() < 2)
				m_lineRW.SetVertexCount(2);
			m_lineRW.SetPosition(0, m_startPoint);
		}
	}


	public override void bindLuaFunctions(LuaTable a_this) {
		base.bindLuaFunctions(a_this);

		// If the script defines no OnRaycastHit, this is null, and callHitFunc then treats every
		// hit as blocking.
		m_raycastHitFunc = (LuaFunction)a_this["OnRaycastHit"];
	}


	[RPC] public override void create(float a_creationTime) {
		if(PhotonNetwork.isMasterClient) {
			m_firedRay = new Ray(m_startPoint, getTarget() - m_startPoint);

			// The cast length is the start-to-target distance, so anything beyond the current
			// target is ignored.
			m_raycastHits = Physics.RaycastAll(m_firedRay, (getTarget() - m_startPoint).magnitude, layerMask);
			// RaycastAll gives no set order; sorting nearest first is what lets the loop stop at
			// the first blocking hit.
			Array.Sort(m_raycastHits, compareRayCastHitsByDistance);

			for(int i = 0; i < m_raycastHits.Length; i++) {
				DamageableEntity entity = m_raycastHits[i].collider.GetComponent<DamageableEntity>();
				// Damage is applied before the Lua handler is asked, so the hit that stops the
				// beam is still damaged.
				if(entity != null && shouldHitEntity(entity)) {
					dealDamage(entity, m_damage);
					if(m_knockback != 0f && entity is Player)
						((Player)entity).applyForce(m_firedRay.direction * m_knockback);
				}
				try {
					if(!callHitFunc(m_raycastHits[i].point, m_raycastHits[i].collider)) {
						// The beam is cut at the blocking point, and setTarget also sends the new
						// end to other clients.
						setTarget(m_raycastHits[i].point);
						break;
					}
				}
				catch(Exception e) {
					// Lua errors are already caught in callHitFunc, so this catch sees other
					// exceptions; the loop carries on past that hit.
					Debug.LogError("Error during raycast hit in " + m_luaFileName, this);
					Debug.LogException(e, this);
				}
			}

			// The collider uses the target after any cut, so it covers only the part of the beam
			// that was drawn.
			if(m_hasCollider)
				setTransformForCollider();
		}

		base.create(a_creationTime);
	}


	/// <summary>
	/// The ray's direction is used with a length measured from a_source to a_target, and the hits
	/// are sorted nearest first like in create.
	/// </summary>
	public RaycastHit[] castRayBetween(Ray a_ray, Vector3 a_source, Vector3 a_target) {
		RaycastHit[] hits = Physics.RaycastAll(a_ray, (a_target - a_source).magnitude);
		Array.Sort(hits, compareRayCastHitsByDistance);
		return hits;
	}

	public Ray getFiredRay() {
		return m_firedRay;
	}

	public RaycastHit[] getRaycastHits() {
		return m_raycastHits;
	}


	public override void createDefaultMesh() {
		if(m_lineRW == null) {
			m_lineRW = new LineRendererWrapper(gameObject);
			m_lineRW.useWorldSpace = true;
			m_lineRW.material = new Material(Shader.Find("Unlit/Texture"));
			// The current start and end are used here; moving the end later goes through
			// setTarget, which updates vertex 1.
			m_lineRW.SetPositions(new Vector3[]{m_startPoint, m_endPoint});
			m_lineRW.setWidth(m_lineWidth);
		}
	}


	public override void setMaterial(string a_material) {
		if(renderer == null)
			createDefaultMesh();
		renderer.material = (Material)Resources.Load(a_material);
	}

	public override void setShader(string a_shader) {
		createDefaultMesh();
		if(renderer.material == null)
			setMaterial("Default-Diffuse");
		renderer.material.shader = Shader.Find(a_shader);
	}

	public override void setTexture(string a_texture) {
		if(renderer == null || renderer.material == null)
			createDefaultMesh();
		if(renderer.material.shader == null)
			renderer.material.shader = Shader.Find("Unlit/Texture");
		renderer.material.mainTexture = ProjectileCreator.getInstance().getProjectileTexture(this, a_texture);
	}


	/// <summary>
	/// The start point is returned, not transform.position, because setTransformForCollider moves
	/// the transform to the midpoint.
	/// </summary>
	public override Vector2 getPosition() {
		return m_startPoint;
	}

	[RPC] public override void setPosition(Vector2 a_position) {
		if(PhotonNetwork.isMasterClient) {
			photonView.RPC("setPosition", PhotonTargets.Others, a_position);
		}

		if(m_lineRW != null) {
			if(m_lineRW.GetVertexCount() < 2)
				m_lineRW.SetVertexCount(2);
			m_lineRW.SetPosition(0, a_position);
		}
		m_startPoint = a_position;
	}

	public Vector2 getTarget() {
		return m_endPoint;
	}

	[RPC] public virtual void setTarget(Vector2 a_target) {
		if(PhotonNetwork.isMasterClient) {
			photonView.RPC("setTarget", PhotonTargets.Others, a_target);
		}

		if(m_lineRW != null) {
			if(m_lineRW.GetVertexCount() < 2)
				m_lineRW.SetVertexCount(2);
			m_lineRW.SetPosition(1, a_target);
		}
		m_endPoint = a_target;
	}

	public Vector2 getTarget2D() {
		return new Vector2(getTarget().x, getTarget().y);
	}

	public void setTarget2D(Vector2 a_target) {
		setTarget(a_target);
	}

	/// <summary>
	/// The absolute end point is returned, while setVelocity treats its argument as an offset: with
	/// start (2,3), setVelocity((4,0)) sets the target to (6,3), and this then returns (6,3).
	/// </summary>
	public override Vector2 getVelocity() {
		return getTarget();
	}

	[RPC] public override void setVelocity(Vector2 a_velocity, bool sendToOthers) {
		if(sendToOthers && m_pastFirstLoad)
			photonView.RPC("setVelocity", PhotonTargets.Others, a_velocity, false);

		setTarget(m_startPoint + a_velocity);
	}

	public float RayWidth {
		get {
			return m_lineWidth;
		}
		set {
			m_lineWidth = value;
			if(m_lineRW != null) {
				m_lineRW.setWidth(m_lineWidth);
			}
		}
	}


	public override void createCollider() {
		if(GetComponent<Collider>() != null)
			return;

		BoxCollider collider = gameObject.AddComponent<BoxCollider>();

		if(m_lineRW == null) {
			Debug.LogError("LineProjectile.createCollider(), has no m_lineRW");
		}
		else {
			// The midpoint of the two line vertices is turned into local space; since the
			// transform is rotated along the beam, local x runs along the line, so x gets the
			// beam's length and y gets the line's width.
			collider.center = transform.InverseTransformPoint((m_lineRW.GetPosition(1) + m_lineRW.GetPosition(0))/2);
			collider.size = new Vector3(m_lineLength, m_lineRW.GetStartWidth(), 0);
		}
		collider.isTrigger = true;
	}

	/// <summary>
	/// Example: start (0,0) and end (3,4) give m_lineLength 5 and position (1.5,2), and the angle
	/// from getDirectionBetween goes from radians to degrees about z. If a collider already exists,
	/// createCollider returns at once and its size stays as it was.
	/// </summary>
	[RPC] public virtual void setTransformForCollider() {
		if(PhotonNetwork.isMasterClient) {
			photonView.RPC("setTransformForCollider", PhotonTargets.Others, new object[0]);
		}


		Vector2 endPoint = getTarget();
		float t1 = Mathf.Pow(m_startPoint.x - endPoint.x, 2);
		float t2 = Mathf.Pow(m_startPoint.y - endPoint.y, 2);
		m_lineLength = Mathf.Sqrt(t1 + t2);
		transform.position = (m_startPoint + endPoint)/2;
		transform.eulerAngles = new Vector3(0, 0, 
			Mathf.Rad2Deg * GameMathHelper.getInstance().getDirectionBetween(m_startPoint, endPoint));
		
		createCollider();
	}

	// -1 is X, 1 is Y
	protected static int compareRayCastHitsByDistance(RaycastHit x, RaycastHit y) {
		// Mathf.Sign(0) is 1, so two equal distances compare as "greater" instead of equal.
		return (int)Mathf.Sign(x.distance - y.distance);
	}

	
	private bool callHitFunc(Vector2 hitPoint, Collider coll) {
		object[] retVals = null;
		if(m_raycastHitFunc != null) {
			try {
				retVals = m_raycastHitFunc.Call(m_startPoint, hitPoint, coll);
			}
			catch(LuaException e) {
				Debug.Log(e);
			}
		}
		// True only when Lua returned at least one value and the first one is not the boolean
		// false: returning true or 5 lets the beam pass, while returning false, nothing, or
		// raising a LuaException stops it.
		return retVals != null && retVals.Length > 0 && (!(retVals[0] is bool) || (bool)retVals[0]);
	}
}

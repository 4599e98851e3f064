/*
 * A projectile drawn as a flat textured quad that can move between two physics layers and, on the
 * master client, pushes players it hits. createDefaultMesh builds the quad from the fixed vertex,
 * triangle and UV arrays and sizes a box collider from it when m_hasCollider is set.
 */
using UnityEngine;

public class BulletProjectile : Projectile
{
	public static readonly int ignoringProjectileLayer = LayerMask.NameToLayer("IgnoringProjectile");

	/// <summary>
	/// Quad corners at ±1 in local X and Y, so the mesh spans 2x2 units before scaling.
	/// </summary>
	private readonly Vector3[] PLANE_VERTICES = new Vector3[] { new Vector3(-1f, -1f, 0), new Vector3(-1f, 1f, 0f), new Vector3(1f, 1f, 0), new Vector3(1f, -1f, 0) };
	private readonly int[] PLANE_TRIANGLES = new int[] { 0, 3, 2, 2, 1, 0 };
	private readonly Vector2[] PLANE_UV = new Vector2[] { new Vector2(1f, 0f), new Vector2(1f, 1f), new Vector2(0f, 1f), new Vector2(0f, 0f) };

	[RPC]
	public override void kill()
	{
		// Autodestructing trails are unparented before the base kill so they stop following this
		// object; Unity removes such a trail itself once it stops emitting.
		foreach (TrailRenderer tr in GetComponentsInChildren<TrailRenderer>())
		{
			if (tr.autodestruct)
			{
				tr.transform.parent = null;
			}
		}

		base.kill();
	}
	

	/**
	 * Check if the projectile is in the layer which ignores players
	 */
	public bool IsInIgnoringLayer
	{
		get
		{
			return this.gameObject.layer == ignoringProjectileLayer;
		}
		set
		{
			// Clearing the flag returns the object to the base class's projectileLayer.
			gameObject.layer = value ? ignoringProjectileLayer : projectileLayer;
		}
	}

	/**
	 * Creates the default mesh to use with the projectile.
	 */
	public override void createDefaultMesh()
	{
		if (this.gameObject.GetComponent<MeshRenderer>() == null) {
			this.gameObject.AddComponent<MeshRenderer>();
			// The material is set only when the renderer is newly added.
			setMaterial("Unlit/Texture");
		}

		MeshFilter meshFilter = this.gameObject.GetComponent<MeshFilter>();
		if (meshFilter == null) {
			meshFilter = this.gameObject.AddComponent<MeshFilter>();
		}

		Mesh mesh = new Mesh();
		mesh.vertices =  PLANE_VERTICES;
		mesh.triangles = PLANE_TRIANGLES;
		mesh.uv = PLANE_UV;

		meshFilter.mesh = mesh;
		if (m_hasCollider) {
			createBoxCollider(meshFilter.mesh.bounds.size);
		}
	}

	/**
	 * Creates a box collider matching the renderer bounds.
	 */
	public override void createCollider()
	{
		createBoxCollider(renderer.bounds.size);
	}

	public override void OnTriggerEnter(Collider a_collider)
	{
		// Knockback runs only on the master client and is skipped when m_knockback is zero.
		if(PhotonNetwork.isMasterClient && m_knockback != 0.0f)
		{
			Player player = a_collider.GetComponent<Player>();
			
			if(player != null && shouldHitEntity(player))
			{
				// Pushes along the relative velocity, capped at m_knockback: bullet (10,0,0) minus
				// player (2,0,0) gives (8,0,0), which is cut to (5,0,0) when m_knockback is 5.
				Vector3 applyVecocity = rigidbody == null ? Vector3.zero : rigidbody.velocity;
				applyVecocity -= player.getVelocity();
				if(applyVecocity.magnitude > m_knockback)
					applyVecocity = applyVecocity.normalized*m_knockback;
				player.applyForce(applyVecocity);
			}
		}

		base.OnTriggerEnter(a_collider);
	}
}

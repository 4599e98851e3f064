/*
 * Creates a short-lived trigger sphere that damages and knocks back entities entering it, then
 * destroys itself once m_duration (0.1 s) has passed. Callers set the owner, weapon, damage and
 * radius. OnTriggerEnter filters targets through shouldHitEntity, scales damage by distance from
 * the centre, and pushes the target.
 */
using UnityEngine;

public class Explosion : MonoBehaviour {
	
	public const string TAG = "Explosion";
	
	public float knockback;
	public bool friendlyFire;
	public bool canHurtOwner; 
	
	private Player m_player;
	private string m_sourceWeapon;
	private float m_damage;
	private float m_endTime;
	private float m_duration = 0.1f;
	
	void FixedUpdate() {
	    if (Time.time > m_endTime)
		{
	        Destroy(gameObject);
	    }
	}
	
	void Awake() {
		gameObject.tag = TAG;
		gameObject.layer = Projectile.projectileLayer;
		m_endTime = Time.time + m_duration;
	}
	
	void OnTriggerEnter(Collider a_collider)
	{
		//If it is an entity that should be hit, damage it

		DamageableEntity hit = a_collider.gameObject.GetComponent<DamageableEntity>();
		// Zero damage skips the hit entirely, knockback included.
		if(m_damage != 0 && hit != null && shouldHitEntity(hit))
        {
			// d is the gap to the collider divided by the radius; with radius 4 and gap 2, d = 0.5
			// and damage is scaled by 1 - 0.25 = 0.75.
			float d = distanceToCollider(a_collider)/getRadius();
			if( d < 1 )
				hit.receiveDamage(m_damage * (1 - Mathf.Pow(d, 2)), m_player, m_sourceWeapon);
			// Knockback is applied even when d is 1 or more and no damage was dealt.
			if(hit is Player)
				((Player)hit).applyExplosionForce(knockback, getRadius(), transform.position);
			else
			{
				Rigidbody rb = hit.rigidbody;
				if( rb != null)
					rb.AddExplosionForce(knockback, transform.position, getRadius());
			}
		}
	}
	
	public bool shouldHitEntity(DamageableEntity a_deObject)
    {
		LuaComponent lc = a_deObject.GetComponent<LuaComponent>();
		
		// Ownership is checked before team, so canHurtOwner alone decides for the owner and the
		// objects it owns, whatever friendlyFire says.
		if( (lc != null && lc.OwningPlayer == m_player) || a_deObject == m_player)
			return canHurtOwner;

		if(a_deObject.getTeam() == Team.NoTeam)
			return true;
		
		// A source player must be set whenever the target belongs to a team.
		if(a_deObject.getTeam() == m_player.getTeam())
			return friendlyFire;
		
		return true;
	}
	
	public Player getSourcePlayer()
    {
		return m_player;
	}

	public void setSourcePlayer(Player a_player)
    {
		m_player = a_player;
	}
	
	public string getSourceWeapon()
    {
		return m_sourceWeapon;
	}
	
	public void setSourceWeapon(string a_sourceWeapon)
    {
		m_sourceWeapon = a_sourceWeapon;
	}

	public float getDamage()
    {
		return m_damage;
	}

	public void setDamage(float a_damage)
    {
		m_damage = a_damage;
	}
	
	public float getRadius()
	{
		// Assumes the explosion's collider is a SphereCollider.
		return ((SphereCollider)collider).radius;
	}
	
	public void setRadius(float a_radius)
	{
		((SphereCollider)collider).radius = a_radius;
	}
	
	float distanceToCollider(Collider a_collider)
	{
		Vector3 p = transform.position;

		if(a_collider is SphereCollider)
        {
			Vector3 c = a_collider.transform.TransformPoint( ((SphereCollider)a_collider).center );
			// Gives the distance to the sphere's surface using only the x scale, clamped to 0 when
			// p lies inside it.
			return Mathf.Max(0, Vector3.Distance(p, c) - ((SphereCollider)a_collider).radius*a_collider.transform.lossyScale.x);
		}
		
		Bounds b = a_collider.bounds;
        // A point inside the bounds counts as distance 0, which gives full damage.
        if (b.Contains(p))
        {
            return 0;
        }
        else
        {
            return Mathf.Sqrt(b.SqrDistance(p));
        }
	}
}

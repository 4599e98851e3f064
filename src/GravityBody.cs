/*
 * Each physics step, pulls the body toward the GravityPoint sources while it is touching no
 * collider, and stops pulling as soon as it touches one. OnCollisionEnter and OnCollisionExit keep
 * the set of colliders in contact. FixedUpdate first drops entries that can no longer send an
 * exit, then reads mass from the "gravityMass" stat and scale from the "gravityScale" stat. It
 * applies the scaled force as an acceleration and reports it through SendMessage. The public
 * getters query the same sources but leave out the scale.
 */
using System.Collections.Generic;
using UnityEngine;


public class GravityBody : Photon.MonoBehaviour {

    public const string STAT_NAME_GRAVITY_MASS = "gravityMass";
    public const string STAT_NAME_GRAVITY_SCALE = "gravityScale";

    /// <summary>
    /// When set and a PhotonView is present, FixedUpdate does nothing on clients that do not own
    /// the view, so only the owner simulates gravity.
    /// </summary>
    public bool onlyLocalUpdate;
    private Stats stats;
    /// <summary>
    /// Stays null until the first collision; gravity is applied only while this set is null or
    /// empty.
    /// </summary>
    private HashSet<Collider> currentCollisions;

    /// <summary>
    /// Passed unchanged to every GravityPoint force query; the default of infinity sets no limit.
    /// </summary>
    public float terrainLimit = float.PositiveInfinity;

    void Awake()
    {
        // Reuses an existing Stats component or adds one; only the scale gets a base value of 1
        // here, so mass must be set elsewhere.
        stats = this.GetComponent<Stats>() != null ? this.GetComponent<Stats>() : gameObject.AddComponent<Stats>();
        stats.setBaseStat(STAT_NAME_GRAVITY_SCALE, 1f);
    }

    void FixedUpdate()
    {
        if (onlyLocalUpdate && this.photonView != null && !this.photonView.isMine) {
            return;
        }

        if (currentCollisions != null)
        {
            // a collider that is destroyed or deactivated while touching this body sends no exit
            currentCollisions.RemoveWhere(c => c == null || !c.enabled || !c.gameObject.activeInHierarchy);
        }

        if (currentCollisions == null || currentCollisions.Count == 0)
        {
            if (rigidbody == null)
            {
                // Unity's built-in gravity is switched off on the added Rigidbody, so the force
                // below is the only gravity acting on it.
                gameObject.AddComponent<Rigidbody>().useGravity = false;
            }

            float mass = getCurrentMass();
            float gravityScale = stats.getStat(STAT_NAME_GRAVITY_SCALE);

            // FreezePosition covers all three axes, so this returns early only when every axis is
            // frozen or the scaled mass is zero.
            if (mass * gravityScale == 0 || (rigidbody.constraints & RigidbodyConstraints.FreezePosition) == RigidbodyConstraints.FreezePosition)
            {
               return;
            }

            Vector3 force;
            // A free Z axis selects the 3D field; a frozen Z uses the planar field, whose Vector2
            // result becomes a Vector3 with z = 0.
            if ( (rigidbody.constraints & RigidbodyConstraints.FreezePositionZ) == 0) {
                force = GravityPoint.get3DForceFromAll(transform.position, mass, terrainLimit);
            } else {
                force = GravityPoint.get2DForceFromAll(transform.position, mass, terrainLimit);
            }

            force *= gravityScale;

            // ForceMode.Acceleration ignores Rigidbody.mass, so only the stat mass and the scale
            // set the strength.
            rigidbody.AddForce(force, ForceMode.Acceleration);

            gameObject.SendMessage("onGravityUpdate", force, SendMessageOptions.DontRequireReceiver);
        }
    }

    public float getCurrentMass()
    {
        return stats.getStat(STAT_NAME_GRAVITY_MASS);
    }

    public void OnDrawGizmosSelected()
    {
        foreach (GravityPoint point in GravityPoint.getGravityPoints())
        {
            point.drawGizmosForBody(this);
        }
    }

    public void OnCollisionEnter(Collision collision)
    {
        if (currentCollisions == null)
        {
            currentCollisions = new HashSet<Collider>();
        }
        currentCollisions.Add(collision.collider);
    }

    public void OnCollisionExit(Collision collision)
    {
        if (currentCollisions != null)
        {
            currentCollisions.Remove(collision.collider);
        }
    }

    public Vector2 getGravityForce2D()
    {
        return this.getGravityForce2DFromPosition(transform.position);
    }

    public Vector3 getGravityForce3D()
    {
        return this.getGravityForce3DFromPosition(transform.position);
    }

    public Vector2 getGravityForce2DFromPosition(Vector2 position)
    {
        return GravityPoint.get2DForceFromAll(position, stats.getStat(STAT_NAME_GRAVITY_MASS), terrainLimit);
    }

    public Vector3 getGravityForce3DFromPosition(Vector3 position)
    {
        return GravityPoint.get3DForceFromAll(position, stats.getStat(STAT_NAME_GRAVITY_MASS), terrainLimit);
    }
}

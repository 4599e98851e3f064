using System;
using UnityEngine;

/// <summary>
/// Base class for using Planets as moving platforms. Should not be used directly. 
/// To define a new geometrical shape, group of methods needs to be overridden
/// </summary>
public abstract class AbstractPlanet : Photon.MonoBehaviour {

	// constants
	/// <summary>
	/// Tag, which has to be assigned to a player sphere collider to have collision with a planet
	/// </summary>
	public const string PLAYER_PLANET_TAG = "PlayerPlanet";

    /// <summary>
    /// The friction gravity multiplier. How fast friction increases, relative to gravitational accleration
    /// </summary>
    public const float FRICTION_GRAVITY_MULTIPLIER = 0.03f;

    /// <summary>
    /// The maximum friction gravity multiplier.
    /// </summary>
    public const float MAX_FRICTION_GRAVITY_MULTIPLIER = 1;


    /// <summary>
    /// Minimum gravity towards the planet that is required to stand on it.
    /// </summary>
    public const float STAND_GRAVITY_LIMIT = 0.2f;

    /// <summary>
    /// Impact velocity at which the landing sound is played at full volume.
    /// </summary>
    public const float LANDING_SOUND_MAXIMUM_FORCE = 30f;

	// public
	public GameObject playerLandParticles;
	public GameObject playerJumpParticles;






	// abstract functions

	/// <summary>
	/// Returns the nearest point on this planet to a global position
	/// </summary>
	public abstract Vector2 getClosestGlobalPosition(Vector2 globalPosition);
	public abstract Vector2 getClosestPosition(Vector2 localPosition);

	/// <summary>
	/// Converts from a local Unity position to a global parameter of this planet
	/// </summary>
	public abstract float positionToPoint(Vector3 localPosition);

	/// <summary>
	/// Converts from a global parameter of this planet to a local Unity position
	/// </summary>
	public abstract Vector3 pointToPosition(float atPoint);

	/// <summary>
	/// If 'position' is thought to be on the planet and not inside it,
	/// it has a normal direction. This direction in global coordinates is returned.
	/// </summary>
	/// <param name="atPoint">Location where the normal direction is queried</param>
	public abstract Vector3 getPlanetNormal(float atPoint);

	/// <summary>
	/// Returns the local direction  perpendicular to the planet normal
	/// in the xy-plane (and not into the z-direction)
	/// </summary>
	public abstract Vector2 getPlanetTangent(float atPoint);







	/// <summary>
	/// Function for emitting the Players particles.
	/// Only the particles, not the sound!
	/// </summary>
	/// <param name="emitterType">Emitter type.</param>
	/// <param name="player">Player at whose position the particles are emitted.</param>
	public virtual void emitParticles( ParticleEmitters emitterType, Player player ){
		// check validity
		if( player == null )
			throw new ArgumentNullException();

		// find particles
		GameObject particles = null;
		// Any emitter type not listed leaves particles null, so nothing is spawned.
		switch( emitterType )
		{
			case ParticleEmitters.Jump:
				particles = playerJumpParticles;
				break;
			case ParticleEmitters.Land:
				particles = playerLandParticles;
				break;
		}

		// emit particles
		if( particles != null)
		{
			// The particles face Vector3.back with their up axis pointing from the planet centre
			// to the player. Parenting them to the planet makes them move with it.
			particles = (GameObject) Instantiate( particles, player.transform.position, Quaternion.LookRotation(Vector3.back, player.transform.position-transform.position) );
			particles.transform.parent = transform;
		}
	}

	/// <summary>
	/// Function is called when being in a trigger collision
	/// </summary>
	/// <param name="c">Collider it collides with</param>
	public virtual void OnTriggerStay( Collider c ){
		// check for player sphere
		if( c.tag == PLAYER_PLANET_TAG ){
			// check for player
			playerCollision( c.GetComponentFromParent<Player>() );
		}
	}

	/// <summary>
	/// Requiring CurrentPlanet != this keeps a player that is already attached from landing again
	/// on every trigger frame.
	/// </summary>
	public virtual void playerCollision( Player collidingPlayer ){

		// check collision with player
		if( collidingPlayer != null &&									// is it really a player
		   !collidingPlayer.getIsDeadOrInactive() &&					// is the player playable
		   collidingPlayer.CurrentPlanet != this				){		// is player currently jumping from this planet (gets reset by player itself)

			// get colliding positions
			Vector2 globalPosition = collidingPlayer.transform.position;
			// The player's global position is reduced to a surface parameter. All following normal
			// and position queries use that parameter.
			float collisionPoint = globalPositionToPoint( globalPosition );
			Vector2 globalNormal = getGlobalNormal( collisionPoint );

			Vector2 collisionPosition = pointToPosition( collisionPoint );
			// pointToPosition returns local coordinates, so the point must be transformed before
			// comparing it with the player's global position.
			Vector2 collisionGlobalPosition = transform.TransformPoint( collisionPosition );



			// check that the player is close enough to the planet surface
			if( Vector2.Distance(collisionGlobalPosition, collidingPlayer.transform.position) <= collidingPlayer.m_standingRadius )
			{

				// check for velocity in direction of the center
				float velocityDot = Vector2.Dot( collidingPlayer.rigidbody.velocity, globalNormal );
				// A velocity with no component away from the surface (dot <= 0) is treated as
				// contact. A player moving outward is only pushed back to the standing radius and
				// keeps its velocity.
				if( velocityDot <= 0 )
				{

					// check for enough gravity
					Vector2 collisionGravity = collidingPlayer.GravityBody.getGravityForce2DFromPosition( collisionGlobalPosition + globalNormal * collidingPlayer.m_standingRadius );
					// Gravity is sampled where the player's centre would rest (surface point plus
					// normal times standing radius). The player lands only if the pull into the
					// surface exceeds STAND_GRAVITY_LIMIT. With a weaker pull the player is held
					// on the surface and only its tangential velocity is kept.
					if( Vector2.Dot(collisionGravity, globalNormal) < -STAND_GRAVITY_LIMIT )
					{

						// land on ground

						// this is to fix the bug where the players rotation is wrongly when it lands after velocity and angle change while it is in air. 
						collidingPlayer.transform.parent = transform;

						// The landing position is stored as a surface parameter so that later
						// movement works along the surface rather than in world space.
						collidingPlayer.m_standingPoint = collisionPoint;


						// get velocity (player velocity has to be same as velocity inside planet's coordinates (it sits on the planet))
						Vector2 globalVelocity = collidingPlayer.getSpeed();
						// The planet tangent is in local coordinates, so the velocity must be
						// brought into the same frame before the dot products. A rotating planet
						// would otherwise give the wrong landing speed.
						Vector2 localVelocity = transform.InverseTransformDirection( globalVelocity );



						// get impact velocity
						Vector2 tangent = getPlanetTangent( collisionPoint );

						// get initialized variables
						collidingPlayer.m_currentRunningSpeed = getLandingSpeed( tangent, localVelocity, collisionPoint );
						collidingPlayer.m_inheritedGroundSpeed = getInheritedGroundSpeedAtLanding( tangent, localVelocity, collisionPoint );

						// link all relevant stuff to this planet
						collidingPlayer.setCurrentPlanet( this );
                        // Particles are spawned on every client, while the sound below is played
                        // only by the owner of the player.
                        emitParticles(ParticleEmitters.Land, collidingPlayer);
						// play sound
						if( collidingPlayer.photonView.isMine ){
							// Volume grows linearly with the inward normal speed and is capped at
							// 1. For example, an impact at 15 gives 15 / 30 = 0.5, and anything at
							// 30 or above plays at full volume.
							collidingPlayer.playRandomSound( Player.SoundTypes.Land, Mathf.Min(1f, -velocityDot / LANDING_SOUND_MAXIMUM_FORCE) );
						}

						// kick back
						if( rigidbody != null )
							rigidbody.AddForceAtPosition( globalVelocity, collidingPlayer.transform.position, ForceMode.Impulse );
					}
					else
					{

						// update the players position
						collidingPlayer.transform.position = collisionGlobalPosition + globalNormal * collidingPlayer.m_standingRadius;

						// apply normal force (always the same as gravity force or acceleration)
						if( collidingPlayer.rigidbody != null )
							collidingPlayer.rigidbody.velocity = Vector3.Project( collidingPlayer.rigidbody.velocity, new Vector2(-globalNormal.y, globalNormal.x) );
					}
				}
				else
				{
					// == change position = //

					// update the players position
					collidingPlayer.transform.position = collisionGlobalPosition + (globalPosition-collisionGlobalPosition).normalized * collidingPlayer.m_standingRadius;
				}
			}
		}
	}

	/// <summary>
	/// Update movement of a player that stands on this planet
	/// </summary>
	/// <param name="p">The Player</param>
	public virtual void updatePlayerMovement( Player p ){

		// check validity
		if( p == null )
			throw new ArgumentNullException("Player was null.");

		// Movement is only valid on the planet the player is attached to. Calling this on any
		// other planet throws instead of moving the player.
		if( p.CurrentPlanet != this )
			throw new ArgumentException("Player tried to update its position on the wrong planet!");


		// find gravity force
		Vector2 globalNormal = getGlobalNormal( p.m_standingPoint );
		// Gravity is sampled at the player's centre, the same point playerCollision uses. This way
		// the landing test and the stay-standing test agree.
		Vector2 gravityForce = p.GravityBody.getGravityForce2DFromPosition( (Vector2) pointToGlobalPosition( p.m_standingPoint ) + globalNormal * p.m_standingRadius );

		// calculate dot product between normal and gravity
		float normalGravDot = Vector2.Dot( gravityForce, globalNormal );


		// is player standing on planet...
		if( normalGravDot < -STAND_GRAVITY_LIMIT ){				// yes

			// get stats of player
			Stats stats = p.Stats;

			// calculate friction
			float friction = Time.deltaTime * stats.getStat( "runningDrag" );

			// lose decrease running speed by friction
			if( Math.Abs(p.m_currentRunningSpeed) <= friction )
			{
				// round values below friction to zero
				p.m_currentRunningSpeed = 0;
			}
			else
			{
				// decrease absolute running speed
				p.m_currentRunningSpeed -= Math.Sign(p.m_currentRunningSpeed) * friction;
			}



			// gain fraction of gravity into sliding
			float planetSurfaceMovement = getPlanetSurfaceMovement( p.m_standingPoint );
			// The tangential part of gravity accelerates the inherited ground speed, which makes
			// the player slide on slopes. Ground friction is then scaled by clamp(-normalGravDot *
			// 0.03, 0, 1). For example, a normal pull of -10 gives 0.3, and the factor saturates
			// at 1 from about -33.3 on. The inherited speed is then pulled toward the surface
			// movement and snaps to it once the gap is within one step of friction.
			p.m_inheritedGroundSpeed += Vector2.Dot( gravityForce, getGlobalTangent( p.m_standingPoint ) ) * Time.deltaTime;
			
			// calculate friction
			friction = stats.getStat( "groundFriction" ) * Time.deltaTime * Mathf.Clamp( -normalGravDot * FRICTION_GRAVITY_MULTIPLIER, 0, MAX_FRICTION_GRAVITY_MULTIPLIER );

            // lose decrease running speed by friction
            if (Mathf.Abs(planetSurfaceMovement - p.m_inheritedGroundSpeed) <= friction)
            {
                // round values below friction to zero
                p.m_inheritedGroundSpeed = planetSurfaceMovement;
            }
            else
            {
                // decrease absolute running speed
                p.m_inheritedGroundSpeed += Mathf.Sign(planetSurfaceMovement - p.m_inheritedGroundSpeed) * friction;
            }



			// apply movement
			movePlayerAlongSurface( p );
		}
		else
		{
			// just to dereference the players m_currentPlanet
			p.setCurrentPlanetToNull();
		}
	}

	/// <summary>
	/// Move player along surface. Player gets current speed as ordered vector add ons
	/// and their calculated final position related to the planet.
	/// </summary>
	/// <param name="p">The Player</param>
	public virtual void movePlayerAlongSurface( Player p ){

		// calculate player position
		float move = Time.deltaTime * ( p.m_currentRunningSpeed + p.m_inheritedGroundSpeed );
		// The standing point is this planet's own parameter, not a distance in world units. Its
		// scale therefore depends on how the subclass maps parameters to positions.
		p.m_standingPoint += move;

		// apply position update
		updatePlayerTransform( p );

		// apply character updates
		updatePlayerVisuals( p );
	}

	/// <summary>
	/// Updates position and rotation of this player based on its playerobject's parameter and normal to the planet
	/// </summary>
	/// <param name="p">The Player</param>
	public void updatePlayerTransform( Player p ){
		updatePlayerTransform( p, getGlobalNormal( p.m_standingPoint ) );
	}

	/// <summary>
	/// Updates the player with given normal
	/// </summary>
	/// <param name="p">The player</param>
	/// <param name="globalNormal">Global normal.</param>
	public virtual void updatePlayerTransform( Player p, Vector2 globalNormal ){

		// update rotation
		p.transform.eulerAngles = new Vector3( 0, 0, Mathf.Rad2Deg * GameMathHelper.getInstance().getDirection( globalNormal ) - 90 );

		// update position
		p.transform.position = pointToGlobalPosition( p.m_standingPoint ) + (Vector3) globalNormal * p.m_standingRadius;
	}

	/// <summary>
	/// Updates the visual elemnets relative to the gravity
	/// </summary>
	public virtual void updatePlayerVisuals( Player p ){
		if( p.m_graphicalChild != null )
		{
			// The graphics are aligned with the current gravity direction rather than the surface
			// normal. Their tilt can therefore differ from the body rotation set in
			// updatePlayerTransform.
			float standingAngle = 90 + Mathf.Rad2Deg * GameMathHelper.getInstance().getDirection( p.GravityBody.getGravityForce3D() );
			// This requires the graphical child to have a parent, because the rotation is applied
			// to that parent.
			p.m_graphicalChild.transform.parent.eulerAngles = new Vector3( 0, 0, standingAngle );
		}
	}

	/// <summary>
	/// Determines whether a player can dock on this planet.
	/// Map Designers can override this method to get different behaviour like ignore docking and falling through etc.
	/// Default behaviour is always to land the player
	/// </summary>
	public virtual bool canLand( Player player ){
		return true;
	}

	/// <summary>
	/// Bounce the other rigidbody's position and velocity vector back off this planet's surface
	/// </summary>
	public bool bounce( Rigidbody bodyToBounce, float factor = 1 )
	{
		// perform bouncing if collision is near planet surface
		float atPosition = positionToPoint( transform.InverseTransformPoint( bodyToBounce.transform.position ) );
		Vector3 planetNormal = transform.TransformDirection( getPlanetNormal( atPosition ) );
		// The body is only bounced while it moves into the surface. Otherwise nothing changes and
		// false is returned.
		if( Vector3.Dot( planetNormal, bodyToBounce.velocity ) < 0 )
		{
			// The body is snapped exactly onto the surface point, with no radius offset.
			bodyToBounce.transform.position = transform.TransformPoint( pointToPosition( atPosition ) );
			// factor scales the reflected speed. A factor of 1 keeps the speed, and 0.5 halves it.
			bodyToBounce.velocity = Vector3.Reflect( bodyToBounce.velocity, planetNormal ) * factor;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Reflect the specified ray at the planet's surface belonging to the surface point where the ray was cast
	/// </summary>
	public virtual Ray? reflectRay( Ray ray, float distance = Mathf.Infinity )
	{
		RaycastHit hittingPoint;
		// Only this planet's own collider is tested. The method returns null if the ray does not
		// hit it within the given distance.
		if( collider.Raycast( ray, out hittingPoint, distance ) )
		{
			// The reflected ray starts at the surface point re-projected from the hit, not at the
			// raw hit point.
			float atPosition = positionToPoint( transform.InverseTransformPoint( hittingPoint.point ) );
			Vector3 planetNormal = transform.TransformDirection( getPlanetNormal( atPosition ) );
			Vector3 globalPosition = transform.TransformPoint( pointToPosition( atPosition ) );
			return new Ray(globalPosition, Vector3.Reflect( ray.direction, planetNormal ));
		}
		return null;
	}

	/// <summary>
	/// Gets the quaternion which reflects a rotation versors 'vector' along the surface of this planet
	/// </summary>
	/// <returns>The reflect rotation.</returns>
	/// <param name="collisionPoint">Collision point.</param>
	/// <param name="collisionVelocity">Collision velocity.</param>
	/// <param name="upwards">Upwards.</param>
	public virtual Quaternion getReflectRotation( Vector3 collisionPoint, Vector3 collisionVelocity, Vector3 upwards ){
		return Quaternion.LookRotation(
			Vector3.Reflect( collisionVelocity, transform.TransformDirection( getPlanetNormal( positionToPoint( transform.InverseTransformPoint( collisionPoint ) ) ) ) ),
			upwards );
	}

	/// <summary>
	/// Gets the global normal vector on this planet by specifying a global position in space
	/// </summary>
	public Vector3 globalPositionToNormal( Vector3 position )
	{
		return transform.TransformDirection( getPlanetNormal( positionToPoint( transform.InverseTransformPoint( position ) ) ) );
	}

	/// <summary>
	/// For a given global point in space, return the local parameter along the planet
	/// </summary>
	public float globalPositionToPoint( Vector3 position )
	{
		return positionToPoint( transform.InverseTransformPoint( position ) );
	}

	/// <summary>
	/// Gets the global normal vector on this planet by specifying a local parameter value
	/// </summary>
	public Vector3 getGlobalNormal( float atPoint )
	{
		return transform.TransformDirection( getPlanetNormal( atPoint ) );
	}

	/// <summary>
	/// Gets the global position in space by specifying a local parameter value
	/// </summary>
	public Vector3 pointToGlobalPosition( float atPoint )
	{
		return transform.TransformPoint( pointToPosition( atPoint ) );
	}

	/// <summary>
	/// Gets the angle of the planet normal belonging to the local parameter value
	/// </summary>
	public virtual float getPlanetNormalAngle( float atPoint )
	{
		return GameMathHelper.getInstance().getDirection( getPlanetNormal( atPoint ) );
	}

	/// <summary>
	/// Gets the global tangent vector on this planet by specifying a local parameter value
	/// </summary>
	public Vector2 getGlobalTangent( float atPoint )
	{
		return transform.TransformDirection( getPlanetTangent( atPoint ) );
	}

	/// <summary>
	/// Gets the angle of the planet tangent belonging to the local parameter value
	/// </summary>
	public virtual float getPlanetTangentAngle( float atPoint )
	{
		return GameMathHelper.getInstance().getDirection( getPlanetTangent( atPoint ) );
	}

	/// <summary>
	/// Gets the angle of the global tangent vector on this planet by specifying a local parameter value
	/// </summary>
	public virtual float getGlobalTangentAngle( float atPoint )
	{
		return GameMathHelper.getInstance().getDirection( getGlobalTangent( atPoint ) );
	}

	/// <summary>
	/// Returns the speed on this planet and the impact velocity vector which has to be given draggged along the planet surface 
	/// </summary>
	public virtual float getLandingSpeed( Vector2 tangent, Vector2 impactVelocity, float atPoint ){
		// This is the signed tangential component, so its sign gives the direction of travel along
		// the parameter.
		return Vector2.Dot( impactVelocity, tangent );
	}

	/// <summary>
	/// Returns the speed only the planets on which the current planet acts on tangentially like a road
	/// </summary>
	public virtual float getInheritedGroundSpeedAtLanding( Vector2 tangent, Vector2 impactVelocity, float atPoint ){
		// The base planet passes no ground speed to a landing player. Subclasses with moving
		// surfaces override this.
		return 0;
	}

	/// <summary>
	/// Returns the magnitude of the speed with which the player is draggged along the planet surface due to sliding or driving on this planet
	/// </summary>
	public virtual float getPlanetSurfaceMovement( float atPoint ){
		// The base surface is still, so the inherited speed decays toward 0.
		return 0;
	}
    
    /// <summary>
	/// Sets the gravity inner radius.
	/// The gravity inner radius is the distance at which the planet stats to apply gravitational force.
	/// Used mainly for round planets that have sharp borders with the space around them.
	/// </summary>
	/// <param name="a_innerRadius">Inner radius.</param>
	[RPC]
	private void setGravityInnerRadius(float a_innerRadius){
		// These RPC setters require a GravityPoint on the same GameObject. If it is missing,
		// GetComponent returns null and the assignment throws.
		gameObject.GetComponent<GravityPoint>().innerRadius = a_innerRadius;
	}

	/// <summary>
	/// Sets the max pull. Maximum pull that this planet can do.
	/// </summary>
	/// <param name="a_maxPull">Max pull.</param>
	[RPC]
	private void setGravityMaxPull(float a_maxPull){
		gameObject.GetComponent<GravityPoint>().maxPull = a_maxPull;
	}

	/// <summary>
	/// Sets the gravity sharpness.
	/// This determines how the shift changes inseide the inner radius of the planet.
	/// </summary>
	/// <param name="a_sharpness">Sharpness.</param>
	[RPC]
	private void setGravitySharpness(float a_sharpness){
		gameObject.GetComponent<GravityPoint>().sharpnessFactor = a_sharpness;
	}

	/// <summary>
	/// Sets the gravity shift.
	/// </summary>
	/// <param name="a_shift">Shift.</param>
	[RPC]
	private void setGravityShift(float a_shift){
		gameObject.GetComponent<GravityPoint>().shift = a_shift;
	}

	/// <summary>
	/// Sets the gravity strenght.
	/// </summary>
	/// <param name="a_strength">Strength.</param>
	[RPC]
	private void setGravityStrength(float a_strength){
		gameObject.GetComponent<GravityPoint>().strength = a_strength;
	}







	// enums

	/// <summary>
	/// Describes the types of the particle emitters that a player has
	/// </summary>
	public enum ParticleEmitters
	{
		Land,
		Jump
	}
}

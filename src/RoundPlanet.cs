using System;
using UnityEngine;

/// <summary>
/// RoundPlanet defines a planet with a round geometry.
/// Notice that the planet's local coordinates are tranformed by the Transform component
/// and so can have different radii along the different axes 
/// </summary>
public class RoundPlanet : AbstractPlanet {

    private GravityPoint gravity;

	// implements abstract functions

	/// <summary>
	/// makes sure there is a collider attached
	/// </summary>
	public void Awake(){
		gameObject.tag = "Planet";
		if( gameObject.GetComponent<Collider>() == null ){
			gameObject.AddComponent<SphereCollider>();
		}
	}

	/// <summary>
	/// Get the radius of the unscaled planet
	/// </summary>
	public float getLocalRadius(){
		return ( (SphereCollider) collider ).radius;
	}

	/// <summary>
	/// Gets the planet's radius in world coordinates
	/// </summary>
	public float getRadius(){
		float radius;
		if( transform.localScale.x != transform.localScale.y )
		{
			// adopt scale, planets have to have same radii independent of scale
			Vector3 scale = transform.localScale;
			radius = ( scale.x = scale.y = ( scale.x + scale.y ) / 2 );
			transform.localScale = scale;
		}
		else
		{
			radius = transform.localScale.x;
		}
		return radius * getLocalRadius();
	}

	/// <summary>
	/// see AbstractPlanet description
	/// </summary>
	public override float positionToPoint( Vector3 localPosition ){
		// get angle
		if(localPosition == Vector3.zero)
			return 0;

		return getRadius() * GameMathHelper.getInstance().getDirection( localPosition );
	}

	/// <summary>
	/// see AbstractPlanet description
	/// </summary>
	public override Vector3 pointToPosition( float atPoint ){
		return GameMathHelper.getInstance().polarToCartesian( getPlanetNormalAngle( atPoint ), getLocalRadius() );
	}

	/// <summary>
	/// see AbstractPlanet description
	/// </summary>
	public override Vector3 getPlanetNormal( float atPoint ){
		return GameMathHelper.getInstance().polarToCartesian( getPlanetNormalAngle( atPoint ), 1 );
	}

	/// <summary>
	/// Gets the angle of the planet normal i.e. the angle of the point where it is
	/// </summary>
	public override float getPlanetNormalAngle ( float atPoint )
	{
		return atPoint / getRadius();
	}

	/// <summary>
	/// see AbstractPlanet description
	/// </summary>
	public override Vector2 getPlanetTangent( float atPoint ){
		return GameMathHelper.getInstance().polarToCartesian( getPlanetTangentAngle( atPoint ), 1 );
	}

	/// <summary>
	/// Gets the angle of the planet tangent i.e. 90 degrees higher than the angle of the point where it is
	/// </summary>
	public override float getPlanetTangentAngle ( float atPoint )
	{
		return getPlanetNormalAngle( atPoint ) + Mathf.PI/2;
	}

	/// <summary>
	/// see AbstractPlanet description
	/// </summary>
	public override Vector2 getClosestGlobalPosition( Vector2 globalPosition ){
		return transform.TransformPoint( getClosestPosition( transform.InverseTransformPoint( globalPosition ) ) );
	}

	/// <summary>
	/// see AbstractPlanet description
	/// </summary>
	public override Vector2 getClosestPosition( Vector2 localPosition ){
		if( localPosition.Equals( Vector2.zero ) )
			return Vector2.zero;

		localPosition.Normalize();
		return localPosition * getLocalRadius();
	}
}

/*
 * Fires projectile weapons across a Photon network. aimAndShoot calls shoot, which adjusts the
 * position for lag, accuracy and muzzle distance before calling shootWithDirection. On the master
 * client, shootWithDirection allocates one view ID per projectile, runs the scripted shoot
 * function, relays the shot to other clients and spawns projectiles through
 * instantiateMultipleProjectiles, which the master also relays. Every client seeds its spread
 * randomness with the first view ID.
 */
using UnityEngine;
using System;

/// <summary>
/// Parent class for all projectile weapons
/// </summary>
public class ProjectileWeapon : Weapon {

	public float InitialVelocity {
		get;
		protected set;
	}

	public float VelocitySpread {
		get;
		protected set;
	}
	
	public override bool aimAndShoot ( Vector2 a_position, float a_direction ) {	
		if ( !base.aimAndShoot ( a_position, a_direction ) ) {
			return false;	
		}

		shoot ( a_position, a_direction );
		return true;
	}

	/// <summary>
	/// A newly connected player is told to load the projectile weapon script for this view.
	/// </summary>
	private void OnPhotonPlayerConnected ( PhotonPlayer a_pp ) {
		photonView.RPC ( "setWeaponScript", a_pp, (int)LoadedWeapon.WeaponTypes.Projectile );
	}

	public Vector3 calculateVelocity ( float a_direction ) {
		return ( Vector3 ) GameMathHelper.getInstance().polarToCartesian ( a_direction, InitialVelocity );
	}

	[RPC]
	public void setVelocitySpread ( float a_velocitySpread) {
		// The master passes the value on to other clients only once m_pastFirstLoad is set. Before
		// that, the value is only set locally.
		if ( PhotonNetwork.isMasterClient && m_pastFirstLoad ) {
			photonView.RPC ( "setVelocitySpread", PhotonTargets.Others, a_velocitySpread );
		}
		VelocitySpread = a_velocitySpread;
	}
	
	[RPC]
	public void setInitialVelocity ( float a_initialVelocity) {
		if ( PhotonNetwork.isMasterClient && m_pastFirstLoad ) {
			photonView.RPC ( "setInitialVelocity", PhotonTargets.Others, a_initialVelocity );
		}
		InitialVelocity = a_initialVelocity;
	}

	protected override void shoot ( Vector2 a_position, float a_direction ) {
		//Adding delta position as a bullet offset
		bool isLocalPlayersShot = OwningPlayer.photonView.isMine;
		// For a remote shooter who is not on a planet, the position is moved ahead by speed times
		// twice the summed pings. For example, 0.05 s local ping plus 0.05 s average ping gives a
		// 0.2 s lead.
		if ( !isLocalPlayersShot && OwningPlayer.CurrentPlanet == null ) {
			a_position += OwningPlayer.getSpeed() * ( ( PhotonNetwork.GetPingInSeconds () + OwningPlayer.Ping.AveragePing ) * 2f );
		}

		//Distorting the direction
		GameMathHelper.getInstance().distortDirection ( ref a_direction, Accuracy );
				
		//Spawning the bullets ..
		//..  using the muzzle position offset
		a_position += GameMathHelper.getInstance().polarToCartesian ( a_direction, m_projectileCreationDistance );

		shootWithDirection ( a_position, a_direction );
	}

	[RPC]
	private void shootWithDirection ( Vector2 a_position, float a_direction ) {
		// Only the master allocates IDs, runs m_shootFunc, spawns projectiles and starts the
		// cooldown. Other clients run only the local function and the ammo bookkeeping.
		if ( PhotonNetwork.isMasterClient ) {
			int[] allocatedPhotonIds = new int[ ProjectilesPerShot ];
			for ( int i = 0; i < allocatedPhotonIds.Length; ++i ) {
				allocatedPhotonIds[i] = PhotonNetwork.AllocateViewID();
			}

			if ( m_shootFunc != null ) {
				try {
					m_shootFunc.Call ( a_position, a_direction, null );
				} catch ( Exception ex ) {
					Debug.Log ( "Error during shoot in " + m_luaFileName + "\n " + ex );
				}
			}

			// Receiving clients also run this method but skip the master-only block, so the call
			// is not relayed again.
			photonView.RPC ( "shootWithDirection", PhotonTargets.Others, a_position, a_direction );
			if ( !string.IsNullOrEmpty ( Projectile ) ) {
				instantiateMultipleProjectiles ( a_position, a_direction, allocatedPhotonIds, Time.time );
			}
			invokeCooldown ();
		}

		if ( m_localShootFunc != null ) {
			try {
				m_localShootFunc.Call ( a_position, a_direction, null );
			} catch ( Exception ex ) {
				Debug.Log ( "Error during shoot in " + m_luaFileName + "\n " + ex );
			}
		}

		// Ammo never drops below zero. Reloading starts whenever the remaining ammo is under
		// AmmoTimeRefill.
		CurrentAmmo = Mathf.Clamp ( --CurrentAmmo, 0, MaxAmmo );
		if ( CurrentAmmo < AmmoTimeRefill ) {
			startReloading ();
		}
		else {
			IsReloading = false;
		}
	}

	/// <summary>
	///  Projectiles fired in one single call during shoot
	/// </summary>
	[RPC]
	protected Projectile[] instantiateMultipleProjectiles ( Vector2 a_position, float a_theta, int[] a_photonIds, float a_creationTime ) {
		if ( PhotonNetwork.isMasterClient ) {
			photonView.RPC ( "instantiateMultipleProjectiles", PhotonTargets.Others, a_position, a_theta, a_photonIds, a_creationTime );
		}

		Projectile[] projectiles = ProjectileCreator.getInstance().createNewProjectiles ( Projectile, a_position, a_photonIds, OwningPlayer );
		if ( projectiles != null ) {
			float rotation = 0;
			// The seed is the first allocated view ID, so every client that receives the same IDs
			// starts from the same random state.
			System.Random random = new System.Random ( a_photonIds [ 0 ] );

			for ( int i = 0; i < a_photonIds.Length; ++i ) {
				if ( a_photonIds.Length == 1 )
					rotation = a_theta;
				else {
					// Projectiles are spaced evenly across Spread. For example, a direction of 90
					// with a spread of 30 and three IDs gives 75, 90 and 105 before distortion.
					rotation = a_theta - Spread / 2f + ( Spread * ( ( float ) i / ( float ) ( a_photonIds.Length - 1 ) ) );
					GameMathHelper.getInstance().distortDirectionWithSeed ( ref rotation, SpreadAccuracy, random );
				}

				if ( PositionSpread != 0 ) {
					// Each projectile is shifted by a random angle and a random length up to
					// PositionSpread.
					double angle = random.NextDouble () * Math.PI * 2;
					double length = random.NextDouble () * PositionSpread;
					projectiles [ i ].setPosition ( a_position + new Vector2 ( ( float ) ( Math.Cos ( angle ) * length ), ( float ) ( Math.Sin ( angle ) *length ) ) );
				}

				if ( VelocitySpread == 0 ) {
					projectiles [ i ].setVelocity ( GameMathHelper.getInstance ().polarToCartesian ( rotation, InitialVelocity ), false );
				}
				else {
					// The speed is drawn from InitialVelocity ± VelocitySpread. For example, 10 ±
					// 2 gives a value between 8 and 12.
					float velocity = InitialVelocity-VelocitySpread + ( float ) random.NextDouble () * ( ( InitialVelocity + VelocitySpread ) - ( InitialVelocity - VelocitySpread ) );
					projectiles [ i ].setVelocity ( GameMathHelper.getInstance ().polarToCartesian ( rotation, velocity ), false );
				}
				
				// Only the master calls create with the shared creation time.
				if ( PhotonNetwork.isMasterClient ) {
					projectiles [ i ].create ( a_creationTime );
				}
			}

			return projectiles;
		}
		else {
			Debug.Log ( "The projectile " + Projectile + " could not be found" );
		}
		return null;
	}
}

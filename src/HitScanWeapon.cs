using System;
using UnityEngine;

/// <summary>
/// Class for hit scan weapons.
/// </summary>
public class HitScanWeapon : Weapon
{
	/// <summary>
	/// Gets or sets the hit scan accuracy of the weapon.
	/// </summary>
	/// <value>The hit scan accuracy.</value>
	public float HitScanAccuracy
	{
		get;
		private set;
	}

	/// <summary>
	/// Gets or sets the length of the hit scan.
	/// </summary>
	/// <value>The length of the hit scan.</value>
	public float HitScanLength
	{
		get;
		private set;
	}

	/**
	* Aims and shoots the weapon from a specific position.
	* 
	* @param a_position the position where the weapon originates its ray.
	* @param a_direction is the direction.
	* 
	* @return true if the shoot method was successfully called, returns false if not.
	*/
	public override bool aimAndShoot( Vector2 a_position, float a_direction )
	{
		// Stop when the base call refuses, so no ray, ammo or cooldown change happens for that
		// shot.
		if(!base.aimAndShoot(a_position, a_direction))
			return false;
		
		// Only remote copies of the owner are adjusted; the owning client shoots from the position
		// it sees.
		if(!OwningPlayer.photonView.isMine)
		{
			if( OwningPlayer.CurrentPlanet == null )
			{
				// Off-planet, the origin is pushed ahead along the owner's speed to cover the
				// delay. With a 0.05 s ping and a 0.05 s average ping, that is 0.2 s of travel.
				a_position += OwningPlayer.getSpeed() * ((PhotonNetwork.GetPingInSeconds() + OwningPlayer.Ping.AveragePing) * 2.0f);
			}
		}
		
		// The range is randomized on every call, so this target's length differs from later ones.
		Vector2 targetPosition = calculateTargetFromDirection(a_direction);
		
		
		// With a zero target, the spawn offset and the wall check are skipped and the shot goes
		// out from the given position.
		if(!targetPosition.Equals(Vector2.zero))
		{
			Vector2 originalPosition = a_position;
			a_position += targetPosition.normalized*m_projectileCreationDistance;
			// Abort if "Environment" geometry lies between the owner and the offset spawn point,
			// so shots cannot start inside or behind a wall.
			if(Physics.Linecast(originalPosition, a_position, LayerMask.GetMask("Environment")))
				return false;
			// An exact zero accuracy keeps the direction unchanged; any other value lets the
			// helper perturb a_direction before shooting.
			if(Accuracy == 0.0f)
				targetPosition = targetPosition.normalized * calculateHitScanRange();
			else
				GameMathHelper.getInstance().distortDirection(ref a_direction, Accuracy);
		}
		shoot(a_position, a_direction);
		
		return true;
	}

	/**
	 * @param a_length the hit scan length
	 */
	[RPC]
	public void setHitScanLength(float a_length)
	{
		// The master rebroadcasts only after the first load. On clients isMasterClient is false,
		// so a received value is stored without echoing.
		if(PhotonNetwork.isMasterClient && m_pastFirstLoad){
			photonView.RPC("setHitScanLength", PhotonTargets.Others, a_length);
		}
		HitScanLength = a_length;
	}
	/**
	 * @param a_accuracy the hit scan accuracy
	 */
	[RPC]
	public void setHitScanAccuracy(float a_accuracy)
	{
		if(PhotonNetwork.isMasterClient && m_pastFirstLoad){
			photonView.RPC("setHitScanAccuracy", PhotonTargets.Others, a_accuracy);
		}
		HitScanAccuracy = a_accuracy;
	}

	void OnPhotonPlayerConnected(PhotonPlayer a_pp)
	{
		// A newly joined player is told which weapon script type this object uses.
		photonView.RPC("setWeaponScript", a_pp, (int)LoadedWeapon.WeaponTypes.HitScan);
	}
	
	protected static int compareRayCastHitsByDistance(RaycastHit x, RaycastHit y)
	{
		// Mathf.Sign returns 1 for 0, so equal distances compare as 1 rather than 0.
		return (int)Mathf.Sign(x.distance - y.distance);
	}

	/**
	 * @return a range for the hit scan
	 */
	private float calculateHitScanRange()
	{
		// The result is uniform between HitScanLength - HitScanAccuracy and HitScanLength +
		// HitScanAccuracy; a length of 10 with accuracy 2 gives 8 to 12.
		return HitScanLength + HitScanAccuracy*2.0f*(UnityEngine.Random.value - 0.5f);
	}
	
	/**
	 * @return a target which is along the direction specified
	 * with the range specified
	 */
	private Vector2 calculateTargetFromDirection(float a_direction)
	{
		return GameMathHelper.getInstance().polarToCartesian(a_direction, calculateHitScanRange());
	}
	
	[RPC]
	protected override void shoot(Vector2 a_position, float a_direction)
	{
		if(PhotonNetwork.isMasterClient)
		{
			// View IDs are allocated once on the master and passed along, so every client creates
			// projectiles with matching IDs. An empty Projectile gives no IDs.
			int[] photonIds = new int[String.IsNullOrEmpty(Projectile) ? 0 : ProjectilesPerShot];
			
			for(int i = 0; i < photonIds.Length; i++){
				photonIds[i] = PhotonNetwork.AllocateViewID();
			}
			
			try
			{
				// A throw in the Lua hook skips the RPC to others, but the projectiles and
				// cooldown below still run.
				if(m_shootFunc != null)
					m_shootFunc.Call(new object[]{a_position, a_direction, null});
				
				photonView.RPC("shoot", PhotonTargets.Others, a_position, a_direction);
			}catch (Exception e) {
				Debug.Log("Error during shoot in " + m_luaFileName);
				Debug.LogException(e);
			}
			
			if(!String.IsNullOrEmpty(Projectile))
            {
				instantiateMultipleHitscanProjectiles(a_position, a_direction, photonIds, Time.time);
			}
			invokeCooldown();
		}
		
		// The local hook runs on every peer that executes shoot, master included.
		if(m_localShootFunc != null)
		{
			try
			{
				m_localShootFunc.Call(new object[]{a_position, a_direction, null});
			}catch(Exception e)
			{
				Debug.LogError("Error during shoot in " + m_luaFileName);
				Debug.LogException(e);
			}
		}

		// Ammo drops on each peer that runs shoot and is held within 0..MaxAmmo.
		CurrentAmmo = Mathf.Clamp(--CurrentAmmo, 0, MaxAmmo);

		// Ammo under AmmoTimeRefill starts a reload; otherwise any reload flag is cleared.
		if(CurrentAmmo < AmmoTimeRefill){
			startReloading();
		}else{
			IsReloading = false;
		}
	}
	
	[RPC]
	protected Projectile[] instantiateMultipleHitscanProjectiles(Vector2 a_position, float a_direction, int[] a_photonIds, float a_creationTime)
	{
		// Only the master forwards this, with the same IDs and creation time, so clients build
		// identical sets.
		if(PhotonNetwork.isMasterClient)
			photonView.RPC("instantiateMultipleHitscanProjectiles", PhotonTargets.Others, a_position, a_direction, a_photonIds, a_creationTime);
		
		Projectile[] instantiatedProjectiles = ProjectileCreator.getInstance().createNewProjectiles(Projectile, a_position, a_photonIds, OwningPlayer);
		
		if(instantiatedProjectiles != null)
		{
			// Seeded from the first shared view ID, so every peer computes the same position
			// offsets. At least one ID is required.
			System.Random rng = new System.Random(a_photonIds[0]);
			for(int i = 0; i < a_photonIds.Length; i++)
			{
				if( PositionSpread != 0 )
				{
					// Random angle and a radius up to PositionSpread. A spread of 2 puts each
					// projectile within 2 units of a_position.
					double r1 = rng.NextDouble() * Math.PI * 2;
					double r2 = rng.NextDouble() * PositionSpread;
					
					instantiatedProjectiles[i].setPosition(a_position + new Vector2((float)(Math.Cos(r1) * r2), (float)(Math.Sin(r1) * r2)));
				}
				
				// This draws from UnityEngine.Random, not rng, so each projectile gets its own
				// range.
				instantiatedProjectiles[i].setVelocity(calculateTargetFromDirection(a_direction), false);
				
				// Only the master calls create, using the shared creation time.
				if(PhotonNetwork.isMasterClient)
					instantiatedProjectiles[i].create(a_creationTime);
			}

			return instantiatedProjectiles;
		}
		Debug.Log("The projectile " + Projectile + " could not be found");
		return null;
	}
}

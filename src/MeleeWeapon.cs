/*
 * Fires melee projectiles. shoot adjusts the spawn point and passes it to shootWithDirection. When
 * that runs on the master, it allocates one Photon view ID per projectile, runs the Lua shoot
 * handler, repeats the call on other clients, spawns the projectiles and starts the cooldown.
 * Every client that runs it then calls its local Lua handler and spends one round of ammo.
 */
using UnityEngine;
using System;

public class MeleeWeapon : Weapon {


	public override bool aimAndShoot(Vector2 a_position, float a_direction) {
		if(!base.aimAndShoot(a_position, a_direction))
			return false;

		shoot(a_position, a_direction);
		return true;
	}

	private void OnPhotonPlayerConnected(PhotonPlayer a_pp) {
		// Each newly joined player is told to load the melee weapon script for this weapon.
		photonView.RPC("setWeaponScript", a_pp, (int)LoadedWeapon.WeaponTypes.Melee);
	}


	private Vector3 calculateTargetFromDirection(float a_direction) {
		return GameMathHelper.getInstance().polarToCartesian(a_direction, 1f);
	}
	
	protected override void shoot(Vector2 a_position, float a_direction) {
		// Player must apply the velocity since it is instantiating the object
		if(OwningPlayer.photonView.isMine == false &&
		   OwningPlayer.CurrentPlanet == null) {
			// For a remote owner who is not on a planet, the spawn point is moved ahead along the
			// owner's speed. Example: a speed of (4,0) with a summed ping term of 0.1 moves it by
			// (0.8,0).
			a_position += OwningPlayer.getSpeed() * (PhotonNetwork.GetPingInSeconds()
			                                         + OwningPlayer.Ping.AveragePing)*2;
		}

		GameMathHelper.getInstance().distortDirection(ref a_direction, Accuracy);
		// The spawn point is pushed forward by m_projectileCreationDistance along the direction
		// after accuracy has distorted it.
		a_position += GameMathHelper.getInstance().polarToCartesian(a_direction, m_projectileCreationDistance);
		shootWithDirection(a_position, a_direction);
	}


	[RPC] private void shootWithDirection(Vector3 a_position, float a_direction) {
		if(PhotonNetwork.isMasterClient) {
			// One view ID is allocated per projectile, and these IDs are passed through
			// instantiateMultipleProjectiles so that every client builds projectiles with the same
			// IDs.
			int[] aPhotonIds = new int[ProjectilesPerShot];
			for(int i = 0; i < aPhotonIds.Length; i++)
				aPhotonIds[i] = PhotonNetwork.AllocateViewID();
			if(m_shootFunc != null) {
				try {
					m_shootFunc.Call(a_position, a_direction, null);
				}
				catch(Exception e) {
					Debug.Log("Error during shoot in " + m_luaFileName + "\n " + e);
				}
			}
			photonView.RPC("shootWithDirection", PhotonTargets.Others, a_position, a_direction);
			
			// An empty projectile name skips spawning, but the cooldown and the ammo use still
			// apply.
			if(!string.IsNullOrEmpty(Projectile))
				instantiateMultipleProjectiles((Vector2)a_position, a_direction, aPhotonIds, Time.time);
			invokeCooldown();
		}
		if(m_localShootFunc != null) {
			try {
				m_localShootFunc.Call(a_position, a_direction, null);
			}
			catch(Exception e) {
				Debug.Log("Error during shoot in " + m_luaFileName + "\n " + e);
			}
		}

		
		CurrentAmmo = CurrentAmmo - 1;
		// The clamp keeps ammo between 0 and MaxAmmo, so firing with 0 rounds left stays at 0.
		CurrentAmmo = Mathf.Clamp(CurrentAmmo, 0, MaxAmmo);
		
		// Reloading starts whenever the ammo falls below AmmoTimeRefill.
		if(CurrentAmmo < AmmoTimeRefill) {
			startReloading();
		}
		else {
			IsReloading = false;
		}
	}


	[RPC] protected Projectile[] instantiateMultipleProjectiles(Vector2 a_position,
		float a_theta, int[] a_photonIds, float a_creationTime)
	{
		if(PhotonNetwork.isMasterClient) {
			photonView.RPC("instantiateMultipleProjectiles", PhotonTargets.Others,
			               a_position, a_theta, a_photonIds, a_creationTime);
		}

		Projectile[] projs = ProjectileCreator.getInstance().createNewProjectiles(Projectile,
		                                 a_position, a_photonIds, OwningPlayer);
		if(projs != null) {
			float dir = 0;
			System.Random rand = new System.Random(a_photonIds[0]);
			for(int a = 0; a < a_photonIds.Length; a++) {
				if(a_photonIds.Length == 1) 
					dir = a_theta;
				else {
					dir = a_theta - Spread/2 + Spread * (float)a/(a_photonIds.Length-1);
					GameMathHelper.getInstance().distortDirectionWithSeed(ref dir, SpreadAccuracy, rand);
				}

				if(PhotonNetwork.isMasterClient) {
					// create runs only on the master.
					projs[a].create(a_creationTime);
				}
			}
			return projs;
		}
		else
			Debug.Log("The projectile " + Projectile + " could not be found");

		return null;
	}
}

/*
 * Spawns a random weapon at this point after a delay, keeps it as a child object, and makes it bob
 * and swing until the name is cleared. Clearing the name schedules the next spawn.
 */
using UnityEngine;

public class WeaponSpawnPoint : MonoBehaviour {
	public float startDelayMinimum = 3.0f;
	public float startDelayMaxmimum = 5.0f;
	public float spawnTimeMinimum = 5.0f;
	public float spawnTimeMaximum = 10.0f;
	public float nextSpawnTime;
	private Transform holdWeaponPrefab;
	private string holdWeaponName;
	public string HoldWeaponName 
	{
		get
		{
			return holdWeaponName;
		}
		set
		{
			// The old instance is destroyed first, so the point never holds more than one weapon
			// object.
			if(holdWeaponPrefab != null)
			{
				Object.Destroy(holdWeaponPrefab.gameObject);
			}
			// Null means the weapon was taken, so the next spawn waits a random spawnTime delay.
			if(value == null)
			{
				nextSpawnTime = Time.time + Random.Range(spawnTimeMinimum, spawnTimeMaximum);
			}else{
				holdWeaponPrefab = ((GameObject)Instantiate(Resources.Load("Prefabs/Weapons/" + value))).transform;
				holdWeaponPrefab.transform.parent = transform;
			}
			holdWeaponName = value;
		}
	}
	public Vector3 weaponPosition = new Vector3(0.0f, 2.0f, 0.0f);
	public float heightMovement = 0.1f;
	public float rotationSpeed = 10.0f;

	void Awake()
	{
		// The start delay is only set when no positive spawn time was assigned beforehand.
		if((nextSpawnTime <= 0.0f))
		{
			setSpawnTimer();
		}
	}

	private void Update()
	{
		if(holdWeaponName == null)
		{
			if(Time.time >= nextSpawnTime)
			{
				spawn();
			}
		}else{
			holdWeaponPrefab.transform.localPosition = weaponPosition + new Vector3(0.0f, heightMovement*Mathf.Cos(Time.time), 0.0f);
			// The weapon swings between about -57.3 and 57.3 degrees instead of spinning fully.
			// With the defaults its height moves between 1.9 and 2.1.
			holdWeaponPrefab.transform.localEulerAngles = new Vector3(0.0f, (180.0f/Mathf.PI) * Mathf.Cos(rotationSpeed * Time.time), 0.0f);
		}
	}

	protected void spawn()
	{
		HoldWeaponName = WeaponCreator.getInstance().getRandomWeaponName();
	}

	private void setSpawnTimer()
	{
		nextSpawnTime = Time.time + Random.Range(startDelayMinimum, startDelayMaxmimum);
	}
}

using System;
using UnityEngine;

public class Building : DamageableEntity 
{
	// Delegates

	public delegate void coreAddedDel(Building building, int numberOfCores); // Called whenever a building be given cores that it Needs
	public coreAddedDel coreListener; 
	// Spawn point for tesla rays

	public Vector3 aimPoint;

	// Object containing effects to spawn upon the destruction of the building

	public GameObject destructionEffect;
	
	// Particles to enable when damaged (Modified Burning material)


	public ParticleSystem damageParticles;

	// The cap for the maximum number of particles on this building - corresponds to a building being at 0 health

	public float maxDamageParticles = 10f;

	// Sound to play when this building is destroyed
	public AudioClip m_destroySound;

	// Associated with the construction animation

	Renderer rend;

	// How much health is recovered per core (manually defined)
	[SerializeField]
	private float m_healthPerCore;
	
	/// <summary>
    /// Attempt to add cores to this building (doesn't do anything by default). Returns the amount of cores that were NOT added (ie. the building's definition of overflow).
    /// </summary>
	public virtual int giveCore(Player player, int numberOfCores)
	{
		if(m_curHealth >= m_maxHealth)
			return numberOfCores;

        int healthNeeded = Mathf.Min(Mathf.CeilToInt((m_maxHealth - m_curHealth) / m_healthPerCore), numberOfCores);
        
        heal(healthNeeded * m_healthPerCore, player, CHARGE_REASON);

        if (coreListener != null)
        {
            coreListener(this, healthNeeded);
        }
        
        return (numberOfCores - healthNeeded);
	}

    public static string CHARGE_REASON = "energyCharge";

    [RPC]
	public override void setCurrentHealth(float a_value)
	{
        float prevHealth = m_curHealth;
        base.setCurrentHealth(a_value);

		// Check if there are damage particles to be upset

		if (damageParticles != null)
		{
			// Sets the number of damaged particles

			damageParticles.maxParticles = Mathf.RoundToInt(maxDamageParticles * (1f -a_value/m_maxHealth));
		}

		// If this is destruction from zero health - do a few things
		// Disable all objects contained within the top level of the gameobject
		// Disable this collider

		if (m_curHealth == 0 && prevHealth > 0)
		{
			if (destructionEffect)
			{
				var effect = UnityEngine.Object.Instantiate(destructionEffect,transform.position,transform.rotation) as GameObject;
				effect.AddComponent<PrefabCleaner>();
			}

			if (m_destroySound != null)
			{
				UnityEngine.AudioSource soundSrc = (Instantiate(Resources.Load("Prefabs/DefaultSoundSource")) as GameObject).GetComponent<AudioSource>();

                soundSrc.clip = m_destroySound;

                soundSrc.transform.position = transform.position;
                soundSrc.volume = Options.getSfxVolume();
                soundSrc.gameObject.AddComponent<AudioCleaner>();

                soundSrc.Play();
			}

            // Hide all children

            foreach (Transform t in transform)
            {
                t.gameObject.SetActive(false);
            }

            // Show self
            gameObject.SetActive(true);
            
            // Allow units to "pass through" this building
            collider.enabled = false;
            setIsDead(true, true);
		}
		else if (m_curHealth > 0 && prevHealth == 0)
		{
			// Show all children again
			foreach (Transform t in transform)
			{
				t.gameObject.SetActive(true);
			}

			// Show self
			gameObject.SetActive(true);

            // Enable collider
            collider.enabled = true;
        }
	}
    

	public override Vector2 getAimPoint()
	{
		return transform.TransformPoint(aimPoint);
	}
}

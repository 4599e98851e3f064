/*
 * Plays a hurt sound chosen by how much health the sibling DamageableEntity has left, at most once
 * per cooldown. onHealthRemoved turns the health ratio into one of four quarter bands and picks a
 * random clip from that band's array. It then spawns a sound-source prefab under this object to
 * play the clip and restarts the cooldown.
 */
using UnityEngine;

[RequireComponent(typeof(DamageableEntity))]
public class DamageableEntitySounds : MonoBehaviour 
{
	public float m_hurtCooldown;
	public AudioClip[] m_highHealth;
	public AudioClip[] m_medHighHealth;
	public AudioClip[] m_medLowHealth;
	public AudioClip[] m_lowHealth;

	private float m_hurtCooldownEnd;
	private DamageableEntity m_damageAbleEntity;

	private void Awake()
	{
		m_damageAbleEntity = GetComponent<DamageableEntity>();
	}

	public void onHealthRemoved()
	{
		if(m_damageAbleEntity != null && Time.time > m_hurtCooldownEnd)
		{
			float healthPercent = m_damageAbleEntity.getCurrentHealth()/m_damageAbleEntity.getMaxHealth();
			AudioClip clip = null; 
			// Bands are tested in order with inclusive ends, so a boundary goes to the lower band:
			// 0.25 plays a low-health clip. A ratio outside 0 to 1 leaves clip null, and nothing
			// plays.
			if(inRange(healthPercent, 0, .25f))
			{
				clip = getRandomAudioClip(m_lowHealth);
			}
			else if(inRange(healthPercent, .25f, .5f))
			{
				clip = getRandomAudioClip(m_medLowHealth);
			}
			else if(inRange(healthPercent, .5f, .75f))
			{
				clip = getRandomAudioClip(m_medHighHealth);
			}
			else if(inRange(healthPercent, .75f, 1))
			{
				clip = getRandomAudioClip(m_highHealth);
			}

			if(FindObjectOfType<AudioListener>() != null && clip != null)  //Check if we are on the local player, clients should not engage in audio
			{
				AudioSource source = ((GameObject) Instantiate(Resources.Load("Prefabs/DefaultSoundSource"))).GetComponent<AudioSource>();
				source.clip = clip;
				source.transform.parent = transform;
				source.transform.localPosition = Vector3.zero;
				source.volume = Options.getSfxVolume();
				source.gameObject.AddComponent<AudioCleaner>();
				source.Play();
			}
			// The cooldown restarts even when no clip was played.
			m_hurtCooldownEnd = Time.time + m_hurtCooldown;
		}
	}

	private bool inRange(float a_value, float a_min, float a_max)
	{
		return a_value >= a_min && a_value <= a_max;
	}

	private AudioClip getRandomAudioClip(AudioClip[] a_clipArray)
	{
		return a_clipArray[Random.Range(0, a_clipArray.Length)];
	}
}

/*
 * Keeps the attached AudioSource's mute and volume in line with the sound-effect options at every
 * physics step, with the volume scaled by volumeMultiplier.
 */
using UnityEngine;

public class SoundOptionsLoader : MonoBehaviour 
{
	private AudioSource m_audioSource;
	public float volumeMultiplier = 1;

	void Awake()
	{
		// Applying the settings at wake sets them before the first physics step.
		FixedUpdate();
	}

	public void FixedUpdate()
	{
		if (m_audioSource == null)
		{
			m_audioSource = GetComponent<AudioSource>();
			if (m_audioSource == null)
			{
				// With no AudioSource to drive, the component removes itself.
				Destroy(this);
				return;
			}
		}

		m_audioSource.mute = Options.SfxMuted;
		m_audioSource.volume = Options.getSfxVolume() * volumeMultiplier;
	}
}

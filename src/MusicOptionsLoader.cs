/*
 * Keeps this object's AudioSource mute flag and volume in step with the music options, applying
 * them once in Awake and again on every physics step.
 */
using UnityEngine;

public class MusicOptionsLoader : MonoBehaviour 
{
    private AudioSource m_audioSource;

    private void Awake()
    {
        m_audioSource = GetComponent<AudioSource>();
        FixedUpdate();
    }

    private void FixedUpdate()
    {
        if (m_audioSource == null)
        {
            Destroy(this);
            return;
        }

        m_audioSource.mute = Options.MusicMuted;
        m_audioSource.volume = Options.getMusicVolume();
    }
}

/*
 * Awake assigns a random clip to the AudioSource, playing it if playOnAwake is set; Play fires
 * another random one-shot.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class RandomAudioSource : MonoBehaviour {

	public AudioClip[] clips;
	
	public void Awake(){
		if (enabled && clips.Length > 0) {
			AudioSource audioSource = GetComponent<AudioSource> ();
			// The integer Range excludes its maximum, so indices stay within bounds.
			audioSource.clip = clips[Random.Range(0, clips.Length)];
			if (audioSource.playOnAwake) {
				audioSource.Play();
			}
		}
	}
	
	public void Play(){
		if (clips.Length > 0) {
			GetComponent<AudioSource> ().PlayOneShot(clips[Random.Range(0, clips.Length)]);
		}
	}
}

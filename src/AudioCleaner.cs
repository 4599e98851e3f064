/*
 * Destroys its game object once its audio has finished: Start sets an end time from clip lengths
 * and Update destroys the object after it. A looping or clip-less AudioSource on the object
 * removes only this component.
 */
using UnityEngine;

public class AudioCleaner : MonoBehaviour
{
    float m_endTime;

    void Start()
    {
        float startTime = Time.time;
        AudioSource audioSource = gameObject.GetComponent<AudioSource>();
        if (audioSource != null)
        {
            if (audioSource.loop || audioSource.clip == null)
            {
                Destroy(this);
            }
            else
            {
                m_endTime = startTime + audioSource.clip.length;
            }
        }
        else
        {
            // With no source of its own, every child source stops looping and the end time becomes
            // the latest clip end among them.
            foreach (AudioSource temp in gameObject.GetComponentsInChildren<AudioSource>())
            {
                temp.loop = false;
                if (temp.clip.length + Time.time > m_endTime)
                    m_endTime = temp.clip.length + startTime;
            }
        }
    }

    void Update()
    {

        if (Time.time > m_endTime)
            Destroy(gameObject);


    }
}

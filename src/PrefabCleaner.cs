using UnityEngine;
/// <summary>
/// Loops search throuth all childs and stops looping particle systems/sounds and gets the time the children object needs to self-destroy
///  sets the gameobjects remaining life time to the highest time
/// </summary>
public class PrefabCleaner : MonoBehaviour {
    
    //indicates the time the gameObject will be destoryed
    float m_endTime = 0;
    // Use this for initialization
    void Start() {
        //search trough all childs for particleSystems and stop looping for all found
        foreach (ParticleSystem p in this.gameObject.GetComponentsInChildren<ParticleSystem>()) {
            if (p != null) {
                p.loop = false;
                float total = (p.isPlaying ? p.duration : 0) + p.startLifetime;                
                if (total > m_endTime) {
                    m_endTime = total;
                }
                
            }
        }
        //saves current time
        float currentTime = Time.time;

        //estimate the duration all sound childs have to run
        m_endTime += currentTime;
        AudioSource ads = this.gameObject.GetComponent<AudioSource>();

        if (ads != null) {
            //single sound case
            if (ads.loop) {
                ads.loop = false;
            }
            if (ads.clip != null && currentTime + ads.clip.length > m_endTime) {
                m_endTime = currentTime + ads.clip.length;
            }
        }
        else {
            //search trough all childs for sound children and estimate if their run time is higher than the found particle duration
            float max = 0;
            foreach (AudioSource a in this.gameObject.GetComponentsInChildren<AudioSource>()) {
                a.loop = false;
                if (a.clip != null && a.clip.length + currentTime > max) {
                    max = a.clip.length + currentTime;
                }
            }
            if (max > m_endTime) {
                m_endTime = max;
            }
        }

    }

    // Update is called once per frame
    void Update() {
        // check if the estimated lifetime is reached yet
        if (Time.time > m_endTime) {
            Destroy(this.gameObject);
        }
    }
    /// <summary>
    /// stops all particleSystems in child objects
    /// </summary>
    public void stopParticleSystems() {
        foreach (ParticleSystem p in this.GetComponentsInChildren<ParticleSystem>()) {
            p.Stop();
        }
    }

    /// <summary>
    /// stops all sounds in child objects
    /// </summary>
    public void stopSounds() {
        foreach (AudioSource s in this.GetComponentsInChildren<AudioSource>()) {
            s.Stop();
        }
    }
    /// <summary>
    /// stops all particleSystems in child objects
    /// </summary>
    /// <param name="t">child transform</param>
    private static void stopParticleSystems(Transform t) {
        //is end point reached?
        if (t.particleSystem == null) {
            //search for next child
            foreach (Transform tempt in t) {
                stopParticleSystems(tempt);
            }
        }
        else {
            //particlesystem found, stopping execution
            t.particleSystem.Stop(true);
        }
    }
}

using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using LuaInterface;

/// <summary>
/// Per-component holder for the Lua constructor and load functions and for caches of prefabs,
/// sounds and meshes loaded from Resources.
/// </summary>
public class LoadedLuaComponent {
    public const string PARTICLE_PREFAB_PATH = "Particles/";
	public const string PROJECTILE_PREFAB_PATH = "Prefabs/Projectiles/";
	public const string SOUND_PREFAB_PATH = "Prefabs/Sounds/";
	public const string DEFAULT_SOUND_PREFAB_PATH = "Prefabs/DefaultSoundSource";
	public const string SOUND_PATH = "Sounds/";
	public const string MESH_PATH = "Models/";

	protected LuaFunction m_newFunc;
	protected LuaFunction m_loadFunc;
	protected string m_luaFileName;
	protected string m_componentName;
	public bool NightNodeComponent { get; private set; }
	protected List<string> m_includedProjectiles = new List<string> ();

	//Preloaded content

	protected Dictionary<string, GameObject> m_preloadedPrefabs = new Dictionary<string, GameObject> ();
	protected Dictionary<string, AudioClip> m_preloadedSounds = new Dictionary<string, AudioClip> ();
	protected Dictionary<string, Mesh> m_preloadedMeshes = new Dictionary<string, Mesh> ();

	public LoadedLuaComponent (string a_luaFileName) {

		m_luaFileName = a_luaFileName;
	}

	public LoadedLuaComponent (string a_luaFileName, bool a_nnComponent) {

		m_luaFileName = a_luaFileName;
		this.NightNodeComponent = a_nnComponent;
	}

	public string getLuaFileName () { return m_luaFileName; }

	//MESHES

	/** 
	 * Will search for the mesh, a_name, inside Resources/Models/
	 * and return this.
	 * If the mesh cannot be preloaded it will be added to the cache
	 * which means you can reuse this
	 * 
	 * Multithreading: Currently not supported (uses Unity API)
	 */
	public Mesh getPreloadedMesh (string a_name) {
		Mesh cached;
		// On a miss this falls through to preloadMesh. Meshes that are not found are never cached,
		// so each later call retries the load and logs the error again.
		m_preloadedMeshes.TryGetValue (a_name, out cached);
		return cached ?? preloadMesh(a_name);
	}

	/**
	 * Will search for the mesh, a_name, inside Resources/Models/
	 * and preload it for you, this means faster "drops" since the mesh is already loaded into memory and no waiting on disk-access
	 * (note: initial "creation"/"search"/"preload" is always slow)
	 * 
	 * Multithreading: Currently not supported (uses Unity API)
	 */
	public Mesh preloadMesh (string a_name) {
		Mesh mesh = Resources.Load<Mesh>(MESH_PATH + a_name);
        if (mesh == null) {
            Debug.LogError("Failed to load mesh " + a_name + ". It was not found in " + MESH_PATH);
		} else {
			// Add throws if the name is already cached, so calling preloadMesh twice for the same
			// mesh fails. getPreloadedMesh only calls it on a miss.
			m_preloadedMeshes.Add(a_name, mesh);
		}

		return mesh;
	}

	//SOUNDS

	/**
	 * Will instantiate a GameObject containing an AudioSource with the default sound prefab or that with the sound a_name that is
	 * not one of the following:
	 * - Prefabs/Projectiles/a_name (not sound)
	 * - Particles/a_name (not sound)
	 * 
	 * Multithreading: Currently not supported (uses Unity API)
	 */
	public GameObject instantiatePreloadedSound(string a_name) {
		// A sound-specific prefab takes precedence and the default sound prefab is the fallback.
		// The clip is filled in afterwards only if the prefab has none.
		GameObject go = (GameObject) UnityEngine.Object.Instantiate(getPreloadedPrefab(SOUND_PREFAB_PATH + a_name) ?? getPreloadedPrefab(DEFAULT_SOUND_PREFAB_PATH));
		setClipIfMissing (go, a_name);
        return go;
    }

	/**
	 * Will instantiate a GameObject containing an AudioSource with the default sound prefab or that with the sound a_name that is
	 * not one of the following:
	 * - Prefabs/Projectiles/a_name (not sound)
	 * - Particles/a_name (not sound)
	 * 
	 * Multithreading: Currently not supported (uses Unity API)
	 */
	public GameObject instantiatePreloadedSound(string a_name, Vector3 position) {
		// The name is checked before anything is instantiated.
		if (a_name == null) throw new ArgumentNullException("a_name");

        GameObject go = (GameObject) UnityEngine.Object.Instantiate(
				getPreloadedPrefab(SOUND_PREFAB_PATH + a_name) ?? getPreloadedPrefab(DEFAULT_SOUND_PREFAB_PATH), 
				position, new Quaternion());
		setClipIfMissing (go, a_name);
		return go;
	}

	public void preloadSound(string a_name) {
		// Only when no sound prefab exists is the raw clip cached, together with the default
		// prefab that will carry it.
		if (preloadPrefab(SOUND_PREFAB_PATH + a_name) == null) {
			m_preloadedSounds[a_name] = Resources.Load<AudioClip>(SOUND_PATH + a_name);
            if (!m_preloadedPrefabs.ContainsKey(DEFAULT_SOUND_PREFAB_PATH)) {
                preloadPrefab(DEFAULT_SOUND_PREFAB_PATH);
            }
		}
	}

	//PARTICLES
	
	/**
	 * Will return the particle preloaded a_name that is at
	 * the Particles/ folder - will always use this path.
	 * Only the prefab will be returned so it is up to you to 
	 * instantiate it (note that you can change many things before doing so, ie. position, rotation)
	 */
	public GameObject getPreloadedParticle(string a_name) {
		// Particle names are validated here, unlike projectile names below.
		if (a_name == null) throw new ArgumentNullException();
		if (a_name.Length==0) throw new ArgumentException("name cannot be empty");
		return getPreloadedPrefab (PARTICLE_PREFAB_PATH + a_name);
	}

	public GameObject preloadParticle(string a_name) {
		if (a_name == null) throw new ArgumentNullException();
		if (a_name.Length==0) throw new ArgumentException("name cannot be empty");
		return preloadPrefab (PARTICLE_PREFAB_PATH + a_name);
	}

	//PROJECTILES
	
	public GameObject getPreloadedProjectile(string a_name) {
		return getPreloadedPrefab (PROJECTILE_PREFAB_PATH + a_name);
	}

	public GameObject preloadProjectile(string a_name) {
		return preloadPrefab (PROJECTILE_PREFAB_PATH + a_name);
    }

    //PREFABS - generic

    protected GameObject getPreloadedPrefab (string a_name) {
		GameObject go = null;
		m_preloadedPrefabs.TryGetValue (a_name, out go);
		// A cached null counts as a miss, so a prefab that is not found is looked up again on
		// every call.
		return (go==null) ? preloadPrefab (a_name) : go;
	}

	protected GameObject preloadPrefab (string a_name) {
		try {
			// The indexer overwrites any earlier entry. A failed load is logged and returns null,
			// so callers can fall back with ??.
			m_preloadedPrefabs[a_name] = (GameObject) Resources.Load (a_name);
            UnityEngine.Object.DontDestroyOnLoad(m_preloadedPrefabs[a_name]);
            return m_preloadedPrefabs [a_name];
		} catch (Exception e) {
			Debug.LogError ("Error at preloadingPrefab "+a_name);
			Debug.LogException(e);
			return null;
		
		}
	}

	//end

	public virtual List<string> getIncludedProjectiles () {
		return m_includedProjectiles;
	}

	public virtual void includeProjectile (string a_projectileName) {
		if (a_projectileName == null) throw new ArgumentException("Cannot include projectile null");
		if (a_projectileName.Length == 0) throw new ArgumentException("Cannot include projectile with empty name");
		// A projectile is included only if Projectiles/<name>/<name>.lua exists under
		// Application.dataPath. Repeated names are ignored, and a missing directory is ignored
		// without a log.
		if (Directory.Exists (Application.dataPath+"/Projectiles/"+a_projectileName)) {
			if (File.Exists(Application.dataPath+"/Projectiles/"+a_projectileName+"/"+a_projectileName+".lua")) {
				if (!m_includedProjectiles.Contains(a_projectileName)) {
					m_includedProjectiles.Add (a_projectileName);
				}
			} else {
			    Debug.Log("Trying to include a non-existant projectile! " + m_luaFileName + ": Trying to Load: " + a_projectileName);
                Debug.Log("Directory exists but file cannot be found.");
            }
        } else {
            // Trying to load a non-existing projectile
        }
    }

	public void bindConstructor (LuaFunction a_function) {
		m_newFunc = a_function;
	}
		
	public void bindLoad (LuaFunction a_function) {
		m_loadFunc = a_function;
	}

	public string getComponentName () {
		return m_componentName;
	}

	public void setComponentName (string a_name) {
		m_componentName = a_name;
	}

	private AudioSource setClipIfMissing (GameObject gameObject, String a_name) {
		if (gameObject == null) throw new ArgumentException("gameObject");
		if (a_name == null) throw new ArgumentNullException("a_name");
		// Reuses the object's AudioSource or adds one. A clip already set by the prefab is kept.
		var audioSource = gameObject.audio != null ? gameObject.audio : gameObject.AddComponent<AudioSource>();
		if (audioSource.clip == null) {
			AudioClip clip;
			// The preloaded clip cache is checked first, then Resources is tried directly with the
			// same name.
			if (m_preloadedSounds.TryGetValue (a_name, out clip) || (clip = Resources.Load<AudioClip>(SOUND_PATH+a_name)) != null) {
				audioSource.clip = clip;
			} else {
                Debug.Log("Failed to load sound " + a_name + ". It was not found in " + SOUND_PREFAB_PATH + " nor " + SOUND_PATH);
			}
		}
		return audioSource;
	}

}

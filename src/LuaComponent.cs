/*
 * Attaches a Lua-scripted behaviour to a networked Unity object and gives those scripts calls for
 * spawning projectiles, sounds, particles and explosions. setLuaFileName has to run first. It
 * fetches the LoadedLuaComponent from LuaVM, builds the Lua table through the subclass's
 * getNewTable, and binds OnUpdate and OnLocalUpdate, which Update then calls every frame. Most
 * spawning methods run on the master client, which forwards the same arguments to other clients
 * over Photon RPCs. The forwarded call gets a false network flag, or goes through a master-only
 * check, so receivers do not send it on again. Random spreads are seeded from the first view id so
 * every receiver draws the same sequence.
 */
using System;
using System.Linq;
using UnityEngine;
using LuaInterface;

/// <summary>
/// Abstract base; each subclass decides how the Lua table for a loaded component is built, and the
/// rest of the Lua binding, update loop and spawning helpers are shared.
/// </summary>
public abstract class LuaComponent : Photon.MonoBehaviour
{
    /// <summary>
    /// Called by setLuaFileName with the component it just fetched; the returned table must not be
    /// null, because bindLuaFunctions throws ArgumentNullException on null.
    /// </summary>
    protected abstract LuaTable getNewTable(LoadedLuaComponent loaded);

    /// <summary>
    /// Used as the source player for projectiles, damage and explosions; it stays null until
    /// setOwningPlayer or setOwningPlayerById assigns it.
    /// </summary>
    public Player OwningPlayer { get; protected set; }
    protected LuaTable m_luaTable;
    /// <summary>
    /// False until setLuaFileName has completed once; setMesh only forwards its RPC to other
    /// clients after this turns true.
    /// </summary>
    protected bool m_pastFirstLoad;
    protected string m_luaFileName;
    /// <summary>
    /// Null until setLuaFileName runs; the sound and particle methods read preloaded assets from
    /// it, so they depend on that call having happened.
    /// </summary>
    protected LoadedLuaComponent m_loadedLuaComponent;

    public string getLuaFileName()
    {
        return m_luaFileName;
    }

    [RPC]
    public virtual void setLuaFileName(string a_name)
    {
        // The loaded component has to be fetched before getNewTable, which takes it as input; the
        // explicit cast throws InvalidCastException if the namespace object is another type.
        m_loadedLuaComponent = (LoadedLuaComponent)LuaVM.getInstance().getNamespaceObject(a_name);
        m_luaFileName = a_name;
        m_luaTable = getNewTable(m_loadedLuaComponent);
        // bindLuaFunctions also stores the table in m_luaTable. If it throws on a null table, the
        // object keeps its old name and m_pastFirstLoad is not set.
        bindLuaFunctions(m_luaTable);
        gameObject.name = a_name;
        m_pastFirstLoad = true;
    }

    public LuaTable getLuaTable()
    {
        return m_luaTable;
    }

    public virtual void setOwningPlayer(Player a_player)
    {
        // Only the master broadcasts, and only when the owner actually changes; receivers go
        // through setOwningPlayerById, which sets the property without sending anything back.
        if (PhotonNetwork.isMasterClient && a_player != OwningPlayer)
            photonView.RPC("setOwningPlayerById", PhotonTargets.Others, a_player.photonView.viewID);
        OwningPlayer = a_player;
    }

    [RPC]
    public void setOwningPlayerById(int a_viewId)
    {
        try{
            // PhotonView.Find returns null for an unknown id, and dereferencing it raises the
            // NullReferenceException handled below.
            Player player = PhotonView.Find(a_viewId).gameObject.GetComponent<Player>();
            // GetComponent yields null when the view's object has no Player, which is logged here
            // and leaves OwningPlayer unchanged.
            if(player == null){ 
                Debug.LogError("setting owner of "+m_luaFileName+" failed because there is no player with id "+a_viewId, this);
                return;
            }
            OwningPlayer = player;
        }catch(NullReferenceException ){
            Debug.LogError(this + "Could not find player to for setting parent!", this);
            return;
        }
    }

    public bool sharesTeamWith(LuaComponent other)
    {
        // Returns false whenever other is null or either side has no owner; otherwise the Player
        // objects decide.
        return other != null && OwningPlayer != null && other.OwningPlayer != null && OwningPlayer.sharesTeamWith(other.OwningPlayer);
    }

    public virtual void bindLuaFunctions(LuaTable a_luaTable)
    {
        if (a_luaTable == null)
            throw new ArgumentNullException();
        m_luaTable = a_luaTable;

        try
        {
            // OnUpdate is looked up only on the master client, so on other clients m_updateFunc
            // stays unbound and only OnLocalUpdate runs.
            if(PhotonNetwork.isMasterClient)
                m_updateFunc      = (LuaFunction)m_luaTable["OnUpdate"];
            // A key missing from the table reads as null, which leaves the matching update hook
            // unset and skipped by Update.
            m_localUpdateFunc = (LuaFunction)m_luaTable["OnLocalUpdate"];
        }
        catch (LuaException e)
        {
            LuaVM.printLuaError(this + "::bindLuaFunctions(" + a_luaTable + ") Instance: " + m_luaFileName, e, false);
        }
    }

    /// <summary>
    /// Master-only hook bound from the table's OnUpdate entry.
    /// </summary>
    private LuaFunction m_updateFunc;
    /// <summary>
    /// Hook bound from OnLocalUpdate, called on every client.
    /// </summary>
    private LuaFunction m_localUpdateFunc;
    /// <summary>
    /// Each hook gets Time.deltaTime and has its own try block, so an exception in OnUpdate is
    /// logged and OnLocalUpdate still runs in the same frame.
    /// </summary>
    public virtual void Update()
    {
        if (PhotonNetwork.isMasterClient && m_updateFunc != null)
        { 
            try
            {
                m_updateFunc.Call(Time.deltaTime);
            }
            catch (System.Exception e)
            {
                Debug.LogError("Error during server side update in " + m_luaFileName, this);
                Debug.LogException(e);
            }
        }

        if (m_localUpdateFunc != null)
        { 
            try
            {
                m_localUpdateFunc.Call(Time.deltaTime);
            }
            catch (System.Exception e)
            {
                Debug.LogError("Error during local update in " + m_luaFileName, this);
                Debug.LogException(e);
            }
        }

    }

    public void dealDamage(DamageableEntity a_deObject, float a_damage, string source)
    {
        // Damage is credited to this component's OwningPlayer, which may be null, with source
        // passed through as the weapon label.
        a_deObject.receiveDamage (a_damage, OwningPlayer, source);
    }

    public Mesh getMesh()
    {
        return this.gameObject.GetComponent<MeshFilter>().mesh;
    }

    [RPC]
    public void setMesh(string a_name)
    {
        // The master forwards the mesh name only after the first load; receivers are not master,
        // so they apply it locally and stop.
        if (PhotonNetwork.isMasterClient && m_pastFirstLoad)
        {
            photonView.RPC("setMesh", PhotonTargets.Others, a_name);
        }

        MeshFilter meshFilter = GetComponent<MeshFilter>();
        // A MeshFilter is added when missing so the call also works on objects created without
        // one.
        if (meshFilter == null)
            meshFilter = this.gameObject.AddComponent<MeshFilter>();
        // Resources.Load returns null for an unknown name, which clears the shared mesh.
        meshFilter.sharedMesh = (Mesh)Resources.Load(a_name, typeof(Mesh));
    }

    public virtual Projectile instantiateProjectileWithName(string a_name)
    {
        // The spawn velocity copies the rigidbody's velocity, with z dropped, unless there is no
        // rigidbody or it is kinematic, in which case it is zero.
        return instantiateProjectileWithNameAndRotation(a_name, transform.position, rigidbody == null || rigidbody.isKinematic ? Vector2.zero : (Vector2)rigidbody.velocity);
    }

    public virtual Projectile instantiateProjectileWithTable(string a_name, LuaTable table)
    {
        // The position and velocity entries may hold a Vector3 (z dropped) or a Vector2; a missing
        // entry or any other type leaves zero.
        Vector2 pos = Vector2.zero;
        object posObj = table["position"];
        if (posObj is Vector3){
            pos = (Vector3)posObj;
        }else if(posObj is Vector2){
            pos = (Vector2)posObj;
        }
       
        Vector2 vel = Vector2.zero;

        posObj = table["velocity"];
        if (posObj is Vector3){
            vel = (Vector3)posObj;
        }else if(posObj is Vector2){
            vel = (Vector2)posObj;
        }

        return instantiateProjectileWithNameAndRotation(a_name, pos, vel);
    }

    public virtual Projectile instantiateProjectile(string a_projectile, Vector2 a_position, Vector2 a_target, float a_velocity)
    {
        // getDirectionBetween receives the target first and the position second, and the result is
        // the angle used for the projectile.
        float theta = GameMathHelper.getInstance().getDirectionBetween(a_target, a_position);
        // One view id is allocated and spread, accuracy and velocity are all zero, so the
        // projectile is created at rest and given its real velocity on the next line.
        Projectile[] projectiles = instantiateMultipleProjectiles(a_projectile, a_position, theta, 0, 0, new int[] { PhotonNetwork.AllocateViewID() }, Time.time);
        projectiles[0].setVelocity(GameMathHelper.getInstance().polarToCartesian(theta, a_velocity), true);
        return projectiles[0];
    }

    public virtual Projectile[] instantiateProjectiles(string a_projectile, Vector2 a_position, Vector2 a_target, float a_velocity, float a_spread, float a_spreadAccuracy, float a_velocitySpread, int a_number)
    {
        // One Photon view id per projectile; a_number must be at least one because the callee
        // seeds its random generator from ids[0].
        int[] ids = new int[a_number];
        for(int i=0; i<ids.Length; i++)
            ids[i] = PhotonNetwork.AllocateViewID();
        float theta = GameMathHelper.getInstance().getDirectionBetween(a_target, a_position);
        return instantiateMultipleProjectiles(a_projectile, a_position, theta, a_spread, a_spreadAccuracy, a_velocity, a_velocitySpread, ids, Time.time);
    }

    public virtual Projectile[] instantiateProjectilesWithRandomPosition(string a_projectile, Vector2 a_originPosition, Vector2 a_velocity, float a_positionSpreadRadius, int a_number)
    {
        int[] ids = new int[a_number];
        for(int i=0; i<ids.Length; i++)
            ids[i] = PhotonNetwork.AllocateViewID();
        return instantiateMultipleProjectilesWithRandomPosition(a_projectile, a_originPosition, a_velocity, a_positionSpreadRadius, ids, Time.time);
    }

    [RPC]
    protected virtual Projectile[] instantiateMultipleProjectilesWithRandomPosition(string a_projectile, Vector2 a_originPosition, Vector2 a_velocity, float positionSpreadRadius, int[] a_photonIds, float a_creationTime)
    {
        // Ids and creation time are forwarded unchanged, so every client builds projectiles under
        // the same view ids.
        if (PhotonNetwork.isMasterClient)
            photonView.RPC("instantiateMultipleProjectilesWithRandomPosition", PhotonTargets.Others, a_projectile, a_originPosition, a_velocity, positionSpreadRadius, a_photonIds, a_creationTime);

        // Seeding from the first view id makes every client that receives the same ids compute the
        // same positions.
        System.Random rand = new System.Random(a_photonIds[0]);
        Vector3[] positions = new Vector3[a_photonIds.Length];
        for(int i=0; i<positions.Length; i++){
            // The angle is uniform over a full turn and the radius uniform up to
            // positionSpreadRadius, so points cluster towards the origin. With radius 2 and draws
            // 0.25 and 0.5, the angle is π/2, the radius 1, and the offset about (0, 1).
            double theta = rand.NextDouble() * Math.PI * 2;
            double radius = rand.NextDouble() * (positionSpreadRadius);
            // The Vector2 sum is widened to a Vector3 with z = 0 for createNewProjectiles.
            positions[i] = a_originPosition + new Vector2((float)(Math.Cos(theta) * radius), (float)(Math.Sin(theta) * radius));
        }


        Projectile[] projectiles = ProjectileCreator.getInstance().createNewProjectiles(a_projectile, positions, a_photonIds, OwningPlayer);
        if (projectiles != null)
        {
            for (int i = 0; i < a_photonIds.Length; i++)
            {
                // Every projectile in the batch gets the same velocity, applied with false as the
                // flag.
                projectiles[i].setVelocity(a_velocity, false);
                // Only the master calls create with the shared creation time.
                if(PhotonNetwork.isMasterClient)
                    projectiles[i].create(a_creationTime);
            }
        }
        else
            Debug.Log("The projectile " + a_projectile + " could not be found");

        return projectiles;
    }

    [RPC]
    protected Projectile[] instantiateMultipleProjectiles(string a_projectile, Vector2 a_position, float a_theta, float a_spread, float a_spreadAccuracy, int[] a_photonIds, float a_creationTime)
    {
        // Forwards to the nine-argument overload with velocity and velocity spread set to zero.
        return instantiateMultipleProjectiles(a_projectile, a_position, a_theta, a_spread, a_spreadAccuracy, 0, 0, a_photonIds, Time.time);
    }

    [RPC]
    protected virtual Projectile[] instantiateMultipleProjectiles(string a_projectile, Vector2 a_position, float a_theta, float a_spread, float a_spreadAccuracy, float a_velocity, float a_velocitySpread, int[] a_photonIds, float a_creationTime)
    {
        if (PhotonNetwork.isMasterClient)
        {
            // When both velocity values are zero, the seven-argument form is sent; receivers
            // handle it by calling this overload with zeros, which gives the same result.
            if (a_velocity == 0 && a_velocitySpread == 0)
                photonView.RPC("instantiateMultipleProjectiles", PhotonTargets.Others, a_projectile, a_position, a_theta, a_spread, a_spreadAccuracy, a_photonIds, a_creationTime);
            else
                photonView.RPC("instantiateMultipleProjectiles", PhotonTargets.Others, a_projectile, a_position, a_theta, a_spread, a_spreadAccuracy, a_velocity, a_velocitySpread, a_photonIds, a_creationTime);
        }

        Projectile[] projectiles = ProjectileCreator.getInstance().createNewProjectiles(a_projectile, a_position, a_photonIds, OwningPlayer);
        if (projectiles != null)
        {
            float theta = 0;
            // Seeded from the first view id; spread distortion and speed draws are consumed in the
            // same order on every client, so their results match.
            System.Random rand = new System.Random(a_photonIds[0]);
            for (int i = 0; i < a_photonIds.Length; i++)
            {
                // A single projectile uses a_theta exactly, with no distortion and no random draw.
                if(a_photonIds.Length == 1)
                {
                    theta = a_theta;
                }else{ 
                    // Angles are spread evenly from a_theta - a_spread/2 to a_theta + a_spread/2.
                    // For example, a_theta 1.0, spread 0.4 and three ids give 0.8, 1.0 and 1.2,
                    // each then distorted by a_spreadAccuracy.
                    theta = a_theta - a_spread/2 + a_spread*(((float) i)/((float)(a_photonIds.Length-1)));
                    GameMathHelper.getInstance().distortDirectionWithSeed(ref theta, a_spreadAccuracy, rand);
                }
                // With zero speed spread no random number is drawn, and every projectile gets
                // a_velocity exactly.
                if(a_velocitySpread == 0)
                    projectiles[i].setVelocity(GameMathHelper.getInstance().polarToCartesian(theta, a_velocity), false);
                else{
                    // Speed is uniform in [v - s, v + s). For example, v = 10, s = 2 and a draw of
                    // 0.25 give 8 + 0.25 × 4 = 9.
                    float actualVel = a_velocity - a_velocitySpread + (float) rand.NextDouble() * (a_velocity + a_velocitySpread - (a_velocity - a_velocitySpread));
                    projectiles[i].setVelocity(GameMathHelper.getInstance().polarToCartesian(theta, actualVel), false);
                }
                if(PhotonNetwork.isMasterClient)
                    projectiles[i].create(a_creationTime);
            }
            return projectiles;
        }
        else
            Debug.Log("The projectile " + a_projectile + " could not be found");

        return null;
    }

    [RPC]
    protected Projectile[] instantiateMultipleHitscanProjectiles(string a_projectile, Vector2 a_position, Vector2 a_target, int[] a_photonIds, float a_creationTime)
    {
        if (PhotonNetwork.isMasterClient)
            photonView.RPC("instantiateMultipleHitscanProjectiles", PhotonTargets.Others, a_projectile, a_position, a_target, a_photonIds, a_creationTime);

        Projectile[] projectiles = ProjectileCreator.getInstance().createNewProjectiles(a_projectile, a_position, a_photonIds, OwningPlayer);
        if (projectiles != null)
        {
            for (int i = 0; i < a_photonIds.Length; i++)
            {
                // a_target is applied directly as each projectile's velocity vector.
                projectiles[i].setVelocity(a_target, false);
                if(PhotonNetwork.isMasterClient)
                    projectiles[i].create(a_creationTime);
            }
            return projectiles;
        }
        else
            Debug.Log("The projectile " + a_projectile + " could not be found");

        return null;
    }
    
    public virtual Projectile instantiateProjectileWithNameAt(string a_name, Vector2 a_position, Vector2 a_velocity)
    {
        return instantiateProjectileWithNameAndRotation(a_name, a_position, a_velocity);
    }

    /// <summary>
    /// Only the master creates the projectile: it sets the owner, sets the velocity with true as
    /// the flag, and calls create at the current time. On other clients it logs an error and
    /// returns null.
    /// </summary>
    public virtual Projectile instantiateProjectileWithNameAndRotation(string a_name, Vector2 a_position, Vector2 velocity)
    {
        if (PhotonNetwork.isMasterClient)
        {
            Projectile p = ProjectileCreator.getInstance().createNewProjectile(a_name, a_position);
            if(p != null)
            {
                p.setOwningPlayer(OwningPlayer);
                p.setVelocity(velocity, true);
                p.create(Time.time);
            }else{
                Debug.Log("The projectile " + a_name + " could not be found");
            }
            return p;
        }else{
            Debug.LogError("projectiles cannot be instantiated on client side");
            return null;
        }
    }

    public AudioSource playSoundWithVolume(string a_name, float a_volume, bool a_network)
    {
		// Remote clients receive playSoundAt with network false, which plays at the plain sfx
		// volume, because a_volume is not sent.
		if (a_network && PhotonNetwork.isMasterClient)
			photonView.RPC("playSoundAt", PhotonTargets.Others, a_name, transform.position, false);
        GameObject soundHolder = instantiateSoundAt(a_name, transform.position, false);
        AudioSource s = soundHolder != null ? soundHolder.GetComponent<AudioSource>() : null;
        if (s != null)
        {
            // The volume is scaled by the sfx option; for example, 0.5 × 0.8 gives 0.4. An
            // AudioCleaner is added once playback starts.
            s.volume = a_volume * Options.getSfxVolume();
            s.Play();
            s.gameObject.AddComponent<AudioCleaner>();
        }
        return s;
    }

    public GameObject playSound(string a_name, bool a_network)
    {
		if (a_name == null)
			throw new ArgumentNullException ("a_name", "Name of sound cannot be null");
		if (a_name.Length == 0)
			throw new ArgumentException ("Name of sound cannot be empty", "a_name");
        return playSoundAt(a_name, transform.position, a_network);
    }

    [RPC]
    public GameObject playSoundAt(string a_name, Vector3 a_position, bool a_network)
    {
		if (a_name == null)
			throw new ArgumentNullException ("a_name", "Name of sound cannot be null");
		if (a_name.Length == 0)
			throw new ArgumentException ("Name of sound cannot be empty", "a_name");
		if (a_network && PhotonNetwork.isMasterClient)
			photonView.RPC ("playSoundAt", PhotonTargets.Others, a_name, a_position, false);
		
		// The holder is always created locally without networking, because any broadcast has
		// already been sent above.
		GameObject soundHolder = instantiateSoundAt (a_name, a_position, false);
		if (soundHolder != null) {
			AudioSource source = soundHolder.GetComponent<AudioSource> ();
			source.volume = Options.getSfxVolume ();
			source.Play ();
			soundHolder.AddComponent<AudioCleaner> ();
		}
		return soundHolder;
    }

    public GameObject playSoundWithParent(string a_name, Transform a_parent, bool a_network)
    {
        // Networking only happens when the parent has its own PhotonView, since receivers find the
        // parent by that view id; otherwise the sound plays only locally.
        if(a_network && PhotonNetwork.isMasterClient && a_parent.GetComponent<PhotonView>() != null)
        { 
            photonView.RPC("playSoundWithParentId", PhotonTargets.Others, a_name, a_parent.GetComponent<PhotonView>().viewID);
        }
        if(!Options.SfxMuted){
            // Sounds are skipped entirely while sfx is muted. The spawned sound is re-parented and
            // moved to the parent's origin before it plays.
            GameObject s = m_loadedLuaComponent.instantiatePreloadedSound(a_name);
            if (s != null)
            {
                s.name = a_name;
                s.transform.parent = a_parent;
                s.transform.localPosition = Vector3.zero;
                AudioSource source = s.GetComponent<AudioSource>();
                source.volume = Options.getSfxVolume();
                source.Play();
                s.AddComponent<AudioCleaner>();
                return s;
            }
        }
        return null;
    }

    [RPC]
    public GameObject playSoundWithParentId(string a_name, int a_parent)
    {
        // On the receiving side an unknown view id is ignored and null is returned.
        PhotonView view = PhotonView.Find(a_parent);
        if (view == null)
            return null;
        return playSoundWithParent(a_name, view.transform, false);
    }

    public GameObject instantiateSound(string a_name, bool a_network)
    {
        if (a_name == null)
            throw new ArgumentNullException("a_name");
        if (a_name.Length == 0)
            throw new ArgumentException("sound name cannot be empty", "a_name");
        return instantiateSoundAt(a_name, transform.position, a_network);
    }

    [RPC]
    public GameObject instantiateSoundAt(string a_name, Vector3 a_position, bool a_network)
    {
        if (a_name == null)
            throw new ArgumentNullException("a_name");
        if (a_name.Length == 0)
            throw new ArgumentException("sound name cannot be empty", "a_name");
        // Unlike the playSound methods, this only spawns and names the object and sets its volume;
        // it neither calls Play nor adds an AudioCleaner.
        if(a_network && PhotonNetwork.isMasterClient)
            photonView.RPC("instantiateSoundAt", PhotonTargets.Others, a_name, a_position, false);

        if(!Options.SfxMuted){
            // Returns null when muted; an object without an AudioSource is still returned, just
            // without a volume change.
            GameObject s = m_loadedLuaComponent.instantiatePreloadedSound(a_name, a_position);
            if (s != null){
                s.name = a_name;
                AudioSource source = s.audio;
                if(source != null)
                    source.volume = Options.getSfxVolume();
            }
            return s;
        }
        return null;
    }

    public GameObject instantiateSoundWithParent(string a_name, Transform a_parent, bool a_network)
    {
        // Same parenting rule as playSoundWithParent: the parent needs a PhotonView for other
        // clients to receive it.
        if(a_network && PhotonNetwork.isMasterClient && a_parent.GetComponent<PhotonView>() != null)
        { 
            photonView.RPC("instantiateSoundWithParentId", PhotonTargets.Others, a_name, a_parent.GetComponent<PhotonView>().viewID);
        }
        if(!Options.SfxMuted){
            // The object is placed at the parent's origin, with no Play call and no AudioCleaner.
            GameObject s = m_loadedLuaComponent.instantiatePreloadedSound(a_name);
            if (s != null)
            {
                s.name = a_name;
                s.transform.parent = a_parent;
                s.transform.localPosition = Vector3.zero;
                AudioSource source = s.audio;
                if(source != null)
                    source.volume = Options.getSfxVolume();
            }
            return s;
        }
        return null;
    }

    [RPC]
    GameObject instantiateSoundWithParentId(string a_name, int a_parent)
    {
        PhotonView view = PhotonView.Find(a_parent);
        if (view == null)
            return null;
        return instantiateSoundWithParent(a_name, view.transform, false);
    }

    public GameObject instantiateParticle(string a_name, bool a_network = false)
    {
        return instantiateParticleAt(a_name, transform.position, transform.rotation, a_network);
    }

    [RPC]
    public GameObject instantiateParticleAt(string a_name, Vector3 a_position, Quaternion a_rotation, bool a_network)
    {
        // The original a_network value is forwarded, but receivers are not master, so the check
        // above stops them from sending it again.
        if (a_network && PhotonNetwork.isMasterClient)
        { 
            photonView.RPC("instantiateParticleAt", PhotonTargets.Others, a_name, a_position, a_rotation, a_network);
        }
        // Particles need the loaded component's preloaded prefabs, so calling this before
        // setLuaFileName logs an error and throws.
        if (m_loadedLuaComponent == null)
        {
            Debug.LogError("The lua component " + m_luaFileName + " had no loadedLuaComponent", this);
            throw new InvalidOperationException("The lua component " + m_luaFileName + " had no loadedLuaComponent");
        }
        GameObject p = m_loadedLuaComponent.getPreloadedParticle(a_name);
        if (p != null)
        {
            // The preloaded prefab is copied at the given pose, and a PrefabCleaner is attached to
            // the copy.
            p = (GameObject)Instantiate(p, a_position, a_rotation);
            p.name = a_name;
            p.AddComponent<PrefabCleaner>();
        }else{
            Debug.LogError("Found no particle called " + a_name);
        }
        return p;
    }

    [RPC]
    public GameObject instantiateParticleAtWithDirection(string a_name, Vector3 a_position, float a_direction, bool a_network)
    {
        if (a_network && PhotonNetwork.isMasterClient)
        { 
            photonView.RPC("instantiateParticleAtWithDirection", PhotonTargets.Others, a_name, a_position, a_direction, a_network);
        }
        if (m_loadedLuaComponent == null)
        {
            Debug.LogError("The lua component " + m_luaFileName + " had no loadedLuaComponent", this);
            throw new InvalidOperationException("The lua component " + m_luaFileName + " had no loadedLuaComponent");
        }
        GameObject p = m_loadedLuaComponent.getPreloadedParticle(a_name);

        if (p != null)
        {
            // a_direction is an angle in radians in the XY plane, and LookRotation turns the
            // prefab's forward axis towards it; for example, 0 gives v = (1, 0, 0).
            Vector3 v = new Vector3(Mathf.Cos(a_direction), Mathf.Sin(a_direction), 0);
            p = (GameObject)Instantiate(p, a_position, Quaternion.LookRotation(v, Vector3.up));
            p.name = a_name;
            p.AddComponent<PrefabCleaner>();
        }else{
            Debug.LogError("Found no particle called " + a_name);
        }
        return p;
    }

    public GameObject instantiateParticleWithParent(string a_name, Transform a_parent, bool a_network)
    {
        if(a_network && PhotonNetwork.isMasterClient && a_parent.GetComponent<PhotonView>() != null)
        { 
            photonView.RPC("instantiateParticleWithParentId", PhotonTargets.Others, a_name, a_parent.GetComponent<PhotonView>().viewID);
        }
        // The copy is spawned at the parent's world position and rotation, then parented so it
        // follows the parent; unlike instantiateParticleAt, no PrefabCleaner is added.
        GameObject ret = (GameObject)Instantiate(m_loadedLuaComponent.getPreloadedParticle(a_name), a_parent.position, a_parent.rotation);
        if (ret != null)
        {
            ret.transform.parent = a_parent;
            ret.name = a_name;
        }
        return ret;
    }

    [RPC]
    public GameObject instantiateParticleWithParentId(string a_name, int a_parent)
    {
        PhotonView view = PhotonView.Find(a_parent);
        if (view == null)
            return null;
        return instantiateParticleWithParent(a_name, view.transform, false);
    }

    public GameObject instantiateParticleWithParentAt(string a_name, Transform a_parent, Vector3 a_localPosition, Quaternion a_localRotation, bool a_network)
    {
        if(a_network && PhotonNetwork.isMasterClient && a_parent.GetComponent<PhotonView>() != null)
        { 
            photonView.RPC("instantiateParticleWithParentIdAt", PhotonTargets.Others, a_name, a_parent.GetComponent<PhotonView>().viewID, a_localPosition, a_localRotation);
        }
        // A missing prefab is logged and gives null before any copy is made.
        GameObject prefab = m_loadedLuaComponent.getPreloadedParticle(a_name);
        if (prefab == null)
        {
            Debug.LogError("Found no particle called " + a_name, this);
            return null;

        }
        // The local position and rotation are set after parenting, so they are relative to
        // a_parent.
        GameObject ret = (GameObject)Instantiate(prefab);
        ret.transform.parent = a_parent;
        ret.transform.localPosition = a_localPosition;
        ret.transform.localRotation = a_localRotation;
        ret.name = a_name;
        return ret;
    }

    [RPC]
    public GameObject instantiateParticleWithParentIdAt(string a_name, int a_parent, Vector3 a_localPosition, Quaternion a_localRotation)
    {
        PhotonView view = PhotonView.Find(a_parent);
        if (view == null)
            return null;
        return instantiateParticleWithParentAt(a_name, view.transform, a_localPosition, a_localRotation, false);
    }

    public Explosion createExplosionWithSource(Vector2 a_position, float a_damage, float a_radius, float a_knockback, string source)
    {
        if (!PhotonNetwork.isMasterClient)
            throw new InvalidOperationException("Cannot create explosions on client");

        // The prefab is loaded from Resources on every call and spawned with an identity rotation
        // (all-zero quaternion).
        Explosion e = ((GameObject)Instantiate(Resources.Load("Prefabs/Explosion"), a_position, new Quaternion())).gameObject.GetComponent<Explosion>();

        if (e == null)
            return null;
        e.setDamage(a_damage);
        e.setRadius(a_radius);
        e.setSourcePlayer(OwningPlayer);
        e.setSourceWeapon(source);
        e.knockback = a_knockback;
        return e;
    }

    [RPC]
    public void saveParticle(string a_name)
    {
        // The master forwards the request and every client then detaches the matching child from
        // its own hierarchy.
        if(PhotonNetwork.isMasterClient)
            photonView.RPC("saveParticle", PhotonTargets.Others, a_name);
        saveParticle(a_name, transform);
    }

    public void setShaderFloat(string paramName, float value, bool networkSynch)
    {
        if (networkSynch)
        {
            // With sync on, the RPC targets all clients including this one, so the local change
            // also arrives through the RPC rather than a direct call.
            photonView.RPC("setShaderFloat", PhotonTargets.All, paramName, value);
        }else{ 
            setShaderFloat(paramName, value);
        }
    }

    [RPC]
    private void setShaderFloat(string paramName, float value)
    {
        // Accessing Renderer.material gives each renderer its own material instance, so shared
        // materials on other objects are left unchanged.
        foreach (Renderer tr in GetComponentsInChildren<Renderer>())
        {
            tr.material.SetFloat(paramName, value);
        }
    }

	/// <summary>
	/// Depth-first search under the given transform; every child with a matching name is detached
	/// with its particle systems stopped and a PrefabCleaner attached, and the search does not
	/// descend into a matched child.
	/// </summary>
	private void saveParticle(string a_name, Transform transform)
    {
        foreach (Transform t in transform)
        {
            if (t.name == a_name)
            {
                t.gameObject.AddComponent<PrefabCleaner>();
                foreach (ParticleSystem p in t.GetComponents<ParticleSystem>())
                {
                    p.Stop();
                }
                t.transform.parent = null;
            }else{
                saveParticle(a_name, t);
            }
        }
    }

    /// <summary>
    /// Local-only version of the detach step for an object the caller already holds.
    /// </summary>
    public void savePrefab(GameObject a_prefab)
    {
        a_prefab.AddComponent<PrefabCleaner>();
        foreach (ParticleSystem p in a_prefab.GetComponents<ParticleSystem>())
        {
            p.Stop();
        }
        a_prefab.transform.parent = null;
    }

    void OnReceivedAllLuaComponents(PhotonPlayer a_pp)
    {
        // Sends this object's Lua file name to that one player, so their copy runs setLuaFileName
        // and binds the same script.
        photonView.RPC("setLuaFileName", a_pp, m_luaFileName);
    }

    public virtual void OnDestroy()
    {
        // Destroys the renderer's material instance when the component is destroyed.
        if (renderer != null)
            DestroyImmediate(renderer.material);
    }
}

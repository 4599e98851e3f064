using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// This script defines a player on the client side.
/// This includes physical attributes, user input, server interactions and otherwise player related things
/// </summary>
public class Player : DamageableEntity
{
    #region Constants

    public const float CAMERA_FACING_ANGLE = 70.0f;
    public const float GROUND_TURNING_SPEED = 300.0f;
    public const float AIR_TURNING_SPEED = 6.0f;
    public const float GRAVITY_TURNING_MAXIMUM = 300.0f;

    public const string TEAMMATE_PARAMETER = "_is_teammate";
    public const string TEAM_COLOR_PARAMETER = "_team";

	/// <summary>
	/// The foot height, in the avatar's local space, whose downward crossing triggers a step sound.
	/// </summary>
	private const float FOOT_AUDIO_Y_TRIGGER = -0.07f;
	
    #endregion Constants

    #region FunctionFields

    /// <summary>
    /// Expected range is 0 to 1; see jump for how it blends.
    /// </summary>
    public float m_jumpDirectedByGravity = 1.0f;
    public float m_standingRadius = 0.7f;
    public float m_invunerabilityTime = 3.0f;
    public float m_spawnDelay = 2.0f;
    public float m_showSpawnEffectDelay = 1.0f;

	public readonly Color NAMEPLATE_COLOR_CUBE = Color.blue;
	public readonly Color NAMEPLATE_COLOR_PRISM = Color.red;
	public readonly Color NAMEPLATE_COLOR_FRIENDLY = Color.green;
	public readonly Color NAMEPLATE_COLOR_HOSTILE = Color.white;
	#endregion FunctionFields

	private RelativeBuff m_jetpackBuff = new RelativeBuff("gravityScale", -0.7f);


    #region LogicFields

    /// <summary>
    /// Infinity means no spawn is pending. Any other value is the Time.time at which the master
    /// spawns the player.
    /// </summary>
    private float m_timeToSpawn = Mathf.Infinity;

    private float m_timeToShowSpawnEffect = Mathf.Infinity;

    #endregion LogicFields


    #region Properties

    public Utility Utility
    {
        get;
        private set;
    }

    public GameObject Nameplate { get; private set; }

    public GravityBody GravityBody
    {
        get;
        private set;
    }

    public AbstractPlanet CurrentPlanet
    {
        get;
        private set;
    }

    public bool PlayerIsEnabled
    {
        get;
        private set;
    }

    public List<AssistData> Assists
    {
        get;
        private set;
    }

    public GraphicalChildComponents GraphicalChildComponents
    {
        get;
        private set;
    }
    
    public PhotonPinger Ping
    {
        get;
        private set;
    }

    public DamageableEntitySounds DamabeableEntitySounds
    {
        get;
        private set;
    }

    #endregion Properties

    public Vector3 m_shootPoint;

    public GameObject m_jumpingParticles;

    public GameObject m_explosion;

    public GameObject m_graphicalChild;


    public TwoWeaponSystem m_weaponSystem;

    public float m_currentRunningSpeed;

    public float m_inheritedGroundSpeed;

    public float m_standingPoint;

    public float m_maxStandingAngle;

    public AudioClip[] m_jumpSounds;

    public AudioClip[] m_landSounds;

    /// <summary>
    /// The threshold on the surface-normal part of a push above which the player is knocked off a
    /// planet.
    /// </summary>
    public float m_planetKnockbackGrip;
    public SphereCollider m_generalCollider;
    public SphereCollider m_planetColllider;
    public GameObject m_spawnEffect;

    /// <summary>
    /// The different keystates determine what keyevents tiggers them
    /// </summary>
    public enum ButtonState : int
    {
        Up = 0,  //When Keyup is first triggered on a key
        Released, //Every frame that Keyup is active
        Down, //When Keydown is first triggered on a key
        Pressed // Every frame that Keydown is active
    }

    public enum SoundTypes : int
    {
        Jump,
        Land
    }


    //Network stuff
    private int m_positionUpdate;

    private float m_lastHurtSoundStart;

    //Physics and mechanics
    private bool m_isJumping;
    private float m_lastJumpTime;

    private Animator m_animator;
    private Stats m_stats;

    private GameObject m_jumpEffect;

    //Audio
    private AudioSource m_audioSource;
    private Action m_leftFootAudio;
    private Action m_rightFootAudio;
    private Transform m_leftFoot;
    private Transform m_rightFoot;
    private float m_leftFootLastY;
    private float m_rightFootLastY;

    //HUD
    private HurtIndicator m_hurtIndicator;

    private PlayerInputs m_inputs;
    private TeamVisual[] m_teamVisuals;

    #region Init

    /// <summary>
    /// Awake is called when the script is first initialized
    /// </summary>
    public override void Awake()
    {
        //Ensure that players are never destroyed on level loads
        DontDestroyOnLoad(this);

        base.Awake();

        Assists = new List<AssistData>();

        //Initializing basic stats
        m_stats = this.GetOrAddComponent<Stats>();
        m_stats.setBaseStat("maxRunningSpeed", 16.0f);
        m_stats.setBaseStat("runningAcceleration", 100.0f);
        m_stats.setBaseStat("runningDrag", 70.0f);
        m_stats.setBaseStat("standingHeightOffset", 0.6f);
        m_stats.setBaseStat("jumpStrength", 15.0f);
        m_stats.setBaseStat("runningLimitJump", 40.0f);
        m_stats.setBaseStat("airAcceleration", 24.0f);
        m_stats.setBaseStat("maxAirSpeed", 10.0f);
        m_stats.setBaseStat("jumpMaxDuration", 0.5f);
        m_stats.setBaseStat("groundFriction", 40.0f);
        m_stats.setBaseStat("gravityMass", 14.0f);

        m_weaponSystem = gameObject.GetComponent<TwoWeaponSystem>();

        (GravityBody = gameObject.GetComponent<GravityBody>()).enabled = false;

        m_audioSource = GetComponent<AudioSource>();
        // Only the owner picks the avatar; setGraphicalChild passes the choice on to the other
        // clients.
        if (photonView.isMine)
        {
            setGraphicalChild(LocalPlayerProfile.getInstance().AvatarPrefabName);
        }

        Ping = gameObject.GetOrAddComponent<PhotonPinger>();

        DamabeableEntitySounds = GetComponent<DamageableEntitySounds>();

        //Set initial settings
        gameObject.tag = "Player";
        // The GameObject takes the owning Photon player's name.
        name = photonView.owner.name;
        ServerData.getInstance().addPlayerAsConnected(photonView.owner, this);

        // The player starts disabled and dead, local only, so Awake sends no RPCs. Revival comes
        // through the spawn flow.
        enablePlayer(false, true);
        setIsDead(true, true);

        m_inputs = this.GetOrAddComponent<PlayerInputs>();
        m_inputs.allListeners += onButtonStatusChanged;
        m_inputs.allListeners += m_weaponSystem.onButtonStateChange;

    }

    /// <summary>
    /// Called when an object is instantiated on the network
    /// </summary>
    /// <param name="a_pmi"></param>
    private void OnPhotonInstantiate(PhotonMessageInfo a_pmi)
    {
        // Instantiation data carries the SteamId as two ints: index 0 is the low 32 bits and index
        // 1 is the high 32 bits. For example, high 1 and low -1 give 0x1_FFFFFFFF.
        if (photonView.instantiationData != null && photonView.instantiationData.Length > 0)
        {
            long steamID = (int)photonView.instantiationData[1];
            steamID = steamID << 32;
            // The (uint) cast keeps a negative low half from sign-extending over the high half
            // when the two halves are OR'd together.
            steamID = steamID | (uint)(int)photonView.instantiationData[0];
            photonView.owner.SteamId = (ulong)steamID;
        }
    }

    /// <summary>
    /// Tells if the player is dead
    /// </summary>
    /// <param name="status">The new state value</param>
    [RPC]
    public override void setIsDead(bool status, bool a_localOnly = false)
    {
        base.setIsDead(status, a_localOnly);

        // Coming back to life always refills health.
        if (!status)
        {
            m_curHealth = m_maxHealth;
        }
    }

    /// <summary>
    /// OnLevelWasLoaded is called after a new level is loaded
    /// </summary>
  	public void OnLevelWasLoaded()
    {
        // The player survives level loads, so its team and assists must be reset for the new
        // level.
        setTeam(Team.Unteamed);
        Assists = new List<AssistData>();
    }

    /// <summary>
    /// Unequipps all items that need destruction
    /// </summary>
    public void OnDestroy()
    {
        m_weaponSystem.unequipAllWeapons(false);
        unequipUtilityLocally();

        if (Nameplate != null)
        {
            Destroy(Nameplate);
        }

        if (renderer != null)
        {
            DestroyImmediate(renderer.material);
        }

    }

    #endregion Init

    #region Network

    /// <summary>
    /// Updates the game state by sending or recieving updates on the network
    /// </summary>
    /// <param name="a_stream">The stream used for sendning and recieving information</param>
    /// <param name="a_pmi">Metadata about the packet</param>
    private void OnPhotonSerializeView(PhotonStream a_stream, PhotonMessageInfo a_pmi)
    {
        // The dead flag is serialized first on both sides. When it is true, the writer and the
        // reader both stop here, so every later field is only present for live, enabled players.
        bool isDead = getIsDeadOrInactive();
        a_stream.Serialize(ref isDead);

        if (isDead)
        {
            return;
        }

        // Stream layout after the dead flag: planet view id (0 means not on a planet), then either
        // world position and velocity or running speed, standing point and inherited speed, then
        // the graphical child's Y rotation. Reader and writer must keep exactly this order.
        int planetViewID = 0;
        if (a_stream.isWriting && CurrentPlanet != null)
        {
            try
            {
                planetViewID = CurrentPlanet.photonView.viewID;
            }
            catch (NullReferenceException)
            {
                Debug.Log("Planet \"" + CurrentPlanet.name + "\" did not have a photonView.");
            }
        }

        a_stream.Serialize(ref planetViewID);
        if (a_stream.isReading)
        {
            if (CurrentPlanet == null)
            {
                if (planetViewID != 0)
                {
                    // Velocity is read before the planet is set because setCurrentPlanet makes the
                    // body kinematic.
                    Vector3 curVelocity = rigidbody.velocity;
                    AbstractPlanet newPlanet = setCurrentPlanetFromId(planetViewID);

                    if (photonView.isMine)
                    {
                        float diff = Vector2.Dot(curVelocity, newPlanet.getGlobalNormal(newPlanet.globalPositionToPoint(transform.position)));
                        // Landing volume is the approach speed along the surface normal divided by
                        // the maximum force, capped at 1. For example, a dot of -15 with a maximum
                        // of 30 gives 0.5.
                        playRandomSound(SoundTypes.Land, Mathf.Min(1, diff / -AbstractPlanet.LANDING_SOUND_MAXIMUM_FORCE));
                    }

                    if (CurrentPlanet == null)
                    {
                        Debug.LogError("During player network serialization, failed to find planet " + planetViewID + ". Serializations might become mismatched from now on");
                    }
                }
            }
            else if (planetViewID == 0)
            {
                setCurrentPlanetToNull();
            }
            else
            {
                if (CurrentPlanet.photonView.viewID != planetViewID)
                {
                    setCurrentPlanetFromId(planetViewID);
                    if (CurrentPlanet == null)
                    {
                        Debug.LogError("During player network serialization, failed to find planet " + planetViewID + ". Serializations might become mismatched from now on");
                    }
                }
            }
        }

        // Off a planet the player is synced in world space. On a planet only the surface-relative
        // floats go over the wire, and remote copies pass them to movePlayerAlongSurface in
        // Update.
        if (CurrentPlanet == null || planetViewID == 0)
        {
            Vector2 position = transform.position;
            a_stream.Serialize(ref position);
            Vector2 velocity = rigidbody.velocity;
            a_stream.Serialize(ref velocity);

            if (a_stream.isReading)
            {
                transform.position = position;
                // A kinematic body (disabled, or parented to a planet) keeps its own velocity and
                // only takes the position.
                if (!rigidbody.isKinematic)
                {
                    rigidbody.velocity = velocity;
                }

            }
        }
        else
        {
            a_stream.Serialize(ref m_currentRunningSpeed);
            a_stream.Serialize(ref m_standingPoint);
            a_stream.Serialize(ref m_inheritedGroundSpeed);
        }

        // The rotation is written even without a graphical child (as zero), so the stream length
        // does not depend on the avatar being loaded.
        Vector3 playerRotation = m_graphicalChild == null ? Vector3.zero : m_graphicalChild.transform.localEulerAngles;
        float graphicalChildYRotation = playerRotation.y;
        a_stream.Serialize(ref graphicalChildYRotation);

        if (a_stream.isReading && m_graphicalChild != null)
        {
            playerRotation.y = graphicalChildYRotation;
            m_graphicalChild.transform.localEulerAngles = playerRotation;
        }

    }

    #endregion Network

    #region Physics


    #region Getters

    /// <summary>
    /// Gets and sets the stats
    /// </summary>
    public Stats Stats
    {
        get { return m_stats; }

    }

    /// <summary>
    /// Gets and sets all the buffs on the entity
    /// </summary>
    public BuffHandler Buffs
    {
        get { return m_stats.Buffs; }
        set { m_stats.Buffs = value; }
    }

    public bool IsJumping
    {
        get
        {
            return m_isJumping;
        }
        set
        {
            if (!value)
            {
                stopJumping();
            }
            m_isJumping = value;

            setAnimatorBool("IsJumping", value);
        }
    }
    #endregion Getters

    /// <summary>
    /// Returns the speed of the player for outher scripts.
    /// Depending on if the player is on a planet or not the speed
    /// is returned in different formats.
    /// </summary>
    /// <returns></returns>
    public Vector2 getSpeed()
    {
        if (CurrentPlanet != null)
        {
            Vector2 planetTangent = CurrentPlanet.transform.TransformDirection(CurrentPlanet.getPlanetTangent(m_standingPoint).normalized);
            return planetTangent * (m_currentRunningSpeed + m_inheritedGroundSpeed);
        }
        return rigidbody.velocity;
    }

    /// <summary>
    /// Enables a player to instantly die, for testing purposes.
    /// This should be removed / disabled before release.
    /// </summary>
    /// 
    [RPC]
    public void killMePlease()
    {
        if (PhotonNetwork.isMasterClient)
        {
            receiveDamage(999, this, "Suicide");
        }
        else
        {
            photonView.RPC("killMePlease", PhotonTargets.MasterClient);
        }
    }

    public override float receiveDamage(float a_value, Player a_inflictingPlayer, string a_source)
    {
        float damage = base.receiveDamage(a_value, a_inflictingPlayer, a_source);

        // The killing blow ends in onDeath and is not added as an assist.
        if (m_curHealth <= 0 && !m_isDead)
        {
            onDeath(a_inflictingPlayer, a_source);
        }
        else
        {
            //Register damage sources for assists
            if (a_inflictingPlayer != null && a_inflictingPlayer != this)
            {
                int i = 0;
                for (; i < Assists.Count; i++)
                {
                    if (Assists[i].getPlayer() == a_inflictingPlayer)
                    {
                        Assists[i].addDamage(a_value);
                        break;
                    }
                }
                // The loop ran to the end, so this attacker has no entry yet.
                if (i == Assists.Count)
                {
                    Assists.Add(new AssistData(a_inflictingPlayer, a_value));
                }
            }
        }

        return damage;
    }

    [RPC]
    public override void setCurrentHealth(float a_value)
    {
        // The hurt indicator shows only on the owning client and only for a drop. It is measured
        // before base updates m_curHealth.
        if (!m_isDead && photonView.isMine && m_hurtIndicator != null && a_value < m_curHealth)
        {
            m_hurtIndicator.addHurtLevel(m_curHealth - a_value);
        }

        base.setCurrentHealth(a_value);
    }

    public float getGeneralColliderRadius()
    {
        return m_generalCollider.radius;
    }

    public float getPlanetColliderRadius()
    {
        return m_planetColllider.radius;
    }

    public override bool getIsDeadOrInactive()
    {
        return m_isDead || !PlayerIsEnabled;
    }

    public virtual void Update()
    {
        if (PhotonNetwork.isMasterClient)
        {
            // The master also catches health that reached zero without a damage call, and counts
            // it as a death by the player itself.
            if (m_curHealth <= 0 && !m_isDead)
            {
                onDeath(this, "Unknown");
            }
            else if (getIsDeadOrInactive() && m_timeToSpawn <= Time.time)
            {
                // The timer is cleared before spawn so the spawn fires once.
                m_timeToSpawn = Mathf.Infinity;
                spawn();
            }
        }

        if (!getIsDeadOrInactive())
        {
            if (Nameplate != null)
            {
                Nameplate.transform.position = transform.position + new Vector3(0,1.5f,0);
            }
            if (photonView.isMine)
            {
                if (CurrentPlanet == null)
                {
                    if (m_isJumping && m_lastJumpTime + m_stats.getStat("jumpMaxDuration") < Time.time)
                    {
                        IsJumping = false;
                    }
                    setAnimatorFloat("Velocity", getSpeed().magnitude);
                }
                else
                {
                    // The owner simulates planet movement; remote copies only move along the
                    // surface from the synced values.
                    CurrentPlanet.updatePlayerMovement(this);
                    setAnimatorFloat("RunningSpeed", Mathf.Abs(m_currentRunningSpeed));
                }

                if (Input.GetKeyDown(KeyCode.K))
                {
                    killMePlease();
                }

            }
            else
            {
                if (CurrentPlanet == null)
                {
                    setAnimatorFloat("Velocity", getSpeed().magnitude);
                }
                else
                {
                    CurrentPlanet.movePlayerAlongSurface(this);
                    setAnimatorFloat("RunningSpeed", Mathf.Abs(m_currentRunningSpeed));
                }
            }

            if (CurrentPlanet != null)
            {
                playStepSfx();
            }
        }
        else if (m_timeToShowSpawnEffect <= Time.time)
        {
            // The spawn effect fires once, while the player is still inactive,
            // m_showSpawnEffectDelay after startSpawning.
            m_timeToShowSpawnEffect = Mathf.Infinity;
            if (m_spawnEffect != null)
            {
                ((GameObject)Instantiate(m_spawnEffect, transform.position, Quaternion.Euler(Vector3.zero))).AddComponent<PrefabCleaner>();
            }
        }
    }

    /// <summary>
    /// Checks if the player is standing on a planet or not
    /// </summary>
    /// <returns>Whether or not the player is standing on a planet</returns>
    public bool isStandingOnPlanet()
    {
        return (CurrentPlanet != null);
    }

    public AbstractPlanet setCurrentPlanetFromId(int a_viewId)
    {
        PhotonView pv = PhotonView.Find(a_viewId);
        AbstractPlanet planet = pv.gameObject.GetComponent<AbstractPlanet>();
        setCurrentPlanet(planet);
        return planet;
    }

    public void setCurrentPlanetToNull()
    {
        setCurrentPlanet(null);
    }

    public void setCurrentPlanet(AbstractPlanet a_planet)
    {
        if (a_planet == null)
        {
            GravityBody.enabled = true;
            setAnimatorBool("OnPlanet", false);
            transform.parent = null;
            rigidbody.isKinematic = false;
            // This runs while CurrentPlanet still holds the old planet, so getSpeed turns the
            // surface running speed into a world velocity. CurrentPlanet is only cleared at the
            // end of the method, and that order must stay.
            rigidbody.velocity = this.getSpeed();
        }
        else
        {
            // On a planet the player is kinematic and parented to the planet, so it is carried
            // along with it and gravity is off.
            GravityBody.enabled = false;
            setAnimatorBool("OnPlanet", true);
            transform.parent = a_planet.transform;
            rigidbody.isKinematic = true;
            if (photonView.isMine)
            {
                IsJumping = false;
            }
        }

        CurrentPlanet = a_planet;
    }

    /// <summary>
    /// Sets the team of the player and updates the team visuals
    /// </summary>
    /// <param name="a_team">The team to set</param>
    [RPC]
    public override void setTeamInt(int a_team)
    {
        //Handle assigning to teams automatically in case the server did not (needed at least for non elimination modes)
        if (ServerData.CurrentGameMode is TeamMode && !photonView.isMine && m_currentTeam == Team.Unteamed && a_team != (int)Team.Unteamed)
        {
            ((TeamMode)ServerData.CurrentGameMode).setTeamForPlayer(this, (Team)a_team);
        }

		// The message goes to every root object so whole hierarchies receive onPlayerChangedTeam.
		// This happens before base stores the new team.
		foreach (GameObject go in FindObjectsOfType<GameObject>())
		{
			if (go.transform.parent == null)
			{
				go.BroadcastMessage("onPlayerChangedTeam", (Team)a_team, SendMessageOptions.DontRequireReceiver);
			}
		}
        
        base.setTeamInt(a_team);

        // When the local player changes team, every other player's visuals are redone against it.
        // A remote player only redoes its own visuals.
        if (photonView.isMine)
        {
            foreach (Player p in Main.getInstance().getAllPlayers())
            {
                if (p != this)
                {
                    p.setTeamVisuals(sharesTeamWith(p));
                }
            }
        }
        else
        {
            setTeamVisuals(sharesTeamWith(Main.getInstance().getLocalPlayer()));
        }
    }

    public void setTeamVisuals(bool teamMate)
    {
        // Team visuals exist only after setGraphicalChild has loaded an avatar.
        if (GraphicalChildComponents != null)
        {
            foreach (TeamVisual t in m_teamVisuals)
            {
                t.enableRenderer(teamMate);
            }
            
            Color c = teamMate ? NAMEPLATE_COLOR_FRIENDLY : NAMEPLATE_COLOR_HOSTILE;

            if (Nameplate != null)
            {
                Nameplate.GetComponent<TextMesh>().color = c;
            }

        }
    }

    public void addRunningSpeed(float a_speed)
    {
        // Turning follows the input. For example, a_speed 0.01 turns by 3 degrees.
        addYRotation(a_speed * GROUND_TURNING_SPEED);

        float maxRunningSpeed = m_stats.getStat("maxRunningSpeed");
        // For example, with base stats a_speed 0.05 adds 5 to the speed, and the total stays
        // within ±16.
        m_currentRunningSpeed = Mathf.Clamp(m_currentRunningSpeed + m_stats.getStat("runningAcceleration") * a_speed, -maxRunningSpeed, maxRunningSpeed);
    }

    public Vector3 getVelocity()
    {
        // Kinematic (planet-bound or disabled) players report zero here; getSpeed gives the
        // surface speed instead.
        if (rigidbody != null && !rigidbody.isKinematic)
        {
            return rigidbody.velocity;
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Sets the velocity of the player in 2D. If one want to set the velocity of the player in 3D then set3dVelocity can be used
    /// </summary>
    /// <param name="a_velocity">The new velocity of the player</param>
    [RPC]
    public void set2dVelocity(Vector2 a_velocity)
    {
        // Physics is applied on the owning client. A master that does not own the player forwards
        // the call there instead.
        if (PhotonNetwork.isMasterClient && !photonView.isMine)
        {
            photonView.RPC("set2dVelocity", photonView.owner, a_velocity);
        }
        else if (rigidbody != null && !rigidbody.isKinematic)
        {
            rigidbody.velocity = new Vector3(a_velocity.x, a_velocity.y, rigidbody.velocity.z);
        }
        else if (isStandingOnPlanet())
        {
            Vector2 normal = CurrentPlanet.getPlanetNormal(m_standingPoint);
            // A push along the surface normal stronger than the grip detaches the player. A weaker
            // one only changes speed along the surface.
            if (Vector2.Dot(normal, a_velocity) > m_planetKnockbackGrip)
            {
                setCurrentPlanetToNull();
                rigidbody.velocity = new Vector3(a_velocity.x, a_velocity.y, rigidbody.velocity.z);
            }
            else
            {
                // The tangent part of the new velocity becomes the total ground speed, and the
                // running speed is kept. For example, running at 5 with a tangent part of 12 gives
                // an inherited speed of 7.
                float newRuningSpeed = Vector2.Dot(CurrentPlanet.getPlanetTangent(m_standingPoint), a_velocity);
                m_inheritedGroundSpeed = newRuningSpeed - m_currentRunningSpeed;
            }
        }
    }

    /// <summary>
    /// Sets the velocity of the player on both the 2D and 3D axis. If you want to only use the 2D one, use set2dVelocity instead
    /// </summary>
    /// <param name="a_velocity">The new velocity of the player</param>
    [RPC]
    public void set3dVelocity(Vector3 a_velocity)
    {
        if (PhotonNetwork.isMasterClient && !photonView.isMine)
        {
            photonView.RPC("set3dVelocity", photonView.owner, a_velocity);
        }
        else if (rigidbody != null && !rigidbody.isKinematic)
        {
            rigidbody.velocity = a_velocity;
        }
        else
        {
            // A kinematic (planet-bound) player falls back to the 2D path, so z is dropped.
            set2dVelocity(a_velocity);
        }
    }

    [RPC]
    public void applyExplosionForce(float a_explosionForce, float a_explosionRadius, Vector3 a_position)
    {
        if (a_explosionRadius > 0 && a_explosionForce != 0.0f) //If the explosions radius and force is 0 a division with 0 might occur or just unnecessary calculations
        {
            if (PhotonNetwork.isMasterClient && !photonView.isMine)
            {
                photonView.RPC("applyExplosionForce", photonView.owner, a_explosionForce, a_explosionRadius, a_position);
            }
            else if (a_position != transform.position) //if the explosions center is on top of the player then a direction cannot be calculated.
            {
                //Take the direction from to the point of explosion and calculate the distance
                Vector3 applyForceDirection = (transform.position - a_position);
                // The distance is normalized to the radius; only values below 1 push. The falloff
                // is 1 - d², so radius 4 at distance 2 gives 0.75 of the force.
                float distance = applyForceDirection.magnitude / a_explosionRadius;

                //If the distance to the center is within the radius of the explotions influence then calculate the falloff and apply knockback
                if (distance < 1)
                {
                    // Use a falloff function to determine how much knockback it recieve	
                    applyForce(applyForceDirection.normalized * (1 - Mathf.Pow(distance, 2)) * a_explosionForce);
                }
            }
        }
    }

    [RPC]
    public void applyForce(Vector3 a_force)
    {
        if (!photonView.isMine && PhotonNetwork.isMasterClient)
        {
            photonView.RPC("applyForce", photonView.owner, a_force);
        }
        else if (isStandingOnPlanet())
        {
            // The normal is converted to world space so it can be compared with the world-space
            // force.
            Vector2 normal = CurrentPlanet.transform.TransformDirection(CurrentPlanet.getPlanetNormal(m_standingPoint));

            if (Vector2.Dot(normal, a_force) > m_planetKnockbackGrip)
            {
                setCurrentPlanetToNull();
                // VelocityChange ignores mass, so a_force is applied directly as a change in
                // velocity.
                rigidbody.AddForce(a_force, ForceMode.VelocityChange);
            }
            else
            {
                m_inheritedGroundSpeed += Vector2.Dot(CurrentPlanet.getGlobalTangent(m_standingPoint), a_force);
            }
        }
        else
        {
            rigidbody.AddForce(a_force, ForceMode.VelocityChange);
        }

    }

    [RPC]
    public void setPosition(Vector3 a_position)
    {
        if (PhotonNetwork.isMasterClient && !photonView.isMine)
        {
            photonView.RPC("setPosition", photonView.owner, a_position);
        }

        // This is also applied on the local copy when the call is forwarded.
        transform.position = a_position;
    }

    #endregion Physics

    #region Actions

    #region Spawning


    /// <summary>
    /// Called locally by the player when a spawn "request" is initiated. Will in turn relay the call to the master client.
    /// </summary>
    /// <param name="a_leftHandWeapon">The prefabname of the weapon to equip in the left hand</param>
    /// <param name="a_rightHandWeapon">The prefabname of the weapon to equip in the right hand</param>
    /// <param name="a_utility">The prefabname of the utility to equip</param>
    public void spawnCall(string a_leftHandWeapon, string a_rightHandWeapon, string a_utility)
    {
        // A spawn is refused while the player is alive and enabled, or while a spawn timer is
        // already pending.
        if (!getIsDeadOrInactive())
        {
			Debug.Log("tried to spawn while " + (m_isDead ? string.Empty : "not") + "dead and " + (PlayerIsEnabled ? string.Empty : "not") + this.enabled);
            return;
        }
        else if (!Mathf.Infinity.Equals(m_timeToSpawn))
        {
            Debug.Log("tried to spawn, but spawn already has a time (" + m_timeToSpawn + ")");
            return;
        }

        if (!PhotonNetwork.isMasterClient) //Handle network spawn
        {
            // Null prefab names become empty strings for the RPC. The local path passes them
            // through unchanged.
            Main.getInstance().getCurrentGameMode().photonView.RPC("spawnRequest", PhotonTargets.MasterClient, PhotonNetwork.player, a_leftHandWeapon != null ? a_leftHandWeapon : string.Empty,
                a_rightHandWeapon != null ? a_rightHandWeapon : string.Empty, a_utility != null ? a_utility : string.Empty);
        }
        else  //Handle local spawn
        {
            Main.getInstance().getCurrentGameMode().spawnRequest(PhotonNetwork.player, a_leftHandWeapon, a_rightHandWeapon, a_utility);
        }
    }

    /// <summary>
    /// This method should be called before spawn on either the server or the client that owns the player that is spawning
    /// </summary>
    /// <param name="a_position">The position the player is going to spawn at</param>
    [RPC]
    public void startSpawning(Vector3 a_position)
    {
        if (PhotonNetwork.isMasterClient)
        {
            // Only the master runs the spawn timer that Update checks, and then it relays
            // startSpawning to the other clients.
            m_timeToSpawn = Time.time + m_spawnDelay;

            photonView.RPC("startSpawning", PhotonTargets.Others, a_position);
        }

        if (photonView.isMine)
        {
            CameraMoveToPoint.AddAndSet(Camera.main.gameObject, a_position, m_showSpawnEffectDelay, CameraMoveToPoint.Interpolation.exp);
        }

        // Every client schedules its own spawn effect.
        m_timeToShowSpawnEffect = Time.time + m_showSpawnEffectDelay;

        // The player is unparented from any planet before it is moved to the spawn point.
        transform.parent = null;
        transform.position = a_position;
    }

    /// <summary>
    /// Revives the control casuse by this client, end makes the player visible, responsive e.t.c. again
    /// </summary>
    [RPC]
    public void spawn()
    {
        if (PhotonNetwork.isMasterClient)
        {
            // The master relays spawn and turns on physics and input. Every client then revives
            // its own copy.
            photonView.RPC("spawn", PhotonTargets.Others);

            enablePlayer(true);
        }

        m_isDead = false;
        m_curHealth = m_maxHealth;

        if (m_graphicalChild != null) {

            // A zero gravity force gives no direction, so the orientation is only set when there
            // is gravity.
            Vector2 gravity = GravityBody.getGravityForce2D();
            if (!gravity.Equals(Vector2.zero)) {

                m_graphicalChild.transform.parent.eulerAngles = new Vector3(0.0f, 0.0f,
                                                                  Mathf.Rad2Deg * GameMathHelper.getInstance().getDirection(gravity) + 90);
            }
        }

        // One timer is shared by both buffs so invulnerability and disabled shooting end together
        // (3 s by default).
        IBuffCondition timer = new BuffTimer(m_invunerabilityTime);
        m_stats.Buffs.add(new InvulnerabilityBuff(timer));
        m_stats.Buffs.add(new DisableShootingBuff(timer));
    }

    public bool isSpawning()
    {
        // True while a spawn delay is running.
        return !Mathf.Infinity.Equals(m_timeToSpawn);
    }

    #endregion Spawning


    /// <summary>
	/// Player jump function with added gravity directing
	/// </summary>
    public void jump()
    {
        if (photonView.isMine && CurrentPlanet != null)
        {
            CurrentPlanet.emitParticles(AbstractPlanet.ParticleEmitters.Jump, this);

            Vector3 jumpVector = CurrentPlanet.getGlobalNormal(m_standingPoint);
            // This rotates the surface normal by 90 degrees into the tangent, so running speed
            // turns into sideways velocity.
            var normalVector = new Vector2(-jumpVector.y, jumpVector.x);

            // The player is lifted to m_standingRadius along the normal from its surface point
            // before it leaves the surface.
            transform.position = CurrentPlanet.pointToGlobalPosition(m_standingPoint) + jumpVector * m_standingRadius;
            Vector2 jumpVelocity = normalVector * m_currentRunningSpeed;

            var runningLimitJump = m_stats.getStat("runningLimitJump");
            // Jump strength fades as a cosine of running speed: cos(pi*v/(2*limit)). With limit
            // 40, v=0 gives the full 15, v=20 gives about 10.6, and |v| at or above 40 gives no
            // upward boost.
            if (Mathf.Abs(m_currentRunningSpeed) < runningLimitJump)
            {
                float jumpPower = m_stats.getStat("jumpStrength") * Mathf.Cos(Mathf.PI * m_currentRunningSpeed / (runningLimitJump * 2));
                // m_jumpDirectedByGravity blends two directions. At 1 the jump points fully
                // against gravity, at 0 it points fully along the surface normal, and at 0.5 it is
                // half of each.
                if (m_jumpDirectedByGravity < 1.0f)
                {
                    jumpVelocity += ((Vector2)jumpVector).normalized * jumpPower * (1.0f - m_jumpDirectedByGravity);
                }
                if (m_jumpDirectedByGravity > 0.0f)
                {
                    jumpVelocity -= (GravityBody.getGravityForce2D().normalized) * jumpPower * m_jumpDirectedByGravity;
                }

            }
            // A moving planet passes on its linear velocity and its spin about z to the jumping
            // player.
            if (CurrentPlanet.rigidbody != null)
            {
                jumpVelocity += (Vector2)CurrentPlanet.rigidbody.velocity;
                jumpVelocity += normalVector * CurrentPlanet.rigidbody.angularVelocity.z;
            }

            // The timestamp must be set before IsJumping; Update ends the jump jumpMaxDuration
            // seconds later (0.5 s with base stats).
            m_lastJumpTime = Time.time;

            IsJumping = true;
            // Leaving the planet has to happen before the velocity below is assigned.
            // setCurrentPlanet(null) makes the body non-kinematic and would otherwise overwrite
            // the velocity with the plain tangent speed.
            setCurrentPlanet(null);

            m_stats.Buffs.addOrRefresh(m_jetpackBuff);

            spawnJumpParticles();
            rigidbody.velocity = jumpVelocity;

            
            playRandomSound(SoundTypes.Jump);
        }
    }

    /// <summary>
    /// Move the player in the air
    /// </summary>
    /// <param name="input"></param>
    public void addAirMovement(Vector2 input)
    {
        if (rigidbody == null)
        {
            return;
        }

        // The player only speeds up while its velocity along the input direction is below
        // maxAirSpeed (10 with base stats).
        if (Vector2.Dot(rigidbody.velocity, input.normalized) < m_stats.getStat("maxAirSpeed"))
        {
            // Input is clamped to unit length, so diagonal input is not stronger.
            if (input.sqrMagnitude > 1)
            {
                input.Normalize();
            }
            // The force scales with gravity strength, so air control is stronger near strong
            // gravity.
            rigidbody.AddForce(input * m_stats.getStat("airAcceleration") * Time.deltaTime * GravityBody.getGravityForce2D().magnitude);

        }

        addYRotation(AIR_TURNING_SPEED * Vector2.Dot(-transform.right, input));
    }

    public void onGravityUpdate(Vector3 force)
    {
        setAnimatorFloat("GravityDiff", Vector3.Angle(rigidbody.velocity, force));

        if (force.sqrMagnitude > 0 && m_graphicalChild != null)
        {
            Vector3 playerRotation = m_graphicalChild.transform.parent.eulerAngles;
            float newPlayerRotation = Mathf.Rad2Deg * GameMathHelper.getInstance().getDirection(force) + 90;
            float angle = 0;
            // This finds the shortest signed turn between the current and target z angles. For
            // example, from 350 to 10 it gives +20, not -340.
            if (playerRotation.z < newPlayerRotation)
            {
                if (playerRotation.z > newPlayerRotation - 180)
                {
                    angle = (newPlayerRotation - playerRotation.z);
                }
                else
                {
                    angle = (newPlayerRotation - playerRotation.z - 360);
                }
            }
            else
            {
                if (playerRotation.z > newPlayerRotation + 180)
                {
                    angle = (360.0f - playerRotation.z + newPlayerRotation);
                }
                else
                {
                    angle = (newPlayerRotation - playerRotation.z);
                }
            }

            // Turning is capped at GRAVITY_TURNING_MAXIMUM degrees per second, which is 5 degrees
            // per frame at 60 fps. Smaller gaps snap straight to the target.
            if (Mathf.Abs(angle) > GRAVITY_TURNING_MAXIMUM * Time.deltaTime)
            {
                playerRotation.z += Mathf.Sign(angle) * GRAVITY_TURNING_MAXIMUM * Time.deltaTime;
            }
            else
            {
                playerRotation.z = newPlayerRotation;
            }

            m_graphicalChild.transform.parent.eulerAngles = playerRotation;
        }
    }

    public bool isFacingRight()
    {
        // Y above 180 counts as facing right; addYRotation keeps Y near 0/360.
        return m_graphicalChild.transform.localEulerAngles.y > 180;
    }


    #endregion Actions




    #region Audio
    
	protected override void OnPhotonPlayerConnected(PhotonPlayer a_pp)
	{
		//Syncronize important data with the new client
		if (photonView.isMine)
		{
			// The newcomer is sent current state directly; the owner sends the avatar and the
			// master sends the rest.
			photonView.RPC("setGraphicalChild", a_pp, LocalPlayerProfile.getInstance().AvatarPrefabName); //Set mech
		}

		if (PhotonNetwork.isMasterClient)
		{
            //Set player name
            photonView.RPC("setName", a_pp, name);

			//Set player state
			photonView.RPC("enablePlayer", a_pp, PlayerIsEnabled, false);

			//Set death state
			photonView.RPC("setIsDead", a_pp, m_isDead, false);

			//Set Team
			photonView.RPC("setTeamInt", a_pp, (int)m_currentTeam);

			//Set utility
			if (PlayerIsEnabled && Utility != null)
			{
				// A utility is only sent for enabled players; that is when one is held.
				photonView.RPC("setUtility", a_pp, Utility.photonView.viewID);
			}
		}
	}

    public void playRandomSound(SoundTypes type)
    {
        AudioClip randomClip = getClipsOfType(type).randomElement();
        if (randomClip != null)
        {
            playSound(randomClip);
        }
    }
    public void playRandomSound(SoundTypes type, float volumeScale)
    {
        AudioClip randomClip = getClipsOfType(type).randomElement();
        if (randomClip != null)
        {
            playSound(randomClip, volumeScale);
        }
    }

    public void playSound(AudioClip clip, float volumeScale = 1)
    {
        if (clip == null)
        {
            // A null clip is rejected here; playRandomSound checks for null before it calls this.
            throw new ArgumentNullException();
        }

        if (m_audioSource != null)
        {
            // The volume is scaled by the SFX option.
            m_audioSource.PlayOneShot(clip, volumeScale * Options.getSfxVolume());
        }
    }

    public AudioClip[] getClipsOfType(SoundTypes a_type)
    {
        switch (a_type)
        {
            case SoundTypes.Land:
                return m_landSounds;
            case SoundTypes.Jump:
                return m_jumpSounds;
            default:
                return null;
        }
    }

    #endregion Audio

    #region UtilityUpgrades

    public void equipUtility(Utility a_utility)
    {
        if (a_utility != null)
        {
            // Other clients look the utility up by view id; the local copy is set directly.
            photonView.RPC("setUtility", PhotonTargets.Others, a_utility.photonView.viewID);
            setUtility(a_utility);
        }
    }

    public void unequipUtilityLocally()
    {
        if (Utility != null)
        {
            Utility.unequip();
            // Only the master destroys the networked utility object; other clients just drop their
            // reference.
            if (PhotonNetwork.isMasterClient)
            {
                PhotonNetwork.Destroy(Utility.photonView);
            }
            Utility = null;
        }
    }


    #endregion UtilityUpgrades

    #region Misc

    /// <summary>
    /// Enables or disables the input for a player
    /// </summary>
    /// <param name="a_value">Whether to enable or disable the input, true = enable, false = disable</param>
    public void enableInput(bool a_value)
    {
        UserControl uc = GetComponent<UserControl>();
        if (uc != null)
        {
            uc.enabled = a_value;
            uc.Update();
        }

        m_weaponSystem.InputEnabled = a_value;

        // Clearing the statuses stops any button from staying reported as held while input is off.
        if (m_inputs != null && !a_value)
        {
            m_inputs.clearButtonStatuses();
        }
    }

    /// <summary>
    /// Called to enable the current player no matter if dead o not
    /// </summary>
    /// <param name="a_value"></param>
    [RPC]
    public void enablePlayer(bool a_value, bool a_localOnly = false)
    {
        PlayerIsEnabled = a_value;

        // Only the master relays, and only when not local-only. Receivers are not master, so the
        // call does not echo back.
        if (PhotonNetwork.isMasterClient && !a_localOnly)
        {
            photonView.RPC("enablePlayer", PhotonTargets.Others, a_value, a_localOnly);
        }

        //Inform side systems about enabling / disabling
        if (a_value)
        {
            BroadcastMessage("onPlayerEnabled", this, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            BroadcastMessage("onPlayerDisabled", this, SendMessageOptions.DontRequireReceiver);
        }

        //Handle rigidbody
        if (rigidbody != null)
        {
            // A disabled player is kinematic and keeps its place. Enabling starts it from rest.
            rigidbody.isKinematic = !a_value;
            if (a_value)
            {
                rigidbody.velocity = Vector3.zero;
            }
        }

        //If there still is an ongoing spawn for the player then we disable it
        m_timeToSpawn = Mathf.Infinity;

        //Disable in game inputoutput to upgrade
        enableInput(a_value);

        //Hide the graphical child
        if (m_graphicalChild != null)
        {
            m_graphicalChild.SetActive(a_value);
        }

        //Disable colliders
        if (collider != null)
        {
            collider.enabled = a_value;
        }

        if (m_animator != null)
        {
            m_animator.enabled = a_value;
        }

        if (GravityBody != null)
        {
            GravityBody.enabled = a_value;
        }

        if (a_value)
        {
            m_weaponSystem.onPlayerEnabled();
        }
        else //Enable photon view to ensure that no backlogged rpcs will screw up the state
        {
            photonView.enabled = true;
        }

        if (Options.ShowNameplates)
        {
            Player localPlayer;
            try
            {
                localPlayer = Main.getInstance().getLocalPlayer();
            }
            catch (InvalidOperationException)
            {
                Debug.Log("Cannot enable player, " + name + ", without a main", this);
                return;
            }
            // A nameplate is created only when enabling. The local player gets one only if
            // ShowOwnNameplate is set.
            if (Nameplate != null)
            {
                Nameplate.SetActive(a_value);
            }
            else if(a_value && (this != localPlayer || Options.ShowOwnNameplate))
            {
                Nameplate = (GameObject)Instantiate(Resources.Load("Prefabs/Nameplate"), transform.position, new Quaternion());
                Nameplate.transform.eulerAngles = new Vector3(0, 180, 0);

                TextMesh nameplateDescription = Nameplate.GetComponent<TextMesh>();
                nameplateDescription.text = name;
            }

            updateNameplateColor();

        }

        //Load shader params for mech, if a AnimatorBodyPartRenderer exists
        if (a_value && GraphicalChildComponents.m_shaderRenderer != null)
        {
            LevelShaderData lsd = LevelShaderData.getInstance();
            if (lsd != null)
            {
                GetShaderParam.setParams(GraphicalChildComponents.m_shaderRenderer.material, lsd);
            }
        }

    }

    public void setHurtIndicator(HurtIndicator a_hi)
    {
        if (a_hi == null)
        {
            Debug.Log("Player::setHurtIndicator: Hurt indicator was null!");
        }

        // The hurt indicator is only kept for the local player.
        if (this == Main.getInstance().getLocalPlayer())
        {
            m_hurtIndicator = a_hi;
        }
        else
        {
            Debug.Log("Player::setHurtIndicator: Failed to set Hurt indicator, \"" 
                + this + "\" is not the same as \"" + Main.getInstance().getLocalPlayer() + "\"");
        }
    }

    #endregion Misc

    #region Mics and Debug

    public void OnDrawGizmosSelected()
    {
        #region Player standing point

        // Gizmos are drawn in the player's local space.
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.color = Color.yellow;

        Gizmos.DrawWireSphere(Vector3.zero, m_standingRadius);

        Gizmos.DrawRay(Vector3.up * m_standingRadius, Vector3.up);

        //Draw forward
        Gizmos.color = Color.green;
        Vector3 localForward = transform.InverseTransformDirection(m_graphicalChild.transform.up);
        Gizmos.DrawRay(localForward*m_standingRadius, localForward);

        #endregion
    }

    #endregion Misc




    #region Non-physics properties

    [RPC]
    public void setName(string a_name)
    {
        // The master relays the name to all other clients.
        if (PhotonNetwork.isMasterClient)
        {
            photonView.RPC("setName", PhotonTargets.Others, a_name);
        }

        // A null or empty name becomes "Unnamed".
        if (string.IsNullOrEmpty(a_name))
        {
            Debug.LogError("Recived a " + (a_name == null ? "null" : "empty") + " name");
            a_name = "Unnamed";
        }

        name = a_name;
        if (Nameplate != null)
        {
            Nameplate.GetComponent<TextMesh>().text = a_name;
        }
    }

    public PlayerInputs getInputs()
    {
        return m_inputs;
    }

    public void updateNameplateColor()
    {
        if (Nameplate != null)
        {
            TextMesh nameplateDescription = Nameplate.GetComponent<TextMesh>();
            nameplateDescription.text = name;
            // Spectators see team colors; players see friendly or hostile relative to the local
            // player.
            if (ServerData.CurrentGameMode.IsSpectating)
            {
                switch (m_currentTeam)
                {
                    case Team.Cube:
                        nameplateDescription.color = NAMEPLATE_COLOR_CUBE;
                        break;
                    case Team.Prism:
                        nameplateDescription.color = NAMEPLATE_COLOR_PRISM;
                        break;
                    case Team.Unteamed:
                        nameplateDescription.color = NAMEPLATE_COLOR_HOSTILE;
                        break;
                }
            }
            else
            {
                nameplateDescription.color = sharesTeamWith(Main.getInstance().getLocalPlayer()) ? NAMEPLATE_COLOR_FRIENDLY : NAMEPLATE_COLOR_HOSTILE;
            }
        }
    }

    /// <summary>
    /// Sets the player prefab on the client
    /// </summary>
    [RPC]
    public void setGraphicalChild(string a_prefabName)
    {
        // The owner relays its avatar choice; receivers do not relay it again.
        if (photonView.isMine)
        {
            photonView.RPC("setGraphicalChild", PhotonTargets.Others, a_prefabName);
        }

        //Remove existing child
        if (m_graphicalChild != null)
        {
            // Destroy is deferred to the end of the frame. Detaching first keeps the old avatar
            // out of the child search and GetComponentsInChildren below.
            m_graphicalChild.transform.parent = null;
            Destroy(m_graphicalChild);
        }

        //Add new child
        Object mech = Resources.Load("Prefabs/" + a_prefabName);
        m_graphicalChild = mech == null ? null : (GameObject)Instantiate(mech);
        if (m_graphicalChild == null)
        {
            Debug.LogError("Failed to load mech " + a_prefabName + " for player " + name, this);
            // If the requested avatar fails to load, the default one is tried before giving up.
            mech = Resources.Load("Prefabs/Mech_01");
            m_graphicalChild = mech == null ? null : (GameObject)Instantiate(mech);
            if (m_graphicalChild == null)
            {
                Debug.LogError("Also failed to load default mech. " + name + " will be invisible");
                return;
            }
        }

        // The avatar goes under the "ZRotation" child. spawn and onGravityUpdate rotate that
        // parent to align the player with gravity.
        foreach (Transform child in transform)
        {
            if (child.name == "ZRotation")
            {
                m_graphicalChild.transform.parent = child;
                break;
            }
        }

        GraphicalChildComponents = m_graphicalChild.GetComponent<GraphicalChildComponents>();

        m_graphicalChild.transform.localPosition = Vector3.zero;
        m_graphicalChild.transform.localEulerAngles = Vector3.zero;

        m_animator = m_graphicalChild.GetComponent<Animator>();

        // The new avatar may load after the player was disabled, so its active state follows
        // PlayerIsEnabled.
        m_graphicalChild.SetActive(PlayerIsEnabled); //This might happen before someone tells it to disable it, so if it is disabled... hide it
        // Inactive TeamVisuals are included (true), so hidden parts still take team state later.
        m_teamVisuals = GetComponentsInChildren<TeamVisual>(true);

        // A remote player colors itself against the local player's team.
        if (!photonView.isMine)
        {
            setTeamVisuals(sharesTeamWith(Main.getInstance().getLocalPlayer()));
        }
    }

    #region Non-physics / utility properties

    /// <summary>
    /// Equipps a utilityupgrade
    /// </summary>
    /// <param name="a_viewId">The network view id of the upgrade to equip</param>
    [RPC]
    protected void setUtility(int a_viewId)
    {
        PhotonView pv = PhotonView.Find(a_viewId);
        if (pv == null)
        {
            Debug.LogError("Failed to equip utility to player " + name + ". Found no network view of id " + a_viewId, this);
            return;
        }

        Utility utility = pv.GetComponent<Utility>();
        if (utility == null)
        {
            Debug.LogError("Failed to equip utility to player " + name + ". The found object " + utility + " had no utility script on it", utility);
            return;
        }

        setUtility(utility);
    }

    /// <summary>
    /// Sets the utility locally, requires that the utility has a viewID
    /// </summary>
    /// <param name="a_utility"></param>
    protected void setUtility(Utility a_utility)
    {
        // Equipping the same utility again does nothing.
        if (Utility != a_utility)
        {
            //Destroy existing utility (in cases were it does not seem to have happened properly)
            if (Utility != null)
            {
                // A different existing utility is destroyed on the network before the new one is
                // set.
                PhotonNetwork.Destroy(Utility.photonView);
            }

            Utility = a_utility;

            if (a_utility != null)
            {
                a_utility.setOwningPlayer(this);

                a_utility.equip();
            }
        }
    }

    #endregion

    #endregion Non-physics properties

    #region Death and effects

    /// <summary>
    /// Do a bunch of stuff related to death on the server und sync's it to all clients
    /// </summary>
    /// <param name="a_inflictingPlayerID">The playerId of the player that killed us</param>
    /// <param name="a_sourceWeapon">The source of the destruction</param>
    [RPC]
    void onDeath(int a_inflictingPlayerID, string a_sourceWeapon)
    {
        // View id 0 stands for a death with no inflicting player.
        onDeath(a_inflictingPlayerID == 0 ? null : PhotonView.Find(a_inflictingPlayerID).gameObject.GetComponent<Player>(), a_sourceWeapon);
    }

    /// <summary>
    /// Do a bunch of stuff related to death on the server und sync's it to all clients
    /// </summary>
    /// <param name="a_inflictingPlayer">The player object that killed us</param>
    /// <param name="a_sourceWeapon">The source of the destruction</param>
    void onDeath(Player a_inflictingPlayer, string a_sourceWeapon)
    {
        //Unparent if we was standing on a planet
        setCurrentPlanet(null);

        // The master marks the death, relays it by view id, and disables the player. The code
        // below runs on every client.
        if (PhotonNetwork.isMasterClient) //Do some extra stuff on the server, not dependant on if the clients got the call or not
        {
            setIsDead(true);
            photonView.RPC("onDeath", PhotonTargets.Others, a_inflictingPlayer == null ? 0 : a_inflictingPlayer.photonView.viewID, a_sourceWeapon);
            enablePlayer(false);

            //Award euthanasia if the player died outside of the planet
            if (SteamManager.IsInitialized && a_sourceWeapon == "Out of bounds")
            {
                // Each assisting player's owner gets the award through the Steam manager's RPC.
                foreach (AssistData assist in Assists)
                {
                    SteamManager.Instance.photonView.RPC("awardEuthanasia", assist.getPlayer().photonView.owner);
                }
            }
        }

        Instantiate(m_explosion, transform.position, transform.rotation);

        //Unequip weapons and other things
        m_weaponSystem.unequipAllWeapons(false);
        unequipUtilityLocally();

        //Clear buffs on client and server
        m_stats.Buffs.clearAllBuffs();

        //Clear graphical states caused by currentPlanet being unset
        this.CurrentPlanet = null;
        transform.parent = null;
        setAnimatorBool("OnPlanet", false);

        // Assists start empty for the next life.
        Assists = new List<AssistData>();
    }

    /// <summary>
    /// Sets an animator float for networked animations
    /// </summary>
    [RPC]
    void setAnimatorFloat(string a_variable, float a_float, bool a_shareWithOthers = false)
    {
        // This is skipped when there is no animator or it is disabled, which includes disabled
        // players.
        if (m_animator != null && m_animator.enabled)
        {
            m_animator.SetFloat(a_variable, a_float);
            // Only the owner shares, and it shares only when asked. The relay passes false so
            // receivers do not send it on again.
            if (photonView.isMine && a_shareWithOthers)
            {
                photonView.RPC("setAnimatorFloat", PhotonTargets.Others, a_variable, a_float, false);
            }
        }       
    }

    /// <summary>
    /// Sets an animator bool for networked animations
    /// </summary>
    [RPC]
    void setAnimatorBool(string a_variable, bool a_value, bool a_shareWithOthers = false)
    {
        if (m_animator != null && m_animator.enabled)
        {
            m_animator.SetBool(a_variable, a_value);
            if (photonView.isMine && a_shareWithOthers)
            {
                photonView.RPC("setAnimatorBool", PhotonTargets.Others, a_variable, a_value, false);
            }
        }
    }

    /// <summary>
    /// Creates the particles spawning the "aura"
    /// </summary>
    [RPC]
    void spawnJumpParticles()
    {
        if (photonView.isMine)
        {
            photonView.RPC("spawnJumpParticles", PhotonTargets.Others);
        }

        //If we have some particles then enable them
        if (m_jumpingParticles != null)
        {
            m_jumpEffect = (GameObject)Instantiate(m_jumpingParticles, transform.position, transform.rotation);
            // Particles attach to the spine bone when there is an animator, and to the player
            // otherwise.
            m_jumpEffect.transform.parent = m_animator == null ? transform : m_animator.GetBoneTransform(HumanBodyBones.Spine);
            m_jumpEffect.transform.localScale = Vector3.one;
            m_jumpEffect.transform.localEulerAngles = Vector3.zero;
            m_jumpEffect.transform.localPosition = Vector3.zero;
        }
    }

    [RPC]
    void stopJumping()
    {
        // This removes the gravity reduction added at jump time.
        m_stats.Buffs.remove(m_jetpackBuff);

        if (m_jumpEffect != null)
        {
            ParticleSystem[] particleSystems = m_jumpEffect.GetComponentsInChildren<ParticleSystem>();

            //Turn off particles
            foreach (ParticleSystem p in particleSystems)
            {
                // Emitters are stopped rather than destroyed, so particles already spawned can
                // finish.
                p.Stop();
            }
            m_jumpEffect.AddComponent<PrefabCleaner>();
        }
    }


	private void playStepSfx()
	{
		// Foot bones and their play actions are looked up once and then cached in the fields.
		if (m_leftFoot != null
			|| (m_leftFoot = m_animator.GetBoneTransform(HumanBodyBones.LeftFoot)) != null)
		{
			if (m_leftFootAudio == null)
			{
				RandomAudioSource footSound = m_leftFoot.GetComponent<RandomAudioSource>();
				if (footSound == null)
				{
					AudioSource fs = m_leftFoot.GetComponent<AudioSource>();
					if (fs != null) m_leftFootAudio = fs.Play;
				}
				else
				{
					m_leftFootAudio = footSound.Play;
				}
			}
			
			if (m_leftFootAudio != null)
			{
				float footY = m_graphicalChild.transform.InverseTransformPoint(m_leftFoot.transform.position).y;
				
				// A step plays once each time the foot passes downward through the trigger height
				// in the graphical child's local space. It does not play on every frame the foot
				// stays below that height.
				if (footY < FOOT_AUDIO_Y_TRIGGER && m_leftFootLastY > FOOT_AUDIO_Y_TRIGGER)
				{
					m_leftFootAudio();
				}
				
				m_leftFootLastY = footY;
			}
		}
		
		if (m_rightFoot != null
			|| (m_rightFoot = m_animator.GetBoneTransform(HumanBodyBones.RightFoot)) != null)
		{
			if (m_rightFootAudio == null)
			{
				RandomAudioSource footSound = m_rightFoot.GetComponent<RandomAudioSource>();
				if (footSound == null)
				{
					AudioSource fs = m_rightFoot.GetComponent<AudioSource>();
					if (fs != null) m_rightFootAudio = fs.Play;
				}
				else
				{
					m_rightFootAudio = footSound.Play;
				}
			}
			
			if (m_rightFootAudio != null)
			{
				float footY = m_graphicalChild.transform.InverseTransformPoint(m_rightFoot.transform.position).y;
				
				if (footY < FOOT_AUDIO_Y_TRIGGER && m_rightFootLastY > FOOT_AUDIO_Y_TRIGGER)
				{
					m_rightFootAudio();
				}
				
				m_rightFootLastY = footY;
			}
		}
	}

    /// <summary>
    /// Sets the postion of the mech as a point on a planets surface
    /// </summary>
    /// <param name="a_standingPoint">The point to set the standing point to</param>
    [RPC]
    void setStandingPoint(float a_standingPoint)
    {
        m_standingPoint = a_standingPoint;
    }

    [RPC]
    void addYRotation(float amount)
    {
        if (amount != 0)
        {
            Vector3 playerRotation = m_graphicalChild.transform.localEulerAngles;

            // Y is kept within CAMERA_FACING_ANGLE of 0/360, so the model never turns further than
            // 70 degrees from facing the camera. For example, a Y of 60 turned by -30 reaches 90
            // and is clamped to 70.
            playerRotation.y = (playerRotation.y - amount) % 360;

            if (playerRotation.y > CAMERA_FACING_ANGLE && playerRotation.y < 360 - CAMERA_FACING_ANGLE)
            {
                playerRotation.y = (playerRotation.y < 180) ? CAMERA_FACING_ANGLE : 360 - CAMERA_FACING_ANGLE;
            }

            m_graphicalChild.transform.localEulerAngles = playerRotation;
        }
    }

    #endregion

    #region Input Handling

    private void onButtonStatusChanged(PlayerInputs.Button a_button, bool a_status)
    {
        // The owner relays input so remote copies can feed their own PlayerInputs.
        if (photonView.isMine)
        {
            photonView.RPC("reciveButtonStatus", PhotonTargets.Others, (int)a_button, a_status);
        }

        // Fire3 also goes to the equipped utility.
        if (Utility != null && a_button == PlayerInputs.Button.Fire3)
        {
            Utility.onButtonStateChanged(a_status);
        }
    }

    /// <summary>
    /// Used to tell any object that has subscribed to a players inputs the current state of the inputs
    /// </summary>
    /// <param name="a_button">The button to set the state for</param>
    /// <param name="a_status">The value of the state, false = inactive, true = active</param>
    [RPC]
    void reciveButtonStatus (int a_button, bool a_status)
    {
        // Only remote copies take relayed input; the owner gets its own from PlayerInputs.
        if (photonView.isMine)
        {
            Debug.LogError("Local player recived button status");
        }
        else
        {
            if (m_inputs == null)
            {
                m_inputs = this.GetOrAddComponent<PlayerInputs>();
            }

            m_inputs.setButtonStatus((PlayerInputs.Button)a_button, a_status);
        }
    }

    #endregion
}

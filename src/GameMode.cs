using UnityEngine;
using System.Collections.Generic;

public abstract class GameMode : Photon.MonoBehaviour {
    /// <summary>
    /// The delay between when a player dies and when their loadout screen shows.
    /// </summary>
    public const float SHOW_LOADOUT_DELAY = 1;
    
    public const float START_COUNTDOWN = 5;

    public const float ENDED_SCORE_TIME = 10;

    public const KeyCode SCORE_KEY = KeyCode.Tab;

    public LoadoutScreen m_loadoutScreen;
    protected Player m_localPlayer;
    protected GameStatus m_gameStatus;
    protected ServerData m_serverData;
    protected float m_levelStartTime;
	protected FragScroller m_fragScroller;
	
	protected List<Building> m_buildings = new List<Building> ();

    protected Rect m_respawnLabelRect;
    protected Rect m_countLabelRect;
    protected GUIStyle m_respawnStyle;
    protected KillStreakManager m_killStreakManager;

    /// <summary>
    /// PositiveInfinity means "not scheduled". No comparison against Time.time can reach it until a
    /// real time is assigned.
    /// </summary>
    protected float m_showLoadoutTime = float.PositiveInfinity;
    protected float m_levelChangeTime = float.PositiveInfinity;
    protected int m_numOfCoresAtKill = 5;

    private bool m_addedDeathListener = false;

    public virtual bool IsSpectating { get; protected set; }

    /*************************************/
    /**  Monobehaviour Inner Functions  **/
    /*************************************/

    public virtual void Awake() {
        // The match start is scheduled START_COUNTDOWN seconds after this object wakes. For
        // example, waking at 12s schedules the start for 17s, and the countdown label then reads 4
        // at 12.3s.
        m_levelStartTime = Time.time + START_COUNTDOWN;

        // Load and hook up the loadout screen.
        if (m_loadoutScreen == null) {
            m_loadoutScreen = FindObjectOfType<LoadoutScreen>();
            if (m_loadoutScreen != null)
                m_loadoutScreen.setShouldShow(false);
            if (m_loadoutScreen == null)
                Debug.Log("found no loadoutscreen");
            else if (m_loadoutScreen.m_deployButton != null) {
                m_loadoutScreen.m_deployButton.addListener(gameObject);
            }
        }
        
        // When getInstance throws, m_serverData stays null, and OnDestroy skips the player
        // cleanup.
        try {
            m_serverData = ServerData.getInstance();
        } catch (System.InvalidOperationException) {
            m_serverData = null;
        }

        // Initialize GUI elements.
        m_respawnLabelRect = new Rect(Screen.width / 2 - 50, Screen.height / 2 - 200, 100, 20);
        m_countLabelRect = new Rect(Screen.width / 2 - 50, Screen.height * 0.014f, 100, 20);
        m_respawnStyle = new GUIStyle();
        m_respawnStyle.fontSize = 26;
        m_respawnStyle.alignment = TextAnchor.UpperCenter;
        m_respawnStyle.normal.textColor = Color.white;

		// Add a FragScroller component to the gamemode.
		m_fragScroller = this.GetOrAddComponent<FragScroller>();

		// Find all buildings.
		findAllBuildings();

        if (PhotonNetwork.isMasterClient || PhotonNetwork.offlineMode) {
            // Only the master client or offline play reacts to deaths. The flag keeps the listener
            // from being added twice and tells OnDestroy whether to remove it.
            if (!m_addedDeathListener) {
                DamageableEntity.onAnyLethal.AddLast(onEntityDeath);
                m_addedDeathListener = true;
            }
        }
    }

    public virtual void OnDestroy() {
        if (m_serverData != null) {
            // On destroy, every known player unequips their weapons and utility.
            foreach (Player p in m_serverData.getPlayerList()) {
                p.m_weaponSystem.unequipAllWeapons(false);
                p.unequipUtilityLocally();
            }
        }

        if (m_addedDeathListener) {
            DamageableEntity.onAnyLethal.Remove(onEntityDeath);
        }
    }

    protected virtual void OnGUI() {
        if (m_gameStatus == GameStatus.NotStarted) {
            if (ServerData.ManualGameStart) {
                if (PhotonNetwork.isMasterClient) {
                    if (GUI.Button(m_countLabelRect, "Start Game"))
                        setGameModeStatus((int) GameStatus.Started);
                } else {
                    GuiHelper.printWithOutline(m_countLabelRect, "Waiting for host to start the game.", m_respawnStyle);
                }
            } else {
                if (PhotonNetwork.isMasterClient) {
                    // Start once the countdown has passed, or right away when not in a room or
                    // when the room allows zero players.
                    if (Time.time > m_levelStartTime || !PhotonNetwork.inRoom || PhotonNetwork.room.maxPlayers == 0)
                        setGameModeStatus((int) GameStatus.Started);
                }

                // The cast truncates toward zero, so 4.7 seconds left shows as 4.
                GuiHelper.printWithOutline(m_countLabelRect, "Match starts in: " + (int) (m_levelStartTime - Time.time), m_respawnStyle);
            }
        }
    }

    /// <summary>
    /// Manually override the server data held by the game mode.
    /// </summary>
    /// <param name="a_serverData">the ServerData to set it to.</param>
    public void setServerData(ServerData a_serverData) {
        // Server data can be replaced only in offline mode. Otherwise this throws.
        if (PhotonNetwork.offlineMode)
            m_serverData = a_serverData;
        else
            throw new System.InvalidOperationException("Can not manually set Server Data unless you are neither a server or client");
    }

    public GameStatus CurrentGameStatus {
        get {
            return m_gameStatus;
        }
        set {
            m_gameStatus = value;
        }
    }
    
    public virtual void onButtonClick(Button button) {
        if (button == m_loadoutScreen.m_deployButton && m_loadoutScreen.canDeploy(true))
            spawnLocalPlayer();
    }

    public virtual void Update() {
        if (m_localPlayer != null && m_localPlayer.getIsDeadOrInactive()) {
            if (m_loadoutScreen.getShouldShow()) {
                if (Input.GetKeyDown(KeyCode.Space)) {
                    if (m_loadoutScreen.canDeploy(true))
                        spawnLocalPlayer();
                }
            } else {
                // While the local player is dead, the screen stays hidden until shouldShowLoadout
                // returns true. Once it is shown, Space can deploy.
                m_loadoutScreen.setShouldShow(shouldShowLoadout());
            }
        }

        // Toggle the Menu.
        if (Input.GetKeyDown(KeyCode.Escape) && !isChatting () && !IsSpectating && !GameMenu.Show) {
            GameMenu.Show = true;
        }

        // Escape ends spectating (after the menu check, so that the same key does not open the menu).
        if (IsSpectating && Input.GetKeyDown(KeyCode.Escape)) {
            IsSpectating = false;
        }

        if (m_gameStatus == GameStatus.Started) {
            if (PhotonNetwork.isMasterClient) {
                checkWinner();
            }
        } else if (PhotonNetwork.isMasterClient && m_gameStatus == GameStatus.Ended && m_levelChangeTime <= Time.time) {
            Gui3d.Disabled = false;

			LevelLoader.getInstance().loadLevelFromName(m_serverData.getNextLevelInQueue());
			
            // Reset to infinity so the next level is loaded only once per ended match.
            m_levelChangeTime = float.PositiveInfinity;
        }

        if (m_killStreakManager != null)
            m_killStreakManager.update();
		
		if(m_gameStatus == GameStatus.Ended)
		{
			// While the game is Ended, players are detached from their parents on every frame.
			foreach (Player player in ServerData.getInstance().getPlayerList()) {
				player.transform.parent = null;
			}
		}
    }

    public virtual void onInGameMenuOpened() {
        // Closing the menu does not re-show the loadout screen. Update shows it again on a later
        // frame if the player is still dead.
        Gui3d.Disabled = true;
        if (m_localPlayer != null)
            m_localPlayer.enableInput(false);
        m_loadoutScreen.setShouldShow(false);
    }

    public virtual void onInGameMenuClosed() {
        Gui3d.Disabled = false;
        if (m_localPlayer != null)
            m_localPlayer.enableInput(true);
    }

    /*******************************/
    /** Inheritable Class Methods **/
    /*******************************/
    
    public virtual Player getLocalPlayer() {
        return m_localPlayer;
    }

    public virtual void addPlayer(Player a_player) {
        // Only the player whose photonView belongs to this client becomes the local player.
        if (a_player.photonView.isMine)
            m_localPlayer = a_player;
    }

    public virtual void rmPlayer(Player a_player, PhotonPlayer a_pp) {
		if(a_player == m_localPlayer)
			m_localPlayer = null;
	}

    /// <summary>
    /// If this game mode has a score screen, attemptToRecoverScore on it
    /// </summary>
    /// <param name="a_pp">the player to recover</param>
    public virtual void attemptToRecoverScore(Player a_pp) {
    }

    protected virtual void OnPhotonPlayerConnected(PhotonPlayer a_pp) {
        // A player who joins late is told the current status, and only that player.
        if (PhotonNetwork.isMasterClient)
            photonView.RPC("setGameModeStatus", a_pp, (int) m_gameStatus);
    }

    public abstract void spawnRequest(PhotonPlayer a_pp, string leftHandWeapon, string rightHandWeapon, string utility);

    /// <summary>
    /// Set the score of a player for a given stat. This should only be called (and is only designed) for a float-typed stat.
    /// This value is always overwritten, not added to.
    /// </summary>
    /// <param name="a_viewId">the view id of the player to be set</param>
    /// <param name="stat">the stat to be set</param>
    /// <param name="value">the value to be given to the stat</param>
    [RPC]
    public abstract void setFloatStatForPlayer(int a_viewId, int stat, float value);

    /// <summary>
    /// Set the score of a player for a given stat. This should only be called (and is only designed) for an int-typed stat.
    /// This value is always overwritten, not added to.
    /// </summary>
    /// <param name="a_viewId">the view id of the player to be set</param>
    /// <param name="stat">the stat to be set</param>
    /// <param name="value">the value to be given to the stat</param>
    [RPC]
    public abstract void setIntStatForPlayer(int a_viewId, int stat, int value);
	
    /// <summary>
    /// Gets the score of a player as calculated by a GameMode.
    /// </summary>
    /// <returns>The score of the player</returns>
    /// <param name="a_playerScore">the PlayerScore object calculated</param>
    public abstract int getScore(PlayerScore a_playerScore);

    /// <summary>
    /// Check the win conidtions of the game mode, determine if the game has ended, and handle that case if it has. To
    /// be called in Update() only by the master client (i.e. if (PhotonNetwork.isMasterClient)).
    /// </summary>
    public abstract void checkWinner();


    protected abstract bool shouldShowLoadout();
    protected abstract bool isChatting();

    /**************************/
    /** Provided API Methods **/
    /**************************/

    public System.Collections.Generic.List<Building> getAllBuildings() {
        return m_buildings;
    }

    public virtual void spawnLocalPlayer() {
        if (m_localPlayer == null)
            throw new System.InvalidOperationException("Cannot spawn local player when it's null");
        if (m_loadoutScreen == null)
            throw new System.InvalidOperationException("Cannot spawn local player when loadoutScreen is null");

        m_loadoutScreen.setShouldShow(false);
        LoadedWeapon leftWeapon = m_loadoutScreen.getLeftWeapon();
        LoadedWeapon rightWeapon = m_loadoutScreen.getRightWeapon();
        // A hand with no weapon is sent as an empty string.
        m_localPlayer.spawnCall(leftWeapon == null ? string.Empty : leftWeapon.getLuaFileName(),
            rightWeapon == null ? string.Empty : rightWeapon.getLuaFileName(), m_loadoutScreen.getUtilityName());
        // Clear the scheduled loadout time so the screen is not reopened after deploying.
        m_showLoadoutTime = float.PositiveInfinity;
        m_localPlayer.setIsDead(false, false);
    }

    public virtual void onEntityDeath(Player damageDealer, DamageableEntity damagereceiver, string source) {
        // Deaths of entities that are not players are ignored here.
        if (damagereceiver is Player)
            onPlayerKill(damageDealer, (Player)damagereceiver, source);
    }

    public virtual void onPlayerKill(Player killingPlayer, Player killedPlayer, string source) {
        if (killedPlayer != null) {
            if (killedPlayer == m_localPlayer) {
                localPlayerDied();
            } else {
                // The death RPC goes to the killed player's owner, because m_showLoadoutTime is
                // kept separately on each client.
                photonView.RPC("localPlayerDied", killedPlayer.photonView.owner);
            }
        }

        // Only the master client spawns energy cores.
        if (PhotonNetwork.isMasterClient) {
            // Spawn energy cores.
            if (killedPlayer != null)
                spawnEnergyCores(killingPlayer, killedPlayer);

            // Do killstreak analysis.
            if (m_killStreakManager != null)
                m_killStreakManager.onPlayerKill(killingPlayer, killedPlayer);
        }
    }

    /**************/
    /** RPC Land **/
    /**************/

    [RPC]
    protected void localPlayerDied() {
        m_showLoadoutTime = Time.time + SHOW_LOADOUT_DELAY;
    }

    [RPC]
    protected virtual void setGameModeStatus(int a_status) {
        // The master relays the status to every other client. Receivers are not master, so they
        // apply it without relaying again. The master's own "Start Game" button reaches everyone
        // through this path.
        if (PhotonNetwork.isMasterClient)
            photonView.RPC("setGameModeStatus", PhotonTargets.Others, a_status);
        if ((GameStatus) a_status == GameStatus.Started) {
            // On start, the loadout time is set to now rather than after a delay.
            m_showLoadoutTime = Time.time;
            Main.getInstance().getCameraHandler().activatePlayerCamera();
        } else if ((GameStatus) a_status == GameStatus.Ended) {
            m_levelChangeTime = Time.time + ENDED_SCORE_TIME;
            m_loadoutScreen.setShouldShow(false);
            m_showLoadoutTime = float.PositiveInfinity;

            foreach (Player p in m_serverData.getPlayerList()) {
                // Only the master disables and kills players. Every client detaches player
                // transforms from their parents.
                if (PhotonNetwork.isMasterClient) {
					p.m_weaponSystem.unequipAllWeapons(true);
                    p.enablePlayer(false, false);
                    p.setIsDead(true, false);
                }
                p.transform.parent = null;
            }
        }
        // The status is assigned only after the transition side effects above have run for the new
        // value.
        m_gameStatus = (GameStatus)a_status;
    }

    /**************************/
    /** Protected Class Land **/
    /**************************/

    protected virtual void findAllBuildings() {
        // Each call appends to m_buildings, so a second call lists every building twice.
        foreach (Building b in FindObjectsOfType<Building>()) {
            m_buildings.Add(b);
        }
    }

    /// <summary>
    /// Returns true if the provided player can start a chat message.
    /// </summary>
    /// <returns><c>true</c>, if the player can chat, <c>false</c> otherwise.</returns>
    protected bool canStartChat() {
        return !GameMenu.Show;
    }

    protected virtual void spawnEnergyCores(Player killer, Player killed) {
        if (killed == null)
            throw new System.ArgumentNullException();

        // m_numOfCoresAtKill cores are spawned per kill. The default is 5, and a value of zero or
        // less spawns none.
        for (int i = 0; i < m_numOfCoresAtKill; i++) {
            EnergyCore core = null;
            // Offline play spawns a plain local copy. Online play spawns the core through Photon,
            // so all clients in the room get it.
            if (PhotonNetwork.offlineMode) {
                core = ((GameObject)Instantiate(Resources.Load("Particles/energy_core"), killed.transform.position, Random.rotation)).
                    GetComponent<EnergyCore>();
            } else {
                core = PhotonNetwork.Instantiate("Particles/energy_core", killed.transform.position, Random.rotation, 0).
                    GetComponent<EnergyCore>();
            }
            // Offsets the core by up to one unit within its own XY plane. The rotation is random,
            // so the direction of that offset is random too.
            core.transform.Translate(Random.insideUnitCircle);

            // Cores go to the team opposing the victim. An unteamed victim leaves the core's team
            // unchanged.
            if (killed.getTeam() != Team.Unteamed)
                core.setTeam(killed.getTeam() == Team.Prism ? Team.Cube : Team.Prism);

            // Suicides and kills with no killer give the core no target player.
            if (killer != null && killer != killed) {
                core.setTargetPlayer(killer);
            }
        }
    }
}

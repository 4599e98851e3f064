/*
 * Runs a team siege match in which the master client sums each team's building health every
 * physics step, relays changed totals to the other clients, and ends the game when a team's total
 * reaches zero or the opposing main base is fully charged. Damage, heal and base-charge events
 * update per-player stats. Settings for core carrying are pushed to clients when they join. When
 * the game ends, the winner banner and a color fade start, and the score screens and next-map
 * countdown appear after a short delay.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SiegeMode : TeamMode {
	/// <summary>
	/// Each player gets this value when addPlayer sets up their core carrier, and
	/// setMaxNumberOfCores changes it on every client.
	/// </summary>
	public int m_maxNumberOfCores = 5;

    public AudioClip m_coreDeliverSound;
    public AudioClip m_buildingRepairSound;

    public float m_colorFadeTime;
    public float m_colorFadeDelay;
    public Color m_fadeFrom;
    public Color m_fadeTo;

    /// <summary>
    /// Rounded team totals of building health, filled at game start and replaced by setTeamHealth.
    /// A total of zero or less makes checkWinner give the match to the other team.
    /// </summary>
    private int m_cubeTotalHealth = 0;
    private int m_prismTotalHealth = 0;

    /// <summary>
    /// findAllBuildings fills these lists. A building goes into exactly one list, by the team it
    /// reports at that moment.
    /// </summary>
    private List<Building> m_cubeBuildings = new List<Building>();
    private List<Building> m_prismBuildings = new List<Building>();
    private List<Building> m_unteamedBuildings = new List<Building>();

    private Team m_winner;

    /// <summary>
    /// Seconds between the game ending and the score screens and countdown appearing.
    /// </summary>
    private float m_endGameDelay = 2.0f;

    private MainBase m_cubeBase;
    private MainBase m_prismBase;

    private float m_showScoreTime;

    /*************************/
    /** Unity Function Land **/
	/*************************/

	public override void Awake ()
	{
		base.Awake ();
		if (m_cubeWins != null)
			m_cubeWins.SetActive (false);
		if (m_prismWins != null)
			m_prismWins.SetActive (false);
        Main.getInstance().getCameraHandler().setActiveCamera(0);
        m_countLabelRect = new Rect(Screen.width / 2 - 50, Screen.height / 2 - 150, 100, 20);
        m_respawnStyle = new GUIStyle();
        m_respawnStyle.fontSize = 26;
        m_respawnStyle.alignment = TextAnchor.UpperCenter;
        m_respawnStyle.normal.textColor = Color.white;

        // Only the master tracks damage and healing stats. Clients get the results through the
        // stat RPCs, so registering here as well would count events twice.
        if (PhotonNetwork.isMasterClient) {
            DamageableEntity.onAnyDamage.AddLast(onDamageDealt);
            DamageableEntity.onAnyHeal.AddLast(onHeal);
        }

        m_killStreakManager = new KillStreakManager();
	}

    public override void OnDestroy() {
        base.OnDestroy();
        if (PhotonNetwork.isMasterClient) {
            // Removes the same handlers from the static event lists so that a destroyed mode is no
            // longer called.
            DamageableEntity.onAnyDamage.Remove(onDamageDealt);
            DamageableEntity.onAnyHeal.Remove(onHeal);
        }
    }

    public override void Update() {
        base.Update();

        // Game is over, show the scores after a delay.
        if (m_gameStatus == GameStatus.Ended) {
            // Once the delay set in setGameModeStatus has passed, both screens are shown again on
            // every frame. This keeps them open until the level changes.
            if (Time.time > m_showScoreTime) {
                m_cubeScoreScreen.Show = true;
                m_prismScoreScreen.Show = true;
            }
        }
    }

    public List<Building> getCubeBuildings() {
        return m_cubeBuildings;
    }

    public List<Building> getPrismBuildings() {
        return m_prismBuildings;
    }

    protected override void findAllBuildings() {
        // Sort the buildings into team and unteamed lists.
        foreach (Building b in FindObjectsOfType<Building>()) {
            m_buildings.Add(b);
            if (b.getTeam() == Team.Cube)
                m_cubeBuildings.Add(b);
            else if (b.getTeam() == Team.Prism)
                m_prismBuildings.Add(b);
            else
                m_unteamedBuildings.Add(b);
        }

        // Find the main base of each team and listen for charges.
        foreach (MainBase mainBase in FindObjectsOfType<MainBase>()) {
            if (mainBase.team == Team.Cube) {
                if (m_cubeBase == null)
                    m_cubeBase = mainBase;
                else
                    Debug.LogError("Cube has more than one base", mainBase);
            } else if (mainBase.team == Team.Prism) {
                if (m_prismBase == null)
                    m_prismBase = mainBase;
                else
                    Debug.LogError("Prism has more than one base", mainBase);
            }
            mainBase.coreListener += onBaseCharge;
        }

        if (m_cubeBase == null)
            Debug.LogError("Cube has no base");
        if (m_prismBase == null)
            Debug.LogError("Prism has no base");
    }

    protected override void OnGUI() {
        base.OnGUI();
        
        // Game is over, show the countdown.
        if (m_gameStatus == GameStatus.Ended) {
            if (Time.time > m_showScoreTime) {
                // The cast truncates the remaining time, so 4.7 seconds left shows as 4.
                GuiHelper.printWithOutline(m_countLabelRect, "Next Map In: " + (int)(m_levelChangeTime - Time.time), m_respawnStyle);
            }
        }
    }

    /// <summary>
    /// Set the score of a player for a given stat. This should only be called (and is only designed) for a float-typed stat.
    /// This value is always overwritten, not added to.
    /// </summary>
    [RPC]
    public override void setFloatStatForPlayer(int a_viewId, int stat, float value) {
        PhotonView view = PhotonView.Find(a_viewId);
        // Picks the score screen by the team of the player who owns the view. A player in neither
        // team is ignored.
        if (view.GetComponent<Player>().getTeam() == Team.Cube)
            m_cubeScoreScreen.setFloatStat(a_viewId, stat, value);
        else if (view.GetComponent<Player>().getTeam() == Team.Prism)
            m_prismScoreScreen.setFloatStat(a_viewId, stat, value);
    }

    /// <summary>
    /// Set the score of a player for a given stat. This should only be called (and is only designed) for an int-typed stat.
    /// This value is always overwritten, not added to.
    /// </summary>
    [RPC]
    public override void setIntStatForPlayer(int a_viewId, int stat, int value) {
        PhotonView view = PhotonView.Find(a_viewId);
        if (view.GetComponent<Player>().getTeam() == Team.Cube)
            m_cubeScoreScreen.setIntStat(a_viewId, stat, value);
        else if (view.GetComponent<Player>().getTeam() == Team.Prism)
            m_prismScoreScreen.setIntStat(a_viewId, stat, value);
    }

	///////////////////////////////////
    /// Main Base Interface Methods ///
	///////////////////////////////////

    public MainBase getPrismBase() {
        return m_prismBase;
    }

    public MainBase getCubeBase() {
        return m_cubeBase;
    }

    public float getPrismCharge() {
        // These accessors dereference the base directly, so they need findAllBuildings to have
        // found a base for that team.
        return m_prismBase.getCurrentCharge();
    }

    public float getCubeCharge() {
        return m_cubeBase.getCurrentCharge();
    }

    public float getPrismRelativeCharge() {
        return m_prismBase.getRelativeCharge();
    }

    public float getCubeRelativeCharge() {
        return m_cubeBase.getRelativeCharge();
    }

	///////////////////////////////////////////
	/// GameMode Inherited Interface Methods /// 
	///////////////////////////////////////////

    public override void onButtonClick(Button button) {
        base.onButtonClick(button);
    }

	[RPC]
	protected override void requestJoinTeam(int a_playerViewId, int a_team) {
		base.requestJoinTeam(a_playerViewId, a_team);
	}

    private void FixedUpdate() {
        // The Started check also makes this run once per game in practice. After a winner is set,
        // the status becomes Ended and the block stops.
        if (PhotonNetwork.isMasterClient && m_gameStatus == GameStatus.Started) {
            float t_health = 0;

            // Update the health of the Cube team.
            foreach (Building b in m_cubeBuildings) {
                t_health += b.getCurrentHealth();
            }
            // The int total is compared with the float sum. The setTeamHealth call runs locally
            // first, so checkWinner below sees the new value in the same step. For example, a sum
            // of 99.5 is stored as 100.
            if (m_cubeTotalHealth != t_health) {
                setTeamHealth((int) Team.Cube, t_health);
            }

            // Update the health of the prism team.
            t_health = 0;
            foreach (Building b in m_prismBuildings) {
                t_health += b.getCurrentHealth();
            }
            if (m_prismTotalHealth != t_health) {
                setTeamHealth((int) Team.Prism, t_health);
            }

            checkWinner();

            // m_winner stays Unteamed until checkWinner picks a team. Ended is set before the
            // winner so that the status change reaches clients first.
            if (m_winner != Team.Unteamed) {
                setGameModeStatus((int) GameStatus.Ended);
                setWinner((int) m_winner);
            }
        }
    }

    public override void addPlayer(Player a_player) { 
        base.addPlayer(a_player);

        // Gives every added player a core carrier configured from this mode's inspector values.
        EnergyCoreCarrier t_carrier = a_player.GetOrAddComponent<EnergyCoreCarrier>();
        t_carrier.MaxNumberOfCores = m_maxNumberOfCores;
        t_carrier.DeliverSound = m_coreDeliverSound;
        t_carrier.RepairSound = m_buildingRepairSound;

        // A joining client asks the master for the player's existing stats, because only the
        // master keeps them up to date.
        if (!PhotonNetwork.isMasterClient) {
            photonView.RPC("requestScoreForPlayer", PhotonTargets.MasterClient, a_player.photonView.viewID);
        }
    }

    [RPC]
    public override void spawnRequest(PhotonPlayer a_np, string a_leftHandWeapon,
        string a_rightHandWeapon, string a_utility) {
        // Only the master handles spawns, and only while the match is running. Requests at any
        // other time are dropped.
        if (PhotonNetwork.isMasterClient && m_gameStatus == GameStatus.Started) {
            Player p = m_serverData.getPlayerDictionary()[a_np];
            if (p.getTeam() == Team.Unteamed)
                Debug.LogError("Player "+p.name+" spawned without a team");
            
            // The spawn starts before any equipment is given. Each equipment name that is null or
            // empty is skipped, so that slot stays as it was.
            p.startSpawning(pickSpawnPoint(p));

            if (!string.IsNullOrEmpty(a_leftHandWeapon))
                p.m_weaponSystem.equipWeapon(WeaponCreator.getInstance().getWeapon(a_leftHandWeapon), false);

            if (!string.IsNullOrEmpty(a_rightHandWeapon))
                p.m_weaponSystem.equipWeapon(WeaponCreator.getInstance().getWeapon(a_rightHandWeapon), true);

            if (!string.IsNullOrEmpty(a_utility))
                p.equipUtility(UtilityCreator.getInstance().getUtility(a_utility));
        }
    }

    public override void spawnLocalPlayer() {
        if (m_localPlayer.getTeam() == Team.Unteamed)
                Debug.LogError("Local player spawned without a team");
        base.spawnLocalPlayer();
    }

    public override void checkWinner() {
        // Prism is tested first, so if both conditions hold in the same step, Prism wins. For
        // example, Cube buildings at a total of 0 while the Cube base is fully charged still gives
        // Prism the win. A team with no buildings has a total of 0 and loses as soon as the game
        // starts.
        if (m_cubeTotalHealth <= 0 || (m_prismBase != null && m_prismBase.isFullyCharged())) {
            m_winner = Team.Prism;
        } else if (m_prismTotalHealth <= 0 || (m_cubeBase != null && m_cubeBase.isFullyCharged())) {
            m_winner = Team.Cube;
        }
    }

    public Team getTeamOfNetworkPlayer(PhotonPlayer a_player) {
        Player actualPlayer = m_serverData.getPlayerDictionary()[a_player];
        // Prism membership is checked before Cube. A player in neither list is reported as
        // Unteamed.
        if (m_prismTeam.Contains(actualPlayer)) {
            return Team.Prism;
        } else if (m_cubeTeam.Contains(actualPlayer)) {
            return Team.Cube;
        }
        return Team.Unteamed;
    }

    public List<Player> getTeamList(Team a_team) {
        // The team lists are returned live, so changes made by a caller affect the mode's own
        // lists. Any other value gets a new empty list, and changes to it are not kept.
        switch (a_team) {
            case Team.Cube:
                return m_cubeTeam;
            case Team.Prism:
                return m_prismTeam;
            case Team.Unteamed:
                return m_unteamed;
        }
        return new List<Player>();
    }

    public override int getScore(PlayerScore a_playerScore) {
		return 0;
    }

    [RPC]
    public void setMaxNumberOfCores(int a_number) {
        // The master relays the value to the others before storing it. Clients only store what
        // they receive, so a call made on a client changes only that client's copy.
        if (PhotonNetwork.isMasterClient) {
            photonView.RPC("setMaxNumberOfCores", PhotonTargets.Others, a_number);
        }
        m_maxNumberOfCores = a_number;
    }

    [RPC]
    public void setNumberOfCoresAtKill(int a_number) {
        if (PhotonNetwork.isMasterClient) {
            photonView.RPC("setNumberOfCoresAtKill", PhotonTargets.Others, a_number);
        }
        m_numOfCoresAtKill = a_number;
    }

    public void onDamageDealt(float healthChange, Player damageDealer, DamageableEntity damagereceiver, string source) {
        if (damagereceiver is Building) {
            // Every team other than Cube is looked up in the Prism list. An unteamed building was
            // never added to that list, so damage to it is skipped.
            var ourEntities = damagereceiver.getTeam() == Team.Cube ? m_cubeBuildings : m_prismBuildings;
            if (ourEntities.Contains((Building) damagereceiver)) {
                onDamageDealtToBuilding(healthChange, damageDealer, (Building) damagereceiver, source);
            }
        }
    }

    public void onDamageDealtToBuilding(float healthChange, Player damageDealer, Building damagereceiver, string source) {
        // Only damage from the other team counts. The change is negated, so a change of -30 is
        // recorded as +30 BuildingDamage.
        if (!damagereceiver.sharesTeamWith(damageDealer)) {
            addAndSyncStat(getScoreFor(damageDealer), PlayerScore.Stat.BuildingDamage, -healthChange);
        }
    }

    /// <summary>
    /// Called when an entity is healed.
    /// </summary>
    /// <param name="healthChange">the amount of health healed, a positive number</param>
    /// <param name="healedEntity">the entity which was healed</param>
    /// <param name="source">the source of the healing (a human-readable string)</param>
    public void onHeal(float healthChange, Player healingPlayer, DamageableEntity healedEntity, string source) {
        if (healedEntity is Building) {
            var ourEntities = healedEntity.getTeam() == Team.Cube ? m_cubeBuildings : m_prismBuildings;
            if (ourEntities.Contains((Building) healedEntity)) {
                onHealToBuilding(healthChange, healingPlayer, (Building) healedEntity, source);
            }
        }
    }

    /// <summary>
    /// Called when a player heals a building.
    /// </summary>
    /// <param name="healthChange">the amount of health healed, a positive number</param>
    /// <param name="healedBuilding">the building which was healed</param>
    /// <param name="source">the source of the healing (a human-readable string)</param>
    public void onHealToBuilding(float healthChange, Player healingPlayer, Building healedBuilding, string source) {
        // Only repairs made by the building's own team count, unlike damage, which must come from
        // the other team.
        if (healedBuilding.sharesTeamWith(healingPlayer)) {
            addAndSyncStat(getScoreFor(healingPlayer), PlayerScore.Stat.BuildingRepaired, healthChange);
        }
    }

    /// <summary>
    /// Called when a main base has a Core added to it, charging it up.
    /// </summary>
    /// <param name="chargingPlayer">the player who charged the base, possibly null</param>
    /// <param name="chargedBase">the base in question</param>
    /// <param name="numberOfCores">the number of cores delivered</param>
    /// <param name="chargeAmount">the amount of charge delivered</param>
    public void onBaseCharge(Player chargingPlayer, MainBase chargedBase, int numberOfCores, float chargeAmount) {
        // The stat records the charge amount, not the number of cores delivered.
        addAndSyncStat(getScoreFor(chargingPlayer), PlayerScore.Stat.EnergyCharged, chargeAmount);
    }

    public override void onEntityDeath(Player damageDealer, DamageableEntity damagereceiver, string source) {
        base.onEntityDeath(damageDealer, damagereceiver, source);

        // Building kills only count when Steam is running. The stat is increased directly when the
        // killer is controlled on this machine, and otherwise through an RPC to the killer's
        // owner.
        if (damagereceiver is Building && SteamManager.IsInitialized) {
            // Tell the killing player they destroyed a building.
            if (damageDealer.photonView.isMine) {
                SteamManager.Stats.incrementDestroyedBuildings();
            } else {
                SteamManager.Instance.photonView.RPC("incrementDestroyedBuildings", damageDealer.photonView.owner);
            }
        }
    }

    //////////////////////
    /// RPC and Photon ///
    //////////////////////

    protected override void OnPhotonPlayerConnected(PhotonPlayer a_pp) {
        base.OnPhotonPlayerConnected(a_pp);
        // Sends the current core settings only to the new player, so they match the rest of the
        // room.
        if (PhotonNetwork.isMasterClient) {
            photonView.RPC("setMaxNumberOfCores", a_pp, m_maxNumberOfCores);
            photonView.RPC("setNumberOfCoresAtKill", a_pp, m_numOfCoresAtKill);
        }
    }

    [RPC]
    protected override void setGameModeStatus(int a_status) {
        base.setGameModeStatus(a_status);

        switch (m_gameStatus) {
            case GameStatus.Started:
                // Adds the starting health of each team's buildings to the totals. This makes the
                // first checkWinner run see real values rather than the initial zero. The master's
                // FixedUpdate later replaces these sums whenever they differ.
                Gui3d.Disabled = GameMenu.Show;

                foreach (Building b in m_cubeBuildings) {
                    m_cubeTotalHealth += (int) b.getCurrentHealth();
                }
                foreach (Building b in m_prismBuildings) {
                    m_prismTotalHealth += (int) b.getCurrentHealth();
                }
                break;
            case GameStatus.Ended:
                Gui3d.Disabled = true;
                // Sets the time that Update and OnGUI wait for before they show the scores and the
                // countdown.
                m_showScoreTime = Time.time + m_endGameDelay;
                break;
        }
    }

    [RPC]
    private void setTeamHealth(int a_team, float a_value) {
        // The master relays the raw float. Each client rounds it the same way: 99.5 becomes 100
        // and 99.4 becomes 99.
        if (PhotonNetwork.isMasterClient) {
            photonView.RPC("setTeamHealth", PhotonTargets.Others, a_team, a_value);
        }
        if (a_team == (int) Team.Cube)
            m_cubeTotalHealth = (int) Mathf.Floor(a_value + 0.5f);
        else if (a_team == (int) Team.Prism)
            m_prismTotalHealth = (int) Mathf.Floor(a_value + 0.5f);
        else
            Debug.Log("SiegeMode::setTotalHealth received data for unknown team! (" + a_team + ", " + a_value + ")");
    }

    [RPC]
    private void setWinner(int a_team) {
        // The exception is thrown before any relay or display, so an Unteamed winner is never sent
        // to the clients.
        if (a_team == (int) Team.Unteamed)
            throw new ArgumentException("winning team cannot be unteamed");
        if (PhotonNetwork.isMasterClient) {
            photonView.RPC("setWinner", PhotonTargets.Others, a_team);
        }
        m_winner = (Team) a_team;
        // Any team other than Cube shows the Prism banner.
        if (m_winner == Team.Cube) {
            if (m_cubeWins != null)
                m_cubeWins.SetActive(true);
        } else {
            if (m_prismWins != null)
                m_prismWins.SetActive(true);
        }

        // Slowly fade between the two colors.
        if (Main.getInstance().ImageColor != null) {
            Main.getInstance().ImageColor.fadeBetween(m_fadeFrom, m_fadeTo,
                m_colorFadeTime, m_colorFadeDelay);
        }
    }
}

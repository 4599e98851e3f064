using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A game mode played by the teams Cube and Prism. Keeps the team lists and each team's score screen, puts
/// players without a team into the smaller team, and spawns players at their team's spawn points.
/// </summary>
public abstract class TeamMode : GameMode {
    /// <summary>
    /// Shown when team Cube wins.
    /// </summary>
    public GameObject m_cubeWins;
    /// <summary>
    /// Shown when team Prism wins.
    /// </summary>
    public GameObject m_prismWins;
    /// <summary>
    /// Score screen of team Cube.
    /// </summary>
    public ScoreScreen m_cubeScoreScreen;
    /// <summary>
    /// Score screen of team Prism.
    /// </summary>
    public ScoreScreen m_prismScoreScreen;
    /// <summary>
    /// The loadout screen's button that lets a dead player watch the others (SiegeSpectating) until Escape.
    /// </summary>
    public Button m_spectateButton;

    protected List<Player> m_cubeTeam = new List<Player>();
    protected List<Player> m_prismTeam = new List<Player>();
    protected List<Player> m_unteamed = new List<Player>();

    private AllChat m_allChat;
    private TeamChat m_teamChat;
    private bool m_settingTeam;

    /// <summary>
    /// Adds the all and team chats and connects the spectate button and the score screens.
    /// </summary>
    public override void Awake() {
        base.Awake();
        m_allChat = gameObject.GetOrAddComponent<AllChat>();
        m_teamChat = gameObject.GetOrAddComponent<TeamChat>();
        if (m_spectateButton != null)
            m_spectateButton.addListener(gameObject);
        if (m_cubeScoreScreen != null)
            m_cubeScoreScreen.setGameMode(this);
        if (m_prismScoreScreen != null)
            m_prismScoreScreen.setGameMode(this);
    }

    /// <summary>
    /// Keeps the team lists up to date; the master puts players without a team into the smaller team.
    /// A dead local player asks to change team with the change-team key where the match settings allow it (intro, match).
    /// </summary>
    public override void Update() {
        base.Update();
        if (m_localPlayer != null && m_localPlayer.getIsDeadOrInactive() && !isChatting()
            && (m_gameStatus == GameStatus.NotStarted ? ServerData.AllowTeamChangeIntro : ServerData.AllowTeamChangeMatch)
            && (Input.GetKeyDown(Options.ChangeTeamKey) || Input.GetKeyDown(Options.AltChangeTeamKey)))
            requestTeamChange(m_localPlayer.getTeam() == Team.Cube ? Team.Prism : Team.Cube);
        if (m_serverData == null)
            return;
        foreach (Player player in m_serverData.getPlayerList()) {
            if (PhotonNetwork.isMasterClient && player.getTeam() == Team.Unteamed)
                setTeamForPlayer(player, m_cubeTeam.Count <= m_prismTeam.Count ? Team.Cube : Team.Prism);
            else if (!getTeamPlayers(player.getTeam()).Contains(player))
                setTeamForPlayer(player, player.getTeam());
        }
    }

    /// <summary>
    /// Return starts the chat to all, Shift+Return the chat to the own team.
    /// </summary>
    protected override void OnGUI() {
        base.OnGUI();
        if (canStartChat() && !isChatting() && m_localPlayer != null) {
            bool all = Event.current.Equals(Event.KeyboardEvent("return"));
            if (all || Event.current.Equals(Event.KeyboardEvent("#return"))) {
                if (all)
                    m_allChat.startChatting();
                else
                    m_teamChat.startChatting();
                m_localPlayer.enableInput(false);
                Event.current.Use();
            }
        }
    }

    /// <summary>
    /// The spectate button makes the dead local player spectate; others go to GameMode.
    /// </summary>
    public override void onButtonClick(Button a_button) {
        if (a_button == m_spectateButton) {
            IsSpectating = true;
            m_loadoutScreen.setShouldShow(false);
        } else {
            base.onButtonClick(a_button);
        }
    }

    /// <summary>
    /// Registers a player in a team's list and score screen; on the master the player's team is set as well.
    /// </summary>
    public void setTeamForPlayer(Player a_player, Team a_team) {
        if (!getTeamPlayers(a_team).Contains(a_player)) {
            removeFromTeams(a_player);
            getTeamPlayers(a_team).Add(a_player);
            ScoreScreen screen = getScoreScreen(a_team);
            if (screen != null)
                screen.addPlayer(a_player);
        }

        if (PhotonNetwork.isMasterClient && a_player.getTeam() != a_team && !m_settingTeam) {
            m_settingTeam = true;
            try {
                a_player.setTeam(a_team);
            } finally {
                m_settingTeam = false;
            }
        }
    }

    // the master moves the local player at once (in test mode its view has no id); a client asks the master
    private void requestTeamChange(Team a_team) {
        if (PhotonNetwork.isMasterClient)
            setTeamForPlayer(m_localPlayer, a_team);
        else
            photonView.RPC("requestJoinTeam", PhotonTargets.MasterClient, m_localPlayer.photonView.viewID, (int)a_team);
    }

    /// <summary>
    /// A player asks to join a team; the master decides.
    /// </summary>
    [RPC]
    protected virtual void requestJoinTeam(int a_playerViewId, int a_team) {
        if (!PhotonNetwork.isMasterClient) {
            photonView.RPC("requestJoinTeam", PhotonTargets.MasterClient, a_playerViewId, a_team);
            return;
        }
        PhotonView view = PhotonView.Find(a_playerViewId);
        if (view != null && view.GetComponent<Player>() != null)
            setTeamForPlayer(view.GetComponent<Player>(), (Team)a_team);
    }

    /// <summary>
    /// Removes a leaving player from the teams and the score screens.
    /// </summary>
    public override void rmPlayer(Player a_player, PhotonPlayer a_pp) {
        removeFromTeams(a_player);
        if (m_cubeScoreScreen != null)
            m_cubeScoreScreen.rmPlayer(a_player, a_pp);
        if (m_prismScoreScreen != null)
            m_prismScoreScreen.rmPlayer(a_player, a_pp);
        base.rmPlayer(a_player, a_pp);
    }

    /// <summary>
    /// A random spawn point of the player's team (any spawn point if the team has none).
    /// </summary>
    public Vector3 pickSpawnPoint(Player a_player) {
        PlayerSpawnPoint[] all = FindObjectsOfType<PlayerSpawnPoint>();
        PlayerSpawnPoint[] own = Array.FindAll(all, x => x.team == a_player.getTeam());
        PlayerSpawnPoint[] points = own.Length > 0 ? own : all;
        return points.Length == 0 ? Vector3.zero : points[UnityEngine.Random.Range(0, points.Length)].transform.position;
    }

    /// <summary>
    /// The score of a player in its team's score screen; null for no player or an unregistered one.
    /// </summary>
    public PlayerScore getScoreFor(Player a_player) {
        if (a_player == null)
            return null;
        PlayerScore score = m_cubeScoreScreen == null ? null : m_cubeScoreScreen.getScoreFor(a_player);
        return score ?? (m_prismScoreScreen == null ? null : m_prismScoreScreen.getScoreFor(a_player));
    }

    /// <summary>
    /// Adds to a stat of a score on the master and sends the new value to the other clients. Ignores a null score.
    /// The master sets its own copy directly (in test mode the local player's view has no id to be found by).
    /// </summary>
    public void addAndSyncStat(PlayerScore a_score, PlayerScore.Stat a_stat, float a_value) {
        if (a_score == null || !PhotonNetwork.isMasterClient)
            return;
        int viewId = a_score.getPlayer().photonView.viewID;
        if (PlayerScore.statIsFloat(a_stat)) {
            float value = a_score.getStatFloat(a_stat) + a_value;
            a_score.setStat(a_stat, value);
            photonView.RPC("setFloatStatForPlayer", PhotonTargets.Others, viewId, (int)a_stat, value);
        } else {
            int value = a_score.getStatInt(a_stat) + (int)a_value;
            a_score.setStat(a_stat, value);
            photonView.RPC("setIntStatForPlayer", PhotonTargets.Others, viewId, (int)a_stat, value);
        }
    }

    /// <summary>
    /// Counts kills, deaths, suicides and assists.
    /// </summary>
    public override void onPlayerKill(Player killingPlayer, Player killedPlayer, string source) {
        base.onPlayerKill(killingPlayer, killedPlayer, source);
        if (killedPlayer == null)
            return;
        if (killingPlayer == killedPlayer) {
            addAndSyncStat(getScoreFor(killedPlayer), PlayerScore.Stat.Suicides, 1);
        } else {
            addAndSyncStat(getScoreFor(killedPlayer), PlayerScore.Stat.Deaths, 1);
            addAndSyncStat(getScoreFor(killingPlayer), PlayerScore.Stat.Kills, 1);
        }
        foreach (AssistData assist in killedPlayer.Assists) {
            Player assisting = assist.getPlayer();
            if (assisting != null && assisting != killingPlayer && assisting != killedPlayer)
                addAndSyncStat(getScoreFor(assisting), PlayerScore.Stat.Assists, 1);
        }
    }

    /// <summary>
    /// A client asks the master for the whole score of a player.
    /// </summary>
    [RPC]
    public void requestScoreForPlayer(int a_viewId, PhotonMessageInfo a_pmi) {
        PhotonView view = PhotonView.Find(a_viewId);
        PlayerScore score = view == null ? null : getScoreFor(view.GetComponent<Player>());
        if (!PhotonNetwork.isMasterClient || score == null)
            return;
        foreach (PlayerScore.Stat stat in Enum.GetValues(typeof(PlayerScore.Stat))) {
            if (PlayerScore.statIsFloat(stat))
                photonView.RPC("setFloatStatForPlayer", a_pmi.sender, a_viewId, (int)stat, score.getStatFloat(stat));
            else
                photonView.RPC("setIntStatForPlayer", a_pmi.sender, a_viewId, (int)stat, score.getStatInt(stat));
        }
    }

    /// <summary>
    /// The loadout shows for a dead local player with a team who is not spectating, once its delay is over.
    /// </summary>
    protected override bool shouldShowLoadout() {
        return m_showLoadoutTime < Time.time && m_localPlayer.getIsDeadOrInactive() && !GameMenu.Show
            && m_localPlayer.getTeam() != Team.Unteamed && !IsSpectating;
    }

    /// <summary>
    /// Whether the local player is typing in the all or team chat.
    /// </summary>
    protected override bool isChatting() {
        return m_allChat.isChatting() || m_teamChat.isChatting();
    }

    private List<Player> getTeamPlayers(Team a_team) {
        return a_team == Team.Cube ? m_cubeTeam : a_team == Team.Prism ? m_prismTeam : m_unteamed;
    }

    private ScoreScreen getScoreScreen(Team a_team) {
        return a_team == Team.Cube ? m_cubeScoreScreen : a_team == Team.Prism ? m_prismScoreScreen : null;
    }

    private void removeFromTeams(Player a_player) {
        m_unteamed.Remove(a_player);
        if (m_cubeTeam.Remove(a_player) && m_cubeScoreScreen != null)
            m_cubeScoreScreen.rmPlayer(a_player, a_player.photonView.owner);
        if (m_prismTeam.Remove(a_player) && m_prismScoreScreen != null)
            m_prismScoreScreen.rmPlayer(a_player, a_player.photonView.owner);
    }
}

using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/// <summary>
/// This class represents an instance of the deathmatch gamemode. It manages
/// all data specific to deathmatch. This data includes the score limit, the scoreboard
/// and each players score. 
/// </summary>
public class Deathmatch : GameMode
{
    /// <summary>
    /// A reference to the scoreboard used during this gamemode.
    /// </summary>
    public DMScoreScreen m_scoreScreen;

    /// <summary>
    /// The maximum score that can be achieved before the game ends.
    /// </summary>
    public int ScoreLimit { get; private set; }

    /// <summary>
    /// The amount of score that a player gets for each kill.
    /// </summary>
    public int scoreForKill;

    /// <summary>
    /// The amount of score a player gets for each death.
    /// </summary>
    public int scoreForDeath;

    /// <summary>
    /// The amount of score a player receives for supporting the kill of an enemy.
    /// </summary>
    public int scoreForAssist;

    /// <summary>
    /// The amount of score a player gets for each time they kill themself.
    /// </summary>
    public int scoreForSuicide;

    /// <summary>
    /// The list of all available spawn points for this map.
    /// </summary>
    private List<PlayerSpawnPoint> m_playerSpawns = new List<PlayerSpawnPoint>();

    /// <summary>
    /// A reference to the chat window GUI.
    /// </summary>
    private AllChat m_allChat;
    /// <summary>
    /// A reference to the winning player.
    /// </summary>
    private Player m_winner;

    private GUIStyle m_textStyle;

    /// <summary>
    /// Awake is called on script initialization, before the first frame.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        // Spawn points are collected once, so points created later are never chosen.
        findSpawnPointsInScene();

        // initialize chat window

        m_allChat = gameObject.GetOrAddComponent<AllChat>();
        m_textStyle = new GUIStyle();
        m_textStyle.normal.textColor = Color.white;
        m_textStyle.font = (Font)Resources.Load("Fonts/VERDANA");
        // Scales a 20-point font for 1080 rows and rounds to nearest: 720 rows gives 13.83, so 13;
        // 1440 rows gives 27.17, so 27.
        m_textStyle.fontSize = (int)Mathf.Floor((20f) * ((float)Screen.height / 1080) + 0.5f);
        m_textStyle.alignment = TextAnchor.UpperLeft;

        // if no score screen found, add one

        if (m_scoreScreen == null)
        {
            m_scoreScreen = gameObject.GetOrAddComponent<DMScoreScreen>();
            m_scoreScreen.name = "Score Screen";
        }

        //initialize score screen

        m_scoreScreen.setGameMode(this);
        m_scoreScreen.Show = true;

        //set specific values on server

        setScoreLimit(ServerData.ScoreLimit);

        // initialize killstreak manager

        m_killStreakManager = new KillStreakManager();
    }

    /// <summary>
    /// OnGUI is called multiple times per frame, to render GUI.
    /// </summary>
    protected override void OnGUI()
    {
        base.OnGUI();

        // If chat active and enter pressed.

        if (canStartChat() && Event.current.Equals(Event.KeyboardEvent("return")))
        {
            // Return while already chatting is left to the chat window.
            if (!m_allChat.isChatting())
            {
                m_allChat.startChatting();
				m_localPlayer.enableInput(false);
                // Consuming the event keeps the same Return press from reaching the chat window
                // that was just opened.
                Event.current.Use();
            }
        }

        //If game ended, display the winner instead.

        if (m_gameStatus == GameStatus.Ended)
        {
            // Shows "?" until the winner is known here, such as before setWinnerFromId arrives.
            GuiHelper.printWithOutline(m_respawnLabelRect, "Winner: " + ((m_winner != null) ? m_winner.name : "?"), m_respawnStyle);
            // The cast truncates, so 4.9 seconds left shows 4.
            GuiHelper.printWithOutline(m_countLabelRect, "Next Map In: " + (int)(m_levelChangeTime - Time.time), m_respawnStyle);
        }
    }

    /// <summary>
    /// Update is called once per frame.
    /// </summary>
    public override void Update()
    {
        base.Update();

        if (Input.GetKey(KeyCode.Tab))
        {
            m_scoreScreen.Show = true;

        }
        else
        {
            // The scoreboard stays open before and after the match even without Tab.
            if (m_gameStatus == GameStatus.NotStarted || m_gameStatus == GameStatus.Ended)
            { //always show score if match hasn't started
                m_scoreScreen.Show = true;
            }
            else if (m_scoreScreen.Show)
            {
                m_scoreScreen.Show = false;
            }
        }

        // Escape opens the menu only when not chatting, not spectating and the menu is closed.
        if (Input.GetKeyDown(KeyCode.Escape)
            && !m_allChat.isChatting()
            && !IsSpectating
            && !GameMenu.Show
            )
            GameMenu.Show = true;
    }

    void FixedUpdate()
    {
        // Only the master client decides the winner, and only while the match is running.
        if (PhotonNetwork.isMasterClient && m_gameStatus == GameStatus.Started)
        {
            checkWinner();
            // The status check sends the Ended change once, even if checkWinner finds the winner
            // again on a later step.
            if (m_winner != null && m_gameStatus != GameStatus.Ended)
                setGameModeStatus((int)GameStatus.Ended);
        }
    }

    /// <summary>
    /// RPC method to set the score limit for the current 
    /// game. This method can be called on the server to
    /// modify the score limit of the current game.
    /// </summary>
    /// <param name="a_score">The new score limit.</param>
    [RPC]
    public void setScoreLimit(int a_score)
    {
        // Keeps the limit at least 1, so 0 or -5 becomes 1 and a leader on 0 points never wins at
        // once.
        if (a_score <= 0) {
			a_score=1;
		}
		
		// Clients that receive this RPC are not the master, so they do not send it on again.
		if (PhotonNetwork.isMasterClient) {
			photonView.RPC("setScoreLimit", PhotonTargets.Others, a_score);
		}
		
		ScoreLimit = a_score;
    }

    public override void checkWinner()
    {
        PlayerScore leader = m_scoreScreen.getLeader();
        
        // Reaching the limit exactly is enough to win.
        if (leader != null && leader.getStatInt(PlayerScore.Stat.Score) >= ScoreLimit)
            setWinner(leader.getPlayer());
    }

    /// <summary>
    /// Spawn the given player using the requested loadout.
    /// </summary>
    /// <param name="a_pp">Player to spawn.</param>
    [RPC]
    public override void spawnRequest(PhotonPlayer a_pp, string a_leftHandWeapon, string a_rightHandWeapon, string a_utility)
    {
        if (PhotonNetwork.isMasterClient && m_gameStatus == GameStatus.Started)
        {
			// The indexer throws if the requesting player is not in the dictionary.
			Player player = m_serverData.getPlayerDictionary()[a_pp];
            player.startSpawning(pickSpawnPoint(player));
			// An empty weapon name leaves that hand unchanged, but an empty utility name equips
			// null.
			if (!String.IsNullOrEmpty(a_leftHandWeapon))
				player.m_weaponSystem.equipWeapon(WeaponCreator.getInstance().getWeapon(a_leftHandWeapon), false);
			if (!String.IsNullOrEmpty(a_rightHandWeapon))
				player.m_weaponSystem.equipWeapon(WeaponCreator.getInstance().getWeapon(a_rightHandWeapon), true);
			player.equipUtility(String.IsNullOrEmpty(a_utility) ? null : UtilityCreator.getInstance().getUtility(a_utility));
        }
    }

    public Vector3 pickSpawnPoint(Player player)
    {
        if (m_playerSpawns == null || m_playerSpawns.Count == 0)
        {
            // With no spawn points every player spawns at the world origin.
            return Vector3.zero;
        }

        // The int overload of Random.Range excludes the upper bound, so the index stays inside the
        // list.
        return m_playerSpawns[UnityEngine.Random.Range(0, m_playerSpawns.Count)].transform.position;
    }

    /// <summary>
    /// Adds a new player to the local gamemode pool.
    /// </summary>
    /// <param name="a_player">Player to add to the pool.</param>
    public override void addPlayer(Player a_player)
    {
        base.addPlayer(a_player);

		if (m_scoreScreen == null)
            Debug.Log("Deathmatch has no score screen");
        else
        {
            m_scoreScreen.addPlayer(a_player);
			
			// Non-master clients ask the master for the new player's current stats.
			if( !PhotonNetwork.isMasterClient)
			{
				photonView.RPC("requestScoreForPlayer", PhotonTargets.MasterClient, a_player.photonView.viewID);
			}
		}
    }

    /// <summary>
    /// Remove the specified player from the gamemode.
    /// </summary>
    /// <param name="a_player">The player to remove from the gamemode.</param>
    public override void rmPlayer(Player a_player, PhotonPlayer a_pp)
    {
        m_scoreScreen.rmPlayer(a_player, a_pp);
        base.rmPlayer(a_player, a_pp);
    }

    /// <summary>
    /// Gets the player with the highest score.
    /// </summary>
    /// <returns>The player with the highest score.</returns>
    public Player getLeader()
    {
        // When the score screen has no leader this dereferences null and throws; checkWinner
        // checks for that case.
        return m_scoreScreen.getLeader().getPlayer();
    }

    /// <summary>
    /// Get the score of the player with the highest score.
    /// </summary>
    /// <returns>The score of the player with the highest score.</returns>
    public int getLeaderScore()
    {
        return m_scoreScreen.getLeader().getStatInt(PlayerScore.Stat.Score);
    }

    /// <summary>
    /// Gets the local players score.
    /// </summary>
    /// <returns>The local players score.</returns>
    public int getLocalPlayerScore()
    {
        return m_scoreScreen.getScoreFor(m_localPlayer).getStatInt(PlayerScore.Stat.Score);
    }

    protected override void OnPhotonPlayerConnected(PhotonPlayer a_pp)
    {
        base.OnPhotonPlayerConnected(a_pp);

        if (PhotonNetwork.isMasterClient)
        {
			// A client that joins late gets the current limit directly from the master.
			photonView.RPC("setScoreLimit", a_pp, ScoreLimit);
        }
    }

    public override int getScore(PlayerScore a_playerScore)
    {
        int score = 0;
        // Weighted sum of stats. With kills 3, deaths 2, assists 1, scoreForKill 10, scoreForDeath
        // -5 and scoreForAssist 3, the score is 30 - 10 + 3 = 23.
        score += a_playerScore.getStatInt(PlayerScore.Stat.Kills) * scoreForKill;
        score += a_playerScore.getStatInt(PlayerScore.Stat.Deaths) * scoreForDeath;
        score += a_playerScore.getStatInt(PlayerScore.Stat.Assists) * scoreForAssist;
        score += a_playerScore.getStatInt(PlayerScore.Stat.Suicides) * scoreForSuicide;
        return score;
    }

    /// <summary>
    /// Victim stats go through addAndSyncStat, which throws unless this is the master client, so
    /// kills with a scored victim must be handled there.
    /// </summary>
    public override void onPlayerKill(Player killingPlayer, Player killedPlayer, string source)
    {
        base.onPlayerKill(killingPlayer, killedPlayer, source);

        PlayerScore ps = m_scoreScreen.getScoreFor(killedPlayer);
        if (ps != null)
        {
            if (killingPlayer == killedPlayer)
            {//suicide
                addAndSyncStat(ps, PlayerScore.Stat.Suicides);
            }
            else
            {
                addAndSyncStat(ps, PlayerScore.Stat.Deaths);

                PlayerScore ps_killer = m_scoreScreen.getScoreFor(killingPlayer);
                if (ps_killer != null)
                    addAndSyncStat(ps_killer, PlayerScore.Stat.Kills);
            }

            //count assists
            foreach (AssistData ad in killedPlayer.Assists)
            {
                Player assistingPlayer = ad.getPlayer();
                // Assists never go to the killer or the victim, and they still count when the
                // death was a suicide.
                if (assistingPlayer != null && assistingPlayer != killingPlayer && assistingPlayer != killedPlayer)
                {
                    PlayerScore ast_ps = m_scoreScreen.getScoreFor(assistingPlayer);
                    // Every assisting player needs a score entry, because a null entry makes
                    // addAndSyncStat throw.
                    addAndSyncStat(ast_ps, PlayerScore.Stat.Assists);
                }
            }
        }

        // Runs even when the victim has no score entry.
        m_scoreScreen.invalidateScores();
    }

    [RPC]
    public override void setFloatStatForPlayer(int a_viewId, int stat, float value)
    {
        m_scoreScreen.setFloatStat(a_viewId, stat, value);
    }

    [RPC]
    public override void setIntStatForPlayer(int a_viewId, int stat, int value)
    {
        m_scoreScreen.setIntStat(a_viewId, stat, value);
    }

    public void addAndSyncStat(PlayerScore score, PlayerScore.Stat stat, int number = 1)
    {
        // Only the master client changes stats; other clients receive values through
        // setIntStatForPlayer.
        if(!PhotonNetwork.isMasterClient) { throw new InvalidOperationException(); }
        if(score == null) { throw new ArgumentNullException(); }
		
        // Receivers store whatever addStat returns through setIntStat, which assigns rather than
        // increments, so the value sent must be the stat's new total and not the step.
        photonView.RPC("setIntStatForPlayer", PhotonTargets.Others, score.getPlayer().photonView.viewID, (int)stat, score.addStat(stat, number));

    }

    /// <summary>
    /// Method used by other players to request the score for one particular player.
    /// </summary>
    /// <param name="a_viewId">The id of that player, fetch using player.photonView.viewID</param>
    /// <param name="a_pmi">Message info of the requesting player. Used to know from whom it was requested.</param>
    [RPC]
    public void requestScoreForPlayer(int a_viewId, PhotonMessageInfo a_pmi)
    {
        if (PhotonNetwork.isMasterClient)
        {
            // Single throws unless exactly one score entry has this view ID.
            PlayerScore ps = ((IEnumerable<PlayerScore>)m_scoreScreen).Single(x => x.getPlayer().photonView.viewID == a_viewId);
            if (ps == null)
            {
                throw new ArgumentException();
            }
			
			// Sends one RPC per stat, only to the client that asked.
			foreach (PlayerScore.Stat stat in System.Enum.GetValues(typeof(PlayerScore.Stat)))
			{
				sendStat(stat, a_pmi.sender, ps);
			}
        }
    }

    public void sendStat(PlayerScore.Stat stat, PhotonPlayer a_pp, PlayerScore ps)
	{
        // Picks the RPC that matches the stat's type, so float stats keep their fraction.
        if (PlayerScore.statIsFloat(stat))
            photonView.RPC("setFloatStatForPlayer", a_pp, ps.getPlayer().photonView.viewID, (int)stat, ps.getStatFloat(stat));
		else
			photonView.RPC("setIntStatForPlayer", a_pp, ps.getPlayer().photonView.viewID, (int)stat, ps.getStatInt(stat));
	}
	
    /// <summary>
    /// Sends the score of one particular player to the given targets.
    /// </summary>
    /// <param name="a_viewId">The id of that player, fetch using player.photonView.viewID</param>
    /// <param name="targetMode">The targets that receive the score.</param>
    public void requestScoreForPlayer(int a_viewId, PhotonTargets targetMode)
    {
        if (PhotonNetwork.isMasterClient)
        {
            PlayerScore ps = ((IEnumerable<PlayerScore>)m_scoreScreen).Single(x => x.getPlayer().photonView.viewID == a_viewId);
            if (ps == null)
            {
                throw new ArgumentException();
            }
			
			foreach (PlayerScore.Stat stat in System.Enum.GetValues(typeof(PlayerScore.Stat)))
			{
				sendStat(stat, targetMode, ps);
			}
        }
    }

    public void sendStat(PlayerScore.Stat stat, PhotonTargets targetMode, PlayerScore ps)
	{
        if (PlayerScore.statIsFloat(stat))
            photonView.RPC("setFloatStatForPlayer", targetMode, ps.getPlayer().photonView.viewID, (int)stat, ps.getStatFloat(stat));
		else
			photonView.RPC("setIntStatForPlayer", targetMode, ps.getPlayer().photonView.viewID, (int)stat, ps.getStatInt(stat));
	}
	
    [RPC]
    protected override void setGameModeStatus(int a_status)
    {
        base.setGameModeStatus(a_status);

        if (m_gameStatus == GameStatus.Started)
        {
            // Update still forces the scoreboard open while Tab is held.
            m_scoreScreen.Show = false;
        }
        
        else if (m_gameStatus == GameStatus.Ended)
        {
            // If the game has ended.

			if (SteamManager.IsInitialized && m_scoreScreen.Count() > 1)
            {
				findAndAwardHighestKills();
				findAndAwardHighestAssists();
            }

            m_scoreScreen.Show = true;
            
        }
    }

	private void findAndAwardHighestKills()
	{
		//Find the players with the highest kills, respectively.
		PlayerScore[] sortedByHighestKills = m_scoreScreen.OrderByDescending(x => x.getStatInt(PlayerScore.Stat.Kills)).ToArray();
		int leadKills = sortedByHighestKills[0].getStatInt(PlayerScore.Stat.Kills);
		if (leadKills != 0)
		{
			// The local player is awarded directly; others get an RPC to the owner of their view.
			if (sortedByHighestKills[0].getPlayer().photonView.isMine)
			     SteamManager.Stats.awardKiller();
			else
				SteamManager.Instance.photonView.RPC("awardKiller", sortedByHighestKills[0].getPlayer().photonView.owner);
			
			// Relies on the descending sort: ties come right after the first entry and the loop
			// stops at the first lower count. With kills 5, 5, 3 the first two are awarded; with a
			// top count of 0 nobody is.
			for(int i = 1; i < sortedByHighestKills.Count() && sortedByHighestKills[i].getStatInt(PlayerScore.Stat.Kills) == leadKills; i++)
			{//and also the others if the are tied
				if (sortedByHighestKills[i].getPlayer().photonView.isMine)	SteamManager.Stats.awardKiller();
				else SteamManager.Instance.photonView.RPC("awardKiller", sortedByHighestKills[i].getPlayer().photonView.owner);
			}
		}
	}
	
	private void findAndAwardHighestAssists()
	{
		//Find the players with the highest assists, respectively.
		PlayerScore[] sortedByHighestAssists = m_scoreScreen.OrderByDescending(x => x.getStatInt(PlayerScore.Stat.Assists)).ToArray();
		int highestAssists = sortedByHighestAssists[0].getStatInt(PlayerScore.Stat.Assists);
		if (highestAssists != 0)
		{
			if (sortedByHighestAssists[0].getPlayer().photonView.isMine)
			     SteamManager.Stats.awardSupport();
			else
				SteamManager.Instance.photonView.RPC("awardSupport", sortedByHighestAssists[0].getPlayer().photonView.owner);
			
			for(int i = 1; i < sortedByHighestAssists.Count() && sortedByHighestAssists[i].getStatInt(PlayerScore.Stat.Assists) == highestAssists; i++)
			{//and also the others if the are tied
				if (sortedByHighestAssists[i].getPlayer().photonView.isMine)	SteamManager.Stats.awardSupport();
				else SteamManager.Instance.photonView.RPC("awardSupport", sortedByHighestAssists[i].getPlayer().photonView.owner);
			}
		}
	}

    private void findSpawnPointsInScene()
    {
        foreach(PlayerSpawnPoint ps in FindObjectsOfType(typeof(PlayerSpawnPoint)))
        {
            m_playerSpawns.Add(ps);
        }
    }

	[RPC]
	void setWinnerFromId(int a_viewId)
	{
		Player player;
		if( (player = PhotonView.Find(a_viewId).GetComponent<Player>() ) != null)
		     m_winner = player;
	}

    void setWinner(Player a_player)
    {
		if(PhotonNetwork.isMasterClient)
		{
			photonView.RPC("setWinnerFromId", PhotonTargets.Others, a_player.photonView.viewID);
		}
		
        // RPCs sent to Others skip the sender, so the master must also set this itself;
        // FixedUpdate only ends the game once m_winner is set here.
        m_winner = a_player; //this also needs to be set on the host client or else the game will be unended and stuff.
    }

    protected override bool shouldShowLoadout()
    {
        // The loadout shows only after its delay, while the local player is dead or inactive and
        // the menu is closed.
        return m_showLoadoutTime < Time.time && m_localPlayer.getIsDeadOrInactive() && !GameMenu.Show;
    }

    protected override bool isChatting()
    {
        return m_allChat.isChatting();
    }
}

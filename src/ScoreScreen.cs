using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Keeps player scores sorted with index 0 as the best and renders them into a TextTable attached
/// to the active camera. Scores of disconnected players are kept by Steam id so a reconnect can
/// restore them.
/// </summary>
public class ScoreScreen : Gui3d, IEnumerable, IEnumerable<PlayerScore> {
    public TextTable table;
    public Vector3 localPosition;
    public Vector3 localRotation;

    private bool m_show;
    private PlayerScore m_leaderScore;
    private List<PlayerScore> m_playerScores = new List<PlayerScore>();
    private GameMode m_gameMode;
    private bool m_updateScores;

    // << dictionary with key = steamId >>
    private Dictionary<ulong, PlayerScore> m_disconnectedPlayers = new Dictionary<ulong, PlayerScore>();


    IEnumerator IEnumerable.GetEnumerator() {
        return m_playerScores.GetEnumerator();
    }

    /// <summary>
    /// Applies the table visibility and binds the screen to the active camera.
    /// </summary>
    protected override void Awake() {
        // initialize text table
        if(table != null) {
            // The table starts in the state m_show holds, which is false unless Show was set
            // before Awake.
            table.Show = m_show;
        }
        // get the reference to the camera
        Camera theCamera = Main.getInstance().getCameraHandler().getActiveCamera();
        if(theCamera != null) {
            // bind table to the camera
            transform.parent = theCamera.transform;
            transform.localPosition = localPosition;
            transform.localEulerAngles = localRotation;
        }
    }
    
    public bool Show {
        get {
            return m_show;
        }
        set {
            if(table != null) {
                table.Show = value;
            }
            m_show = value;
            // Showing forces a recalculation on the next Update. Hiding does not clear the rows.
            m_updateScores = value;
        }
    }
    
    /// <summary>
    /// Recalculate scores if necessary and update table.
    /// </summary>
    public void Update() {
        if(m_updateScores) {
            recalculateScores();
        }
        
        if(table != null) {
            // This only grows the table. Rows past the current score count are not cleared here.
            table.resizeNumOfRowsIfLarger(m_playerScores.Count);
            for(int i = 0; i < m_playerScores.Count; i++) {
                if(m_playerScores[i].getPlayer() != null) {
                    string[] row = scoreToRowOfStrings(m_playerScores[i], i);
                    if(row != null) {
                        table.setRow(i, row);
                    }
                }
                else {
                    // Entries whose player is gone get an empty row as wide as the table.
                    table.setRow(i, new string[table.NumberOfColumns]);
                }
            }
        }
    }

    /// <summary>
    /// Adds a new entry of a player in the score list.
    /// </summary>
    /// <param name="a_player">Player to add</param>
    public void addPlayer(Player a_player) {
        PlayerScore newScore = new PlayerScore(a_player);
        // Recovery only runs when the entry is new. The leader is invalidated and the list
        // re-sorted either way.
        if(!m_playerScores.Contains(newScore)) {
            m_playerScores.Add(newScore);
            attemptToRecoverScore(a_player, newScore);
        }
        invalidateLeaderScore();
        sortList();
        m_updateScores = true;
    }

    /// <summary>
    /// Sends the score of the given score to the given player. (reconnecting)
    /// </summary>
    private void sendScoreToReconnectedPlayer(PhotonPlayer a_pp, PlayerScore a_ps) {
        // Only the master client sends, pushing every stat one RPC at a time to the reconnecting
        // player.
        if(PhotonNetwork.isMasterClient) {
            foreach(PlayerScore.Stat s in Enum.GetValues(typeof(PlayerScore.Stat))) {
                if(PlayerScore.statIsFloat(s)) {
                    m_gameMode.photonView.RPC("setFloatStatForPlayer", a_pp, a_ps.getPlayer().photonView.viewID, (int)s, a_ps.getStatFloat(s));
                } else {
                    m_gameMode.photonView.RPC("setIntStatForPlayer", a_pp, a_ps.getPlayer().photonView.viewID, (int)s, a_ps.getStatInt(s));
                }
            }
        }
    }

    /// <summary>
    /// Remove all score entries about a player (because he/she disconnected).
    /// </summary>
    public void rmPlayer(Player a_player, PhotonPlayer a_pp) {
        int i = 0;
        // The index only advances when nothing was removed, so consecutive matches are not
        // skipped.
        while(i < m_playerScores.Count) {
            if(m_playerScores[i].getPlayer() == a_player) {
                // Scores under Steam id 0 are not kept, so they can never be recovered.
                if(a_pp.SteamId != 0ul) {
                    m_disconnectedPlayers.Add(a_pp.SteamId, m_playerScores[i]);
                }
                m_playerScores.RemoveAt(i);
                m_updateScores = true;
            } else {
                i++;
            }
        }
    }

    /// <summary>
    /// Gets the leading player score, recalculating the scores if need be.
    /// <returns>The leading player score.</returns>
    /// </summary>
    public PlayerScore getLeader() {
        // Also recalculates when the leader's player no longer exists.
        if(m_leaderScore == null || m_leaderScore.getPlayer() == null) {
            recalculateScores();
        }
        return m_leaderScore;
    }

    /// <summary>
    /// Gets a PlayerScore from the internal list via a 'sorted-per-score' index.
    /// In other words:
    /// getScoreFromIndex(0) gets the player score with the most score.
    /// the higher the index, the lower the score.
    /// It's possible there will be no player with some indices (eg. if a player doesn't exist yet).
    /// </summary>
    /// <returns>The score if the index is valid - null if not.</returns>
    public PlayerScore getScoreFromIndex(int a_index) {
        try {
            return m_playerScores[a_index];
        }
        catch(ArgumentOutOfRangeException) {
            return null;
        }
    }

    /// <summary>
    /// Gets the PlayerScore of a given player.
    /// </summary>
    /// <returns>The player score if found - otherwise null</returns>
    public PlayerScore getScoreFor(Player a_player) {
        return m_playerScores.Find(x => x.getPlayer() == a_player);
    }

    /// <summary>
    /// To be used when scores' relations have been changed and we need to invalidate the leader.
    /// Will be re-calculated inside getLeader().
    /// </summary>
    public void invalidateLeaderScore() {
        m_leaderScore = null;
    }

    /// <summary>Invalidates all scores, telling the screen to update them ASAP.</summary>
    public void invalidateScores() {
        m_updateScores = true;
        m_leaderScore = null;
    }

    /// <summary>Sets the game mode, used for score value calculations.</summary>
    public void setGameMode(GameMode a_gameMode) {
        m_gameMode = a_gameMode;
    }

    /// <summary>
    /// Update the scores of the game-mode and determine the leader.
    /// </summary>
    public void recalculateScores() {
        // Requires setGameMode to have been called before any recalculation.
        m_updateScores = false;

        invalidateLeaderScore();
        foreach(PlayerScore score in m_playerScores) {
            score.setStat(PlayerScore.Stat.Score, m_gameMode.getScore(score));
            // A negative CompareTo means the score ranks ahead, matching the sort that puts the
            // best at index 0.
            if(m_leaderScore == null || score.CompareTo(m_leaderScore) < 0) {
                m_leaderScore = score;
            }
        }
        m_playerScores.Sort();
    }
    
    /// <summary>
    /// Sorts the internal list.
    /// </summary>
    public void sortList() {
        m_playerScores.Sort();
    }
    
    /// <summary>
    /// Restores the score of a reconnecting player, found by the steam id of its owner.
    /// </summary>
    /// <param name="a_player">The reconnecting player</param>
    /// <param name="a_newScore">The new score entry of the player</param>
    public void attemptToRecoverScore(Player a_player, PlayerScore a_newScore) {
        if(a_player.photonView.owner.SteamId == 0ul) {
            return;
        }

        if(m_disconnectedPlayers.ContainsKey(a_player.photonView.owner.SteamId)) {
            // Old stats are added onto the new entry, then the stored entry is removed so it is
            // merged only once.
            a_newScore.addPlayerScoreToThis(m_disconnectedPlayers[a_player.photonView.owner.SteamId]);
            m_disconnectedPlayers.Remove(a_player.photonView.owner.SteamId);

            if(PhotonNetwork.isMasterClient) {
                sendScoreToReconnectedPlayer(a_player.photonView.owner, a_newScore);
            }
        }
    }

    /// <summary>
    /// Sets an integer stat using the given Player view id, stat name and value.
    /// </summary>
    /// <param name="a_viewId">View id of the player</param>
    /// <param name="stat">Stat name</param>
    /// <param name="value">New value</param>
    [RPC]
    public void setIntStat(int a_viewId, int stat, int value) {
        PlayerScore target = m_playerScores.Find(x => x.getPlayer() != null && x.getPlayer().photonView.viewID == a_viewId);
        if(target != null) {
            target.setStat((PlayerScore.Stat)stat, value);
        }
        // The update flag is set even when no entry has this view id.
        m_updateScores = true;
    }

    /// <summary>
    /// Sets a float stat using the given Player view id, stat name and value.
    /// </summary>
    /// <param name="a_viewId">View id of the player</param>
    /// <param name="stat">Stat name</param>
    /// <param name="value">New value</param>
    [RPC]
    public void setFloatStat(int a_viewId, int stat, float value) {
        PlayerScore target = m_playerScores.Find(x => x.getPlayer() != null && x.getPlayer().photonView.viewID == a_viewId);
        if(target != null) {
            target.setStat((PlayerScore.Stat)stat, value);
        }
        m_updateScores = true;
    }
    
    /// <summary>
    /// Gets a scores enumerator.
    /// </summary>
    /// <returns>An enumerator over the player scores</returns>
    public new IEnumerator<PlayerScore> GetEnumerator() {
        return m_playerScores.GetEnumerator();
    }

    protected void setColumnHeaders(string[] headers) {
        if(headers == null) {
            throw new ArgumentNullException();
        }

        if(table != null) {
            // The column count follows the header array, so a subclass's rows should have the same
            // length.
            table.NumberOfColumns = headers.Length;
            for(int i = 0; i < headers.Length; i++) {
                table.setHeader(i, headers[i]);
            }
        }
    }

    /// <summary>
    /// A null return makes Update skip the row. Subclasses supply the column strings.
    /// </summary>
    protected virtual string[] scoreToRowOfStrings(PlayerScore score, int rank) {
        return null;
    }
}

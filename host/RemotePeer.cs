using UnityEngine;

/// <summary>
/// The client of another player in the local room (host command `player NAME`): while the match runs, each time its
/// player is dead or not yet spawned it sends the master the spawnRequest RPC that its deploy sends, with an empty
/// loadout; otherwise its player stands still.
/// </summary>
public class RemotePeer : MonoBehaviour
{
	/// <summary>
	/// The player whose client this is.
	/// </summary>
	public PhotonPlayer m_peer;

	private bool m_requested;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	void Update()
	{
		GameMode mode = FindObjectOfType<GameMode>();
		if (mode == null || mode.CurrentGameStatus != GameStatus.Started)
			return;
		foreach (Player player in FindObjectsOfType<Player>())
		{
			if (player.photonView.owner != m_peer)
				continue;
			if (!player.getIsDeadOrInactive())
				m_requested = false;
			else if (!m_requested)
			{
				PhotonNetwork.hostRpcFrom(m_peer, mode.photonView, "spawnRequest", m_peer, "", "", "");
				m_requested = true;
			}
		}
	}
}

using UnityEngine;

/// <summary>
/// The client of another player in the local room (host command `player NAME`): once the match has started it sends the
/// master the spawnRequest RPC that its deploy sends, with an empty loadout; then its player stands still.
/// </summary>
public class RemotePeer : MonoBehaviour
{
	/// <summary>
	/// The player whose client this is.
	/// </summary>
	public PhotonPlayer m_peer;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	void Update()
	{
		GameMode mode = FindObjectOfType<GameMode>();
		if (mode == null || mode.CurrentGameStatus != GameStatus.Started)
			return;
		PhotonNetwork.hostRpcFrom(m_peer, mode.photonView, "spawnRequest", m_peer, "", "", "");
		Destroy(gameObject);
	}
}

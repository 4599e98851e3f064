using UnityEngine;

/// <summary>
/// The game's SteamManager as its scenes hold it: one persistent object (DontDestroyOnLoad) whose scene PhotonView
/// carries the award RPCs. The main menu holds it, and so does every level, which Main's test mode opens directly.
/// </summary>
public static class SteamObject
{
	/// <summary>
	/// The scene view id of its PhotonView, apart from the levels' own.
	/// </summary>
	public const int VIEW_ID = 999;

	/// <summary>
	/// Adds the SteamManager object to the scene being built.
	/// </summary>
	public static void add()
	{
		GameObject g = new GameObject("SteamManager");
		g.AddComponent<PhotonView>().viewID = VIEW_ID;
		g.AddComponent<SteamManager>();
	}
}

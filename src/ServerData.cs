/*
 * Keeps the networked session state that survives scene loads: the map from Photon players to
 * Player objects, a rotating level queue, and the names of weapons, utilities and the projectiles
 * they pull in. Awake connects to Photon and registers the instance, which getInstance returns.
 * When another player joins, the master client sends each weapon, projectile and utility as Lua
 * text (or as a byte array when long), plus weapon and utility pictures, then its match settings.
 * Receiving clients build the objects, accept them only from the master client, and flag the
 * loadout screen for rebuilding. Leaving a room clears the player and content lists.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

//handles server data and housekeeping thereof
public class ServerData : Photon.MonoBehaviour
{
	/// <summary>
	/// The registered instance; set by Awake or by getInstance's scene search and cleared in
	/// OnDestroy.
	/// </summary>
	private static ServerData m_instance;

	/// <summary>
	/// Maps each network player to its Player object. getPlayerDictionary hands out this same
	/// dictionary, so outside changes affect it; OnLeftRoom replaces it with an empty one.
	/// </summary>
	protected Dictionary<PhotonPlayer, Player> m_players = new Dictionary<PhotonPlayer, Player>();
	
	/// <summary>
	/// Level names played in rotation: getNextLevelInQueue moves the front name to the back. Not
	/// cleared on leaving a room.
	/// </summary>
	private Queue<string> m_levels = new Queue<string>();
	private List<string> m_weaponList = new List<string>();
	private List<string> m_utilityList = new List<string>();
	/// <summary>
	/// Projectile names pulled in, directly or through other projectiles, by the weapons and
	/// utilities; also the visited set that stops the recursive include from looping.
	/// </summary>
	private HashSet<string> m_includedProjectiles = new HashSet<string>();
	
	/// <summary>
	/// Session settings shared as statics; only ScoreLimit and the three start and team-change
	/// flags are sent to joining players, through setServerDataProperties.
	/// </summary>
	public static string ServerName {get; set;}
	public static int MaxPlayers {get; set;}
	public static int ScoreLimit {get; set;}
	public static bool ManualGameStart{ get; set; }
	public static bool AllowTeamChangeIntro{ get; set; }
	public static bool AllowTeamChangeMatch{ get; set; }
	/// <summary>
	/// Set from the loaded scene in OnLevelWasLoaded, by setCurrentGameMode outside a room, or from
	/// Main when an RPC handler hits a NullReferenceException.
	/// </summary>
	public static GameMode CurrentGameMode{ get; private set; }
	public static bool TestMode{ get; set; }
	public static bool ShowFragScroller{ get; set; }
	
	/// <summary>
	/// Returns the stored instance, searching the scene when none is stored; throws
	/// InvalidOperationException when no ServerData object exists.
	/// </summary>
	public static ServerData getInstance()
	{
		if(!m_instance)//if there is no instance
		{
			if (!(m_instance = FindObjectOfType<ServerData>()) ) 
			{
				throw new InvalidOperationException("An instance of ServerData is not yet created, ServerData is supposed to be created " +
												"from the Main Menu and only be reused with getInstance()");
			}
		}
		
		//and return the instance
		return m_instance;
	}
	
	// Use this for initialization
	void Awake()
	{
		// A second copy destroys its own game object, so the first, already connected instance
		// keeps its state.
		if(m_instance != null && m_instance != this)
		{
			Destroy(gameObject);
		}
		else
		{
			m_instance = this;
			// Offline mode skips connecting; otherwise the region comes from Options before
			// connecting.
			if(!PhotonNetwork.offlineMode){
				PhotonNetwork.PhotonServerSettings.setRegion(Options.Region);
				PhotonNetwork.ConnectUsingSettings("OrbitalGear.beta20140807-RC5");
			}
			// Survives scene loads, so player and content lists carry over between levels.
			DontDestroyOnLoad(this);
		}
	}

	private void OnDestroy()
	{
		// Only the registered instance leaves the room and lobby; a duplicate destroyed in Awake
		// must not disconnect the session.
		if (this == m_instance)
		{
			m_instance = null;
			if (PhotonNetwork.inRoom)
				PhotonNetwork.LeaveRoom();
			if (PhotonNetwork.insideLobby)
				PhotonNetwork.LeaveLobby();
		}
	}

	void OnApplicationQuit(){
		NightNodeServerConnection.disconnect();
	}

	/// <summary>
	/// When the master client changes, this client leaves the room.
	/// </summary>
	void OnMasterClientSwitched(){
		PhotonNetwork.LeaveRoom();
	}

	/// <summary>
	/// After a scene loads inside a room or offline, takes the GameMode found in the new scene and
	/// adds every already known player to it.
	/// </summary>
	public void OnLevelWasLoaded()
	{
		if (PhotonNetwork.inRoom || PhotonNetwork.offlineMode){
			Main.getInstance().readyMainForUse();
			CurrentGameMode = FindObjectOfType<GameMode>();
			addConnectedPlayersToCurrentGameMode();
		}
	}

	public void OnPhotonPlayerConnected(PhotonPlayer a_pp)
	{
		// Only the master client sends content, and not to itself.
		if (a_pp == PhotonNetwork.player || !PhotonNetwork.isMasterClient)
			return;

		// Order of sends: weapons, included projectiles, utilities, then a message to each
		// LuaComponent's object, then the match settings. Receivers drop the add RPCs unless the
		// master client sent them.
		sendWeaponsTo(a_pp);
		sendProjectilesTo(a_pp);
		sendUtilitiesTo(a_pp);

		foreach (LuaComponent lc in FindObjectsOfType<LuaComponent>())
			lc.BroadcastMessage("OnReceivedAllLuaComponents", a_pp, SendMessageOptions.DontRequireReceiver);

		photonView.RPC("setServerDataProperties", a_pp, ScoreLimit, ManualGameStart, AllowTeamChangeIntro, AllowTeamChangeMatch);
	}

	/// <summary>
	/// Removes the player from the game mode, if a mode is set and the player was known, before
	/// dropping it from the map; for an unknown player the Remove does nothing.
	/// </summary>
	public void OnPhotonPlayerDisconnected(PhotonPlayer a_pp)
	{
		Debug.Log("Player " + a_pp.ToString() + " disconnected");
		Player player;
		if (m_players.TryGetValue(a_pp, out player) && CurrentGameMode)
			CurrentGameMode.rmPlayer(player, a_pp);
		m_players.Remove(a_pp);
	}

	void OnConnectionFail(DisconnectCause a_cause)
	{
		Debug.Log("Connection failed: " + a_cause);
	}

	/// <summary>
	/// Rejects a second Player for the same network player with an error log. The entry is stored
	/// even when no game mode is active; OnLevelWasLoaded adds it to the mode later.
	/// </summary>
	public void addPlayerAsConnected(PhotonPlayer a_np, Player a_player)
	{
		if (m_players.ContainsKey(a_np)){
			Debug.LogError("Tried to add a player of an already existing PhotonPlayer: " + a_player +
			               " ViewId: " + a_player.photonView.viewID + " Network Player: " + a_np);
			return;
		}
			
		m_players[a_np] = a_player;
		if (CurrentGameMode && a_player)
			CurrentGameMode.addPlayer(a_player);
	}
	
	/// <summary>
	/// A copy, so callers may change it without touching the dictionary.
	/// </summary>
	public List<Player> getPlayerList()
	{
		return new List<Player>(m_players.Values);
	}

	public Dictionary<PhotonPlayer, Player> getPlayerDictionary()
	{
		return m_players;
	}

	/// <summary>
	/// Throws KeyNotFoundException for a player not in the map.
	/// </summary>
	public Player getPlayer(PhotonPlayer a_pp)
	{
		return m_players[a_pp];
	}

	/// <summary>
	/// First Player whose name matches exactly, or null when none does.
	/// </summary>
	public Player getPlayer(string playerName)
	{
		return m_players.Values.FirstOrDefault(x => x.name.Equals(playerName));
		
	}

	/// <summary>
	/// Appends the first free suffix. Example: with players Bob and Bob-1 the count is 2 and the
	/// result is Bob-2; with no Bob it stays Bob.
	/// </summary>
	public string getUniqueName(string a_name)
	{
		int number = getNumberOfPlayersWithName(a_name);
		a_name = number == 0 ? a_name : a_name + "-" + number;
		
		return a_name;
	}
		
	/// <summary>
	/// Rotates the queue: the dequeued name is enqueued again, so with A, B, C the calls give A, B,
	/// C, A. Dequeue throws InvalidOperationException when the queue is empty.
	/// </summary>
	public string getNextLevelInQueue()
	{
		string levelToLoad = m_levels.Dequeue();
		m_levels.Enqueue(levelToLoad);
		return levelToLoad;
	}
	
	public void addLevelToQueue(string a_levelFileName)
	{
		if (string.IsNullOrEmpty(a_levelFileName))
			throw new ArgumentException();

		m_levels.Enqueue(a_levelFileName);
	}
	
	public List<string> getAvailableWeapons ()
	{
		return m_weaponList;
	}
	
	/// <summary>
	/// Keeps the caller's list object, then records every projectile each weapon includes.
	/// Projectiles already in the set from earlier calls stay.
	/// </summary>
	public void setAvailableWeapons(List<string> a_weaponList)
	{
		m_weaponList = a_weaponList;

		//load all projectiles for weapon (and projectiles which are included by the projectiles inclusion)
		foreach(string l in m_weaponList)
			includeProjectilesFromLoadedLua(l);
	}

	/// <summary>
	/// Depth-first walk over the include lists of the named Lua object. A name is added to the set
	/// before recursing into it, so a projectile seen twice, or a cycle such as A includes B
	/// includes A, is walked once. Names the LuaVM does not know are skipped, and the starting name
	/// itself is not added.
	/// </summary>
	public void includeProjectilesFromLoadedLua(string luaName)
	{
		if (luaName == null)
			throw new System.ArgumentException("Cannot include projectile null");
		if (luaName.Length == 0)
			throw new System.ArgumentException("Cannot include projectile with empty name");

		LoadedLuaComponent luaObject = (LoadedLuaComponent)LuaVM.getInstance().getNamespaceObject(luaName);
		if(luaObject != null){
			//if a lua that is included by the weapon or projectile, which wasnt included yet, is found - include it as well
			foreach(string luaProjectile in luaObject.getIncludedProjectiles())
			{
				if(!String.IsNullOrEmpty(luaProjectile) && !m_includedProjectiles.Contains(luaProjectile))
				{
					m_includedProjectiles.Add(luaProjectile);
					includeProjectilesFromLoadedLua(luaProjectile);
				}
			}
		}
	}
	
	public List<string> getAvailableUtilities ()
	{
		return m_utilityList;
	}
	
	/// <summary>
	/// Same as setAvailableWeapons, for utilities.
	/// </summary>
	public void setAvailableUtilities(List<string> a_utilityList)
	{
		m_utilityList = a_utilityList;

		//load all projectiles for utility (and projectiles which are included by the projectiles inclusion)
		foreach(string l in m_utilityList)
			includeProjectilesFromLoadedLua(l);
	}
	
	/// <summary>
	/// Replaces the whole rotation with the given names in list order; unlike addLevelToQueue,
	/// empty names are not rejected.
	/// </summary>
	public void setLevelQueue(List<string> a_levelList)
	{
		m_levels = new Queue<string>();
		foreach (string level in a_levelList)
			m_levels.Enqueue(level);
	}

	/// <summary>
	/// The game mode may only be set by hand outside a room; in a room it comes from the loaded
	/// scene.
	/// </summary>
	public void setCurrentGameMode(GameMode a_gameMode)
	{
		if (!PhotonNetwork.inRoom)
			CurrentGameMode = a_gameMode;
		else
			throw new InvalidOperationException("Can not manually set Game Mode unless you are neither server or client!");
	}
	
	
	/// <summary>
	/// A non-master client forwards the request to the master client, then also applies the
	/// uniquified name to its own entry for the sender.
	/// </summary>
	[RPC]
	public void requestNameChange(string a_name, PhotonMessageInfo a_pmi)
	{
		if (!PhotonNetwork.isMasterClient)
		    photonView.RPC("requestNameChange", PhotonTargets.MasterClient, a_name);

		m_players[a_pmi.sender].setName(getUniqueName(a_name));
	}
	
	/// <summary>
	/// Counts up from 0 until a name is free: 0 checks the bare name, n checks name-n. The returned
	/// count is the first unused suffix.
	/// </summary>
	private int getNumberOfPlayersWithName(string a_name)
	{
		int suffixCounter = 0;
		List<Player> p = new List<Player>(m_players.Values);

	
		while (p.Exists(x => (x.name == a_name + (suffixCounter == 0 ? string.Empty : "-" + suffixCounter))))
			suffixCounter ++;

		return suffixCounter;
	}
		
	/// <summary>
	/// On leaving, forgets players and all received content so a new room starts empty; the level
	/// queue and static settings are kept.
	/// </summary>
	private void OnLeftRoom()
	{
		m_players = new Dictionary<PhotonPlayer, Player>();
		m_weaponList = new List<string>();
		m_includedProjectiles = new HashSet<string>();
		m_utilityList = new List<string>();
	}

	
	private void sendWeaponsTo(PhotonPlayer a_np)
	{
		foreach (string weapon in m_weaponList)
			sendWeaponTo(weapon, a_np);
	}
	
	private void sendProjectilesTo(PhotonPlayer a_np)
	{
		foreach (string projectile in m_includedProjectiles)
			sendProjectileTo(projectile, a_np);
	}

	private void sendUtilitiesTo(PhotonPlayer a_np)
	{
		foreach (string utility in m_utilityList)
			sendUtilityTo(utility, a_np);
	}
	
	/// <summary>
	/// Adds every stored player to the current mode; does nothing when no mode is set.
	/// </summary>
	void addConnectedPlayersToCurrentGameMode()
	{
		if (CurrentGameMode != null){
			foreach (Player player in m_players.Values)
				CurrentGameMode.addPlayer(player);
		}
	}
	
	/// <summary>
	/// Stores a PNG picture for an already created weapon; the int is cast back to the GUIPictures
	/// value it was sent as.
	/// </summary>
	[RPC]
	public void receiveWeaponPicture(string weaponName, int pictureID, byte[] picture)
	{
		LoadedWeapon weapon = (LoadedWeapon)LuaVM.getInstance().getNamespaceObject(weaponName);
		weapon.setPicture((LoadedWeapon.GUIPictures)pictureID, picture);

		// If the game mode or its loadout screen is null, the NullReferenceException path fetches
		// the mode from Main and sets the flag there.
		try{
			CurrentGameMode.m_loadoutScreen.needsToBuildWeapons = true;
		}
		catch (NullReferenceException){
			CurrentGameMode = Main.getInstance().getCurrentGameMode();
			CurrentGameMode.m_loadoutScreen.needsToBuildWeapons = true;
		}
	}
	
	/// <summary>
	/// Rebuilds the Lua text from raw UTF-16 bytes, two per char: 10000 bytes give a 5000-char
	/// string. sendWeaponTo uses this path for texts over 4096 chars.
	/// </summary>
	[RPC]
	public void addWeaponFromByteArray(string a_luaFileName, byte[] a_weaponAsBytes, string a_weaponName, PhotonMessageInfo a_pmi)
	{
		char[] tmp = new char[a_weaponAsBytes.Length / 2];
		Buffer.BlockCopy(a_weaponAsBytes, 0, tmp, 0, a_weaponAsBytes.Length);

		addWeapon(a_luaFileName, new string(tmp), a_weaponName, a_pmi);
	}
	
	[RPC]
	public void addWeapon(string a_luaFileName, string a_luaString, string a_weaponName, PhotonMessageInfo a_pmi)
	{
		// Ignored unless the master client sent it.
		if (a_pmi.sender != PhotonNetwork.masterClient)
			return;
		LoadedWeapon w = WeaponCreator.getInstance().createWeaponFromString(a_luaFileName, a_luaString);
		w.WeaponName = a_weaponName;
		// Recorded under the Lua file name, the same key sendWeaponTo looks up in the LuaVM.
		m_weaponList.Add(a_luaFileName);

		try{
			CurrentGameMode.m_loadoutScreen.needsToBuildWeapons = true;
		}
		catch (NullReferenceException){
			CurrentGameMode = Main.getInstance().getCurrentGameMode();
			CurrentGameMode.m_loadoutScreen.buildWeaponEntryList();
		}
	}
	
	/// <summary>
	/// A NightNode weapon arrives as a name only; no Lua text or pictures are sent for it.
	/// </summary>
	[RPC]
	public void addNightNodeWeapon(string a_luaFileName)
	{
		m_weaponList.Add(a_luaFileName);

		try{
			CurrentGameMode.m_loadoutScreen.needsToBuildWeapons = true;
		}
		catch (NullReferenceException){
			CurrentGameMode = Main.getInstance().getCurrentGameMode();
			CurrentGameMode.m_loadoutScreen.buildWeaponEntryList();
		}
	}

	[RPC]
	public void addProjectileFromByteArray(string a_luaFileName, byte[] a_stringAsBytes, PhotonMessageInfo a_pmi)
	{
		char[] tmp = new char[a_stringAsBytes.Length / 2];
		Buffer.BlockCopy(a_stringAsBytes, 0, tmp, 0, a_stringAsBytes.Length);

		addProjectile(a_luaFileName, new string(tmp), a_pmi);
	}

	/// <summary>
	/// Creates the projectile from the master's Lua text; the projectile set is not changed here,
	/// unlike addNightNodeProjectile.
	/// </summary>
	[RPC]
	public void addProjectile(string a_luaFileName, string a_luaString, PhotonMessageInfo a_pmi)
	{
		if (a_pmi.sender != PhotonNetwork.masterClient)
			return;
		ProjectileCreator.getInstance().createProjectileFromString(a_luaFileName, a_luaString);
	}

	/// <summary>
	/// Only records the name; nothing is created.
	/// </summary>
	[RPC]
	public void addNightNodeProjectile(string a_luaFileName)
	{
		m_includedProjectiles.Add(a_luaFileName);
	}
	
	/// <summary>
	/// Utility pictures use the weapon picture enum, matching sendUtilityPicture.
	/// </summary>
	[RPC]
	public void receiveUtilityPicture(string UtilityName, int pictureID, byte[] picture)
	{
		LoadedUtility Utility= (LoadedUtility)LuaVM.getInstance().getNamespaceObject(UtilityName);
		Utility.setPicture((LoadedWeapon.GUIPictures)pictureID, picture);

		try{
			CurrentGameMode.m_loadoutScreen.needsToBuildUtilities = true;
		}
		catch (NullReferenceException){
			CurrentGameMode = Main.getInstance().getCurrentGameMode();
			CurrentGameMode.m_loadoutScreen.needsToBuildUtilities = true;
		}
	}
	
	[RPC]
	public void addUtilityFromByteArray(string a_luaFileName, byte[] a_luaAsBytes, string a_utilityName, PhotonMessageInfo a_pmi)
	{
		char[] tmp = new char[a_luaAsBytes.Length / 2];
		Buffer.BlockCopy(a_luaAsBytes, 0, tmp, 0, a_luaAsBytes.Length);

		addUtility(a_luaFileName, new string(tmp), a_utilityName, a_pmi);
	}
	
	[RPC]
	public void addUtility(string a_luaFileName, string a_luaString, string a_utilityName, PhotonMessageInfo a_pmi)
	{
		if (a_pmi.sender != PhotonNetwork.masterClient)
			return;
		LoadedUtility u = UtilityCreator.getInstance().createUtilityFromString(a_luaFileName, a_luaString);
		u.UtilityName = a_utilityName;
		m_utilityList.Add(a_luaFileName);

		try{
			CurrentGameMode.m_loadoutScreen.needsToBuildUtilities = true;
		}
		catch (NullReferenceException){
			CurrentGameMode = Main.getInstance().getCurrentGameMode();
			CurrentGameMode.m_loadoutScreen.needsToBuildUtilities = true;
		}
	}
	
	[RPC]
	public void addNightNodeUtility(string a_luaFileName)
	{
		m_utilityList.Add(a_luaFileName);
		
		try{
			CurrentGameMode.m_loadoutScreen.needsToBuildUtilities = true;
		}
		catch (NullReferenceException){
			CurrentGameMode = Main.getInstance().getCurrentGameMode();
			CurrentGameMode.m_loadoutScreen.needsToBuildUtilities = true;
		}
	}
	
	/// <summary>
	/// The master client relays the removal to everyone else and then, like every receiver, posts a
	/// chat notice and drops the entry. The player must be in the map, as the indexer throws
	/// otherwise.
	/// </summary>
	[RPC]
	public void removeConnectedPlayer(PhotonPlayer a_np)
	{
		if (PhotonNetwork.isMasterClient)
			photonView.RPC("removeConnectedPlayer", PhotonTargets.Others, a_np);

		ChatMessageWindow cmw = null;
		if ((cmw = FindObjectOfType<ChatMessageWindow>()) != null)
			cmw.chatMessage("[System]", "Player \"" + m_players[a_np].name + "\" left!");

		m_players.Remove(a_np);
	}
	
	/// <summary>
	/// Applies the master's match settings on a joining client.
	/// </summary>
	[RPC]
	void setServerDataProperties(int a_scoreLimit, bool a_manualGameStart, bool a_allowTeamChangeIntro, bool a_allowTeamChangeMatch)
	{
		ScoreLimit = a_scoreLimit;
		ManualGameStart = a_manualGameStart;
		AllowTeamChangeIntro = a_allowTeamChangeIntro;
		AllowTeamChangeMatch = a_allowTeamChangeMatch;
	}
	
	/// <summary>
	/// Sends one weapon to a single player; unknown names send nothing. NightNode weapons go by
	/// name only. Others go as Lua text: over 4096 chars the text is packed into a byte array of
	/// twice the length (a 5000-char script becomes 10000 bytes), otherwise sent as a string.
	/// Pictures are sent after the weapon RPC, since receiveWeaponPicture looks up the object
	/// addWeapon creates.
	/// </summary>
	public void sendWeaponTo(string a_weapon, PhotonPlayer a_np)
	{
		LoadedWeapon p = (LoadedWeapon)LuaVM.getInstance().getNamespaceObject(a_weapon);
		if (p == null)
			return;
		
		if (p.NightNodeComponent)
			photonView.RPC("addNightNodeWeapon", a_np, a_weapon);
		else{
			string luaString = WeaponCreator.getInstance().getLuaString(a_weapon);
			if (luaString.Length > 4096){
				byte[] tmp = new byte[luaString.Length * 2];
				Buffer.BlockCopy(luaString.ToCharArray(), 0, tmp, 0, tmp.Length);
				photonView.RPC("addWeaponFromByteArray", a_np, p.getLuaFileName(), tmp, p.WeaponName);	
			}
			else
				//send the lua file
				photonView.RPC("addWeapon", a_np,
			               p.getLuaFileName(),
			               WeaponCreator.getInstance().getLuaString(a_weapon),
			               p.WeaponName
			);	
			
			
			//send the weapon pictures
			sendWeaponPictures(p, a_np);
	}
	}
	
	/// <summary>
	/// Skips null textures; others go as PNG bytes with the picture type as an int.
	/// </summary>
	public void sendWeaponPicture(string weaponName, LoadedWeapon.GUIPictures pictureID, Texture2D picture, PhotonPlayer a_np)
	{
		if (picture != null)
			photonView.RPC("receiveWeaponPicture", a_np, weaponName, (int)pictureID, picture.EncodeToPNG());	
	}
	
	/// <summary>
	/// Same path as sendWeaponTo but without pictures, and the projectile is sent under its own
	/// name rather than a Lua file name.
	/// </summary>
	public void sendProjectileTo(string a_projectile, PhotonPlayer a_np)
	{
		LoadedProjectile p = (LoadedProjectile)LuaVM.getInstance().getNamespaceObject(a_projectile);
		if (p == null)
			return;

		if (p.NightNodeComponent)
			photonView.RPC("addNightNodeProjectile", a_np, a_projectile);
		else{
			string luaString = ProjectileCreator.getInstance().getLuaString(a_projectile);
			if (luaString.Length > 4096){
				byte[] tmp = new byte[luaString.Length * 2];
				Buffer.BlockCopy(luaString.ToCharArray(), 0, tmp, 0, tmp.Length);
				photonView.RPC("addProjectileFromByteArray", a_np, a_projectile, tmp);
			}
			else
				photonView.RPC("addProjectile", a_np, a_projectile, luaString);
		}
	}

	/// <summary>
	/// Same path as sendWeaponTo for utilities, including the pictures.
	/// </summary>
	public void sendUtilityTo(string a_utility, PhotonPlayer a_np)
	{
		LoadedUtility u = (LoadedUtility)LuaVM.getInstance().getNamespaceObject(a_utility);
		if (u == null)
			return;

		if (u.NightNodeComponent)
			photonView.RPC("addNightNodeUtility", a_np, a_utility);
		else{		
			string luaString = UtilityCreator.getInstance().getLuaString(a_utility);
			if (luaString.Length > 4096){
				byte[] tmp = new byte[luaString.Length * 2];
				Buffer.BlockCopy(luaString.ToCharArray(), 0, tmp, 0, tmp.Length);
				photonView.RPC("addUtilityFromByteArray", a_np, a_utility, tmp, u.UtilityName);		
			}
			else//send the lua file
				photonView.RPC("addUtility", a_np,
				               a_utility,
				               UtilityCreator.getInstance().getLuaString(a_utility),
				               u.UtilityName
							   );

			//send the Utility pictures
			sendUtilityPictures(u, a_np);
		}
	}

	public void sendUtilityPicture(string utilityName, LoadedWeapon.GUIPictures pictureID, Texture2D picture, PhotonPlayer a_np)
	{
		if (picture != null)
			photonView.RPC("receiveUtilityPicture", a_np, utilityName, (int)pictureID, picture.EncodeToPNG());	
	}
	
	
	/// <summary>
	/// Sends one picture for each GUIPictures value, keyed by the Lua file name; missing pictures
	/// are skipped by sendWeaponPicture.
	/// </summary>
	void sendWeaponPictures(LoadedWeapon a_lw, PhotonPlayer a_np)
	{
		foreach (LoadedWeapon.GUIPictures pictureType in System.Enum.GetValues(typeof(LoadedWeapon.GUIPictures)))
			sendWeaponPicture(a_lw.getLuaFileName(), pictureType, a_lw.getPicture(pictureType), a_np);
	}
	
	void sendUtilityPictures(LoadedUtility a_lu, PhotonPlayer a_np)
	{
		foreach (LoadedWeapon.GUIPictures pictureType in System.Enum.GetValues(typeof(LoadedWeapon.GUIPictures)))
			sendUtilityPicture(a_lu.getLuaFileName(), pictureType, a_lu.getPicture(pictureType), a_np);
	}
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

/// <summary>
/// Main class which is instatiated at game start to keep manage everything.
/// </summary>
public class Main : Photon.MonoBehaviour
{
	/// <summary>
	/// Gets the ingame menu.
	/// </summary>
	/// <value>
	/// The in game menu.
	/// </value>
	public GameMenu InGameMenu { get; private set; }
	/// <summary>
	/// Gets the options menu.
	/// </summary>
	/// <value>
	/// The options menu.
	/// </value>
	public OptionsMenu OptionsMenu { get; private set; }

	/// <summary>
	/// Gets the image color component.
	/// </summary>
	/// <value>
	/// The image color.
	/// </value>
	public ImageColor ImageColor { get; private set; }

	/// <summary>
	/// The local player.
	/// </summary>
	private Player m_localPlayer;
	/// <summary>
	/// The local player's control.
	/// </summary>
	private UserControl m_localControl;
	/// <summary>
	/// <see cref="ControlMethodChooser"/> object.
	/// </summary>
	private ControlMethodChooser m_cntrlMthdChooser;
	/// <summary>
	/// <see cref="CameraHandler"/> object.
	/// </summary>
	private CameraHandler m_cameraHandler;
	/// <summary>
	/// <see cref="LuaVM"/> object.
	/// </summary>
	protected LuaVM m_luaVM;
	/// <summary>
	/// <see cref="GameMode"/> object.
	/// </summary>
	protected GameMode m_currentMode;
	/// <summary>
	/// True if the game mode was siege at the time the controls switch.
	/// </summary>
	private bool m_debugSiege = false;
	/// <summary>
	/// Local player profile.
	/// </summary>
	private LocalPlayerProfile m_profile;
	/// <summary>
	/// The server data.
	/// </summary>
	private ServerData m_serverData;
	/// <summary>
	/// Whether the in game menu should be shown.
	/// </summary>
	private bool m_showMenu = false;

	/// <summary>
	/// The instance of the main class.
	/// </summary>
	protected static Main m_instance;

	/// <summary>
	/// Gets the instance of this class.
	/// </summary>
	/// <returns>
	/// The instance of the <see cref="Main"/> object.
	/// </returns>
	public static Main getInstance()
	{
		// Lazy scene lookup, because another object's Awake may ask for Main before Main.Awake has
		// run.
		if (m_instance == null)
		{
			// This is neccessary because the Main object needs to be created from the Unity editor,
			// a Main scene had to be made to initiate the empty GameObject with the script attached;
			if ((m_instance = GameObject.FindObjectOfType<Main>()) == null)
			{
				throw new InvalidOperationException("An instance of Main is not yet created, Main is supposed to be created from the loaded Scene and only be reused with getInstance()");
			}
		}

		return m_instance;
	}

	/// <summary>
	/// Called when [in game menu opened].
	/// </summary>
	public void onInGameMenuOpened()
	{
		// A half-transparent black overlay dims the game behind the menu. Closing the menu fades
		// the alpha back to 0.
		this.ImageColor.fadeToColor(new Color(0f, 0f, 0f, 0.5f), 0.1f);
	}
	/// <summary>
	/// Called when [in game menu closed].
	/// </summary>
	public void onInGameMenuClosed()
	{
		this.ImageColor.fadeToColor(new Color(0f, 0f, 0f, 0f), 0.1f);
	}

	/**
	 * Init index order: Main.Awake() -> GameMode.Awake();,
	 *                   GameMode.Start() -> Main.Start();,
	 *                   
	 * OBS: Awake functions are not called in determined order.
	 * 
	 */
	public virtual void Awake()
	{
		// A second Main destroys its own GameObject and throws, so the rest of Awake never runs
		// for it and the existing instance stays registered.
		if (m_instance != null && m_instance != this)
		{
			GameObject.Destroy(this.gameObject);
			throw new InvalidOperationException("Creating multiple Main-objects is invalid! Destroy any previous objects before creating a new one.");
		}

		// Set before anything else so that getInstance calls made while the rest of Awake runs
		// return this object.
		m_instance = this;

		m_luaVM = LuaVM.getInstance();

		GameMenu[] gameMenus = GetComponentsInChildren<GameMenu>(true);
		if (gameMenus != null && gameMenus.Length > 0)
		{
			InGameMenu = gameMenus[0];
		}

		OptionsMenu[] optionsMenus = GetComponentsInChildren<OptionsMenu>(true);
		if (optionsMenus != null && optionsMenus.Length > 0)
		{
			OptionsMenu = optionsMenus[0];
		}

        m_cameraHandler = GetComponent<CameraHandler>();
		// Only InvalidOperationException is absorbed, leaving m_serverData null. The offline
		// branch below creates one; the in-room branch relies on this lookup having succeeded.
		try
		{
			m_serverData = ServerData.getInstance();
		}
		catch (System.InvalidOperationException)
		{
			m_serverData = null;
		}

		ImageColor = FindObjectOfType<ImageColor>();

		// Tutorials start from the saved option. F1 in Update toggles only the runtime flag and
		// does not change Options.
		TutorialText.DisableTutorials = !Options.ShowTutorials;

		// Necessary to have the game running while alt-tabbing etc.
		Application.runInBackground = true;

		// Bindings are looked up by method name through reflection. Renaming or overloading any of
		// these public methods makes GetMethod return null or throw an ambiguous-match error.
		m_luaVM.registerMethod("getAllPlayers", this, this.GetType().GetMethod("getAllPlayers"));
		m_luaVM.registerMethod("getAllBuildings", this, this.GetType().GetMethod("getAllBuildings"));
		m_luaVM.registerMethod("get2dGravityForce", this, this.GetType().GetMethod("get2dGravityForce"));
		m_luaVM.registerMethod("get3dGravityForce", this, this.GetType().GetMethod("get3dGravityForce"));
		m_luaVM.registerMethod("printToDebug", this, this.GetType().GetMethod("printToDebug"));
		m_luaVM.registerMethod("debugBreak", this, this.GetType().GetMethod("debugBreak"));
		m_luaVM.registerMethod("destroyObject", this, this.GetType().GetMethod("destroyObject"));
		m_luaVM.registerMethod("getLocalPlayer", this, this.GetType().GetMethod("getLocalPlayer"));

		// Not being in a room means the level was started directly. Offline mode must be on before
		// the player is created, because findOrCreateLocalPlayer checks it to pick a plain
		// Instantiate.
		if (!PhotonNetwork.inRoom)
		{
			Debug.Log("Starting Test mode");
			PhotonNetwork.offlineMode = true;

			m_profile = new GameObject().AddComponent<LocalPlayerProfile>();
			m_profile.loginPlayer("LocalPlayer");

			m_serverData = ((GameObject)Instantiate(Resources.Load("Prefabs/ServerDataPrefab"))).GetComponent<ServerData>();
			m_serverData = ServerData.getInstance(); // the menu's, if it came along: Awake destroys the new one then
			m_serverData.setAvailableWeapons(WeaponCreator.getInstance().getWeaponList());
			m_serverData.setAvailableUtilities(UtilityCreator.getInstance().getUtilityList());

			ServerData.TestMode = true;

			GameMode gm = null;

			if ((gm = FindObjectOfType<GameMode>()) != null)
			{
				gm.setServerData(m_serverData);
				m_serverData.setCurrentGameMode(gm);
				ServerData.getInstance().OnLevelWasLoaded();  // For now just a hack to get things fired off initially
			}
			else
			{
				Debug.Log("No Game Mode found on level!");
			}
		}
		else
		{
			m_profile = LocalPlayerProfile.getInstance();
		}
	}

	/// <summary>
	/// Run when destroyed.
	/// </summary>
	private void OnDestroy()
	{
		m_instance = null;
	}

	/// <summary>
	/// Called when [application quit].
	/// </summary>
	public void OnApplicationQuit()
	{
		m_luaVM = null;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update()
	{
		// Toggle tutorials on and off.
		if (Input.GetKeyDown(KeyCode.F1))
		{
			TutorialText.DisableTutorials = !TutorialText.DisableTutorials;
		}
	}

	/// <summary>
	/// Gets all players.
	/// </summary>
	/// <returns>
	/// The list of all <see cref="Player"/>-objects.
	/// </returns>
	public ReadOnlyCollection<Player> getAllPlayers()
	{
		// Depends on Awake having found or created the server data. The returned wrapper is
		// read-only but still reflects later changes to the list.
		return m_serverData.getPlayerList().AsReadOnly();
	}

	/// <summary>
	/// Gets all buildings.
	/// </summary>
	/// <returns>
	/// The list of all <see cref="Building"/>-objects.
	/// </returns>
	public List<Building> getAllBuildings()
	{
		// Null until readyMainForUse has found a game mode.
		return m_currentMode.getAllBuildings();
	}

	/// <summary>
	/// Gets the 2d gravity force acting on the specified point.
	/// </summary>
	/// <param name="a_point">
	/// The point on which to apply the gravity.
	/// </param>
	/// <param name="a_mass">
	/// The mass of the object.
	/// </param>
	/// <returns>
	/// The force acting on the specified point.
	/// </returns>
	public Vector2 get2dGravityForce(Vector2 a_point, float a_mass = 1)
	{
		return GravityPoint.get2DForceFromAll(a_point, a_mass);
	}
	/// <summary>
	/// Gets the 3d gravity force acting on the specified point.
	/// </summary>
	/// <param name="a_point">
	/// The point on which to apply the gravity.
	/// </param>
	/// <param name="a_mass">
	/// The mass of the object.
	/// </param>
	/// <returns>
	/// The force acting on the specified point.
	/// </returns>
	public Vector3 get3dGravityForce(Vector3 a_point, float a_mass = 1)
	{
		return GravityPoint.get3DForceFromAll(a_point, a_mass);
	}

	/// <summary>
	/// Debug to console only!
	/// </summary>
	/// <param name="a_message">
	/// The message to show.
	/// </param>
	[RPC]
	public void printToDebug(string a_message)
	{
		Debug.Log(a_message);
	}
	/// <summary>
	/// Calls  debug break.
	/// </summary>
	public void debugBreak()
	{
		Debug.Break();
	}
	/// <summary>
	/// Destroys the object.
	/// </summary>
	/// <param name="a_obj">
	/// The object to be destroyed.
	/// </param>
	public void destroyObject(GameObject a_obj)
	{
		// For a GameObject, .gameObject is the object itself, so a_obj is destroyed directly.
		GameObject.Destroy(a_obj.gameObject);
	}

	/// <summary>
	/// Gets the control object of the local player.
	/// </summary>
	/// <returns>
	/// The <see cref="UserControl"/> object attached to the local player.
	/// </returns>
	public UserControl getControlMethod()
	{
		return m_localControl;
	}

	/// <summary>
	/// Gets the current game mode.
	/// </summary>
	/// <returns>
	/// The <see cref="GameMode"/> used in the current level.
	/// </returns>
	public GameMode getCurrentGameMode()
	{
		return m_currentMode;
	}
	/// <summary>
	/// Gets the camera handler.
	/// </summary>
	/// <returns>
	/// The <see cref="CameraHandler"/> attached to the player.
	/// </returns>
	public CameraHandler getCameraHandler()
	{
		// Fetched again when missing, since Awake may have run before the component was added.
		if (m_cameraHandler == null)
		{
			m_cameraHandler = GetComponent<CameraHandler>();
		}

		return m_cameraHandler;
	}

	/// <summary>
	/// Gets the local player.
	/// </summary>
	/// <returns>
	/// The local <see cref="Player"/>.
	/// </returns>
	public Player getLocalPlayer()
	{
		return m_localPlayer;
	}
	/// <summary>
	/// Gets the player with the given name.
	/// </summary>
	/// <returns>
	/// A player which corresponds to the name or null if there is no such player.
	/// </returns>
	/// <param name="playerName">
	/// Player name.
	/// </param>
	public Player getPlayer(string playerName)
	{
		return m_serverData.getPlayer(playerName);
	}

	/// <summary>
	/// Readies the main for use.
	/// </summary>
	public void readyMainForUse()
	{
		// Without a game mode, no local player or control is created, so getLocalPlayer and
		// getControlMethod keep their previous values.
		m_currentMode = GameObject.FindObjectOfType<GameMode>();
		if (m_currentMode == null)
		{
			Debug.Log("No game mode was found on the current level! (" + Application.loadedLevelName + ") Returning to main menu to avoid further errors.");
			Network.Disconnect();
			return;
		}

		findOrCreateLocalPlayer();
		m_localControl = m_localPlayer.GetOrAddComponent<FreeControl>();
	}

	/// <summary>
	/// Called when [left room].
	/// </summary>
	private void OnLeftRoom()
	{
		//Destroy game objects for current level
		foreach (Player p in GameObject.FindObjectsOfType<Player>())
		{
			GameObject.Destroy(p.gameObject);
		}

		foreach (Weapon w in GameObject.FindObjectsOfType<Weapon>())
		{
			GameObject.Destroy(w.gameObject);
		}

		foreach (Projectile proj in GameObject.FindObjectsOfType<Projectile>())
		{
			GameObject.Destroy(proj.gameObject);
		}

		// FindObjectsOfType skips inactive objects, so this also covers a local player whose
		// GameObject is disabled.
		if (m_localPlayer != null)
		{
			GameObject.Destroy(m_localPlayer.gameObject);
		}
		// Teardown has to come first so the objects above do not carry into the loaded scene.
		Application.LoadLevel(1);
	}

	/// <summary>
	/// Called when [photon player disconnected].
	/// </summary>
	/// <param name="a_pp">
	/// The disconnected <see cref="PhotonPlayer"/>.
	/// </param>
	private void OnPhotonPlayerDisconnected(PhotonPlayer a_pp)
	{
		// Removes every networked object owned by the player who left.
		PhotonNetwork.DestroyPlayerObjects(a_pp);
	}

	/// <summary>
	/// Used to get the local player in the case of <see cref="OnJoinedRoom"/> being called before
	/// the local player has been destroyed.
	/// </summary>
	private void findOrCreateLocalPlayer()
	{
		// If several players report isMine, the last one found wins. If none match, any earlier
		// m_localPlayer is kept.
		foreach (Player player in GameObject.FindObjectsOfType<Player>())
		{
			if (player.photonView.isMine)
			{
				m_localPlayer = player;
			}
		}

		if (m_localPlayer == null)
		{
			if (PhotonNetwork.offlineMode)
			{
				m_localPlayer = ((GameObject)Instantiate(Resources.Load("Prefabs/Avatar"), Vector3.zero, new Quaternion())).GetComponent<Player>();
			}
			else if (SteamManager.IsInitialized)
			{
				ulong steamId = SteamManager.UserId;

				// The 64-bit Steam id travels as two ints in the instantiation data: the low 32
				// bits here, the high 32 bits below. In an unchecked context, 0x0000000180000005
				// gives id32 = -2147483643 and id64 = 1, so whoever rebuilds it must treat id32 as
				// unsigned.
				int id32 = (int)(steamId & 0xFFFFFFFF);
				int id64 = (int)(steamId >> 32);

				m_localPlayer = PhotonNetwork.Instantiate("Prefabs/Avatar", Vector3.zero, new Quaternion(), 0, new object[] { id32, id64 }).GetComponent<Player>();
			}
			else
			{
				m_localPlayer = PhotonNetwork.Instantiate("Prefabs/Avatar", Vector3.zero, new Quaternion(), 0).GetComponent<Player>();
			}
		}

		// Reached only with a non-null m_localPlayer, because every branch above assigns one.
		m_localPlayer.setHurtIndicator(GetComponentInChildren<HurtIndicator>());
	}


	/// <summary>
	/// Spawns the projectile. (RPC method)
	/// </summary>
	/// <returns>
	/// The projectile.
	/// </returns>
	/// <param name="luaFileName">
	/// Lua file name.
	/// </param>
	/// <param name="position">
	/// Position.
	/// </param>
	/// <param name="photonId">
	/// Photon identifier.
	/// </param>
	[UnityEngine.RPC]
	public Projectile spawnProjectile(string a_luaFileName, Vector3 a_position, int a_photonId, int a_projType)
	{
		return ProjectileCreator.getInstance().spawnProjectile(a_luaFileName, a_position, a_photonId, a_projType);
	}

	/// <summary>
	/// Spawns the projectiles. (RPC method)
	/// </summary>
	/// <returns>
	/// The projectiles.
	/// </returns>
	/// <param name="luaFileName">
	/// Lua file name.
	/// </param>
	/// <param name="position">
	/// Position.
	/// </param>
	/// <param name="photonIds">
	/// The photon identifiers.
	/// </param>
	[UnityEngine.RPC]
	public Projectile[] spawnProjectiles(string a_luaFileName, Vector3 a_position, int[] a_photonIds, int a_projType, int a_owningPlayerId)
	{
		return ProjectileCreator.getInstance().spawnProjectiles(a_luaFileName, a_position, a_photonIds, a_projType, a_owningPlayerId);
	}
}

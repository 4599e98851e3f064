/*
 * Runs the host-game page. It fills selection grids with the available weapons and utilities and
 * with the maps for the chosen game mode, then validates the form when the host button is clicked,
 * copies the choices into ServerData and asks Photon to create a room. If the saved region differs
 * from Photon's configured one, the room options are kept, the client reconnects, and
 * OnJoinedLobby creates the room later. Once the room exists, OnCreatedRoom loads the first level
 * from the queue that startServer stored.
 */
using UnityEngine;
using System.Collections;
using CollectionHelper;
using System;
using System.Linq;
using System.Collections.Generic;

public class PageHost : MonoBehaviour {
	public const string SELECT_A_MAP_TEXT = "Please select at least one map";
    public const string CHANGING_MASTER_SERVER = "Changing Master Server";
    public const string CREATING_ROOM_TEXT = "Creating room";
    public const string ENTER_A_NUMBER_TEXT = "Max players and score limit must be whole numbers";
    public const string DEFAULT_GAME_NAME_EXPRESSION = "default_game_name";

	public MultiSelectionGrid mapSelections;
	public MultiSelectionGrid weaponSelections;
	public MultiSelectionGrid utilitySelections;
    public SingleSelectionGrid gameModeSelection;
    public SingleSelectionGrid serverAccessSelection;
    public TextField serverName;
    public TextField maxPlayers;
    public TextField scoreLimit;
    public TextField timeLimit;
    public Button hostGame;
    public Popup hostErrorPopup;
    public Popup creatingRoomPopup;

	ReadSceneNames sceneReader;
    bool gameModeListener = false;
    bool hasSetDefaultServername;
    /// <summary>
    /// Each names array is index-aligned with its grid's buttons; getNameOfSelections relies on
    /// this to turn selected indices into names.
    /// </summary>
    string[] weaponFileNames;
    string[] utilityFileNames;
    string[] mapNames;

    /// <summary>
    /// Room options parked while the client reconnects to another region, read in OnJoinedLobby.
    /// </summary>
    private RoomOptions m_roomToCreate;

	// Use this for initialization
	public void Start () {
		// The page registers itself with the host button; onButtonClick below acts only on clicks
		// from that button.
		addButtonListener(hostGame);
		ProjectileCreator.getInstance();

		setWeaponGridContent();
		setUtilityGridContent();
		updateMapList();

        if (!gameModeListener && gameModeSelection != null) {
            gameModeSelection.selectionListener += onGameModeChange;
        }
    }

    public void Update()
    {
        // Checked every frame until the player is logged in, then the default name is filled once;
        // the flag stops later frames from overwriting the field.
        if (serverName != null && !hasSetDefaultServername && LocalPlayerProfile.getInstance().IsLoggedIn) {
            serverName.storedString = string.Format(LanguageManager.Instance.getExpression(DEFAULT_GAME_NAME_EXPRESSION), LocalPlayerProfile.getInstance().PlayerName);
            hasSetDefaultServername = true;
        }
    }

    void OnJoinedLobby() {
        // Saving the connected region makes Options.Region match the settings, so the next
        // startServer skips the reconnect branch.
        Options.Region = PhotonNetwork.PhotonServerSettings.Region;
        Options.saveOptionsFile();

        // Only a room parked by startServer's region-change branch is created here; other lobby
        // joins just save the region.
        if (m_roomToCreate != null) {
            if (PhotonNetwork.CreateRoom(ServerData.ServerName, m_roomToCreate, null)) {
                if (creatingRoomPopup != null) {
                    creatingRoomPopup.setTextAndShow(CREATING_ROOM_TEXT);
                }
            }
            else if (hostErrorPopup != null)
            {
                hostErrorPopup.setTextAndShow("An unknown error occured while creating the room");
            }
        }
    }

    public void setWeaponGridContent()
    {
        if (weaponSelections != null)
        {
            try
            {
                // Any failure listing weapons is logged and treated as an empty list, giving the
                // grid zero buttons.
                weaponFileNames = WeaponCreator.getInstance().getWeaponList().ToArray();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                weaponFileNames = null;
            }

            weaponSelections.ButtonCount = weaponFileNames == null ? 0 : weaponFileNames.Length;
            if (weaponFileNames != null)
            {
                for (int cIndex = 0; cIndex < weaponFileNames.Length; ++cIndex)
                {
                    // Each entry is looked up in the Lua namespace by its file name; a null result
                    // gets an error label instead of textures.
                    LoadedWeapon weapon = (LoadedWeapon)LuaVM.getInstance().getNamespaceObject(weaponFileNames[cIndex]);
                    if (weapon == null)
                    {
                        weaponSelections.setButtonText(cIndex, "Error loading " + weaponFileNames[cIndex]);
                    }
                    else
                    {
                        weaponSelections.setButtonTextures(cIndex, new Texture[2] {weapon.UiPicture, weapon.BgPicture});
                        weaponSelections.setButtonText(cIndex, weapon.WeaponName);
                    }
                }
            }

            // Every weapon starts selected, so all are offered unless the user deselects some.
            weaponSelections.setAllSelections(true);
        }
    }

    public void setUtilityGridContent()
    {
        if (utilitySelections != null)
        {
            try
            {
                // Same flow as the weapon grid: a listing failure gives zero buttons, null lookups
                // get an error label, and all entries start selected.
                utilityFileNames = UtilityCreator.getInstance().getUtilityList().ToArray();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                utilityFileNames = null;
            }

            utilitySelections.ButtonCount = utilityFileNames == null ? 0 : utilityFileNames.Length;
            if (utilityFileNames != null)
            {
                for (int cIndex = 0; cIndex < utilityFileNames.Length; ++cIndex)
                {
                    LoadedUtility utility = (LoadedUtility)LuaVM.getInstance().getNamespaceObject(utilityFileNames[cIndex]);
                    if (utility == null)
                    {
                        utilitySelections.setButtonText(cIndex, "Error loading " + utilityFileNames[cIndex]);
                    }
                    else
                    {
                        utilitySelections.setButtonTextures(cIndex, new Texture[2] { utility.UiPicture, utility.BgPicture });
                        utilitySelections.setButtonText(cIndex, utility.UtilityName);
                    }
                }
            }

            utilitySelections.setAllSelections(true);
        }
	}

	public void onButtonClick(Button button) {
		if (button != null) {
			if (button == hostGame) {
				startServer();
			}
		}
	}

    public void onGameModeChange(SingleSelectionGrid grid, int newSelection, int prevSelection) {
        updateMapList(newSelection);
    }

    public void startServer()
    {
        // Checks run in order and each failure shows a message and returns: the peer must be on
        // the master server and connected and ready, at least one map must be selected, and score
        // limit and max players must parse as integers.
        PhotonNetwork.offlineMode = false;

        if (PhotonNetwork.networkingPeer.server != ServerConnection.MasterServer)
        {
            if (hostErrorPopup != null)
            {
                hostErrorPopup.setTextAndShow(PhotonNetwork.networkingPeer.server + " is not equal to " + ServerConnection.MasterServer);
            }

            return;
        }

        if (!PhotonNetwork.connectedAndReady)
        {
            if (hostErrorPopup != null)
            {
                hostErrorPopup.setTextAndShow("Photon is not connected and ready.");
            }

            return;
        }

        var levelQueue = getNameOfSelections(mapSelections, mapNames);
        if (levelQueue.Count == 0)
        {
            if (hostErrorPopup != null)
            {
                hostErrorPopup.setTextAndShow(SELECT_A_MAP_TEXT);
            }

            return;
        }

        int limit, players;
        // Because of short-circuiting, max players is parsed only when the score limit parses.
        if (!int.TryParse(scoreLimit.storedString, out limit) || !int.TryParse(maxPlayers.storedString, out players))
        {
            if (hostErrorPopup != null)
            {
                hostErrorPopup.setTextAndShow(ENTER_A_NUMBER_TEXT);
            }

            return;
        }

        // ServerData is filled before the room is requested because OnCreatedRoom reads the level
        // queue from it.
        ServerData.getInstance().setLevelQueue(levelQueue);
        ServerData.ScoreLimit = limit;
        ServerData.ServerName = serverName.storedString;
        ServerData.AllowTeamChangeIntro = true;
        ServerData.AllowTeamChangeMatch = true;
        ServerData.getInstance().setAvailableWeapons(getNameOfSelections(weaponSelections, weaponFileNames));
        ServerData.getInstance().setAvailableUtilities(getNameOfSelections(utilitySelections, utilityFileNames));

        var roomOptions = new RoomOptions();
        // Mode selection 0 maps to OrbitalSiege and any other value to Deathmatch; both properties
        // are also exposed to the lobby.
        roomOptions.customRoomProperties = new ExitGames.Client.Photon.Hashtable()
        {
            {"gameMode", gameModeSelection.SelectedID == 0 ? (int)CreateServer.GameModes.OrbitalSiege : (int)CreateServer.GameModes.Deathmatch},
            {"ping", 0f}
        };
        roomOptions.customRoomPropertiesForLobby = new string[2] { "gameMode", "ping" };

        // Access selection 0 makes the room visible in the lobby; any other value hides it.
        roomOptions.isVisible = serverAccessSelection.SelectedID == 0;
        roomOptions.maxPlayers = players;

        // With a region mismatch no room is created now: the options are parked, the client
        // disconnects and reconnects with the settings, and OnJoinedLobby creates the room.
        if (Options.Region != PhotonNetwork.PhotonServerSettings.Region)
        {
            if (creatingRoomPopup != null)
            {
                creatingRoomPopup.setTextAndShow(CHANGING_MASTER_SERVER);
            }

            m_roomToCreate = roomOptions;
            PhotonNetwork.Disconnect();
            PhotonNetwork.ConnectUsingSettings("OrbitalGear.beta20140807-RC5");

            return;
        }

        // A true result only means the request was sent; the outcome arrives in OnCreatedRoom or
        // OnPhotonCreateRoomFailed.
        if (PhotonNetwork.CreateRoom(ServerData.ServerName, roomOptions, null))
        {
            if (creatingRoomPopup != null)
            {
                creatingRoomPopup.setTextAndShow(CREATING_ROOM_TEXT);
            }
        }
        else if (hostErrorPopup != null)
        {
            hostErrorPopup.setTextAndShow("An unknown error occured while creating the room");
        }
    }

    public void updateMapList()
    {
        if (gameModeSelection != null)
        {
            updateMapList(gameModeSelection.SelectedID);
        }
    }

    /// <summary>
    /// Only selections 0 and 1 map to a game mode; any other value leaves the map list unchanged.
    /// </summary>
    public void updateMapList(int selection)
    {
        switch (selection)
        {
            case 0:
                updateMapList(CreateServer.GameModes.OrbitalSiege);
                break;
            case 1:
                updateMapList(CreateServer.GameModes.Deathmatch);
                break;
        }
    }

    public void updateMapList(CreateServer.GameModes gameMode)
    {
        if (mapSelections != null)
        {
            if (sceneReader == null)
            {
                sceneReader = FindObjectOfType<ReadSceneNames>();
            }

            // Maps are picked by scene-name prefix, so with Deathmatch only scenes starting with
            // "dm" get buttons.
            string prefix = null;
            if (gameMode == CreateServer.GameModes.Deathmatch) {
                prefix = "dm";
            }
            else if (gameMode == CreateServer.GameModes.OrbitalSiege) {
                prefix = "os";
            }

            if (prefix != null)
            {
                var levels = sceneReader.m_levelData.whereArray(x => x.m_sceneName.StartsWith(prefix));

                mapNames = new string[levels.Length];

                // Clearing before resizing leaves no map selected after a mode change, since old
                // entries become false and new slots start false.
                mapSelections.setAllSelections(false);
                mapSelections.ButtonCount = levels.Length;
                for (int cIndex = 0; cIndex < levels.Length; ++cIndex)
                {
                    mapNames[cIndex] = levels[cIndex].m_sceneName;
                    mapSelections.setButtonText(cIndex, levels[cIndex].m_name);
                    mapSelections.setButtonTextures(cIndex, new Texture[2] {levels[cIndex].m_background, levels[cIndex].m_shape});
                }
            }
        }
    }

    public void OnPhotonCreateRoomFailed()
    {
        if (hostErrorPopup != null)
        {
            hostErrorPopup.setTextAndShow("Room name already exists!");
        }
    }

    public void OnCreatedRoom()
	{
        string level = null;
        try
        {
            // An InvalidOperationException here is treated as an empty queue: it is logged and
            // nothing loads.
            level = ServerData.getInstance().getNextLevelInQueue();
        }
        catch (InvalidOperationException)
        {
            Debug.LogError("PageHost created a room, but there are no levels in queue");
            return;
        }

        if (level == null)
        {
            Debug.LogError("PageHost created a room, but the level is null");
		}
		else
		{
            LevelLoader.getInstance().loadLevelFromName(level);
		}
    }

    /// <summary>
    /// Returns the names of selected buttons in grid order; names needs at least ButtonCount
    /// entries. A null grid yields an empty list, which startServer rejects for maps.
    /// </summary>
    static List<string> getNameOfSelections(MultiSelectionGrid grid, string[] names)
    {
        if (grid == null)
        {
            return new List<string>();
        }

        var selected = new List<string>(grid.ButtonCount);
        for (int i = 0; i < grid.ButtonCount; ++i) {
            if (grid.getSelection(i)) {
                selected.Add(names[i]);
            }
        }

        return selected;
    }

    /// <summary>
    /// Accepts any number of buttons and skips unassigned ones.
    /// </summary>
    void addButtonListener(params Button[] buttons)
    {
        if (buttons != null)
        {
            foreach (var button in buttons)
            {
                if (button != null)
                {
                    button.addListener(this.gameObject);
                }
            }
        }
    }
}

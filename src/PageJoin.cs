/*
 * Drives a Photon join-game page. It lists rooms from PhotonNetwork.GetRoomList through game-mode,
 * empty and full filters into serverSelection, and joins either the selected room by name or a
 * random room of one game mode. Button clicks arrive through onButtonClick, and Photon lobby
 * callbacks arrive by method name. When the region chosen in Options differs from
 * PhotonServerSettings.Region, it disconnects and reconnects, keeping a pending quick join in
 * static flags that OnJoinedLobby consumes. Popup show and hide events are tracked so callers can
 * ask whether a popup is open.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System;
using CollectionHelper;

public class PageJoin : MonoBehaviour
{
    public const string JOIN_GAME_BUTTON_EXPRESSION = "join_game_button";
    public const string JOIN_NO_GAME_BUTTON_EXPRESSION = "join_no_game_button";
    public const string CONNECTING_TO_GAME_EXPRESION = "connecting_to_game";
    public const string SELECT_A_SERVER_EXPRESSION = "select_a_server";
    public const string QUICK_JOIN_CONNECTING_EXPRESSION = "quick_join_connecting";
    public const string QUICK_JOINED_FAILED_EXPRESSION = "quick_join_no_room_found";
    public const string CHANGING_MASTER_EXPRESSION = "change_master_server";

    /// <summary>
    /// Indexed by the integer value of CreateServer.GameModes, so the array order must match the
    /// enum order.
    /// </summary>
    public readonly string[] GAME_MODE_EXPRESSIONS = new string[] { "gameMode_deathMatch", "gameMode_orbitalWarfare" };


    public SingleSelectionGrid filterToFriends;
    public SingleSelectionGrid m_gameModeFilter;
    public SingleSelectionGrid m_regionFilter;
    public SingleSelectionGrid filterEmpty;
    public SingleSelectionGrid filterFull;
    public SingleSelectionGrid serverSelection;
    public TextField filterName;
    public Button refreshList;
    public Button quickJoinDM;
    public Button quickJoinOW;
    public Button joinButton;
    public Popup joinErrorPopup;
    public Popup joiningInProgressPopup;
    public Popup m_switchMasterPopup;

    /// <summary>
    /// Starts true so room list updates are ignored until the first OnJoinedLobby;
    /// reconnectToMasterServer sets it again.
    /// </summary>
    private bool m_changingMaster = true;
    private Popup showingPopup;
    private RoomInfo[] filteredRooms;
    /// <summary>
    /// Static, so a pending quick join survives this component being disabled or replaced while the
    /// reconnect runs.
    /// </summary>
    private static bool m_quickJoinOW = false;
    private static bool m_quickJoinDM = false;

    // Use this for initialization
    public void Awake()
    {
        // Null buttons are skipped; each remaining button reports clicks to this GameObject, where
        // they reach onButtonClick.
        addButtonListener(refreshList, quickJoinDM, quickJoinOW, joinButton);

        if (serverSelection != null)
        {
            serverSelection.selectionListener += onServerSelect;
        }

        addPopupListeners(joinErrorPopup);
        addPopupListeners(joiningInProgressPopup);

        updateJoinButtonText();
    }

    public void OnEnable()
    {
        // Aligning the two regions on enable lets refreshServers below list rooms without
        // reconnecting, unless the region is changed later.
        Options.Region = PhotonNetwork.PhotonServerSettings.Region;

        refreshServers();
    }

    void OnReceivedRoomListUpdate()
    {
        // Refreshes automatically only while the list is still empty and no master switch is in
        // progress, so an existing list and selection are not rebuilt under the user.
        if (serverSelection != null && serverSelection.ButtonCount == 0 && !m_changingMaster)
        {
            refreshServers();
        }
    }

    void OnJoinedLobby() {
        if (m_switchMasterPopup != null) {
            m_switchMasterPopup.Show = false;
        }

        // Once the lobby is reached, the connected region is stored as the chosen one and saved,
        // so the region checks stop triggering reconnects.
        Options.Region = PhotonNetwork.PhotonServerSettings.Region;
        Options.saveOptionsFile();

        m_changingMaster = false;

        // Runs a quick join that onButtonClick deferred until the reconnect finished; the flag is
        // cleared first so the join runs only once.
        if (m_quickJoinDM)
        {
            m_quickJoinDM = false;
            quickJoin(CreateServer.GameModes.Deathmatch);
        }

        if (m_quickJoinOW)
        {
            m_quickJoinOW = false;
            quickJoin(CreateServer.GameModes.OrbitalSiege);
        }
    }

    public void onButtonClick(Button button) {
        if (button != null) {
            if (button == refreshList) {
                refreshServers();
            }
            else if (button == joinButton) {
                // join takes the room name from filterName, which updateJoinButtonText filled from
                // the selected row.
                join(serverSelection.SelectedID);
            }
            else if (button == quickJoinDM) {
                // A region mismatch means the current connection lists the wrong region, so the
                // join is queued and run from OnJoinedLobby after reconnecting.
                if (Options.Region != PhotonNetwork.PhotonServerSettings.Region)
                {
                    m_quickJoinDM = true;
                    reconnectToMasterServer();
                }
                else
                {
                    quickJoin(CreateServer.GameModes.Deathmatch);
                }
            }
            else if (button == quickJoinOW)
            {
                if (Options.Region != PhotonNetwork.PhotonServerSettings.Region)
                {
                    m_quickJoinOW = true;
                    reconnectToMasterServer();
                }
                else
                {
                    quickJoin(CreateServer.GameModes.OrbitalSiege);
                }
            }
        }
    }

    public void refreshServers() {
        if (Options.Region != PhotonNetwork.PhotonServerSettings.Region)
        {
            // While reconnecting, the list is cleared so rooms from the old region cannot be
            // selected; OnReceivedRoomListUpdate fills it again after the lobby is joined.
            filteredRooms = new RoomInfo[0];
            reconnectToMasterServer();
        }
        else
        {
            filteredRooms = applyFilters(PhotonNetwork.GetRoomList());
        }

        if (serverSelection != null) {
            serverSelection.ButtonCount = filteredRooms.Length;
            // Each room becomes four column texts through roomToButtonTexts, in the same order as
            // filteredRooms.
            serverSelection.setButtonsTexts(filteredRooms.convert(roomToButtonTexts));
            updateJoinButtonText(); // the selection was made before the rows had their texts
        }
    }

    public void onLanguageChanged() {
        refreshServers();
    }

    public void onServerSelect(SingleSelectionGrid grid, int newSelection, int prevSelection) {
        if (grid != null && grid == serverSelection) {
            updateJoinButtonText();
        }
    }

    public void join(int gameServer) {
        // Checks run in order and only the first failure is shown: master server connection,
        // readiness, non-empty name, then the result of JoinRoom itself.
        PhotonNetwork.offlineMode = false;

        var roomName = filterName.storedString;

        string errorMsg = null;
        if (PhotonNetwork.networkingPeer.server != ServerConnection.MasterServer)
        {
            errorMsg = "PhotonNetwork.networkingPeer.server != ServerConnection.MasterServer";
        }
        else if (!PhotonNetwork.connectedAndReady)
        {
            errorMsg = "!connectedAndReady";
        }
        else if (string.IsNullOrEmpty(roomName))
        {
            errorMsg = "game name cannot be empty";
        }
        else if (!PhotonNetwork.JoinRoom(roomName))
        {
            errorMsg = "Unknown errror. Check log file";
        }

        if (errorMsg != null)
        {
            displayError(errorMsg);
        }
        else if (joiningInProgressPopup != null)
        {
            // The localized expression is used as a format string, with the room name as {0}.
            joiningInProgressPopup.setTextAndShow(string.Format(LanguageManager.Instance.getExpression(CONNECTING_TO_GAME_EXPRESION), roomName));
        }
    }

    public void quickJoin(CreateServer.GameModes gameMode)
    {
        var properties = new ExitGames.Client.Photon.Hashtable();
        // Only rooms whose gameMode property equals this mode's integer value can be matched.
        properties.Add("gameMode", (int) gameMode);

        // A true result means the request was sent; a failure to find a room arrives later through
        // OnPhotonRandomJoinFailed.
        if (PhotonNetwork.JoinRandomRoom(properties, 0))
        {
            if (joiningInProgressPopup != null)
            {
                joiningInProgressPopup.setTextAndShow(string.Format(LanguageManager.Instance.getExpression(QUICK_JOIN_CONNECTING_EXPRESSION),
                    LanguageManager.Instance.getExpression(GAME_MODE_EXPRESSIONS[(int) gameMode])));
            }
        }
        else
        {
            displayError("Unknown error while quick joining.");
        }
    }

    public void displayError(string errorText)
    {
        if (joinErrorPopup != null)
        {
            joinErrorPopup.setTextAndShow(errorText);
        }
    }

    public bool hasPopupVisible()
    {
        // Only the most recently shown popup is tracked, and it counts as visible while its Show
        // flag is true.
        return showingPopup != null && showingPopup.Show;
    }

    public void onPopupShow(Popup popup)
    {
        showingPopup = popup;
    }

    public void onPopupHide(Popup popup)
    {
        // Hiding an older popup does not clear the tracking of a newer one.
        if (showingPopup == popup)
        {
            showingPopup = null;
        }
    }

    public void OnPhotonRandomJoinFailed()
    {
        // The progress popup is closed before the error popup takes its place.
        if (joiningInProgressPopup != null && joiningInProgressPopup.Show)
        {
            joiningInProgressPopup.Show = false;
        }

        displayError(LanguageManager.Instance.getExpression(QUICK_JOINED_FAILED_EXPRESSION));
    }

    static bool selectionGridHasSelection(SingleSelectionGrid grid, int selection)
    {
        return grid != null && grid.SelectedID == selection;
    }

    static int selectionGridSelection(SingleSelectionGrid grid)
    {
        return grid == null ? -1 : grid.SelectedID;
    }

    static string textFieldText(TextField textField)
    {
        return textField == null ? null : textField.storedString;
    }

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

    /// <summary>
    /// Returns the four row columns: name, localized game mode, players as "3/8", and ping.
    /// </summary>
    string[] roomToButtonTexts(RoomInfo room)
    {
        if (room == null) {
            throw new ArgumentNullException();
        }

        object gameModeNum;
        room.customProperties.TryGetValue("gameMode", out gameModeNum);

        object pingVal;
        room.customProperties.TryGetValue("ping", out pingVal);

        float ping;
        if (pingVal == null)
        {
            // Rooms without a ping property show 999.
            ping = 999f;
        }
        else
        {
            // The stored ping is multiplied by 1000 for display: 0.045 becomes "45" after the "0"
            // format.
            ping = (float)pingVal * 1000f;
        }

        return new string[4] {
            room.name,
            gameModeNum == null ? "null" : LanguageManager.Instance.getExpression(GAME_MODE_EXPRESSIONS[(int) gameModeNum]),
            string.Format("{0}/{1}", room.playerCount, room.maxPlayers),
            ping.ToString("0")
        };
    }

    RoomInfo[] applyFilters(RoomInfo[] a_rooms) {
        // Works on a copy so the array from GetRoomList is not changed; each filter returns either
        // its input unchanged or a new list.
        var temp = new List<RoomInfo>(a_rooms);

        temp = filterOnGameMode(temp);
        temp = filterOnEmptyServers(temp);
        temp = filterOnFullServers(temp);

        return temp.ToArray();
    }

    void addPopupListeners(Popup popup) {
        if (popup != null) {
            popup.onShow += onPopupShow;
            popup.onHide += onPopupHide;
        }
    }

    void updateJoinButtonText() {
        // Copies the selected row's text into filterName, the field join reads the room name from;
        // with no selection (negative id) nothing changes.
        if (serverSelection != null && serverSelection.SelectedID >= 0) {
            filterName.storedString = serverSelection.getButtonText(serverSelection.SelectedID);
        }
    }

    List<RoomInfo> filterOnGameMode(List<RoomInfo> a_roomList)
    {
        // For example, selection 2 keeps only rooms whose gameMode property is 1.
        if (m_gameModeFilter.SelectedID == 0)
        {
            return a_roomList;
        }
        var res = new List<RoomInfo>();
        foreach (var room in a_roomList)
        {
            // 0 is all modes, then CreateServer.GameModes in order
            if (m_gameModeFilter.SelectedID - 1 == (int)room.customProperties["gameMode"])
            {
                res.Add(room);
            }
        }

        return res;
    }

    List<RoomInfo> filterOnEmptyServers(List<RoomInfo> a_roomList) {
        // Any nonzero selection hides rooms with no players.
        if (filterEmpty.SelectedID == 0) {
            return a_roomList;
        }
        var res = new List<RoomInfo>();
        foreach (var room in a_roomList) {
            if (room.playerCount > 0) {
                res.Add(room);
            }
        }

        return res;
    }

    List<RoomInfo> filterOnFullServers(List<RoomInfo> a_roomList) {
        // Any nonzero selection keeps only rooms that still have a free slot.
        if (filterFull.SelectedID == 0) {
            return a_roomList;
        }
        var res = new List<RoomInfo>();
        foreach (var room in a_roomList) {
            if (room.playerCount < room.maxPlayers) {
                res.Add(room);
            }
        }

        return res;
    }

    List<RoomInfo> filterOnRoomName(List<RoomInfo> a_roomList) {
        if (String.IsNullOrEmpty(filterName.storedString)) {
            return a_roomList;
        }
        var res = new List<RoomInfo>();
        foreach (var room in a_roomList) {
            if (room.name == filterName.storedString) {
                res.Add(room);
            }
        }

        return res;
    }

    private void reconnectToMasterServer()
    {
        if (m_switchMasterPopup != null)
        {
            m_switchMasterPopup.setExpressionAndShow(CHANGING_MASTER_EXPRESSION);
        }

        // Set before disconnecting so room list updates during the switch do not trigger
        // refreshServers.
        m_changingMaster = true;

        // After the new connection reaches the lobby, OnJoinedLobby hides the popup, stores the
        // region and clears m_changingMaster.
        PhotonNetwork.Disconnect();
        PhotonNetwork.ConnectUsingSettings("OrbitalGear.beta20140807-RC5");
    }
}

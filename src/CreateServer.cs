/*
 * Builds the create-game panel with Unity's immediate-mode GUI and turns its settings into a
 * Photon room. Awake creates the three text fields and splits scene names into per-mode map lists
 * by prefix. It also fills the weapon and utility lists, which start fully selected. setBounds
 * must run before showGui, because it computes the rects that showGui lays out every frame.
 * showGui walks m_leftColumnRect down the left column and resets its y and width at the end, so
 * the next call starts from the same place. initializeServer checks the text input, copies the
 * settings into ServerData and calls PhotonNetwork.CreateRoom; OnCreatedRoom then loads the first
 * queued level.
 */
using UnityEngine;
using ExitGames.Client.Photon;
using System.Collections.Generic;
using System.Linq;
using System;

/**
 * Lets the user set server properties like Select Level, Max Players etc.
 */ 
public class CreateServer: MonoBehaviour{
	/// <summary>
	/// Spacing unit; groups in the left column are separated by MARGIN * 7, which is 35 px.
	/// </summary>
	private const float MARGIN = 5;
	private const float BUTTON_HEGHT = 20;
	
	private LabeledTextField m_serverNameLTField;
	private LabeledTextField m_maxPlayersLTField;
	private LabeledTextField m_scoreLimitLTField;

	private Rect m_bounds;
	private Rect m_levelListRect; // used for placement of the level checkbox list
	private Rect m_weaponListRect;
	private Rect m_utilityListRect;
	private Rect m_leftColumnRect;
	
	private string m_serverName;
	private string m_maxPlayers;
	private string m_scoreLimit;

	private bool m_privateServer = false;

	/// <summary>
	/// Map names split by scene prefix in Awake. m_selectedLevels is shared by both modes and is
	/// cleared whenever the mode changes, so it only holds maps of the mode currently chosen.
	/// </summary>
	private List<string> m_dmLevels = new List<string>();
	private List<string> m_osLevels = new List<string>();
	private List<string> m_selectedLevels = new List<string>();
	/// <summary>
	/// Each available/selected pair feeds showExclusiveElementLists: an item shows on the left
	/// while it is absent from the selected list, and moves across when clicked.
	/// </summary>
	private List<string> m_availableWeapons = new List<string>();
	private List<string> m_selectedWeapons = new List<string>();
	private List<string> m_availableUtilities = new List<string>();
	private List<string> m_selectedUtilities = new List<string>();

    public enum GameModes {Deathmatch, OrbitalSiege};

    private GameModes m_selectedGameMode;

    private bool m_allowTeamChangeIntro = true;
    private bool m_allowTeamChangeMatch = true;
	
	private void Awake(){
		m_serverNameLTField = new GameObject().AddComponent<LabeledTextField>();
		m_serverNameLTField.LabelText = "Server Name";
		m_serverNameLTField.Outlined = true;
		m_serverNameLTField.FieldText = "My game!";
		
		m_maxPlayersLTField = new GameObject().AddComponent<LabeledTextField>();
		m_maxPlayersLTField.LabelText = "Max Players";
		m_maxPlayersLTField.Outlined = true;
		m_maxPlayersLTField.MaxLength = 2;
		m_maxPlayersLTField.Regex = "[^0-9]";
		m_maxPlayersLTField.FieldText = "8";
		
		m_scoreLimitLTField = new GameObject().AddComponent<LabeledTextField>();
		m_scoreLimitLTField.LabelText = "Score Limit";
		m_scoreLimitLTField.Outlined = true;
		m_scoreLimitLTField.MaxLength = 3;
		m_scoreLimitLTField.Regex = "[^0-9]";
		m_scoreLimitLTField.FieldText = "20";

		// Needs a ReadSceneNames object in the loaded scene. Names starting with "dm_" become
		// deathmatch maps and names starting with "os_" become orbital siege maps; other scenes
		// are ignored.
		string[] scenes = FindObjectOfType<ReadSceneNames>().m_scenes;
		foreach(string scene in scenes.Where(x => x.StartsWith("dm_"))){
			m_dmLevels.Add(scene);	
		}
		foreach(string scene in scenes.Where(x => x.StartsWith("os_"))){
			m_osLevels.Add(scene);	
		}

        m_selectedGameMode = GameModes.OrbitalSiege;

        m_availableWeapons = WeaponCreator.getInstance().getWeaponList();
        // A new list copies the names, so removing a selected weapon leaves the available list
        // intact; every weapon starts selected.
        m_selectedWeapons = new List<string>(m_availableWeapons);
        ProjectileCreator.getInstance().getProjectileList();
		m_availableUtilities = UtilityCreator.getInstance().getUtilityList();
		m_selectedUtilities = new List<string>(m_availableUtilities);
	}
	
	public void showGui(){
		GUI.Box(m_bounds, string.Empty);

		// When this check fails, every control drawn later in this call is disabled.
		if(!LocalPlayerProfile.getInstance().userHasAccessTo(2)){
			GUI.enabled = false;
		}

		// Saved so the column cursor can be put back after all rows have advanced it.
		float startY = m_leftColumnRect.y;

		m_serverNameLTField.setDimensions(m_leftColumnRect);
		m_leftColumnRect.y += MARGIN * 7;
		
		m_maxPlayersLTField.setDimensions(m_leftColumnRect);
		m_leftColumnRect.y += MARGIN * 7;

		m_leftColumnRect.y += MARGIN * 7;
		
		m_leftColumnRect.height = BUTTON_HEGHT;
		
		// The two toggles form a radio pair. A toggle returns true while it is checked, so the
		// extra state test flips m_privateServer only when the unchecked option is clicked.
		if(GUI.Toggle(m_leftColumnRect, !m_privateServer, "Public Game") && m_privateServer){
			m_privateServer = false;
		}
		m_leftColumnRect.y += BUTTON_HEGHT;
		if(GUI.Toggle(m_leftColumnRect, m_privateServer, "Private Game") && !m_privateServer){
			m_privateServer = true;
		}

        m_leftColumnRect.y += MARGIN * 7;
        GUI.Label(m_leftColumnRect, "Manual start of matches:");
        m_leftColumnRect.y += BUTTON_HEGHT;
        ServerData.ManualGameStart = GUI.Toggle(m_leftColumnRect, ServerData.ManualGameStart, "Enabled");

        m_leftColumnRect.y += MARGIN * 7;
        GUI.Label(m_leftColumnRect, "Select Game Mode");
        m_leftColumnRect.y += BUTTON_HEGHT;
        m_leftColumnRect.height = BUTTON_HEGHT;
        // Same radio pattern. Switching mode clears the selected maps because each mode offers a
        // different map list.
        if (GUI.Toggle(m_leftColumnRect, m_selectedGameMode == GameModes.OrbitalSiege, "Orbital Warfare") && m_selectedGameMode != GameModes.OrbitalSiege)
        {
            m_selectedGameMode = GameModes.OrbitalSiege;
            m_selectedLevels.Clear();
        }
        m_leftColumnRect.y += BUTTON_HEGHT;
        if (GUI.Toggle(m_leftColumnRect, m_selectedGameMode == GameModes.Deathmatch, "Deathmatch") && m_selectedGameMode != GameModes.Deathmatch)
        {
            m_selectedGameMode = GameModes.Deathmatch;
            m_selectedLevels.Clear();
        }
		
		m_leftColumnRect.y += MARGIN * 7;
		
		// The fields are read on every call, so the cached strings hold the last drawn text;
		// m_scoreLimit is refreshed only while Deathmatch settings are shown.
		m_serverName = m_serverNameLTField.getText();
		m_maxPlayers = m_maxPlayersLTField.getText();

		if(m_selectedGameMode == GameModes.Deathmatch){
			GuiHelper.printWithOutline(m_leftColumnRect, "Deathmatch settings", null);
			m_leftColumnRect.y += BUTTON_HEGHT;
			m_scoreLimitLTField.setDimensions(m_leftColumnRect);
			m_scoreLimit = m_scoreLimitLTField.getText();
		}

        if (m_selectedGameMode == GameModes.OrbitalSiege)
        {
            GuiHelper.printWithOutline(m_leftColumnRect, "Orbital Warfare settings", null);
            m_leftColumnRect.y += BUTTON_HEGHT;
            m_allowTeamChangeIntro = GUI.Toggle(m_leftColumnRect, m_allowTeamChangeIntro, "Allow team change during game intro");
            m_leftColumnRect.y += BUTTON_HEGHT;
            m_allowTeamChangeMatch = GUI.Toggle(m_leftColumnRect, m_allowTeamChangeMatch, "Allow team change during match");
        }

		m_leftColumnRect.y += MARGIN * 7;
		// The start button uses half the column width; the width is restored at the end of
		// showGui.
		m_leftColumnRect.width /= 2;
		m_leftColumnRect.height = MARGIN * 6;
		
		// The current state may already be false from the access check. Saving and restoring it
		// keeps the canStartServer disabling from spreading to the lists drawn after.
		bool previousState = GUI.enabled;
		if(!canStartServer()){
			GUI.enabled = false;
		}
		if(GUI.Button(m_leftColumnRect, "Start Server")){
			initializeServer();
		}
		GUI.enabled = previousState;
		m_leftColumnRect.y += MARGIN * 12;
		
		// Draw the correct lists
		switch(m_selectedGameMode){
		case GameModes.Deathmatch:
            showExclusiveElementLists(m_dmLevels, m_selectedLevels, "Maps:", m_levelListRect);
			break;
        case GameModes.OrbitalSiege:
            showExclusiveElementLists(m_osLevels, m_selectedLevels, "Maps:", m_levelListRect);
			break;
		}

		showExclusiveElementLists(m_availableWeapons, m_selectedWeapons, "Weapons:", m_weaponListRect);
		showExclusiveElementLists(m_availableUtilities, m_selectedUtilities, "Utilities:", m_utilityListRect);
		
		// Resetting y and width keeps the layout from drifting across repeated OnGUI calls.
		m_leftColumnRect.y = startY;
		m_leftColumnRect.width = m_bounds.width / 2;
	}
	
	public void setBounds(Rect a_rect){
		m_bounds = a_rect;
		
		// Calculate rects of labels for I/O and level list
		float listHalfWidth = (m_bounds.width/2 - MARGIN*4)/2;

		// The map area is as tall as the longer of the two map lists, so the weapon list below it
		// doesn't move when the mode changes. Example: bounds width 800 gives listHalfWidth (400 -
		// 20) / 2 = 190; with 6 os maps and 4 dm maps the height is 6 * 20 = 120.
		m_levelListRect = new Rect((a_rect.x + (a_rect.width / 2)) + MARGIN, a_rect.y + MARGIN, listHalfWidth, (m_osLevels.Count > m_dmLevels.Count ? m_osLevels.Count : m_dmLevels.Count) * BUTTON_HEGHT);
		m_weaponListRect = m_levelListRect;
		// Weapons sit 30 px below the maps, and utilities follow directly under the weapons. Each
		// list height covers one 20 px row per item plus 30 px for its header.
		m_weaponListRect.y += m_levelListRect.height + MARGIN*6;
		m_weaponListRect.height = (m_availableWeapons.Count*BUTTON_HEGHT) + MARGIN*6;
		m_utilityListRect = m_weaponListRect;
		m_utilityListRect.y += m_weaponListRect.height;
		m_utilityListRect.height = (m_availableUtilities.Count*BUTTON_HEGHT) + MARGIN*6;
		
		m_leftColumnRect = m_bounds;
		m_leftColumnRect.x += MARGIN;
		m_leftColumnRect.y += MARGIN;
		
		m_leftColumnRect.width /= 2;
		m_leftColumnRect.height = MARGIN*6;
	}
	
	/**
	 * Creates a photon room based on the user settings
	 */ 
	public void initializeServer(){
		// Checked again here because this method is public and doesn't rely on the button being
		// disabled.
		if(!canStartServer()){
			return;
		}

		if(m_selectedGameMode == GameModes.Deathmatch){
			int scoreLimit = 0;
			try{
				// Parse throws FormatException for empty or non-numeric text. That case and any
				// limit of 0 or less return before any ServerData value is set.
				scoreLimit = Int32.Parse(m_scoreLimit);
			}catch(FormatException){
					Debug.Log("Could not parse the score limit, returning");
				return;
			}
			if(scoreLimit <= 0){
				Debug.Log("Score Limit was 0, returning");
				return;
			}
			ServerData.ScoreLimit = scoreLimit;
		}

		int maxPlayers;
		// TryParse returns false for empty text, so no room is created with an undefined player
		// count.
		if(!int.TryParse(m_maxPlayers, out maxPlayers)){
			Debug.Log("Could not parse the max players, returning");
			return;
		}

        ServerData.ServerName = m_serverName;
        ServerData.AllowTeamChangeIntro = m_allowTeamChangeIntro;
        ServerData.AllowTeamChangeMatch = m_allowTeamChangeMatch;

		ServerData.getInstance().setAvailableWeapons(m_selectedWeapons);
		ServerData.getInstance().setAvailableUtilities(m_selectedUtilities);
		ServerData.getInstance().setLevelQueue(m_selectedLevels);
		
		// Only gameMode is listed for the lobby, which lets lobby room listings read the mode.
		Hashtable roomProperties = new Hashtable();
		string[] listedProperties = new string[1];
		roomProperties["gameMode"] = m_selectedGameMode;
		listedProperties[0] = "gameMode";
		
		RoomOptions ro = new RoomOptions();
		ro.customRoomProperties = roomProperties;
		ro.customRoomPropertiesForLobby = listedProperties;
		// Private games are created invisible so they are left out of lobby room lists.
		ro.isVisible = !m_privateServer;
		ro.maxPlayers = maxPlayers;
		
		// The server name doubles as the room name. The outcome arrives later through
		// OnCreatedRoom or OnPhotonCreateRoomFailed.
		PhotonNetwork.CreateRoom(m_serverName, ro, null);
	}
	
	private void OnPhotonCreateRoomFailed(){
		Debug.Log("OnCreateRoomFailed");
	}
	
	private void OnJoinedLobby(){
		// Both rates are per second and take effect once the lobby is joined, before any room is
		// made.
		PhotonNetwork.sendRate = 40;
		PhotonNetwork.sendRateOnSerialize = 40;
	}
	
	private void OnCreatedRoom(){
		// The level comes from the queue filled with m_selectedLevels in initializeServer.
		LevelLoader.getInstance().loadLevelFromName(ServerData.getInstance().getNextLevelInQueue());
	}

	/// <summary>
	/// Draws unselected items as buttons; a click appends the item to a_listToAddTo, and
	/// showRightList then draws that list beside it. Except keeps the order of a_listToShow and
	/// drops duplicate names.
	/// </summary>
	private void showExclusiveElementLists(List<string> a_listToShow, List<string> a_listToAddTo, string a_label, Rect a_startRect){
		// Left list
		Rect currentRect = a_startRect;
		currentRect.height = BUTTON_HEGHT;
		GuiHelper.printWithOutline(currentRect, "Select " + a_label, null);
		foreach(string listItem in (a_listToShow.Except(a_listToAddTo))){
			currentRect.y += BUTTON_HEGHT;
			if(GUI.Button(currentRect, listItem)){
				a_listToAddTo.Add(listItem);	
			}
		}
		showRightList(a_listToAddTo, a_label, a_startRect);
	}
	
	private void showRightList(List<string> a_listToShow, string a_label, Rect a_startRect){
		Rect currentRect = a_startRect;
		// The selected column starts one list-width to the right of the unselected column.
		currentRect.x += currentRect.width;
		currentRect.height = BUTTON_HEGHT;
		GuiHelper.printWithOutline(currentRect, "Selected " + a_label, null);
		currentRect.y += BUTTON_HEGHT;
		// i advances only when nothing is removed, because RemoveAt shifts the next item into slot
		// i. The rect advances the same way, so the remaining rows stay packed.
		for(int i = 0; i < a_listToShow.Count;){
			if(GUI.Button(currentRect, a_listToShow[i])){
				a_listToShow.RemoveAt(i);
			}else{
				i++;
				currentRect.y += BUTTON_HEGHT;
			}
			
		}
	}
	
	/// <summary>
	/// Requires at least one map and at least one weapon; the utility selection may be empty.
	/// </summary>
	private bool canStartServer(){
		return m_selectedLevels.Count > 0 && m_selectedWeapons.Count > 0;
	}
}

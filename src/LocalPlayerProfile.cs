/*
 * Keeps the local user's login state, name, chosen mech prefab and access codes alive across scene
 * loads as one persistent instance. Update polls the node server connection: it fills the access
 * list once a pending request resolves, and it consumes logout and key-activation responses from
 * the shared response list. Login comes from the Steam persona name or from loginPlayer, and both
 * also label the optional player button. showGui draws a status panel plus an error popup or a
 * wait message, in rectangles that recalculateBounds derives from the screen resolution.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Steamworks;

/// <summary>
/// Contains data related to the user that is currently playing.
/// This class should only be instanciated by the main menu because it persists 
/// beyond main menu. The instance can be grabbed from all other potential
/// usage sport with LocalPlayerProfile.getInstance()
/// </summary>
public class LocalPlayerProfile : MonoBehaviour
{
    public Button m_playerButton;

    /// <summary>
    /// Integer access codes checked by userHasAccessTo. Awake seeds the list with 2, and it can be
    /// replaced wholesale by the server, by setAccess, or by an empty list on logout.
    /// </summary>
    List<int> m_userAccess = new List<int>();

    Rect m_bounds;
    /// <summary>
    /// Indexed by the last mech number from Steam stats, so that number must be 0 to 3.
    /// </summary>
    string[] m_availableMechs = { "mech_01", "mech_02", "mech_03", "mech_04" };

    LabeledTextField m_keyLTField;

    string m_waitMessage;
    bool m_showingPopup = false;

    /// <summary>
    /// Failed key-activation response whose message stays in a popup until OK clears it.
    /// </summary>
    UserResponse m_userResponse;

    // Whether or not the player is waiting for keys and access to be updated from the server
    bool m_waitingForAccess = false;

    Rect m_boxRect,
         m_labelRect,
         m_buttonRect;

    public bool IsLoggedIn { get; private set; }
    public string PlayerName { get; private set; }

    public string AvatarPrefabName { get; set; }

    private static LocalPlayerProfile m_instance;

    /// <summary>
    /// When the static is unset, searches the scene and throws rather than returning null if no
    /// profile exists.
    /// </summary>
    public static LocalPlayerProfile getInstance()
    {
        if (m_instance == null)
        {
            m_instance = FindObjectOfType<LocalPlayerProfile>();
            if (m_instance == null)
                throw new System.InvalidOperationException("An instance of LocalPlayerProfile is not yet created, LocalPlayerProfile is supposed to be created from the main menu and then be reused with getInstance()!");
        }

        return m_instance;
    }

    void Awake()
    {
        // getInstance may already have stored this object, so only a different existing instance
        // causes this duplicate to be destroyed.
        if (this != m_instance)
        {
            if (m_instance != null)
            {
                Destroy(gameObject);
                return;
            }
            m_instance = this;
        }

        //Add user access that everyone should have by default!
        m_userAccess.Add(2);

        DontDestroyOnLoad(this);

        recalculateBounds(new Vector2(Options.CurrentResolution.width, Options.CurrentResolution.height));

        // The text field lives on its own new GameObject, not on this one.
        m_keyLTField = new GameObject().AddComponent<LabeledTextField>();
        m_keyLTField.LabelText = "Add Beta Key to account";
        m_keyLTField.Outlined = true;

        // Default to mech 1
        AvatarPrefabName = "Mech_01";
    }

    void OnConnectedToPhoton()
    {
        PhotonNetwork.playerName = PlayerName;
    }

    void Update()
    {
        if (NightNodeServerConnection.getIsConnected())
        {
            if (m_waitingForAccess)
            {
                // A null result keeps m_waitingForAccess set, so the poll repeats next frame.
                m_userAccess = NightNodeServerConnection.getInstream().getUserInstream().getAndClearUserAccess();
                if (m_userAccess != null)
                {
                    m_waitingForAccess = false;
                    m_waitMessage = string.Empty;
                }
            }

            if (NightNodeServerConnection.getInstream().getUserInstream() != null)
            {
                List<UserResponse> userReponses = NightNodeServerConnection.getInstream().getUserInstream().getUserResponseList();
                // The index only advances when a response is kept. Handled logout and key
                // responses are removed in place, and other response types stay in the list.
                for (int i = 0; i < userReponses.Count; )
                {
                    if (userReponses[i].getResponseType() == UserPackets.LogoutResponse)
                    {
                        // A logout response came through, remove previous data
                        IsLoggedIn = false;
                        PlayerName = string.Empty;
                        m_waitMessage = string.Empty;
                        // Replacing the list also drops the default access code added in Awake.
                        m_userAccess = new List<int>();
                        userReponses.RemoveAt(i);
                        continue;
                    }
                    else if (userReponses[i].getResponseType() == UserPackets.ActivateKeyResponse)
                    {
                        m_waitMessage = string.Empty;
                        // Success starts the wait for the updated access list in Update. Failure
                        // keeps the response for the popup in showGui.
                        if (userReponses[i].getSucceeded())
                            m_waitingForAccess = true;
                        else
                            m_userResponse = userReponses[i];
                        userReponses.RemoveAt(i);
                        continue;
                    }
                    i++;
                }
            }
        }
    }

    public void attemptToLoginThroughSteam()
    {
        if (SteamManager.IsInitialized)
        {
            PlayerName = SteamFriends.GetPersonaName();
            IsLoggedIn = true;
            if (m_playerButton != null)
                m_playerButton.ContentText = PlayerName;
        }
    }

    public void steamStatsUpdated()
    {
        AvatarPrefabName = m_availableMechs[SteamManager.Stats.getLastMechUsed()];
    }

    public void showGui()
    {
        // Uses immediate-mode GUI, so it must be called during an OnGUI pass.
        if (IsLoggedIn)
        {
            GUI.Box(m_bounds, string.Empty);

            // The error popup takes priority over the wait message. Both branches leave
            // GUI.enabled false afterwards.
            if (m_userResponse != null)
            {
                GUI.enabled = true;
                GUI.Box(m_boxRect, string.Empty);
                GUI.Label(m_labelRect, m_userResponse.getMessage());
                if (GUI.Button(m_buttonRect, "OK"))
                    m_userResponse = null;
                GUI.enabled = false;
            }
            else if (!string.IsNullOrEmpty(m_waitMessage))
            {
                GUI.enabled = true;
                GUI.Box(m_boxRect, string.Empty);
                GUI.Label(m_labelRect, m_waitMessage);
                GUI.enabled = false;
            }
            GuiHelper.printWithOutline(new Rect(m_bounds.x + 10, m_bounds.y + 10, m_bounds.width - 20, 20), "Logged in as: " + PlayerName, null);
        }
    }

    public bool userHasAccessTo(int a_access)
    {
        if (m_userAccess != null)
            return m_userAccess.Contains(a_access);
        return false;
    }

    /// <summary>
    /// Stores the caller's list as is. A null list throws on the log line.
    /// </summary>
    public void setAccess(List<int> a_accessList)
    {
        Debug.Log("Access list set, number of elements: " + a_accessList.Count);
        m_userAccess = a_accessList;
    }

    public void OnResolutionChanged(Resolution a_resolution)
    {
        recalculateBounds(new Vector2(a_resolution.width, a_resolution.height));
    }

    public void recalculateBounds(Vector2 a_bounds)
    {
        // For 1920x1080 this gives a status panel at (960, 10, 940, 180) on the right half, a
        // centered box at (810, 440, 300, 200), a label at (860, 490) and a button at (860, 590).
        m_bounds = new Rect(a_bounds.x / 2, 10, a_bounds.x / 2 - 20, 180);

        m_boxRect = new Rect(a_bounds.x / 2 - 150, a_bounds.y / 2 - 100, 300, 200);
        m_labelRect = new Rect(a_bounds.x / 2 - 100, a_bounds.y / 2 - 50, 200, 100);
        m_buttonRect = new Rect(a_bounds.x / 2 - 100, a_bounds.y / 2 + 50, 200, 30);
    }

    public void setWaitingForAccess(bool a_status)
    {
        m_waitingForAccess = a_status;
    }

    public void loginPlayer(string a_playerName)
    {
        PlayerName = a_playerName;
        PhotonNetwork.playerName = PlayerName;
        if (m_playerButton != null)
            m_playerButton.ContentText = a_playerName;
        IsLoggedIn = true;
    }

    /// <summary>
    /// Only clears the flag. The name, access list and button text stay until Update sees a logout
    /// response.
    /// </summary>
    public void logoutPlayer()
    {
        IsLoggedIn = false;
    }

    private void activateKey()
    {
    }
}

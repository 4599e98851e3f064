using UnityEngine;
using System;
using Steamworks;

/** Class for loading levels, currently used for going back to the dome
    from a terminal.
 */
public class LevelLoader : Photon.MonoBehaviour
{
    public const int NETWORK_GROUP = 7;
    private static LevelLoader m_instance;

    public static LevelLoader getInstance()
    {
        if (m_instance == null)
        {
            m_instance = FindObjectOfType<LevelLoader>();
            if (m_instance == null)
                throw new System.InvalidOperationException("An instance of ServerData is not yet created, ServerData is supposed to be created from the Main Menu and only be reused with getInstance()");
        }

        return m_instance;
    }

    void Awake()
    {
        if (m_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        m_instance = this;

        DontDestroyOnLoad(this);
        photonView.group = NETWORK_GROUP;
        PhotonNetwork.automaticallySyncScene = true;
    }

    void OnDestroy()
    {
        if (m_instance == this)
        {
            m_instance = null;
        }
    }

    public void OnLeftRoom()
    {
        loadLevel(1);
    }

    [RPC]
    public void loadLevel(int a_levelNumber)
    {
        // If the master client is attempting to load the level we are currently in
        // set a flag in the custom properties to specify that this is because of a reload
        // so that the node server locking isn't affected by this level end
        if(a_levelNumber == Application.loadedLevel && PhotonNetwork.isMasterClient)
        {
            var customProperties = PhotonNetwork.room.customProperties;
            customProperties["reloadLevel"] = true;
            PhotonNetwork.room.SetCustomProperties(customProperties);
        }
        PhotonNetwork.LoadLevel(a_levelNumber);
    }

    [RPC]
    public void loadLevelFromName(string a_name)
    {
        // If the master client is attempting to load the level we are currently in
        // set a flag in the custom properties to specify that this is because of a reload
        // so that the node server locking isn't affected by this level end
        if (a_name == Application.loadedLevelName && PhotonNetwork.isMasterClient)
        {
            var customProperties = PhotonNetwork.room.customProperties;
            customProperties["reloadLevel"] = true;
            PhotonNetwork.room.SetCustomProperties(customProperties);
        }
        PhotonNetwork.LoadLevel(a_name);
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/*! \brief Message system.
    \details Handles all chat messages and its windows.
*/
public class AllChat : Photon.MonoBehaviour
{
    private string          m_localChatMessage;
    private bool            m_chatting;
    private GameMode        m_gameMode;
    private ChatMessageWindow m_chatWindow;

    private Rect m_chatWindowRect;
    private Rect m_chatLabelRect;

    /*! \brief Initialize the object.
    */
    public void Awake()
    {
        m_gameMode = this.gameObject.GetComponent<GameMode>();
        if (m_gameMode == null)
        {
            Debug.Log("AllChat had no game mode linked to it, make sure that AllChat is placed on a prefab and instantiated along with a game mode!");
            Destroy(this);
        }

        m_chatWindow = this.gameObject.GetComponent<ChatMessageWindow>();
        if (m_chatWindow == null)
        {
            m_chatWindow = this.gameObject.AddComponent<ChatMessageWindow>();
        }

        m_chatWindowRect    = new Rect(Screen.width / 2 - 200, Screen.height / 2 + 100, 400, 20);
        m_chatLabelRect     = new Rect(Screen.width / 2 - 250, Screen.height / 2 + 100, 50, 20);
    }

    /*! \brief OnGUI updates GUI. 
        \details Called every time there is a possibility for drawing the GUI.
    */
    public void OnGUI()
    {
        if (m_chatting)
        {
            Event e = Event.current;
            if (e.Equals(Event.KeyboardEvent("return")))
            {
                if (m_localChatMessage != String.Empty)
                {
                    if (PhotonNetwork.isMasterClient)
                    {
                        submitMessage(m_gameMode.getLocalPlayer().name, m_localChatMessage);

                        if (m_localChatMessage.StartsWith("lua "))
                        {
                            LuaVM.getInstance().doString(m_localChatMessage.Remove(0, 4));
                        }
                    } else if (!PhotonNetwork.isMasterClient){
                        photonView.RPC("submitMessage", PhotonTargets.MasterClient,
                            new object[] { m_gameMode.getLocalPlayer().name, m_localChatMessage });
                    }
                }
                stopChatting();
            }

            if (e.Equals(Event.KeyboardEvent("escape")))
            {
                stopChatting();
            }

            GuiHelper.printWithOutline(m_chatLabelRect, "All:");

            GUI.SetNextControlName("ChatBox");
            m_localChatMessage = GUI.TextField(m_chatWindowRect, m_localChatMessage, 255);

            GUI.FocusControl("ChatBox");
        }
    }

    /*! \brief Returns is player chatting or not.
        \return True if player is chatting.
    */
    public bool isChatting()
    {
        return m_chatting;
    }

    /*! \brief Start chatting and show the chat window.
    */
    public void startChatting()
    {
        m_chatting = true;
        m_localChatMessage = String.Empty;
        m_chatWindow.setShowChatHistory(true);
    }

    /*! \brief Stop chatting.
        \details Stop chatting and makes the player controllable again.
    */
    public void stopChatting()
    {
        m_chatting = false;
        m_chatWindow.setShowChatHistory(false);
        m_gameMode.getLocalPlayer().enableInput(true);
    }

    /*! \brief Submit message received from the client.
        \details Submits a message that was received with the network from a client.
        This function is recieved only if we are master client.

        \param a_playerName The name of the player, which sets it as the chat name tag.
        \param a_chatMessage Message that was sent from the client.
    */
    [RPC]
    public void submitMessage(string a_playerName, string a_chatMessage)
    {
        if (PhotonNetwork.isMasterClient)
        {
            photonView.RPC("chatMessage", PhotonTargets.All, new object[] { a_playerName, a_chatMessage });
        }
    }
}

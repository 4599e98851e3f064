/*
 * Team-only chat for Siege mode, running on the same object as a GameMode. startChatting turns
 * input on and stopChatting turns it off. While input is on, OnGUI draws the entry box: Return
 * submits and Escape cancels, and both close the chat. The master client sends its own messages
 * straight to its team. Other clients send an RPC to the master, which finds the sender's team and
 * delivers the message: the local player sees it in the chat window and every other teammate gets
 * a chatMessage RPC.
 */
using UnityEngine;

public class TeamChat : Photon.MonoBehaviour {
    private string m_localChatMessage;
    private bool m_chatting;
    private GameMode m_gameMode;
    private ChatMessageWindow m_chatWindow;

    private Rect m_chatWindowRect;
    private Rect m_chatLabelRect;

    public void Awake() {
        // A GameMode on the same object is required; without one the component destroys itself.
        if((m_gameMode = gameObject.GetComponent<GameMode>()) == null) {
            Debug.Log("TeamChat had no game mode linked to it, make sure that TeamChat is placed on a prefab and instantiated along with a game mode!");
            Destroy(this);
        }

        // add message window functionality
        if((m_chatWindow = gameObject.GetComponent<ChatMessageWindow>()) == null) {
            m_chatWindow = gameObject.AddComponent<ChatMessageWindow>();
        }

        // Centred on screen with the label to the left of the box; e.g. on an 800x600 screen the
        // box spans x 200 to 600 at y 400 and the label spans x 150 to 200.
        m_chatWindowRect = new Rect(Screen.width / 2 - 200, Screen.height / 2 + 100, 400, 20);
        m_chatLabelRect = new Rect(Screen.width / 2 - 250, Screen.height / 2 + 100, 50, 20);
    }

    public void OnGUI() {
        if(m_chatting) {
            // get event
            Event current = Event.current;
            if(current.Equals(Event.KeyboardEvent("return"))) {
                // don't submit empty messages
                if(m_localChatMessage != string.Empty) {

                    // if client is host, send chat message without network latency
                    if(PhotonNetwork.isMasterClient) {
                        sendMessageToTeam(m_gameMode.getLocalPlayer().name, m_localChatMessage,
                                m_gameMode.getLocalPlayer().getTeam());

                        // otherwise create request package and send it to the server
                    } else if(!PhotonNetwork.isMasterClient) {
                        // Only the name and text are sent; the master works out the team from the
                        // RPC's sender info.
                        photonView.RPC("submitTeamMessage", PhotonTargets.MasterClient,
                        m_gameMode.getLocalPlayer().name, m_localChatMessage);
                    }
                }
                stopChatting();
            }
            if(current.Equals(Event.KeyboardEvent("escape"))) {
                stopChatting();
            }

            // draw GUI chat stuff
            GuiHelper.printWithOutline(m_chatLabelRect, "Team:", null);
            // Naming the box and focusing it each frame keeps the keystrokes in the chat field
            // while chatting.
            GUI.SetNextControlName("ChatBox");
            m_localChatMessage = GUI.TextField(m_chatWindowRect, m_localChatMessage, 255);
            GUI.FocusControl("ChatBox");
        }
    }

    public bool isChatting() {
        return m_chatting;
    }

    public void startChatting() {
        m_chatting = true;
        m_localChatMessage = string.Empty;
        m_chatWindow.setShowChatHistory(true);
    }

    public void stopChatting() {
        m_chatting = false;
        m_chatWindow.setShowChatHistory(false);
        // Leaving chat always gives movement input back to the local player.
        m_gameMode.getLocalPlayer().enableInput(true);
    }

    /// <summary> RPC-call to top level, server needs to distribute messages to all subscribed teammates</summary>
    [RPC]
    public void submitTeamMessage(string a_playerName, string a_chatMessage, PhotonMessageInfo a_pmi) {
        // Only SiegeMode has team lists, so in other modes the request is dropped.
        if(!(m_gameMode is SiegeMode)) {
            return;
        }

        // The team comes from the network sender, not from the name argument, so the sender's team
        // decides who receives the message.
        sendMessageToTeam(a_playerName, a_chatMessage, ((SiegeMode)m_gameMode).getTeamOfNetworkPlayer(a_pmi.sender));
    }

    private void sendMessageToTeam(string a_playerName, string a_chatMessage, Team a_team) {
        string chatString = "(TEAM) " + a_playerName;

        // notify every subscriber
        foreach(Player player in ((SiegeMode)m_gameMode).getTeamList(a_team)) {
            // The master's own player is shown the message directly, without an RPC.
            if(player == m_gameMode.getLocalPlayer()) {
                m_chatWindow.chatMessage(chatString, a_chatMessage);
            } else {
                // The RPC goes only to the client that owns this player's view.
                photonView.RPC("chatMessage", player.photonView.owner, chatString, a_chatMessage);
            }
        }
    }
}

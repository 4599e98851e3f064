/*
 * Draws the main menu through Unity's OnGUI, or the login, register and set-name forms when no
 * user is logged in, and lays modal wait or message boxes on top. Awake builds a box to the right
 * of the button column, sizes each sub-screen to it, links the forms back to this menu and starts
 * the NightNodeServerConnection. On each OnGUI call, the login and connection state decide which
 * screen is drawn. WaitMessage, WaitingForServer, DisableGui or a pending user response disables
 * the controls beneath, and an overlay re-enables only its own button. recalculateBounds repeats
 * the sub-screen layout for a new resolution.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{

    private const float TEXT_FIELD_HEIGHT = 20;
    private const float ROW_HEIGHT = 30;

    private Rect m_firstButtonRect;
    private Rect m_currentButtonRect;

    private const float MARGIN = 5;
    private const float BUTTON_HEIGHT = 30;

    private MenuState m_currentState;
    private ServerBrowser m_serverBrowser;
    private CreateServer m_createJoinServer;
    private OptionsScreen m_optionsScreen;
    private TargetPracticeMenu m_targetPracticeMenu;

    private RegisterForm m_registerForm;
    private LoginForm m_loginForm;
    private PasswordResetForm m_passResetForm;

    private enum MenuState { CreateGame, Options, JoinGame, TargetPractice, RegisterForm };

    private Rect m_boxRect;
    private Rect m_labelRect;
    private Rect m_buttonRect;

    private Rect m_versionRect;
    private string m_versionText = "Orbital Gear Beta Version beta20140807-RC5\nHaving trouble? Check out our forum over at http://lorsaza.example/forum/";

    private UserResponse m_userResponse;
    /// <summary>
    /// Becomes true on the first call after the connection is up, so the connecting wait state is
    /// cleared only on that first transition.
    /// </summary>
    private bool m_hasConnected = false;

    private SetNameForm m_setNameForm;

    /// <summary>
    /// Non-empty text shows a modal box. It gets a Cancel button while WaitingForServer is set, and
    /// an OK button otherwise.
    /// </summary>
    public string WaitMessage { get; set; }
    public bool WaitingForServer { get; set; }

	/// <summary>
	/// Set and cleared through showPasswordReset and hidePasswordReset; while true, the reset form
	/// is drawn under the login forms.
	/// </summary>
	public bool PasswordReset { get; private set; }

    public bool DisableGui { get; set; }

    void Awake()
    {
        // Menu buttons start at (40, 200). The sub-screen box begins 20 px to the right of them: x
        // = 40 + 200 + 20 = 260, so at 1280x720 the box is 1000 wide and 500 tall.
        m_firstButtonRect = new Rect(40, 200, 200, BUTTON_HEIGHT);

        float bottomBoxStartX = (m_firstButtonRect.x + m_firstButtonRect.width + TEXT_FIELD_HEIGHT);
        Rect bottomBoxRect = new Rect(
            bottomBoxStartX,
            m_firstButtonRect.y,
            Options.CurrentResolution.width - bottomBoxStartX - TEXT_FIELD_HEIGHT,
            Options.CurrentResolution.height - m_firstButtonRect.y - TEXT_FIELD_HEIGHT);

        m_serverBrowser = gameObject.AddComponent<ServerBrowser>();
        m_serverBrowser.setRect(new Rect(bottomBoxRect.x, bottomBoxRect.y, bottomBoxRect.width, bottomBoxRect.height));
        m_serverBrowser.setMainMenu(this);

        m_createJoinServer = gameObject.AddComponent<CreateServer>();
        m_createJoinServer.setBounds(new Rect(bottomBoxRect.x, bottomBoxRect.y, bottomBoxRect.width, bottomBoxRect.height));

        m_optionsScreen = gameObject.AddComponent<OptionsScreen>();
        m_optionsScreen.setBounds(new Rect(bottomBoxRect.x, bottomBoxRect.y, bottomBoxRect.width, bottomBoxRect.height));

        m_targetPracticeMenu = gameObject.AddComponent<TargetPracticeMenu>();
        m_targetPracticeMenu.setBounds(new Rect(bottomBoxRect.x, bottomBoxRect.y, bottomBoxRect.width, bottomBoxRect.height));

        // GetOrAddComponent reuses a form already on this object instead of adding a second one.
        m_setNameForm = this.GetOrAddComponent<SetNameForm>();
        m_setNameForm.setMainMenu(this);
        (m_loginForm = this.GetOrAddComponent<LoginForm>()).setMainMenu(this);
        (m_registerForm = this.GetOrAddComponent<RegisterForm>()).setMainMenu(this);
        (m_passResetForm = this.GetOrAddComponent<PasswordResetForm>()).setMainMenu(this);

        // The modal box is a quarter of the screen wide and height / 3.5 tall, with its bottom
        // edge on the vertical center. At 1280x720: x = 640 - 160 = 480, y = 360 - 205.7 = 154.3,
        // size 320 x 205.7.
        m_boxRect = new Rect(Options.CurrentResolution.width / 2f - Options.CurrentResolution.width / 4f / 2f,
            Options.CurrentResolution.height / 2f - Options.CurrentResolution.height / 3.5f,
            Options.CurrentResolution.width / 4f, Options.CurrentResolution.height / 3.5f);
        m_labelRect = new Rect(m_boxRect.x + 5, m_boxRect.y + 5, m_boxRect.width * 0.95f, m_boxRect.height * 0.45f);
        // A 200 px button centered horizontally, 90 px above the bottom of the box.
        m_buttonRect = new Rect(m_boxRect.x + m_boxRect.width / 2 - 100, m_boxRect.y + m_boxRect.height - 90, 200, 30);

        m_versionRect = new Rect(20, 20, 300, 60);

        NightNodeServerConnection.connect();
    }

    public void OnGUI()
    {
        // Reads the raw mouse event rather than a GUI control, so the click works even while
        // GUI.enabled is false.
        if (Event.current.type == EventType.MouseDown && m_versionRect.Contains(Event.current.mousePosition))
        {
            Application.OpenURL("http://lorsaza.example/forum/");
        }

        // Drawn before the disabling below, so Quit stays usable during any wait.
        if (GUI.Button(new Rect(40, Options.CurrentResolution.height - 70, 200, 30), "Quit"))
        {
            Application.Quit();
        }

        // Reset on every call so buttonPressed stacks the menu buttons from the top each time;
        // OnGUI runs once per GUI event.
        m_currentButtonRect = m_firstButtonRect;

        // Disable GUI if Wait message or GUI has been set to disabled from the outside
        if (!string.IsNullOrEmpty(WaitMessage) || WaitingForServer || m_userResponse != null || DisableGui)
            GUI.enabled = false;

        // Logged in shows the menu and the current sub-screen. Otherwise, being connected shows
        // the login forms, and with no connection the name form is shown.
        if (LocalPlayerProfile.getInstance().IsLoggedIn)
        {
            LocalPlayerProfile.getInstance().showGui();
            showMainMenu();

            switch (m_currentState)
            {
                case MenuState.CreateGame:
                    m_createJoinServer.showGui();
                    break;
                case MenuState.JoinGame:
                    m_serverBrowser.showGui();
                    break;
                case MenuState.Options:
                    m_optionsScreen.showGui();
                    break;
                case MenuState.TargetPractice:
                    m_targetPracticeMenu.showGui();
                    break;
            }
        }
        else if (NightNodeServerConnection.getIsConnected())
        {
            m_loginForm.showGui();
            m_registerForm.showGui();
            if (PasswordReset)
                m_passResetForm.showGui();
        }
        else
        {
            m_setNameForm.showGui();
        }

        if (!NightNodeServerConnection.getIsConnected())
        {
            if (NightNodeServerConnection.getIsConnectingToServer())
            {
                // Enabled just for the box and Cancel, then disabled again unless cancelled, so
                // controls drawn afterwards stay inactive.
                GUI.enabled = true;
                GUI.Box(m_boxRect, string.Empty);
                GUI.Label(m_labelRect, WaitMessage);
                // Escape cancels as well; the comparison matches the current event against a key
                // event built from the key name.
                if (GUI.Button(m_buttonRect, "Cancel") || Event.current.Equals(Event.KeyboardEvent("escape")))
                {
                    WaitingForServer = false;
                    WaitMessage = null;
                    NightNodeServerConnection.cancelConnect();
                }
                else
                    GUI.enabled = false;
            }
        }
        else if (!m_hasConnected)
        {
            // First call after connecting: clear the connecting wait state once and re-enable the
            // controls.
            WaitingForServer = false;
            WaitMessage = null;
            m_hasConnected = true;

            GUI.enabled = true;
        }
        else if (WaitingForServer)
        {
            // Wait after connecting; Cancel only clears the local wait flags and leaves the
            // connection open.
            GUI.enabled = true;
            GUI.Box(m_boxRect, string.Empty);
            GUI.Label(m_labelRect, WaitMessage);
            if (GUI.Button(m_buttonRect, "Cancel") || Event.current.Equals(Event.KeyboardEvent("escape")))
            {
                WaitingForServer = false;
                WaitMessage = string.Empty;
            }
            else
                GUI.enabled = false;
        }
        else if (!string.IsNullOrEmpty(WaitMessage))
        {
            // A plain message with no wait flag; OK clears it.
            GUI.enabled = true;
            GUI.Box(m_boxRect, string.Empty);
            GUI.Label(m_labelRect, WaitMessage);
            if (GUI.Button(m_buttonRect, "OK"))
            {
                WaitMessage = string.Empty;
            }
            else
                GUI.enabled = false;
        }

        GUI.Label(m_versionRect, m_versionText);
    }

    public bool buttonPressed(string a_buttonText)
    {
        // Each call draws at the current slot and then moves down ROW_HEIGHT + MARGIN = 35 px, so
        // the call order sets the button order.
        bool buttonPressed = GUI.Button(m_currentButtonRect, a_buttonText);
        m_currentButtonRect.y += (ROW_HEIGHT + MARGIN);

        return buttonPressed;
    }

    /// <summary>
    /// Recomputes only the sub-screen bounds, using the same formula as Awake with the given
    /// resolution.
    /// </summary>
    public void recalculateBounds(Resolution a_resolution)
    {
        float bottomBoxStartX = (m_firstButtonRect.x + m_firstButtonRect.width + TEXT_FIELD_HEIGHT);
        Rect bottomBoxRect = new Rect(
            bottomBoxStartX,
            m_firstButtonRect.y,
            a_resolution.width - bottomBoxStartX - TEXT_FIELD_HEIGHT,
            a_resolution.height - m_firstButtonRect.y - TEXT_FIELD_HEIGHT);

        m_serverBrowser.setRect(new Rect(bottomBoxRect.x, bottomBoxRect.y, bottomBoxRect.width, bottomBoxRect.height));

        m_createJoinServer.setBounds(new Rect(bottomBoxRect.x, bottomBoxRect.y, bottomBoxRect.width, bottomBoxRect.height));

        m_optionsScreen.setBounds(new Rect(bottomBoxRect.x, bottomBoxRect.y, bottomBoxRect.width, bottomBoxRect.height));

        m_targetPracticeMenu.setBounds(new Rect(bottomBoxRect.x, bottomBoxRect.y, bottomBoxRect.width, bottomBoxRect.height));
    }

    public UserResponse getUserResponse()
    {
        return m_userResponse;
    }

    /// <summary>
    /// Any non-null response disables the menu's controls in OnGUI until it is set back to null.
    /// </summary>
    public void setUserResponse(UserResponse a_response)
    {
        m_userResponse = a_response;
    }

	public void showPasswordReset(){
		PasswordReset = true;
	}

	public void hidePasswordReset(){
		PasswordReset = false;
	}

    /// <summary>
    /// The chosen state persists across calls. It starts at CreateGame, the enum's first value, so
    /// the create-game panel shows by default.
    /// </summary>
    private void showMainMenu()
    {
        if (buttonPressed("Create Game"))
        {
            m_currentState = MenuState.CreateGame;
        }

        if (buttonPressed("Join Game"))
        {
            m_currentState = MenuState.JoinGame;
        }

        if (buttonPressed("Target Practice"))
        {
            m_currentState = MenuState.TargetPractice;
        }

        if (buttonPressed("Settings"))
        {
            m_currentState = MenuState.Options;
        }
    }
}

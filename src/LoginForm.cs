/*
 * Runs the login panel of the main menu and the dialogs that follow it: it lays out name and
 * password fields, sends login, verification-code and password-reset requests over the node server
 * connection, and handles the replies. Update takes the matching replies out of the shared
 * response list each frame. The reply handlers act only while the main menu is waiting for the
 * server, clear that wait, and store failed replies with m_mainMenu.setUserResponse. showGui then
 * reads that stored reply and draws a dialog for it until the user closes it, which sets the
 * response back to null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Steamworks;

public class LoginForm : MenuForm
{
    string m_playerName;
    string m_playerPass;

    LabeledTextField m_nameLTField;
    LabeledTextField m_passLTField;

    string m_verificationCode = string.Empty;
    string m_resetEmail = string.Empty;

    string m_passResetError = string.Empty;

    /// <summary>
    /// The fields are created before base.Awake runs, and the bounds are worked out from the
    /// current resolution.
    /// </summary>
    protected override void Awake()
    {
        m_nameLTField = new GameObject().AddComponent<LabeledTextField>();
        m_nameLTField.LabelText = "User Name";
        m_nameLTField.Outlined = true;

        m_passLTField = new GameObject().AddComponent<LabeledTextField>();
        m_passLTField.LabelText = "Password";
        m_passLTField.Outlined = true;
        m_passLTField.HiddenText = true;

        recalculateBounds(new Vector2(Options.CurrentResolution.width, Options.CurrentResolution.height));
        base.Awake();
    }

    /// <summary>
    /// Draws one GUI pass; the fields and buttons here are laid out relative to m_bounds.
    /// </summary>
    public override void showGui()
    {
        GUI.Box(m_bounds, "Login");

        // The name field starts 5 units in and 35 down from the box corner, leaving room for the
        // box title; the password field sits 30 units below it.
        Rect fieldRect = m_bounds;
        fieldRect.x += 5;
        fieldRect.y += 35;
        fieldRect.width = m_bounds.width - 10;
        fieldRect.height = 20;

        m_nameLTField.setDimensions(fieldRect);
        fieldRect.y += 30;
        m_passLTField.setDimensions(fieldRect);
        fieldRect.y += 30;

        fieldRect.x = m_bounds.x + m_bounds.width * 0.15f;
        fieldRect.y = m_bounds.y + m_bounds.height - 5 - 30;
        fieldRect.width = m_bounds.width * 0.7f;
        fieldRect.height = 30;
        // This sets a reply of type PassResetRequest, whose message serves as the prompt; the
        // PassResetRequest case below then shows the e-mail dialog.
        if (GUI.Button(m_specialRect, "Forgot Password?"))
        {
            m_mainMenu.setUserResponse(new UserResponse(true, "Your accounts E-Mail Address", 0, UserPackets.PassResetRequest));
        }

        if (!m_mainMenu.PasswordReset)
        {
            // Return or the button submits the login only while no password reset is being shown.
            if ((Event.current.Equals(Event.KeyboardEvent("return"))) || GUI.Button(m_submitRect, "Log In"))
                submitLoginForm();
        }

        // The name and password are copied here, after the submit check, so submitLoginForm sends
        // the values copied on the previous GUI pass.
        m_playerName = m_nameLTField.getText();
        m_playerPass = m_passLTField.getText();

        if (m_mainMenu.getUserResponse() != null)
        {

            // Each dialog sets GUI.enabled to true so its own controls work. If it leaves
            // GUI.enabled false at the end, controls drawn after it in the same pass are disabled
            // while the dialog stays open.
            switch (m_mainMenu.getUserResponse().getResponseType())
            {
                case UserPackets.LoginResponse:
                    // Result 4 asks for a verification code of up to 6 characters; Submit needs a
                    // non-empty code.
                    if (m_mainMenu.getUserResponse().getResult() == 4)
                    {
                        GUI.enabled = true;

                        showMessage(m_mainMenu.getUserResponse().getMessage());
                        m_verificationCode = GUI.TextField(m_textFieldRect, m_verificationCode, 6);

                        if ((GUI.Button(m_okButtonRect, "Submit") || Event.current.Equals(Event.KeyboardEvent("return"))) && !string.IsNullOrEmpty(m_verificationCode))
                            sendVerificationCode();
                        else if (cancelInput())
                            m_mainMenu.setUserResponse(null);
                        else
                            GUI.enabled = false;

                    }
                    else if (m_mainMenu.getUserResponse().getResult() == 7)
                    {
                        GUI.enabled = true;

                        // Result 7 shows the message and opens the main menu's password reset
                        // view, and the login button is hidden while that view is active.
                        showMessage(m_mainMenu.getUserResponse().getMessage());
                        m_mainMenu.showPasswordReset();
                    }
                    else if (m_mainMenu.getUserResponse().getResult() == 8)
                    {
                        // Result 8 gives a choice of opening the download page or just closing the
                        // dialog.
                        GUI.enabled = true;

                        showMessage(m_mainMenu.getUserResponse().getMessage());
                        if (GUI.Button(m_cancelButtonRect, "Go to download page"))
                        {
                            Application.OpenURL("http://game.example/download/");
                            m_mainMenu.setUserResponse(null);
                        }
                        else if (GUI.Button(m_okButtonRect, "OK"))
                            m_mainMenu.setUserResponse(null);
                        else
                            GUI.enabled = false;
                    }
                    else
                    {
                        GUI.enabled = true;

                        // Any other result, including the local errors from submitLoginForm, which
                        // carry result 0, only needs an OK.
                        showMessage(m_mainMenu.getUserResponse().getMessage());
                        if (GUI.Button(m_okButtonRect, "OK"))
                            m_mainMenu.setUserResponse(null);
                        else
                            GUI.enabled = false;
                    }
                    break;
                case UserPackets.VerificationResponse:
                case UserPackets.PassResetResponse:
                    GUI.enabled = true;

                    showMessage(m_mainMenu.getUserResponse().getMessage());
                    if (GUI.Button(m_okButtonRect, "OK"))
                        m_mainMenu.setUserResponse(null);
                    else
                        GUI.enabled = false;
                    break;
                case UserPackets.PassResetRequest:
                    GUI.enabled = true;

                    showMessage(m_mainMenu.getUserResponse().getMessage());
                    // Submit keeps this dialog open when the e-mail is rejected, so the error
                    // shows on the next pass through showInputField.
                    if (GUI.Button(m_okButtonRect, "Submit") || Event.current.Equals(Event.KeyboardEvent("return")))
                    {
                        sendPasswordResetRequest();
                        GUI.enabled = true;
                    }
                    else if (cancelInput())
                    {
                        // Cancel clears the e-mail and its error so the next reset starts empty.
                        m_passResetError = string.Empty;
                        m_resetEmail = string.Empty;
                        m_mainMenu.setUserResponse(null);
                        GUI.enabled = true;
                    }
                    else
                    {
                        m_resetEmail = showInputField(m_passResetError, m_resetEmail);
                        GUI.enabled = false;
                    }
                    break;
            }

        }
    }

    /// <summary>
    /// Replies are handled in place in the shared list. The index only advances when a reply is
    /// kept, because RemoveAt shifts the next reply into slot i. Reply types not handled here stay
    /// in the list.
    /// </summary>
    private void Update()
    {
        if (NightNodeServerConnection.getIsConnected())
        {
            List<UserResponse> userReponses = NightNodeServerConnection.getInstream().getUserInstream().getUserResponseList();
            for (int i = 0; i < userReponses.Count; )
            {
                if (userReponses[i].getResponseType() == UserPackets.LoginResponse)
                {
                    loginResponse(userReponses[i]);
                    userReponses.RemoveAt(i);
                    continue;
                }
                else if (userReponses[i].getResponseType() == UserPackets.VerificationResponse)
                {
                    verificationResponse(userReponses[i]);
                    userReponses.RemoveAt(i);
                    continue;
                }
                else if (userReponses[i].getResponseType() == UserPackets.ActivateKeyResponse)
                {
                    activateResponse(userReponses[i]);
                    userReponses.RemoveAt(i);
                    continue;
                }
                else if (userReponses[i].getResponseType() == UserPackets.PassResetResponse)
                {
                    passResetResponse(userReponses[i]);
                    userReponses.RemoveAt(i);
                    continue;
                }
                i++;
            }
        }
    }

    /// <summary>
    /// When the main menu is not waiting for the server, the reply is still removed by Update but
    /// changes nothing.
    /// </summary>
    private void loginResponse(UserResponse a_userResponse)
    {
        if (m_mainMenu.WaitingForServer)
        {
            m_mainMenu.WaitMessage = string.Empty;
            m_mainMenu.WaitingForServer = false;
            // The order matters: a successful reply with result 7 logs the player in and then
            // straight out again.
            if (a_userResponse.getSucceeded())
                LocalPlayerProfile.getInstance().loginPlayer(m_playerName);
            if (a_userResponse.getResult() == 7)
                LocalPlayerProfile.getInstance().logoutPlayer(); // keeps the name for the new password
            // Failures and result 7 are stored so showGui can show them; a plain success shows
            // nothing here.
            if (!a_userResponse.getSucceeded() || a_userResponse.getResult() == 7)
                m_mainMenu.setUserResponse(a_userResponse);
        }
    }

    private void verificationResponse(UserResponse a_userResponse)
    {
        if (m_mainMenu.WaitingForServer)
        {
            m_mainMenu.WaitMessage = string.Empty;
            m_mainMenu.WaitingForServer = false;
            if (a_userResponse.getSucceeded())
            {
                // After a successful verification the stored name and password are sent again, and
                // the menu goes back to waiting for the new login reply.
                NightNodeServerConnection.login(m_playerName, m_playerPass);
                m_mainMenu.WaitMessage = "Verification successful, logging in user...";
                m_mainMenu.WaitingForServer = true;
            }
            else
                m_mainMenu.setUserResponse(a_userResponse);
        }
    }

    private void activateResponse(UserResponse a_userResponse)
    {
        if (m_mainMenu.WaitingForServer)
        {
            m_mainMenu.WaitMessage = string.Empty;
            m_mainMenu.WaitingForServer = false;
            if (a_userResponse.getSucceeded())
            {
                m_mainMenu.WaitingForServer = false;
                // A successful activation marks the profile as waiting for access instead of
                // storing a reply.
                LocalPlayerProfile.getInstance().setWaitingForAccess(true);
            }
            else
                m_mainMenu.setUserResponse(a_userResponse);
        }
    }

    private void passResetResponse(UserResponse a_userResponse)
    {
        if (m_mainMenu.WaitingForServer)
        {
            m_mainMenu.WaitMessage = string.Empty;
            m_mainMenu.WaitingForServer = false;
            if (a_userResponse.getSucceeded())
            {
                m_mainMenu.WaitingForServer = false;
                // On success the confirmation goes into the wait message; WaitingForServer is
                // already false at this point.
                m_mainMenu.WaitMessage = "Password successfully reset! Check your E-Mail to continue with the password recovery.";
            }
            else
                m_mainMenu.setUserResponse(a_userResponse);
        }
    }

    /// <summary>
    /// Checks run in order: connection, then name, then password. The first one that fails stops
    /// the method. A missing name or password becomes a failed LoginResponse with result 0, so
    /// showGui shows it with an OK button.
    /// </summary>
    private void submitLoginForm()
    {
        if (!NightNodeServerConnection.getIsConnected())
        {
            m_mainMenu.WaitMessage = "Not connected...";
            return;
        }

        if (string.IsNullOrEmpty(m_playerName))
        {
            m_mainMenu.setUserResponse(new UserResponse(false, "No username specified!", 0, UserPackets.LoginResponse));
            return;
        }

        if (string.IsNullOrEmpty(m_playerPass))
        {
            m_mainMenu.setUserResponse(new UserResponse(false, "No password specified!", 0, UserPackets.LoginResponse));
            return;
        }

        NightNodeServerConnection.login(m_playerName, m_playerPass);
        m_mainMenu.WaitingForServer = true;
        m_mainMenu.WaitMessage = "Logging in...";
    }

    /// <summary>
    /// The e-mail must be non-empty and match the case-insensitive pattern before anything is sent.
    /// A valid request clears the stored reply, which closes the dialog, and makes the menu wait
    /// for a PassResetResponse.
    /// </summary>
    private void sendPasswordResetRequest()
    {
        if (!NightNodeServerConnection.getIsConnected())
        {
            m_mainMenu.WaitMessage = "Not connected...";
            return;
        }

        Regex emailRegex = new Regex(@"^[_a-z0-9+-]+(\.[_a-z0-9+-]+)*@[a-z0-9-]+(\.[a-z0-9-]+)*(\.[a-z]{2,})$", RegexOptions.IgnoreCase);
        if (string.IsNullOrEmpty(m_resetEmail))
            m_passResetError = "No E-Mail specified";
        else if (!emailRegex.IsMatch(m_resetEmail))
            m_passResetError = "Invalid E-Mail";
        else
        {
            NightNodeServerConnection.getOutstream().getUserOutstream().passwordResetRequest(m_resetEmail);
            m_mainMenu.WaitingForServer = true;
            m_mainMenu.setUserResponse(null);
            m_mainMenu.WaitMessage = "Resetting password...";
            m_passResetError = string.Empty;
        }

    }

    /// <summary>
    /// Clears the stored reply to close the code dialog and empties the code so the next prompt
    /// starts blank.
    /// </summary>
    private void sendVerificationCode()
    {
        if (!NightNodeServerConnection.getIsConnected())
        {
            m_mainMenu.WaitMessage = "Not connected...";
            return;
        }
        NightNodeServerConnection.getOutstream().getUserOutstream().sendVerificationCode(m_verificationCode);
        m_mainMenu.WaitingForServer = true;
        m_mainMenu.setUserResponse(null);
        m_mainMenu.WaitMessage = "Verifying account...";
        m_verificationCode = string.Empty;
    }

    /// <summary>
    /// Draws the Cancel button and returns true only on the GUI pass in which it is clicked.
    /// </summary>
    private bool cancelInput()
    {
        return GUI.Button(m_cancelButtonRect, "Cancel");
    }


    /// <summary>
    /// The panel takes 30% of the width and height and starts 15% across and 60% down; for
    /// 1920x1080 it is 576x324 at (288, 648).
    /// </summary>
    private void recalculateBounds(Vector2 a_screenDimensions)
    {
        m_bounds = new Rect(
                a_screenDimensions.x * 0.15f,
                a_screenDimensions.y * 0.6f,
                a_screenDimensions.x * 0.3f,
                a_screenDimensions.y * 0.3f);
    }

    private void OnResolutionChanged(Resolution a_resolution)
    {
        recalculateBounds(new Vector2(a_resolution.width, a_resolution.height));
    }
}

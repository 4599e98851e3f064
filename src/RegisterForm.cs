using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Registration form. It checks input locally, sends a register request, and shows either the local
/// error or the server's reply in a popup.
/// </summary>
public class RegisterForm : MenuForm 
{
    private LabeledTextField m_usernameLTField;
    private LabeledTextField m_passwordLTField;
    private LabeledTextField m_passwordConfirmLTField;
    private LabeledTextField m_emailLTField;

    private String m_username;
    private String m_password;
    private String m_passwordConfirm;
    private String m_email;

    /// <summary>
    /// Each field lives on its own new GameObject. Bounds come from the stored resolution before
    /// the base setup runs.
    /// </summary>
    protected override void Awake()
    {
        m_usernameLTField = new GameObject().AddComponent<LabeledTextField>();
        m_usernameLTField.LabelText = "Username";
        m_usernameLTField.Outlined = true;
        m_usernameLTField.MaxLength = 30;

        m_passwordLTField = new GameObject().AddComponent<LabeledTextField>();
        m_passwordLTField.LabelText = "Password";
        m_passwordLTField.Outlined = true;
        m_passwordLTField.HiddenText = true;
        m_passwordLTField.MaxLength = 100;

        m_passwordConfirmLTField = new GameObject().AddComponent<LabeledTextField>();
        m_passwordConfirmLTField.LabelText = "Confirm Password";
        m_passwordConfirmLTField.HiddenText = true;
        m_passwordConfirmLTField.Outlined = true;
        m_passwordConfirmLTField.MaxLength = 100;

        m_emailLTField = new GameObject().AddComponent<LabeledTextField>();
        m_emailLTField.LabelText = "E-Mail";
        m_emailLTField.Outlined = true;
        m_emailLTField.MaxLength = 120;

        recalculateBounds(new Vector2(Options.CurrentResolution.width, Options.CurrentResolution.height));
        base.Awake();
    }

    /// <summary>
    /// Checks the server instream for responses.
    /// </summary>
    private void Update()
    {
        //Only check for responses if we're actually connected.
        if (NightNodeServerConnection.getIsConnected())
        {
            // Only RegisterResponse entries are taken from the shared list; other types stay for
            // other readers. The index advances only when nothing was removed, so the element that
            // shifts into slot i is still checked.
            List<UserResponse> list = NightNodeServerConnection.getInstream().getUserInstream().getUserResponseList();

            int i = 0;
            while (i < list.Count)
            {
                if (list[i].getResponseType() == UserPackets.RegisterResponse)
                {
                    registerResponse(list[i]);
                    list.RemoveAt(i);
                }
                else
                {
                    ++i;
                }
            }
        }
    }

    /// <summary>
    /// Renders the GUI.
    /// </summary>
    public override void showGui()
    {
        //Tell player if a user is already logged in.
        if (LocalPlayerProfile.getInstance().IsLoggedIn)
        {
            GUI.Label(new Rect(m_bounds.x + 5, m_bounds.y + 5, m_bounds.width, m_bounds.height), "You cannot create a new profile if you're logged in!");
        }

        //Background for the register form.
        GUI.Box(m_bounds, "Register new profile");

        //Set the rect for all controls.
        Rect rect = m_bounds;
        rect.x += 5;
        rect.y += 35;
        rect.width = m_bounds.width - 10;
        rect.height = 20;

        //Username text field.
        m_usernameLTField.setDimensions(rect);
        m_username = m_usernameLTField.getText();
        rect.y += 30;

        //E-mail text field.
        m_emailLTField.setDimensions(rect);
        m_email = m_emailLTField.getText();
        rect.y += 30;

        //Password text field.
        m_passwordLTField.setDimensions(rect);
        m_password = m_passwordLTField.getText();
        rect.y += 30;

        //Confirm password text field.
        m_passwordConfirmLTField.setDimensions(rect);
        m_passwordConfirm = m_passwordConfirmLTField.getText();

        //Submits request if all fields are filled in correctly.
        if (GUI.Button(m_submitRect, "Register Account"))
        {
            submitRegisterForm();
        }

        //If we're connected and there is a response show it.
        if (NightNodeServerConnection.getIsConnected() && m_mainMenu.getUserResponse() != null)
        {
            //See if the response matches the type that we're looking for.
            if (m_mainMenu.getUserResponse().getResponseType() == UserPackets.RegisterResponse || 
                m_mainMenu.getUserResponse().getResponseType() == UserPackets.RegisterRequest)
            {
                //Make sure we're enabled so we remove response on user click.
                GUI.enabled = true;

                //Box for the window.
                GUI.Box(m_boxRect, string.Empty);

                //Tell if the attempt was successfull or not.
                GUI.Label(m_labelRect, m_mainMenu.getUserResponse().getMessage());

                //Remove message.
                if (GUI.Button(m_okButtonRect, "OK"))
                {
                    m_mainMenu.setUserResponse(null);
                }

                //Disable GUI until we see a new response.
                GUI.enabled = false;
            }
        }
    }

    /// <summary>
    /// Handles register response.
    /// </summary>
    /// <param name="a_userResponse"></param>
    private void registerResponse(UserResponse a_userResponse)
    {
        // A reply is shown only while a request is pending. Update has already taken it off the
        // list, so a reply that arrives after the wait ended is dropped.
        m_mainMenu.WaitMessage = string.Empty;

        if (m_mainMenu.WaitingForServer)
        {
            m_mainMenu.WaitingForServer = false;

            m_mainMenu.setUserResponse(a_userResponse);
        }
    }

    /// <summary>
    /// Checks field values and then submits a request to the server if everything's correct.
    /// </summary>
    private void submitRegisterForm()
    {
        // The checks run in order, and only the first failure is reported.
        if (string.IsNullOrEmpty(m_username))
        {
            m_mainMenu.setUserResponse(new UserResponse(false, "No username specified!", 0, UserPackets.RegisterRequest));
            return;
        }

        if (string.IsNullOrEmpty(m_email))
        {
            m_mainMenu.setUserResponse(new UserResponse(false, "No email specified!", 0, UserPackets.RegisterRequest));
            return;
        }

        if (string.IsNullOrEmpty(m_password))
        {
            m_mainMenu.setUserResponse(new UserResponse(false, "No password specified!", 0, UserPackets.RegisterRequest));
            return;
        }

        if (string.IsNullOrEmpty(m_passwordConfirm))
        {
            m_mainMenu.setUserResponse(new UserResponse(false, "No password confirmation specified!", 0, UserPackets.RegisterRequest));
            return;
        }

        //Make the part before the @ lower case.
        string[] emailParts = m_email.Split(new char[] {'@'}, 2);

        try
        {
            emailParts[0] = emailParts[0].ToLower();
            m_email = emailParts[0] + '@' + emailParts[1];
        }
        catch (IndexOutOfRangeException)
        {
            m_mainMenu.setUserResponse(new UserResponse(false, "Invalid email!", 0, UserPackets.RegisterRequest));
        }

        // The local part is dot-separated runs of letters, digits, _, + and -. The domain must end
        // in a label of two or more letters, so a domain with no dot fails.
        Regex r = new Regex(@"^[_a-zA-Z0-9+-]+(\.[_a-zA-Z0-9+-]+)*@[a-zA-Z0-9-]+(\.[a-zA-Z0-9-]+)*(\.[a-zA-Z]{2,})$");

        if (!r.IsMatch(m_email))
        {
            m_mainMenu.setUserResponse(new UserResponse(false, "Invalid email!", 0, UserPackets.RegisterRequest));
            return;
        }

        if (m_password != m_passwordConfirm)
        {
            m_mainMenu.setUserResponse(new UserResponse(false, "Passwords does not match!", 0, UserPackets.RegisterRequest));
            return;
        }

        //Sending request.
        NightNodeServerConnection.register(m_username, m_password, m_email);

        //Clearing variables.
        m_username = string.Empty;
        m_password = string.Empty;
        m_passwordConfirm = string.Empty;
        m_email = string.Empty;

        //Clearing text fields.
        m_passwordLTField.FieldText = string.Empty;
        m_passwordConfirmLTField.FieldText = string.Empty;

        // registerResponse shows a reply only while this flag is set.
        m_mainMenu.WaitingForServer = true;
        m_mainMenu.WaitMessage = "Registering account...";
    }

    private void OnResolutionChanged(Resolution a_resolution)
    {
        recalculateBounds(new Vector2(a_resolution.width, a_resolution.height));
    }

    private void recalculateBounds(Vector2 a_screenDimensions)
    {
        // Bounds are a fraction of the screen size. At 1920x1080 that gives x 1056, y 648, width
        // 576, height 324.
        m_bounds = new Rect(a_screenDimensions.x * .55f, a_screenDimensions.y * .6f,
            a_screenDimensions.x * .3f, a_screenDimensions.y * .3f);
    }
}

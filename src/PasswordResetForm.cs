/*
 * A password-change panel: two masked text fields collect a new password and its confirmation, and
 * showGui lays them out and reads their text on every GUI pass. Submit or Return checks the input
 * and sends the update to the server, then marks the main menu as waiting. Update pulls
 * password-update responses off the user response list, and updatePassResponse either closes the
 * panel and logs the player in or stores the failure on the main menu for showGui to display.
 * Cancel or Escape sends a logout request, hides the panel and clears both fields.
 */
using UnityEngine;
using System.Collections.Generic;

public class PasswordResetForm : MenuForm{

    LabeledTextField m_passwordLTField;
    LabeledTextField m_passwordConfirmLTField;

    string m_password;
    string m_passwordConfirm;

    protected override void Awake(){
        //LabeledTextField has to be added to its own GameObject
        m_passwordLTField = (new GameObject()).AddComponent<LabeledTextField>();
        m_passwordLTField.LabelText = "Password";
        m_passwordLTField.Outlined = true;
        m_passwordLTField.HiddenText = true;
        m_passwordLTField.MaxLength = 100;

        m_passwordConfirmLTField = (new GameObject()).AddComponent<LabeledTextField>();
        m_passwordConfirmLTField.LabelText = "Confirm Password";        
        m_passwordConfirmLTField.HiddenText = true;
        m_passwordConfirmLTField.Outlined = true;
        m_passwordConfirmLTField.MaxLength = 100;

        // Sets m_bounds from the current resolution so the panel rectangle exists before the first
        // showGui pass.
        recalculateBounds(new Vector2(Options.CurrentResolution.width, Options.CurrentResolution.height));

        base.Awake();
    }

    private void Update(){
        if(NightNodeServerConnection.getIsConnected()){
            List<UserResponse> userResponseList = NightNodeServerConnection.getInstream().getUserInstream().getUserResponseList();

            // i only advances when nothing was removed, because RemoveAt shifts the next response
            // into index i and advancing would skip it; responses of other types stay in the list.
            for(int i = 0; i < userResponseList.Count; ){
                if(userResponseList[i].getResponseType() == UserPackets.UpdatePassResponse){
                    updatePassResponse(userResponseList[i]);
                    userResponseList.RemoveAt(i);
                }
                else
                    i++;
            }
        }
    }

    public override void showGui(){
        GUI.Box(m_bounds, string.Empty);

        //Label
        GUI.Label(new Rect(m_bounds.x + 5, m_bounds.y + 5, m_bounds.width, m_bounds.height), "Write your new password:");
        

        // Both fields start 5 in from the left and 35 below the panel top, with width inset by 10
        // and height 20, and sit 30 apart; a panel at y=648 puts them at y=683 and y=713.
        Rect ltBounds = m_bounds;
        ltBounds.x = ltBounds.x + 5;
        ltBounds.y = ltBounds.y + 35;
        ltBounds.width = m_bounds.width - 10;
        ltBounds.height = 20;

        m_passwordLTField.setDimensions(ltBounds);

        ltBounds.y = ltBounds.y + 30;

        m_passwordConfirmLTField.setDimensions(ltBounds);

        ltBounds.y = ltBounds.y + 30;

        // Read on every pass so submitNewPassword works with the latest field contents.
        m_password= m_passwordLTField.getText();
        m_passwordConfirm = m_passwordConfirmLTField.getText();

        //all buttons
        if(GUI.Button(m_submitRect, "Submit") || Event.current.Equals(Event.KeyboardEvent("return"))){
            submitNewPassword();
        }
        else if(GUI.Button(m_specialRect, "Cancel") || Event.current.Equals(Event.KeyboardEvent("escape"))){
            NightNodeServerConnection.getOutstream().getUserOutstream().logoutRequest();
            m_mainMenu.hidePasswordReset();

            m_password = string.Empty;
            m_passwordConfirm = string.Empty;

            m_passwordLTField.FieldText = string.Empty;
            m_passwordConfirmLTField.FieldText = string.Empty;
        }
        else{
            // When neither action fires, later controls are drawn disabled; the response block
            // below re-enables GUI only around its message and OK button.
            GUI.enabled = false;
        }

        // The stored response is set either by a failed local check in submitNewPassword or by a
        // failed server reply, and pressing OK clears it.
        if(m_mainMenu.getUserResponse() != null && m_mainMenu.getUserResponse().getResponseType() == UserPackets.UpdatePassResponse){
            GUI.enabled = true;

            showMessage(m_mainMenu.getUserResponse().getMessage());

            if(GUI.Button(m_okButtonRect, "OK")){
                m_mainMenu.setUserResponse(null);
            }

            GUI.enabled = false;
        }
    }

    void submitNewPassword(){
        //check if all fields are filled
        if(string.IsNullOrEmpty(m_password)){
            m_mainMenu.setUserResponse(new UserResponse(false, "No password specified!", 0, UserPackets.UpdatePassResponse));
            return;
        }

        if(string.IsNullOrEmpty(m_passwordConfirm)){
            m_mainMenu.setUserResponse(new UserResponse(false, "No password confirmation specified!", 0, UserPackets.UpdatePassResponse));
            return;
        }

        //check if both passwords match
        if(m_password != m_passwordConfirm){
            m_mainMenu.setUserResponse(new UserResponse(false, "Passwords does not match!", 0, UserPackets.UpdatePassResponse));
            return;
        }
        
        //send the request to the server and set the waiting to true
        NightNodeServerConnection.updatePassword(LocalPlayerProfile.getInstance().PlayerName, m_password);

        m_password = string.Empty;
        m_passwordConfirm = string.Empty;

        m_passwordLTField.FieldText = string.Empty;
        m_passwordConfirmLTField.FieldText = string.Empty;

        m_mainMenu.WaitingForServer = true;
        m_mainMenu.WaitMessage = "Setting password...";
    }

    void updatePassResponse(UserResponse a_userResponse){
        // A reply that arrives while not waiting is dropped, since Update has already removed it
        // from the list.
        if(m_mainMenu.WaitingForServer){
            m_mainMenu.WaitMessage = string.Empty;
            m_mainMenu.WaitingForServer = false;
            if(a_userResponse.getSucceeded()){
                m_mainMenu.setUserResponse(null);
                m_mainMenu.hidePasswordReset();
                LocalPlayerProfile.getInstance().loginPlayer(LocalPlayerProfile.getInstance().PlayerName);
            }
            else
                m_mainMenu.setUserResponse(a_userResponse);
        }
    }

    void OnResolutionChanged(Resolution a_resolution){
        recalculateBounds(new Vector2(a_resolution.width, a_resolution.height));
    }

    void recalculateBounds(Vector2 a_bounds){
        // Horizontally centred panel spanning 35%–65% of the width, starting at 60% of the height
        // and 30% tall; at 1920×1080 this gives (672, 648, 576, 324).
        m_bounds = new Rect(a_bounds.x * 0.35f, a_bounds.y * 0.6f, a_bounds.x * 0.3f, a_bounds.y * 0.3f);
    }
}

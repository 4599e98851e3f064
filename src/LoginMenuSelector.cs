/*
 * On Awake, shows the child named "Steam" only when the local profile is not logged in and always
 * hides a child named "Beta". The assigned main menu is shown only when logged in.
 */
using UnityEngine;

public class LoginMenuSelector : MonoBehaviour
{
    public GameObject m_mainMenu;

    public void Awake()
    {
        bool IsLoggedIn = LocalPlayerProfile.getInstance().IsLoggedIn;

        foreach(Transform child in transform)
        {
            if(child.name == "Steam")
            {
                child.gameObject.SetActive(!IsLoggedIn);
            }
            else if(child.name == "Beta")
            {
                child.gameObject.SetActive(false);
            }
        }

        if(m_mainMenu != null)
        {
            m_mainMenu.SetActive(IsLoggedIn);
        }
    }
}

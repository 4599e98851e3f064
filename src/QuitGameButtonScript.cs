/*
 * Click handler that clears Gui3d.Disabled, hides GameMenu, then leaves the current Photon room.
 */
using UnityEngine;

public class QuitGameButtonScript : MonoBehaviour
{
    public void onClickDown()
    {
        Gui3d.Disabled = false;
        GameMenu.Show = false;
        PhotonNetwork.LeaveRoom();
    }
}

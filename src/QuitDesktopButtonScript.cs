/*
 * Button handler that ends the running application through Unity's Application.Quit when clicked.
 */
using UnityEngine;

public class QuitDesktopButtonScript : MonoBehaviour
{
    public void onClickDown()
    {
        Application.Quit();
    }
}

/*
 * Click handler that hides the game menu by clearing GameMenu.Show.
 */
using UnityEngine;

public class ResumeButtonScript : MonoBehaviour
{
    public void onClickDown()
    {
        GameMenu.Show = false;
    }
}

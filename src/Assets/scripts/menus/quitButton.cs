/*
 * Exposes quitGame, which ends the application through Application.Quit.
 */
using UnityEngine;

public class quitButton : MonoBehaviour {

    public void quitGame()
    {
        Application.Quit();
    }
}

/*
 * Turns the assigned background object on while any of four named menu panels is present and off
 * otherwise, rechecking by name every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Background : MonoBehaviour {

    public GameObject background;

    void Update ()
    {
        // GameObject.Find skips inactive objects, so a hidden panel counts as absent.
        if(GameObject.Find("Panel Principal") != null || GameObject.Find("Panel dificultad") != null || GameObject.Find("PanelQuit") || GameObject.Find("PanelSettings"))
        {
            if (background != null)
            {
                background.SetActive(true);
            }            
        }
        else
        {
            if (background != null)
            {
                background.SetActive(false);
            }
        }
    }
}

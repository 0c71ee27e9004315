/*
 * Mirrors the musicOn flag in PlayerPrefs (1 on, 0 off, default on) in a Toggle, reapplying it
 * every frame; onChange writes the state back, which MusicBackground picks up next frame, and
 * mutes or unmutes music through the Pit component.
 */
using UnityEngine;
using UnityEngine.UI;

public class checkMusic : MonoBehaviour {

    public GameObject pit;
    Toggle toggle;

    // Use this for initialization
    void Start () {
        toggle = GetComponent<Toggle>();

        if (PlayerPrefs.GetInt("musicOn", 1) == 1)
        {
            toggle.isOn = true;
        }
        else
        {
            toggle.isOn = false;
        }
    }
	
	// Update is called once per frame
	void Update () {
        if (PlayerPrefs.GetInt("musicOn", 1) == 1)
        {
            toggle.isOn = true;
        }
        else
        {
            toggle.isOn = false;
        }
    }

    /// <summary>
    /// Stores the flag without calling PlayerPrefs.Save, unlike the sliders.
    /// </summary>
    public void onChange()
    {
        if (toggle.isOn)
        {
            PlayerPrefs.SetInt("musicOn", 1);
            pit.GetComponent<Pit>().muteMusic(false);
        }
        else
        {
            PlayerPrefs.SetInt("musicOn", 0);
            pit.GetComponent<Pit>().muteMusic(true);
        }
    }
}

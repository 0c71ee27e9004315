/*
 * Mirrors the fxOn flag in PlayerPrefs (1 on, 0 off, default on) in a Toggle, reapplying it every
 * frame; onChange writes the toggle state back and mutes or unmutes effects through the Pit
 * component.
 */
using UnityEngine;
using UnityEngine.UI;

public class checkFX : MonoBehaviour {
    public GameObject pit;
    Toggle toggle;

    // Use this for initialization
    void Start () {
        toggle = GetComponent<Toggle>();

        if (PlayerPrefs.GetInt("fxOn", 1) == 1)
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
        if (PlayerPrefs.GetInt("fxOn", 1) == 1)
        {
            toggle.isOn = true;
        }
        else
        {
            toggle.isOn = false;
        }
    }

    /// <summary>
    /// Stores the flag without calling PlayerPrefs.Save, unlike the volume sliders.
    /// </summary>
    public void onChange()
    {
        if (toggle.isOn)
        {
            PlayerPrefs.SetInt("fxOn", 1);
            pit.GetComponent<Pit>().muteFX(false);
        }
        else
        {
            PlayerPrefs.SetInt("fxOn", 0);
            pit.GetComponent<Pit>().muteFX(true);
        }
    }
}

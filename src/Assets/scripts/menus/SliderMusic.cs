/*
 * Binds a slider to the stored musicVol setting, which MusicBackground also reads each frame: the
 * slider reloads it every Update, and each change goes to the Pit component's setMusic and is
 * saved.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderMusic : MonoBehaviour {
    public GameObject pit;
    private Slider mainSlider;

    public void Start()
    {
        mainSlider = GetComponent<Slider>();
        mainSlider.value = PlayerPrefs.GetFloat("musicVol", 1);

        mainSlider.onValueChanged.AddListener((float f) => { ValueChangeCheck(); });
    }

    public void Update()
    {
        mainSlider.value = PlayerPrefs.GetFloat("musicVol", 1);

    }

    public void ValueChangeCheck()
    {
        pit.GetComponent<Pit>().setMusic(mainSlider.value);
        PlayerPrefs.SetFloat("musicVol", mainSlider.value);
        PlayerPrefs.Save();
        
    }
}

/*
 * Binds a slider to the stored fxVol setting: Start and every Update load the value from
 * PlayerPrefs (default 1), and each change calls the Pit component's setFx and saves the new
 * value.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderFX : MonoBehaviour
{
    public GameObject pit;
    private Slider mainSlider;

    public void Start()
    {
        mainSlider = GetComponent<Slider>();
        mainSlider.value = PlayerPrefs.GetFloat("fxVol", 1);

        mainSlider.onValueChanged.AddListener((float f) => { ValueChangeCheck(); });
        
    }

    public void Update()
    {
        mainSlider.value = PlayerPrefs.GetFloat("fxVol", 1);
    }

    public void ValueChangeCheck()
    {
        pit.GetComponent<Pit>().setFx(mainSlider.value);
        PlayerPrefs.SetFloat("fxVol", mainSlider.value);
        PlayerPrefs.Save();

    }

}

/*
 * Plays the assigned clip on loop through this object's AudioSource, starting at the stored
 * musicVol (default 1), then reapplies musicVol and the musicOn flag from PlayerPrefs every frame,
 * so changes saved by the music slider and toggle take effect at once.
 */
using UnityEngine;

public class MusicBackground : MonoBehaviour
{
    public AudioClip music;
    AudioSource audioSource;

    // Use this for initialization
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        audioSource.clip = music;
        audioSource.loop = true;
        audioSource.volume = PlayerPrefs.GetFloat("musicVol", 1);
        audioSource.Play();
    }

    // Update is called once per frame
    void Update()
    {
        audioSource.volume = PlayerPrefs.GetFloat("musicVol", 1);
        if (PlayerPrefs.GetInt("musicOn", 1) == 1)
        {
            audioSource.mute = false;
        }
        else
        {
            audioSource.mute = true;
        }
    }
}

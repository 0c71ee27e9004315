using UnityEngine;
using UnityEngine.UI;

public class Highscore : MonoBehaviour
{

    public Text highscoreText;
    public Text yourScoreText;
    public GameObject pit;

    // Use this for initialization
    void Start()
    {


    }

    // Update is called once per frame
    void Update()
    {
        // Highscores are stored per difficulty, e.g. key "Highscore3"; a missing key reads as 0.
        int highscore = PlayerPrefs.GetInt("Highscore" + pit.GetComponent<Pit>().getDifficulty(), 0);
        highscoreText.text = "HighScore\n" + highscore;
        yourScoreText.text =  "Your score\n" + pit.GetComponent<Pit>().getPoints();
    }
}

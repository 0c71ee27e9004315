using UnityEngine;
using UnityEngine.UI;

public class Level : MonoBehaviour
{
    public GameObject pit;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Rewritten every frame, so the label always tracks the current level.
        this.GetComponent<Text>().text = pit.GetComponent<Pit>().getLevel().ToString();
    }
}

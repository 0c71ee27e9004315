using UnityEngine;
using UnityEngine.UI;

public class Puntos : MonoBehaviour
{
    public GameObject pit;
    public Text text;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Writes to this object's own Text component every frame.
        this.GetComponent<Text>().text = pit.GetComponent<Pit>().getPoints().ToString();
    }
}

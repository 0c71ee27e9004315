/*
 * Scrolls this object left each frame and wraps it to screen width plus 100 once x passes minus
 * the screen width.
 */
using UnityEngine;

public class CloudMovement : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        Time.timeScale = 1;
        // Lerp clamps its factor at 1, so each step is 100·deltaTime units, at most one unit.
        this.transform.localPosition = Vector3.Lerp(this.transform.localPosition, this.transform.localPosition + Vector3.left, Time.deltaTime * 100);
        if (this.transform.localPosition.x < -(Screen.width / 2 * 2))
        {
            Vector3 newPos = this.transform.localPosition;
            newPos.x = Screen.width + 100;
            this.transform.localPosition = newPos;
        }
    }
}

/*
 * After movement each frame, tracks the target's x and its y plus 20 while keeping its own z, and
 * labels the target's position on screen.
 */
using UnityEngine;

public class FollowCamera : MonoBehaviour {
    public GameObject wobot;

    private void LateUpdate() {
        this.transform.position = new Vector3(wobot.transform.position.x, wobot.transform.position.y +  20.0f, this.transform.position.z);    
    }

    private void OnGUI() {
        GUI.Label(new Rect(0, 0, 100, 20), wobot.transform.position.ToString());
    }
}

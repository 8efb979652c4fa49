/*
 * Every OnGUI pass draws four labelled 100x50 boxes, one in each screen corner, placed from the
 * current screen size so that they follow resizing.
 */
using UnityEngine;

public class Gui : MonoBehaviour {

    void Start () {
    }

    void OnGUI()
    {
        GUI.Box(new Rect(0, 0, 100, 50), "Top-left");
        GUI.Box(new Rect(Screen.width - 100, 0, 100, 50), "Top-right");
        GUI.Box(new Rect(0, Screen.height - 50, 100, 50), "Bottom-left");
        GUI.Box(new Rect(Screen.width - 100, Screen.height - 50, 100, 50), "Bottom-right");
    }

    void Update ()
    {
    }
}

/*
 * Each physics step, turns this object toward the character, then places it 5 units above and 15
 * behind it.
 */
using UnityEngine;

public class Follow2DCamera : GameBaseBehaviour {
    public GameObject mainChar;

    private void Start() {

    }

    private void FixedUpdate() {
        transform.LookAt(mainChar.transform);
        Vector3 pos = mainChar.transform.position;
        pos.y += 5f;
        pos.z -= 15f;
        transform.position = pos;

    }
}

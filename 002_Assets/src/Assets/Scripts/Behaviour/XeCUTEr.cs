/*
 * Spins its object every frame about its own x and y axes, at 50 degrees per second each.
 */
using UnityEngine;

public class XeCUTEr : GameBaseBehaviour
{
    void Start()
    {
    }

    void Update()
    {
        transform.Rotate(Vector3.right * Time.deltaTime * 50);
        transform.Rotate(Vector3.up * Time.deltaTime * 50);
    }
}

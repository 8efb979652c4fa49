/*
 * Moves the object from its start position to EndPosition at Speed. It then jumps back and waits
 * Delay seconds before the next run, or deactivates once DisableAfterRun has been called.
 */
using UnityEngine;

public class Monorail : GameBaseBehaviour
{
    public Vector3 EndPosition;
    public float Speed = 6f;
    public float Delay = 1f;

    private Vector3 startPosition;
    private float wait;
    private bool disableAfterRun;

    protected override void Awake()
    {
        base.Awake();
        startPosition = CachedTransform.position;
    }

    private void Update()
    {
        if (wait > 0)
        {
            wait -= Time.deltaTime;
            return;
        }

        CachedTransform.position = Vector3.MoveTowards(CachedTransform.position, EndPosition, Speed * Time.deltaTime);
        // MoveTowards lands exactly on EndPosition at the last step, so this equality test ends
        // the run.
        if (CachedTransform.position != EndPosition)
            return;

        if (disableAfterRun)
        {
            gameObject.SetActive(false);
            return;
        }
        CachedTransform.position = startPosition;
        wait = Delay;
    }

    public void DisableAfterRun()
    {
        disableAfterRun = true;
    }
}

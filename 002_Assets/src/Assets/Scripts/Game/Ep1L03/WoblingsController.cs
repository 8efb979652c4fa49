/*
 * Spawns batches of moving props, one independent lane per prefab in woblings, and destroys each
 * instance once its movement has stopped. Every lane keeps its live instances, a countdown, the
 * number still to spawn in the current batch, and a direction that flips with each new batch.
 * Start sizes the per-lane arrays, and Update then clears stopped props, runs the countdown,
 * starts new batches and spawns at most one prop per lane each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WoblingsController : GameBaseBehaviour
{
    [SerializeField]
    private WoblingProp[] woblings;
    private List<WoblingProp>[] instances;
    private bool[] forward;
    [SerializeField]
    private float MinTime = 2f;
    [SerializeField]
    private float MaxTime = 8f;
    [SerializeField]
    private int MinCount = 2;
    [SerializeField]
    private int MaxCount = 6;
    private int[] generate;
    private float[] waitTime;

    // Use this for initialization
    private void Start()
    {
        // With no prefabs the arrays stay null, and Update makes the same check before using them.
        if(woblings == null || woblings.Length == 0)
            return;

        instances = new List<WoblingProp>[woblings.Length];
        forward = new bool[woblings.Length];
        generate = new int[woblings.Length];
        waitTime = new float[woblings.Length];
        for(int i = 0; i < woblings.Length; ++i)
        {
            instances[i] = new List<WoblingProp>();
            waitTime[i] = Random.Range(MinTime, MaxTime);
            // The first batch flips this value, so the random start only decides the direction of
            // the first batch.
            forward[i] = Random.value < 0.5f ? true : false;
        }
    }

    // Update is called once per frame
    private void Update()
    {
        if(LevelSerializer.IsDeserializing)
            return;

        if(woblings == null || woblings.Length == 0)
            return;

        for(int i = 0; i < woblings.Length; ++i)
        {
            // Walking backwards lets RemoveAt run without skipping the next entry.
            for(int j = instances[i].Count - 1; j >= 0; --j)
            {
                if(!instances[i][j].MovementScript.IsMoving)
                {
                    Destroy(instances[i][j].gameObject);
                    instances[i].RemoveAt(j);
                }
            }

            // The countdown pauses while a finished batch is still on screen and resumes once the
            // lane is empty or more props are due.
            if(generate[i] > 0 || instances[i].Count == 0)
                waitTime[i] -= Time.deltaTime;

            if(waitTime[i] <= 0f)
            {
                if(generate[i] == 0 && instances[i].Count == 0)
                {
                    // Random.Range with ints excludes the upper bound, so the + 1 gives 2 to 6
                    // props with the defaults.
                    generate[i] = Random.Range(MinCount, MaxCount + 1);
                    forward[i] = !forward[i];
                }

                // A new batch spawns its first prop in the same frame; for example, a batch of 4
                // spawns one now and three more, each after a fresh 2 to 8 second wait.
                if(generate[i] > 0)
                {
                    WoblingProp tmp = (WoblingProp)Instantiate(woblings[i]);
                    tmp.gameObject.SetActive(true);
                    instances[i].Add(tmp);
                    tmp.CachedTransform.parent = CachedTransform;

                    if(forward[i])
                        tmp.MovementScript.Go(tmp);
                    else
                    {
                        // Reverse props are placed at the path's last waypoint first so that
                        // GoBack walks them from the far end.
                        tmp.CachedTransform.position = tmp.MovementScript.GetLastWaypoint();
                        tmp.MovementScript.GoBack(tmp);
                    }

                    // After the last prop of a batch this wait stays frozen until all props have
                    // stopped, then counts down before the next batch starts.
                    waitTime[i] = Random.Range(MinTime, MaxTime);
                    generate[i]--;
                }
            }
        }
    }

    private IEnumerator StartMovement()
    {
        yield return null;

        for(int i = 0; i < woblings.Length; ++i)
            woblings[i].MovementScript.Go(woblings[i]);
    }
}

/*
 * Switches the tasks of several TaskableCatchers on a shared clock. Awake links each catcher back
 * to this manager and, on a fresh start, sets the clock to minus the first delay. Update then
 * calls NextTask on every catcher once per interval. SwitchTasksGroup passes a group index to all
 * of them.
 */
using UnityEngine;

public class CatcherTasksManager : GameBaseBehaviour
{
    [SerializeField]
    protected TaskableCatcher[] catchers;
    [SerializeField]
    protected float firstTaskSwitchDelay;
    public float FirstTaskSwitchDelay
    {
        get { return firstTaskSwitchDelay; }
        set { firstTaskSwitchDelay = value; }
    }
    [SerializeField]
    protected float taskSwitchInterval = 60.0f;
    public float TaskSwitchInterval
    {
        get { return taskSwitchInterval; }
        set { taskSwitchInterval = value; }
    }

    [SerializeThis]
    private float taskTime;
    public float TaskTime
    {
        get { return taskTime; }
        private set { taskTime = value; }
    }

    void Awake()
    {
        // The links are set even when loading, because this runs before the deserialization check.
        for (int i = 0; i < catchers.Length; i++)
        {
            catchers[i].CatcherTasksManager = this;
        }

        if (LevelSerializer.IsDeserializing)
            return;

        // With a first delay of 10 and an interval of 60, the first switch happens 70 seconds in.
        taskTime = -firstTaskSwitchDelay;
    }

    void Update()
    {
        taskTime += Time.deltaTime;
        if(taskTime >= taskSwitchInterval)
        {
            // Subtracting the interval, rather than zeroing the clock, carries leftover time
            // forward, but at most one switch happens per frame.
            taskTime -= taskSwitchInterval;
            for (int i = 0; i < catchers.Length; i++)
            {
                catchers[i].NextTask();
            }
        }
    }

    protected void SetCatchersGroup(int groupIdx)
    {
        for(int i = 0; i < catchers.Length; i++)
        {
            catchers[i].SetTaskGroup(groupIdx);
        }
    }

    public void SwitchTasksGroup(int groupIdx)
    {
        SetCatchersGroup(groupIdx);
    }
}

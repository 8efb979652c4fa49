/*
 * Serializable array of catcher tasks, used as one switchable group.
 */
using UnityEngine;

[System.Serializable]
public class CatcherTasksGroup
{
    [SerializeField]
    private CatcherTask[] tasks;

    public CatcherTask[] Tasks
    {
        get { return tasks; }
    }
}

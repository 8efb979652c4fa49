/*
 * Adds access to a TriggerableHackingProxy on the same object, looked up once in Awake after the
 * base setup.
 */
using Assets.Scripts.Triggers;
using UnityEngine;

public class PushButtonHacking : PushButton
{
    private TriggerableHackingProxy proxy;

    public TriggerableHackingProxy HackingProxy
    {
        get { return proxy; }
    }

    protected override void Awake()
    {
        base.Awake();
        proxy = GetComponent<TriggerableHackingProxy>();
    }
}

/*
 * Opens a door when any listed object comes within its paired distance and, unless OnlyOpen is
 * set, closes it when none are. Objects and Distances are parallel lists matched by index. The
 * door is the IDoor found during Awake on this object, or on its parent when ParentIsDoor is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class DoorProximitySensor : GameBaseBehaviour
{
    public List<GameObject> Objects;
    public List<float> Distances;

    public bool ParentIsDoor;

    public bool OnlyOpen;

    private IDoor _door;

    protected override void Awake()
    {
        base.Awake();
        
        _door = ParentIsDoor ? CachedTransform.parent.gameObject.GetInterfaceComponent<IDoor>() : gameObject.GetInterfaceComponent<IDoor>();
    }

    protected void Update()
    {
        if (LevelSerializer.IsDeserializing)
        {
            return;
        }

        bool anyInRange = false;

        // Distances needs at least as many entries as Objects; the first object found in range
        // ends the scan.
        for (int i = 0; i < Objects.Count; i++)
        {
            var dist = (transform.position - Objects[i].transform.position).magnitude;
            if (dist <= Distances[i])
            {
                anyInRange = true;
                break;
            }
        }

        if (anyInRange)
        {
            // Only a closed or closing door is told to open, so a door that is already opening is
            // not re-commanded every frame.
            if (_door.IsClosed || _door.IsClosing)
            {
                _door.Open();
            }
        }
        else
        {
            // With OnlyOpen set, the door stays open once triggered.
            if (!OnlyOpen)
            {
                if (_door.IsOpen || _door.IsOpening)
                {
                    _door.Close();
                }
            }
        }
    }
}

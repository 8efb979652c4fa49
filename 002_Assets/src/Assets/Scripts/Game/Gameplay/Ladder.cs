/*
 * A ladder action with one spot per floor. Clicking its child GUI button makes the active Sellerio
 * do this action, and the floor nearest in height to a position picks the spot used as the action
 * position.
 */
using System;
using Assets.Scripts.Game;
using UnityEngine;

public class Ladder : GameAction
{
    public Transform[] Floors;

    private GUIButtonObject _guiButtonObject;

    protected override void Awake()
    {
        base.Awake();

        _guiButtonObject = GetComponentInChildren<GUIButtonObject>();
        if (_guiButtonObject != null)
            _guiButtonObject.OnClicked += GUIButtonObjectClicked;
    }

    private void GUIButtonObjectClicked(object sender, EventArgs eventArgs)
    {
        // Clicks are ignored while the action is disabled or no Sellerio is active.
        if (!ActionEnabled || Singleton<GameManager>.Instance.ActiveSellerio == null)
            return;

        Singleton<GameManager>.Instance.ActiveSellerio.DoAction(this, null);
    }

    /// <summary>Index of the floor whose spot is nearest in height to pos.</summary>
    public int GetFloor(Vector3 pos)
    {
        int floor = 0;
        for (int i = 1; i < Floors.Length; i++)
        {
            // Strict less-than keeps the earlier floor on a tie. For example, floors at y 0 and 4
            // with pos.y 2 give floor 0.
            if (Mathf.Abs(Floors[i].position.y - pos.y) < Mathf.Abs(Floors[floor].position.y - pos.y))
                floor = i;
        }
        return floor;
    }

    public override Vector3 GetActionPosition(Sellerio sellerio)
    {
        Vector3 pos = Floors[GetFloor(sellerio.CachedTransform.position)].position;
        return new Vector3(pos.x, pos.y, 0f);
    }
}

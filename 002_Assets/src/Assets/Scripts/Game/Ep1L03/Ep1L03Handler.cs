/*
 * Runs level events chosen by the trigger state: focusing the camera on the driller, sending a
 * catcher on patrol, stopping the player and pausing enemies, raising an intruder alarm at the
 * player's position, walking an imprisoned character out and releasing a prison catcher, and
 * retuning two steam vents. Trigger state 6 starts a coroutine that undoes the camera focus made
 * by state 2.
 */
using System.Collections;
using UnityEngine;

public class Ep1L03Handler : Triggerable
{
    [SerializeField]
    private Catcher catcher;
    [SerializeField]
    private Driller driller;
    [SerializeField]
    private ScriptedMovement ImprisonedSellerio;
    [SerializeField]
    private CatcherAI prisonCatcher;
    [SerializeField]
    private Assets.Scripts.Game.Dialogues.DialogueDirector dialogDirector;

    [SerializeField]
    private Assets.Scripts.Game.SteamVent.SteamVentTimed steamVentTimed1;
    [SerializeField]
    private Assets.Scripts.Game.SteamVent.SteamVentTimed steamVentTimed2;

    private void Start()
    {
        if(this.IsBeingDeserialized()) return;
        // Do nothing as there is no init here.
    }

    /// <summary>
    /// Unlisted trigger states do nothing, and the method always returns true.
    /// </summary>
    protected override bool DoTrigger(int triggerState, GameObject sender)
    {
        Sellerio activeSellerio = GameManager.Instance.ActiveSellerio;
        switch(triggerState)
        {
            case 2:
                GameManager.Instance.FocusCamera(driller, float.MaxValue, 8f);
                break;
            case 3:
                catcher.Patrol = true;
                break;
            case 4:
                // The player is steered toward (82, -10, 0) through Clicked, and control is
                // removed in the same step.
                GameManager.Instance.ActiveSellerio.Clicked(new Vector3(82f, -10.0f, 0.0f));
                GameManager.Instance.ActiveSellerio.Controllable = Sellerio.ControlFlags.None;
                GameManager.Instance.PauseEnemies();
                break;
            case 5:
                EventManager.FireEvent(new IntruderFoundAlarmEvent(this, GameManager.Instance.ActiveSellerio.CachedTransform.position));
                break;
            case 6:
                // The imprisoned character follows its scripted path, with the target looked up on
                // the ScriptedMovement's own object.
                ImprisonedSellerio.Go(ImprisonedSellerio.GetInterfaceComponent<IScriptedMovementTarget>());
                StartCoroutine(StartCatcher());
                break;
            case 7:
                // Both vents get new on/off intervals before Enable is called with false.
                steamVentTimed1.OnOffIntervals = new float[] { 3.0f, 5.0f };
                steamVentTimed1.Enable(false);
                steamVentTimed2.OnOffIntervals = new float[] { 2.0f, 4.0f };
                steamVentTimed2.Enable(false);
                break;
        }
        return true;
    }

    /// <summary>
    /// After 2 seconds the camera focus is released, the prison catcher starts patrolling and
    /// reacts to alarms, and dialogue 3 starts.
    /// </summary>
    private IEnumerator StartCatcher()
    {
        yield return new WaitForSeconds(2.0f);
        GameManager.Instance.UnfocusCamera();

        prisonCatcher.Patrol = true;
        prisonCatcher.PatrolAfterAlarm = true;
        prisonCatcher.ReactToAlarm = true;

        dialogDirector.Trigger(3);
    }
}

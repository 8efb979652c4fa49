/*
 * Runs a one-time rescue. A click hands the object to the active Sellerio, and DoAction disables
 * further use and sends the character along its scripted path with this object as the movement
 * target. When a Collectible is present, it is collected and achievement and pager events fire.
 * Waypoint callbacks open an optional escape door, pause at the next waypoint until the door is
 * open, and close it afterward, while Update watches for the opening during the pause.
 */
using UnityEngine;
using System;
using Assets.Scripts.Events;
using Assets.Scripts.Game;
using Assets.Scripts.Managers;

public class WoblingBonus : GameAction, IScriptedMovementTarget
{
    private GUIButtonObject guiButton;
    private ActiveObject activeObject;
    private ScriptedMovement scriptedMovement;
    private Collectible collectible;

    [SerializeField]
    protected GameObject EscapeDoorObject;
    protected IDoor EscapeDoor;
    [SerializeField]
    protected int DoorWaypointIndex;
    protected bool waitingForDoor;	
    
    [SerializeField]
    protected float moveSpeed = 1f;
    
    public AudioSource WoblingBonusAudio;
    public AudioSource WoblingSavedAudio;
    
    private GameObject _movementMarker;
    private ParticleSystem _movementParticleSystem;

    protected override void Awake()
    {
        base.Awake();

        activeObject = GetComponentInChildren<ActiveObject>();
        guiButton = GetComponentInChildren<GUIButtonObject>();
        scriptedMovement = GetComponent<ScriptedMovement>();
        collectible = GetComponent<Collectible>();

        Movement = GetComponent<CharacterMovement>();

        _movementMarker = GameObject.Find("MovementMarker");
        if (_movementMarker != null)
        {
            _movementParticleSystem = _movementMarker.gameObject.GetComponentInChildren<ParticleSystem>();
        }

        if (EscapeDoorObject != null)
        {
            // EscapeDoor stays null when there is no door object, and every door step below is
            // then skipped.
            EscapeDoor = (IDoor)EscapeDoorObject.GetComponent(typeof(IDoor));
        }


        Movement.MoveSpeed = moveSpeed;
        waitingForDoor = false;
    }

    void Start()
    {
        guiButton.OnClicked += guiButton_OnClicked;
    }

    private void OnDestroy()
    {
        guiButton.OnClicked -= guiButton_OnClicked;
    }

    private void Update()
    {
        if(!waitingForDoor) return;
        if(!EscapeDoor.IsOpen) return;

        waitingForDoor = false;
        // Once the door is open the component disables itself, which stops Update from running.
        enabled = false;

        Movement.Paused = false;
    }


    void guiButton_OnClicked(object sender, EventArgs e)
    {
        if (!ActionEnabled) return;

        if(Singleton<GameManager>.Instance.ActiveSellerio == null) return;
        Singleton<GameManager>.Instance.ActiveSellerio.DoAction(this, null);
        if (_movementParticleSystem != null)
        {
            _movementParticleSystem.Stop();
        }
    }
    
    public override void DoAction()
    {
        if (!ActionEnabled) return;
        // Clearing the flag makes any second call return at the check above.
        ActionEnabled = false;
        activeObject.TurnOff();

        scriptedMovement.Go(this);

		HideMarker();
        
		if (collectible != null)
        {
			collectible.Collect();
			EventManager.FireEvent(new EventAchievementReachedPlace(this, AchievementType.AFriendInNeed));
			EventManager.FireEvent(new PagerMessageEvent(this) {MessageType = PagerMessageType.WoblingSaved, TimeOut = 4f});
		}
    }

    public void ScriptedMovementStarted(int direction, bool changeState)
    {
        WoblingBonusAudio.Play();
    }

    public void ScriptedMovementNextWP(int direction, int wpIdx, bool changeState)
    {
        if (EscapeDoor != null)
        {
            // For example, with DoorWaypointIndex 3 the door opens at waypoint 3, the walk pauses
            // at 4 if the door is not open yet, and the door closes at 5.
            if(wpIdx == DoorWaypointIndex)
            {
                EscapeDoor.Open();
            }
            else if(wpIdx == DoorWaypointIndex + 1)
            {
                if(!EscapeDoor.IsOpen)
                {
                    // This is the only place that sets waitingForDoor, and it requires a non-null
                    // EscapeDoor, so Update never reads a null door.
                    Movement.Paused = true;
                    waitingForDoor = true;
                }
            }
            else if(wpIdx == DoorWaypointIndex + 2)
            {
                EscapeDoor.Close();
            }
        }
    }

    public void ScriptedMovementFinished(int direction)
    {
        // Closes the door in case the path ended while it was still open.
        if ((EscapeDoor != null) && (EscapeDoor.IsOpen))
        {
            EscapeDoor.Close();
        }
        if (WoblingBonusAudio != null)
        {
            WoblingBonusAudio.Stop();
        }
        if (WoblingSavedAudio != null)
        {
            WoblingSavedAudio.Play();
        }
    }

    public bool IsMovementLooped()
    {
        return false;
    }
    
    public CharacterMovement Movement { get; private set; }
}

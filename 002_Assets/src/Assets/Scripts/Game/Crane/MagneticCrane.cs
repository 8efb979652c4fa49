/*
 * Runs a hackable crane minigame. Position buttons or Left/Right move a magnet carriage between
 * fixed slots, and Action or clicking a highlighted pickable lowers the magnet, joins the object
 * with a FixedJoint and raises it, then drops it on a later click. A small state machine advances
 * in FixedUpdate, and every State assignment resets the timer, recomputes slot occupancy and
 * refreshes the GUI. Update polls input and refreshes highlights only while the GUI is invoked.
 * After each drop the fill and empty goals are checked, and meeting one, or exitOnDrop, starts
 * Finishing, which fires HackingFinished after a delay.
 */
using System;
using Assets.Scripts.Events;
using Assets.Scripts.Game;
using Assets.Scripts.Game.Crane;
using Assets.Scripts.Triggers;
using UnityEngine;



public class MagneticCrane : Hackable {
    public AudioSource AudioCraneMoving;
    public AudioSource AudioCraneWinding;
    public AudioSource AudioCraneDropping;
    public AudioSource AudioCraneDisconnect;

    /// <summary>
    /// Speeds are in world units per second; FixedUpdate divides the distance by them to get a
    /// duration, so a 12-unit move takes 2 seconds.
    /// </summary>
    private const float MoveXSpeed = 6; // metri/sec
    private const float MoveYSpeed = 6;

    private const float OriginalLocalY = .68f;
    private const float OriginalYHeight = 3.9f;
    private const float BottomLocalY = -3.22f;
    private const float PickedLocalY = .68f;

    /// <summary>
    /// Seconds spent in Finishing before HackingFinished is fired.
    /// </summary>
    private const float DelayAfterFinish = 2f;

    [SerializeField] private Transform movementX;
    [SerializeField] private Transform movementY;
    private Transform cable;
    [SerializeField] private GameObject[] validPositions;
    [SerializeField] private bool allowStacking = true;
    [SerializeField] private PickableObject[] pickables;

    /// <summary>
    /// One flag per valid position, true where a pickable other than the carried one sits; rebuilt
    /// by UpdatePositionsState.
    /// </summary>
    [SerializeThis] private bool[] positionsState;

    /// <summary>
    /// Goal slot indices checked in DropObject: every slot in positionsToFill occupied, or every
    /// slot in positionsToEmpty vacant, ends the game; an empty array never satisfies its goal.
    /// </summary>
    [SerializeField] private int[] positionsToFill;
    [SerializeField] private int[] positionsToEmpty;

    [SerializeField] protected bool cinematics;
    [SerializeField] protected bool exitOnDrop;
    [SerializeField] protected bool awardMinigame;
    [SerializeThis] protected bool minigameAwarded;


    public delegate void PositionsStateChangedEventHandler(object sender, bool[] state);

    public event PositionsStateChangedEventHandler OnPositionsStateChanged;

    public bool[] PositionsState {
        get {
            return positionsState;
        }
    }

    public int[] PositionsToFill {
        set {
            positionsToFill = value;
        }
    }

    public int[] PositionsToEmpty {
        set {
            positionsToEmpty = value;
        }
    }

    private GUIButtonObject[] positionButtons;

    /// <summary>
    /// Index into validPositions the carriage is at or moving to; PositionClicked sets it before
    /// the movement begins.
    /// </summary>
    [SerializeThis] private int position; // position (number) in crane
    [SerializeThis] private CraneState state;
    [SerializeThis] private bool hacking;
    /// <summary>
    /// Index into pickables of the object on the magnet, or -1; objectToPick holds the index chosen
    /// while the magnet lowers until pickup resolves.
    /// </summary>
    [SerializeThis] private int pickedObject;
    /// <summary>
    /// Start and end of the current tween, horizontal for MovingX and the magnet offset for
    /// MovingDown/MovingUp; time counts seconds since the last State change.
    /// </summary>
    [SerializeThis] private float originalPos;
    [SerializeThis] private float targetPos;
    [SerializeThis] private float time;
    [SerializeThis] private int objectToPick;

    private float[] validPositionsXCoords;
    private FixedJoint magnetJoint;


    private enum CraneState {
        Ready, MovingX, MovingDown, MovingUp, Finishing, Finished
    }


    /// <summary>
    /// Transitions go through this setter so the tween timer restarts at zero and occupancy and
    /// highlights follow the new state; assigning the field directly, as Awake does, skips all
    /// three.
    /// </summary>
    private CraneState State {
        get {
            return state;
        }
        set {
            state = value;
            time = 0;
            UpdatePositionsState();
            UpdateGui();
        }
    }

    private PickableObject PickedObject {
        get {
            if (pickedObject < 0) {
                return null;
            }
            return pickables[pickedObject];
        }
    }

    private PickableObject ObjectToPick {
        get {
            if (objectToPick < 0) {
                return null;
            }
            return pickables[objectToPick];
        }
    }

    /// <summary>
    /// World x of each slot, read on first access and cached, so slots moved afterwards are not
    /// reflected; PickableObject.GetPosition and CheckPosition compare against these.
    /// </summary>
    public float[] ValidPositionsXCoords {
        get {
            if (validPositionsXCoords == null) {
                validPositionsXCoords = new float[validPositions.Length];

                for (int i = 0; i < validPositions.Length; i++) {
                    validPositionsXCoords[i] = validPositions[i].transform.position.x;
                }
            }
            return validPositionsXCoords;
        }
    }


    /// <summary>
    /// Button hooks and component lookups run even when restoring a save, while slot, state and
    /// carried object are initialised only for a fresh start so deserialized values survive.
    /// </summary>
    protected override void Awake() {
        base.Awake();

        cancelByClick = false;

        cable = FindChildRecursive("Cable");
        magnetJoint = movementY.GetComponent<FixedJoint>();

        positionButtons = new GUIButtonObject[validPositions.Length];
        for (int i = 0; i < validPositions.Length; i++) {
            positionButtons[i] = validPositions[i].GetComponentInChildren<GUIButtonObject>();
            positionButtons[i].OnClicked += PositionClicked;
            // Slot markers stay hidden until UpdateGui shows them during hacking.
            validPositions[i].SetActive(false);
        }

        if (this.IsBeingDeserialized()) {
            return;
        }

        position = 0;
        state = CraneState.Ready;
        UpdatePositionsState();

        hacking = false;
        pickedObject = -1;
    }

    /// <summary>
    /// Each pickable's click is routed to PickableClicked; only objects in this array take part in
    /// the game.
    /// </summary>
    private void Start() {
        for (int i = 0; i < pickables.Length; i++) {
            pickables[i].Clicked += PickableClicked;
        }
    }

    /// <summary>
    /// After a load, re-applies highlights when the saved state was mid-hack.
    /// </summary>
    private void OnDeserialized() {
        if (hacking) {
            UpdateGui();
        }
    }

    /// <summary>
    /// Compares with the previous snapshot and raises OnPositionsStateChanged at most once per
    /// call, only when some flag changed; pickables outside every slot (GetPosition -1) are
    /// ignored.
    /// </summary>
    private void UpdatePositionsState() {
        if (positionsState == null) {
            positionsState = new bool[validPositions.Length];
        }

        bool[] prevState = new bool[positionsState.Length];

        for (int i = 0; i < positionsState.Length; i++) {
            prevState[i] = positionsState[i];
            positionsState[i] = false;
        }

        for (int i = 0; i < pickables.Length; i++) {
            // The carried object is skipped so its slot counts as free while it hangs from the
            // magnet.
            if (i == pickedObject) {
                continue;
            }

            int pos = pickables[i].GetPosition(this);
            if (pos == -1) continue;

            positionsState[pos] = true;
        }

        for (int i = 0; i < positionsState.Length; i++) {
            if (prevState[i] != positionsState[i]) {
                if (OnPositionsStateChanged != null) {
                    OnPositionsStateChanged(this, PositionsState);
                }
                break;
            }
        }
    }

    private void TurnOff() {
        for (int i = 0; i < validPositions.Length; i++) {
            validPositions[i].SetActive(false);
        }

        for (int i = 0; i < pickables.Length; i++) {
            pickables[i].TurnOff();
        }
    }


    /// <summary>
    /// Among active pickables in the current slot's pick area, other than the carried one, chooses
    /// the highest or nearest in z. The first candidate gets a 0.2 margin: a later one must be over
    /// 0.2 higher or over 0.2 nearer to replace it, e.g. a first crate at y 1 sets the bar to 1.2,
    /// so one at y 1.1 with equal z loses. After a replacement the margin is gone. Returns null
    /// when none qualifies.
    /// </summary>
    private PickableObject FindObjectBelowCrane() {
        PickableObject foundObject = null;
        PickableObject beingDragged = PickedObject;
        float heighestRange = float.NegativeInfinity;
        float closestRange = float.PositiveInfinity;

        // find next object below crane
        for (int i = 0; i < pickables.Length; i++) {
            if (!pickables[i].gameObject.activeSelf) {
                continue;
            }

            if (pickables[i] == beingDragged) {
                continue;
            }

            if (!pickables[i].IsPickEnabled(this, position)) {
                continue;
            }

            float distanceZ = Mathf.Abs(pickables[i].CachedTransform.position.z - CachedTransform.position.z);

            if (foundObject == null) {
                // first usable crate
                foundObject = pickables[i];
                heighestRange = pickables[i].CachedTransform.position.y + 0.2f; // some (not so) magic number
                closestRange = distanceZ - 0.2f;
            } else {
                if (pickables[i].CachedTransform.position.y > heighestRange || distanceZ < closestRange) {
                    foundObject = pickables[i];
                    heighestRange = pickables[i].CachedTransform.position.y;
                    closestRange = distanceZ;
                }
            }
        }
        return foundObject;
    }


    /// <summary>
    /// Called every frame from Update while hacking, and returns at once otherwise.
    /// </summary>
    private void UpdateGui() {
        if (!hacking) {
            return;
        }

        // state dependent gui

        for (int i = 0; i < validPositions.Length; i++) {
            // While moving sideways every marker is clickable so the destination can change
            // mid-move; otherwise all but the current slot, and none while Finishing.
            bool enable = state == CraneState.MovingX || (i != position && state != CraneState.Finishing);
            validPositions[i].SetActive(enable);
        }

        // picking
        PickableObject beingDragged = PickedObject;
        PickableObject objToPick = null;

        // At most one object is highlighted: the carried one so it can be dropped, or the pickable
        // under the magnet when nothing is carried; none while moving sideways or finishing.
        if (state == CraneState.Ready || state == CraneState.MovingUp || state == CraneState.MovingDown) {
            if (beingDragged != null) {
                objToPick = beingDragged;

                // Without stacking the carried object may only be lowered where nothing lies
                // beneath it.
                if (!allowStacking) {
                    // check whether there's an active object below dragged
                    PickableObject belowCrane = FindObjectBelowCrane();
                    if (belowCrane != null) {
                        // above something - can't pick it down
                        objToPick = null;
                    }
                }
            }
            else {
                objToPick = FindObjectBelowCrane();
                if (objToPick != null && !objToPick.CanBePicked) {
                    objToPick = null;
                }
            }
        }

        // enable/disable objects
        for (int i = 0; i < pickables.Length; i++) {
            if (!pickables[i].gameObject.activeSelf) {
                continue;
            }

            if (pickables[i] == objToPick) {
                pickables[i].TurnOn();
            }
            else {
                pickables[i].TurnOff();
            }
        }
    }


    /// <summary>
    /// Ignored unless Ready or MovingX; the slot index comes from matching the sender against
    /// positionButtons, which lets HandleInput reuse this by passing a neighbour's button.
    /// </summary>
    private void PositionClicked(object sender, EventArgs e) {
        if (state != CraneState.Ready && state != CraneState.MovingX) {
            return;
        }

        int position = -1;
        for (int i = 0; i < positionButtons.Length; i++) {
            if (positionButtons[i] == sender) {
                position = i;
                break;
            }
        }

        if (position < 0) {
            return;
        }

        if (position == this.position) {
            // already there
            return;
        }

        PickableObject beingDragged = PickedObject;

        // Walks from the current slot toward the target one slot at a time and stops before the
        // first slot whose stack top is above the carried object's y. E.g. at slot 0 clicking slot
        // 3 with the load at y 5: if slot 2 tops at 6 the carriage goes to slot 1, and if slot 1
        // tops at 6 it does not move.
        if (beingDragged != null) {
            // set maximum position according to currently dragged object:
            // e.g. you can't move crane with crate of height 10 to a position with crates stacked up to 8

            int direction = position > this.position ? 1 : -1;
            int temp = this.position;
            float dragHeight = beingDragged.CachedTransform.position.y;

            do {
                temp += direction; // move 1 position further

                float posHeight = GetPositionHeight(temp);

                if (posHeight > dragHeight) {
                    position = temp - direction;
                    break;
                }
            } while (temp != position);

            if (position == this.position) {
                // we can't move
                return;
            }
        }
        this.position = position;
        // The tween starts from the carriage's current x, so a redirect during MovingX continues
        // from where it is.
        originalPos = movementX.localPosition.x;
        targetPos = validPositions[position].transform.localPosition.x;
        State = CraneState.MovingX;

        if (AudioCraneMoving != null) {
            AudioCraneMoving.Play();
        }
    }

    /// <summary>
    /// Highest y plus Height among active, at-rest objects in the slot's pick area; negative
    /// infinity for an empty slot, so any load can pass over it.
    /// </summary>
    private float GetPositionHeight(int position) {
        float posHeight = float.NegativeInfinity;
        for (int i = 0; i < pickables.Length; i++) {
            if (!pickables[i].gameObject.activeSelf) {
                continue;
            }

            if (!pickables[i].CanBePicked || !pickables[i].IsPickEnabled(this, position)) {
                continue;
            }

            float height = pickables[i].CachedTransform.position.y + pickables[i].Height;
            if (height > posHeight) {
                posHeight = height;
            }
        }
        return posHeight;
    }

    /// <summary>
    /// Only in Ready: clicking the carried object drops it, clicking another while carrying is
    /// ignored, otherwise the object is picked if it lies in this slot's area and is at rest.
    /// </summary>
    private void PickableClicked(PickableObject sender) {
        if (state != CraneState.Ready) {
            return;
        }

        PickableObject beingDragged = PickedObject;

        if (beingDragged != null && beingDragged != sender) {
            return;
        }

        if (sender == beingDragged) {
            DropObject();
            if (AudioCraneDisconnect != null) {
                AudioCraneDisconnect.Play();
            }
        }
        else {
            if (!sender.IsPickEnabled(this, position)) return;

            if (!sender.CanBePicked) return;

            PickObject(sender);
        }
    }

    /// <summary>
    /// Releases the joint and restores gravity before checking goals; slots are read from x only,
    /// so the dropped object counts in its slot even while still falling.
    /// </summary>
    private void DropObject() {
        PickableObject prevObject = PickedObject;

        if (prevObject == null) {
            return;
        }

        pickedObject = -1;

        magnetJoint.connectedBody = null;
        prevObject.PickableRigidbody.useGravity = true;
        prevObject.PickableRigidbody.WakeUp();

        prevObject.Dropped(this);

        // E.g. positionsToFill {1, 2} is met only if some pickable sits in slot 1 and some in slot
        // 2.
        bool allFillsOk = positionsToFill.Length > 0; // at least one position to fill

        for (int i = 0; i < positionsToFill.Length; i++) {
            int posToCheck = positionsToFill[i];
            bool thisPosFilled = false;
            for (int j = 0; j < pickables.Length; j++) {
                if (pickables[j].GetPosition(this) == posToCheck) {
                    thisPosFilled = true;
                    break;
                }
            }

            if (!thisPosFilled) {
                allFillsOk = false;
                break;
            }
        }

        bool allEmptiesOk = positionsToEmpty.Length > 0;
        for (int i = 0; i < positionsToEmpty.Length; i++) {
            int posToCheck = positionsToEmpty[i];

            for (int j = 0; j < pickables.Length; j++) {
                if (pickables[j].GetPosition(this) == posToCheck) {
                    allEmptiesOk = false;
                    break;
                }
            }

            if (!allEmptiesOk) {
                break;
            }
        }

        // Any one of the three conditions ends the game; the drop sound plays either way.
        if (allFillsOk || allEmptiesOk || exitOnDrop) {
            Finish();
        }

        if (AudioCraneDropping != null) {
            AudioCraneDropping.Play();
        }
    }

    /// <summary>
    /// The award fires before Finishing; TurnOff hides every marker and pickable button.
    /// </summary>
    private void Finish() {
        if (awardMinigame) {
            OnMinigameFinished();
        }
        State = CraneState.Finishing;
        TurnOff();
    }

    /// <summary>
    /// A pickable not in the array is ignored.
    /// </summary>
    private void PickObject(PickableObject picked) {
        objectToPick = -1;

        for (int i = 0; i < pickables.Length; i++) {
            if (pickables[i] == picked) {
                objectToPick = i;
                break;
            }
        }

        if (objectToPick < 0) {
            return;
        }

        float height = picked.CachedTransform.position.y + picked.Height;
        // Magnet offset that reaches the object's top relative to the crane: crane at y 10, object
        // at y 1 with Height 2 gives -3.22 + 3 - 10 = -10.22.
        targetPos = BottomLocalY + height - CachedTransform.position.y;
        // The vertical tween uses the magnet's local x, matching FixedUpdate, which writes it with
        // SetX.
        originalPos = movementY.localPosition.x;
        State = CraneState.MovingDown;

        if (AudioCraneWinding != null) {
            AudioCraneWinding.Play();
        }
    }

    /// <summary>
    /// Captures input for this crane and enables highlights; with cinematics on and a
    /// CinematicsCamera present, cancelling the cinematic ends hacking through CinematicsCancelled.
    /// </summary>
    public override void InvokeGUI(TriggerableHackingProxy hackingProxy) {
        Singleton<GameManager>.Instance.CaptureInput(this);

        if (cinematics) {
            CinematicsCamera cc = Singleton<GameManager>.Instance.ActiveCamera.GetComponentInChildren<CinematicsCamera>();
            if (cc != null) {
                cc.TurnCinematicsOn(true);
                EventManager.Register<CinematicCancelledEvent>(CinematicsCancelled);
            }
        }

        hacking = true;
        UpdateGui();
    }

    /// <summary>
    /// Mirrors InvokeGUI, releasing input and unregistering the cancel handler, then hides markers
    /// and pickable buttons.
    /// </summary>
    public override void DismissGUI() {
        Singleton<GameManager>.Instance.ReleaseInput();

        if (cinematics) {
            CinematicsCamera cc = Singleton<GameManager>.Instance.ActiveCamera.GetComponentInChildren<CinematicsCamera>();
            if (cc != null) {
                cc.TurnCinematicsOff();
                EventManager.Unregister<CinematicCancelledEvent>(CinematicsCancelled);
            }
        }

        hacking = false;
        TurnOff();
    }

    private void CinematicsCancelled(CinematicCancelledEvent data) {
        TurnOff();
        EventManager.FireEvent(new HackingFinished(this));
    }


    /// <summary>
    /// Returns to Ready through the setter, restarting the timer and refreshing occupancy and GUI;
    /// the carried object and slot are kept.
    /// </summary>
    public void Reset() {
        State = CraneState.Ready;
    }

    private void Update() {
        if (LevelSerializer.IsDeserializing) {
            return;
        }

        if (hacking) {
            HandleInput();
            UpdateGui();
        }
    }


    /// <summary>
    /// Acts only while GameManager routes input to this crane. Left/Right step one slot through
    /// PositionClicked, whose rules may refuse or shorten the move.
    /// </summary>
    private void HandleInput() {
        if (Singleton<GameManager>.Instance.GetCapturedInput() != this) {
            return;
        }

        if (Singleton<GameManager>.Instance.Controls.Left()) {
            if (position > 0) {
                int index = position - 1;
                PositionClicked(positionButtons[index], null);
            }
        }
        else if (Singleton<GameManager>.Instance.Controls.Right()) {
            if (position < validPositions.Length - 1) {
                int index = position + 1;
                PositionClicked(positionButtons[index], null);
            }
        }

        // Action follows the highlight rules of UpdateGui: drop the carried object unless stacking
        // is forbidden and something lies below, else pick the object beneath if at rest.
        if (state == CraneState.Ready) {
            if (Singleton<GameManager>.Instance.Controls.Action()) {
                if (PickedObject != null) {
                    if (!allowStacking) {
                        PickableObject below = FindObjectBelowCrane();

                        if (below == null) {
                            PickableClicked(PickedObject);
                        }
                    }
                    else {
                        PickableClicked(PickedObject);
                    }
                }
                else {
                    PickableObject belowCrane = FindObjectBelowCrane();
                    if (belowCrane != null && belowCrane.CanBePicked) {
                        PickableClicked(belowCrane);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Advances the current tween: time accumulates Time.deltaTime, progress is time divided by
    /// distance over speed, and at 1 the target is set exactly; a zero-distance move reaches 1 on
    /// the first step.
    /// </summary>
    private void FixedUpdate() {
        if (LevelSerializer.IsDeserializing) {
            return;
        }

        if (state == CraneState.Ready || state == CraneState.Finished) {
            return;
        }

        time += Time.deltaTime;

        if (state == CraneState.MovingX) {
            // Horizontal motion is linear.
            float timeToMove = (Math.Abs(targetPos - originalPos) / MoveXSpeed);
            float progress = time / timeToMove;
            float destination;

            if (progress >= 1) {
                destination = targetPos;
            }
            else {
                destination = Mathf.Lerp(originalPos, targetPos, progress);
            }

            movementX.localPosition = movementX.localPosition.SetX(destination);

            if (progress >= 1) {
                State = CraneState.Ready;

                if (AudioCraneMoving != null) {
                    AudioCraneMoving.Stop();
                }
            }
        }
        else if (state == CraneState.MovingDown || state == CraneState.MovingUp) {
            float timeToMove = (Math.Abs(targetPos - originalPos) / MoveYSpeed);
            float progress = time / timeToMove;
            float destination;

            if (progress >= 1) {
                destination = targetPos;
            }
            else {
                // Vertical motion eases in and out.
                destination = Mathf.SmoothStep(originalPos, targetPos, progress);
            }

            movementY.localPosition = movementY.localPosition.SetX(destination);
            // Cable length follows the magnet: destination -1 gives z-scale 3, destination 0.68
            // gives 1.32.
            cable.localScale = new Vector3(1, 1, 2 - destination);

            if (progress >= 1) {
                if (state == CraneState.MovingUp) {
                    State = CraneState.Ready;
                    if (AudioCraneWinding != null) {
                        AudioCraneWinding.Stop();
                    }
                }
                else {
                    // magnet pickup!
                    PickableObject target = ObjectToPick;

                    // At the bottom the object is joined only if still inside the narrower
                    // CanPickNow area; otherwise the magnet rises empty, and objectToPick is
                    // cleared either way.
                    if (target != null && target.CanPickNow(this, position)) {
                        pickedObject = objectToPick;

                        if (target != null) {
                            // Snaps the object to the crane's z before joining so it hangs in the
                            // crane's plane.
                            target.CachedTransform.position = target.CachedTransform.position.SetZ(CachedTransform.position.z);
                            magnetJoint.connectedBody = target.PickableRigidbody;
                            target.PickableRigidbody.useGravity = false; // we don't want it to intersect with things
                            target.Picked(this);
                        }
                    }
                    objectToPick = -1;
                    originalPos = movementY.localPosition.x;
                    targetPos = PickedLocalY;
                    // MovingUp returns to Ready on reaching PickedLocalY.
                    State = CraneState.MovingUp;

                    if (AudioCraneDisconnect != null) {
                        AudioCraneDisconnect.Play();
                    }
                }
            }
        }
        else if (state == CraneState.Finishing) {
            // FixedUpdate ignores Finished, so only Reset leaves it.
            if (time >= DelayAfterFinish) {
                EventManager.FireEvent(new HackingFinished(this));
                State = CraneState.Finished;
            }
        }
    }

    /// <summary>
    /// minigameAwarded is serialized, so the award and pager message fire at most once, even across
    /// save and load.
    /// </summary>
    protected void OnMinigameFinished() {
        if (minigameAwarded) {
            return;
        }
        
        minigameAwarded = true;
        EventManager.FireEvent(new MinigameFinishedEvent(this));
        EventManager.FireEvent(new PagerMessageEvent(this) { MessageType = PagerMessageType.PuzzleSolved, TimeOut = 3f });
    }
}

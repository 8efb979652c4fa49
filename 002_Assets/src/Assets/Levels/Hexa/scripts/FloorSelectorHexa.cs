/*
 * Drives a three-button floor selector (up, leave, down) whose buttons are numbered relative to
 * the current floor index. Awake finds the buttons and their face renderers and routes all three
 * clicks into one handler, FloorSelector_OnClicked. The handler checks the clicked button's number
 * against ActiveFloors, stores it as the current floor and raises OnFloorSelected. Update feeds
 * keyboard input into the same handler, but only while Show has given this object the
 * GameManager's input capture. A selection changes only the stored index; button numbers and
 * materials change when UpdateButtons runs.
 */
using System;
using UnityEngine;

public class FloorSelectorHexa : GameBaseBehaviour {

    public delegate void ClickedEventHandler(object sender, FloorSelectedEventArgs e);

    public event ClickedEventHandler OnFloorSelected;

    public AudioSource FloorSelectorAudio;

    /// <summary>
    /// Sets if a floor is active or not
    /// </summary>
    public bool[] ActiveFloors = new bool[5];

    /// <summary>
    /// Read in step with ActiveFloors by UpdateButtons, so it must be at least as long as
    /// ActiveFloors; an active fake floor can light the up or down button as a neighbour but never
    /// lights the leave button.
    /// </summary>
    public bool[] FakeFloors = new bool[5];

    public int DefaultFloorIndex;

    /// <summary>
    /// Saved with the level, so a restored game keeps the floor it was on.
    /// </summary>
    [SerializeThis]
    private int _currentFloorIndex = 0;
    
    public int CurrentFloorIndex {
        get { return _currentFloorIndex; }
        
        set { _currentFloorIndex = value; }
    }

    private Transform _buttonUp = null;
    private Transform _buttonDown = null;
    private Transform _buttonExit = null;

    private GUIButtonNumbered _numberedUp = null;
    private GUIButtonNumbered _numberedDown = null;
    private GUIButtonNumbered _numberedExit = null;
    
    private MeshRenderer _buttonLeaveRenderer = null;
    private MeshRenderer _buttonUpRenderer = null;
    private MeshRenderer _buttonDownRenderer = null;

    public Material LeaveEnabled = null;
    public Material LeaveDisabled = null;

    public Material UpEnabled = null;
    public Material UpDisabled = null;

    public Material DownEnabled = null;
    public Material DownDisabled = null;
        
    protected override void Awake() {
        base.Awake();
        _buttonUp = FindChildRecursive("ButtonUp");
        _buttonDown = FindChildRecursive("ButtonDown");
        _buttonExit = FindChildRecursive("ButtonLeave");

        _numberedUp = _buttonUp.GetComponentInChildren<GUIButtonNumbered>();
        _numberedDown = _buttonDown.GetComponentInChildren<GUIButtonNumbered>();
        _numberedExit = _buttonExit.GetComponentInChildren<GUIButtonNumbered>();

        _numberedUp.OnClicked += FloorSelector_OnClicked;
        _numberedExit.OnClicked += FloorSelector_OnClicked;
        _numberedDown.OnClicked += FloorSelector_OnClicked;

        _buttonUpRenderer = FindChildRecursive("FaceUp").GetComponent<MeshRenderer>();
        _buttonDownRenderer = FindChildRecursive("FaceDown").GetComponent<MeshRenderer>();
        _buttonLeaveRenderer = FindChildRecursive("ButtonFace").GetComponent<MeshRenderer>();

        UpdateButtons();

        if (this.IsBeingDeserialized())
        {
            return;
        }

        // Only on a fresh start does the default floor replace the current one; a restored level
        // keeps its saved index.
        _currentFloorIndex = DefaultFloorIndex;
    }

    void OnDestroy() {
                
    }

    /// <summary>
    /// The sender must be a GUIButtonNumbered, and its ButtonNumber is the target floor.
    /// Out-of-range numbers, such as -1 from Up on floor 0, and inactive floors are ignored.
    /// Nothing is selected when OnFloorSelected has no subscriber, but the click sound plays in
    /// every case.
    /// </summary>
    private void FloorSelector_OnClicked(object sender, EventArgs e) {
        if (OnFloorSelected != null) {
            var floorIndex = (sender as GUIButtonNumbered).ButtonNumber;
            if (floorIndex >= 0 && floorIndex < ActiveFloors.Length && ActiveFloors[floorIndex]) {
                _currentFloorIndex = floorIndex;
                OnFloorSelected(this, new FloorSelectedEventArgs() { Number = (sender as GUIButtonNumbered).ButtonNumber });
            }
        }
        if (FloorSelectorAudio != null) {
            FloorSelectorAudio.Play();
        }
    }

    public void UpdateButtons() {
        _buttonUpRenderer.material = UpDisabled;
        _buttonDownRenderer.material = DownDisabled;
        _buttonLeaveRenderer.material = LeaveDisabled;

        // Up targets index current-1, Exit the current index and Down current+1; on floor 0 Up
        // gets -1, which the click handler rejects.
        _numberedUp.ButtonNumber = _currentFloorIndex - 1;
        _numberedExit.ButtonNumber = _currentFloorIndex;
        _numberedDown.ButtonNumber = _currentFloorIndex + 1;
        
        // All three faces start disabled and only active floors can re-enable one. Example:
        // current 2 with floors 1 and 3 active lights Up and Down; Leave lights only if floor 2 is
        // active and not fake.
        for (int i = 0; i < this.ActiveFloors.Length; ++i)
        {
            if (!ActiveFloors[i])
                continue;

            if (i == _currentFloorIndex && !FakeFloors[i])
            {
                _buttonLeaveRenderer.material = LeaveEnabled;
            }
            else if (i == _currentFloorIndex - 1)
            {
                _buttonUpRenderer.material = UpEnabled;
            }
            else if (i == _currentFloorIndex + 1)
            {
                _buttonDownRenderer.material = DownEnabled;
            }
        }
    }

    public void Show() {
        gameObject.SetActive(true);
        Singleton<GameManager>.Instance.CaptureInput(this);
    }
    
    public void Hide() {
        gameObject.SetActive(false);
        // Input is released only if this selector still holds it, so a different capturer is not
        // dropped.
        if (Singleton<GameManager>.Instance.GetCapturedInput(false) == this) {
            Singleton<GameManager>.Instance.ReleaseInput();
        }
    }
    
    void Update() {
        if (LevelSerializer.IsDeserializing)
        {
            return;
        }

        // Keys act only while this selector holds the input capture, checked in the order Cancel,
        // Up, Down; Cancel clicks the exit button, which re-selects the current floor.
        if (Singleton<GameManager>.Instance.GetCapturedInput(false) != this) {
            return;
        }

        if (Singleton<GameManager>.Instance.Controls.Cancel())
        {
            this.FloorSelector_OnClicked(this._numberedExit, null);
        }
        else if (Singleton<GameManager>.Instance.Controls.Up())
        {
            this.FloorSelector_OnClicked(this._numberedUp, null);
        }
        else if (Singleton<GameManager>.Instance.Controls.Down())
        {
            this.FloorSelector_OnClicked(this._numberedDown, null);
        }
    }

    
}

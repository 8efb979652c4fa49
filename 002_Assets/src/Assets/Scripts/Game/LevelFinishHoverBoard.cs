/*
 * Runs the end-of-level sequence as a state machine. LevelFinished focuses the camera on this
 * board, sets LevelFinishedDisplayed, captures input and enters WaitingForCamera. Update waits for
 * the camera to settle, then starts score counting on LevelProgressHoverBoard and shows the skip
 * button. Once that board reports Finished, Update loads the next level. The skip button, or
 * Action while input is captured, skips counting in WaitingForScore and loads in
 * WaitingBeforeLoad.
 */
using UnityEngine;

public class LevelFinishHoverBoard : Singleton<LevelFinishHoverBoard>
{
    protected LevelProgressHoverBoard board;
    protected LevelFinishBoardState state;

    private GameObject railRight, railRightButton;
    private TextMesh skipText;

    private Assets.Scripts.Game.GUIButtonObject guiButton;
    private ActiveObject activeObject;
    private bool _handleInput;

    protected override void InitSingleton()
    {
        board = GetComponent<LevelProgressHoverBoard>();
        state = LevelFinishBoardState.Idle;

        railRight = FindChildRecursive("RailRight").gameObject;
        railRightButton = FindChildRecursive("RailRightButton").gameObject;

        skipText = railRightButton.GetComponentInChildren<TextMesh>();
        guiButton = railRightButton.GetComponent<Assets.Scripts.Game.GUIButtonObject>();
        activeObject = railRightButton.GetComponent<ActiveObject>();
    }

    private void Start()
    {
        activeObject.TurnOff();
        guiButton.OnClicked += skipButtonClicked;
        ShowButton(false);
    }

    private void OnDestroy()
    {
        if (guiButton != null)
        {
            guiButton.OnClicked -= skipButtonClicked;
        }
    }

    /// <summary>
    /// In WaitingForScore a press only skips counting, and the load still happens in Update once
    /// the board reports Finished. In Idle, WaitingForCamera and Loading a press does nothing.
    /// </summary>
    private void skipButtonClicked(object sender, System.EventArgs e)
    {
        if (state == LevelFinishBoardState.WaitingForScore)
        {
            board.SkipScoreCounting();
            ShowButton(false);
            return;
        }
        if (state == LevelFinishBoardState.WaitingBeforeLoad)
        {
            ShowButton(false);
            // State becomes Loading before LoadNextLevel, so later presses or frames cannot
            // request the load again.
            state = LevelFinishBoardState.Loading;
            GameManager.Instance.LoadNextLevel(false);
        }
    }

    /// <summary>
    /// Swaps the plain rail for the button version and gates the Action shortcut in Update through
    /// _handleInput.
    /// </summary>
    private void ShowButton(bool show)
    {
        railRightButton.SetActive(show);
        railRight.SetActive(!show);
        if (show)
        {
            activeObject.TurnOn(true);
        }
        else
        {
            activeObject.TurnOff();
        }
        _handleInput = show;
    }

    /// <summary>
    /// Starts the sequence, after which Update takes over from WaitingForCamera.
    /// </summary>
    public void LevelFinished()
    {
        state = LevelFinishBoardState.WaitingForCamera;
        GameManager.Instance.ActiveCamera.Stiffness = 60f;
        GameManager.Instance.FocusCamera(this, float.MaxValue, 4f, new Vector3(0f, 1f, 0f));
        GameManager.Instance.LevelFinishedDisplayed = true;
        GameManager.Instance.CaptureInput(this);
    }

    protected enum LevelFinishBoardState
    {
        Idle,
        WaitingForCamera,
        WaitingForScore,
        WaitingBeforeLoad,
        Loading
    }

    private void Update()
    {
        // Action counts as a click only while the button is shown and this board holds captured
        // input.
        if (_handleInput && GameManager.Instance.GetCapturedInput(true) == this && GameManager.Instance.Controls.Action())
        {
            skipButtonClicked(null, null);
        }

        switch (state)
        {
            case LevelFinishBoardState.Idle:
                break;
            case LevelFinishBoardState.WaitingForCamera:
                SpringCamera camera = GameManager.Instance.ActiveCamera;
                // Score counting starts only once the camera is within 0.1 of its target and 0.5
                // of its rotation.
                if (camera.DistanceToTarget <= 0.1f && camera.RotationDifference <= 0.5f)
                {
                    state = LevelFinishBoardState.WaitingForScore;
                    board.CountScore();
                    ShowButton(true);
                }
                break;
            case LevelFinishBoardState.WaitingForScore:
                if (board.State != LevelProgressHoverBoard.LevelProgressBoardState.Finished)
                {
                    // Returns from Update until the board finishes counting, whether it ran to the
                    // end or was skipped.
                    return;
                }
                // Uses the same Loading guard as skipButtonClicked, so the load is requested once.
                state = LevelFinishBoardState.Loading;
                GameManager.Instance.LoadNextLevel(false);
                break;
            case LevelFinishBoardState.WaitingBeforeLoad:
                break;
            case LevelFinishBoardState.Loading:
                break;
        }
    }
}

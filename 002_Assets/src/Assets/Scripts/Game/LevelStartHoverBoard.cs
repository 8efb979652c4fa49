/*
 * Holds the level start on a board until the player confirms. LevelStarted stops the level timer,
 * focuses the camera on the board, captures input, and swaps the plain rail for an active start
 * button. A button click, or the Action control while this board holds the captured input, calls
 * UnfocusCamera. FocusEnds undoes the setup: it hides the button, releases input and restarts the
 * level timer.
 */
using UnityEngine;

public class LevelStartHoverBoard : Singleton<LevelStartHoverBoard>, IFocusable
{
    private GameObject railRight, railRightButton;

    private Assets.Scripts.Game.GUIButtonObject guiButton;
    private ActiveObject activeObject;
    private bool _handleInput;

    protected override void InitSingleton()
    {
        railRight = FindChildRecursive("RailRight").gameObject;
        railRightButton = FindChildRecursive("RailRightButton").gameObject;

        guiButton = railRightButton.GetComponent<Assets.Scripts.Game.GUIButtonObject>();
        activeObject = railRightButton.GetComponent<ActiveObject>();
        guiButton.OnClicked += startButtonClicked;
        // The button starts hidden, so the plain rail shows until LevelStarted.
        ShowButton(false);
    }

    private void OnDestroy()
    {
        if (guiButton != null)
        {
            // Unsubscribing keeps the button from calling into a destroyed board.
            guiButton.OnClicked -= startButtonClicked;
        }
    }

    private void startButtonClicked(object sender, System.EventArgs e)
    {
        // _handleInput is true only while the button is shown, so clicks outside the start phase
        // do nothing.
        if (_handleInput)
        {
            GameManager.Instance.UnfocusCamera();
        }
    }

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

    public void LevelStarted()
    {
        GameManager.Instance.CountLevelTime = false;
        GameManager.Instance.FocusCamera(this, float.MaxValue, 4f, new Vector3(0f, 1f, 0f));
        GameManager.Instance.ActiveCamera.ResetPosition();
        GameManager.Instance.CaptureInput(this);
        ShowButton(true);
    }

    public void FocusBegins()
    {
    }

    public void FocusEnds()
    {
        ShowButton(false);
        GameManager.Instance.ReleaseInput();
        GameManager.Instance.CountLevelTime = true;
    }

    private void Update()
    {
        if (_handleInput && GameManager.Instance.GetCapturedInput(true) == this && GameManager.Instance.Controls.Action())
        {
            startButtonClicked(null, null);
        }
    }
}

/*
 * Runs the game-mode selection screen. Awake sets the localized labels, and each of three buttons
 * passes a mode number to MainMenu.ModeSelected. With a gamepad, Update moves a wrapping marker
 * over the three rows and maps Action on row 0, 1 or 2 to normal, hardcore or time trial. Cancel
 * presses the back button that is currently shown.
 */
using Assets.Scripts.GUI;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuV2ModeSelection : MonoBehaviour
{
    public Assets.Scripts.GUI.MainMenuV2 MainMenu;
    public GameObject BackButtonA;
    public GameObject BackButtonB;
    public Button BackButtonAButton;
    public Button BackButtonBButton;
    public GameObject ControllerSelectedItem;
    public Text HeaderText;
    public Text NormalModeText;
    public Text TimeTrialModeText;
    public Text HardcoreModeText;
    public Text DescNormalModeText;
    public Text DescTimeTrialModeText;
    public Text DescHardcoreModeText;
    public GameObject NormalModeParent;
    public GameObject TimeTrialModeParent;
    public GameObject HardcoreModeParent;
    [SerializeField]
    private int _controllerItemIndex;

    private void Awake()
    {
        HeaderText.text = "== " + Language.Get("MAINMENU_HEADER_MODESELECTION") + " ==";
        NormalModeText.text = Language.Get("MAINMENU_NORMALMODE");
        TimeTrialModeText.text = Language.Get("MAINMENU_TIMETRIALMODE");
        HardcoreModeText.text = Language.Get("MAINMENU_HARDCOREMODE");
        DescNormalModeText.text = Language.Get("MAINMENU_DESCNORMALMODE");
        DescTimeTrialModeText.text = Language.Get("MAINMENU_DESCTIMETRIALMODE");
        DescHardcoreModeText.text = Language.Get("MAINMENU_DESCHARDCOREMODE");
    }

    public void UpdateGamepad()
    {
        ControllerSelectedItem.SetActive(MainMenuV2.GamePadConnected);
        if (MainMenuV2.GamePadConnected)
        {
            RepositionMarker();
        }
    }

    /// <summary>
    /// Mode numbers passed on are normal 0, hardcore 1 and time trial 2.
    /// </summary>
    public void StartNormal()
    {
        MainMenu.ModeSelected(0);
    }

    public void StartHardcore()
    {
        MainMenu.ModeSelected(1);
    }

    public void StartTimeTrial()
    {
        MainMenu.ModeSelected(2);
    }

    /// <summary>
    /// Wraps the index into 0..2: -1 becomes 2, and 3 becomes 0. Rows are 220 units apart starting
    /// at y=213, so index 1 gives -7 and index 2 gives -227.
    /// </summary>
    private void RepositionMarker()
    {
        const int items = 3;
        _controllerItemIndex = _controllerItemIndex < 0 ? items - 1 : _controllerItemIndex;
        _controllerItemIndex %= items;
        ControllerSelectedItem.transform.localPosition = new Vector3(ControllerSelectedItem.transform.localPosition.x,
            213 - (_controllerItemIndex*220),
            ControllerSelectedItem.transform.localPosition.z);
    }

    private void Update()
    {
        if (!MainMenuV2.GamePadConnected || MainMenuV2.State != MainMenuState.ModeSelection)
        {
            return;
        }

        if (GameManager.Instance.Controls.Down())
        {
            _controllerItemIndex++;
            RepositionMarker();
        }
        if (GameManager.Instance.Controls.Up())
        {
            _controllerItemIndex--;
            RepositionMarker();
        }

        // Action is read once per frame and shared, so only the check matching the current row
        // fires.
        var action = GameManager.Instance.Controls.Action();
        if (action && _controllerItemIndex == 0)
        {
            StartNormal();
        }
        if (action && _controllerItemIndex == 1)
        {
            StartHardcore();
        }
        if (action && _controllerItemIndex == 2)
        {
            StartTimeTrial();
        }

        // Clicks whichever back button is active in the hierarchy, or both if both are active.
        if (GameManager.Instance.Controls.Cancel() || GameManager.Instance.Controls.Menu() ||
            GameManager.Instance.Controls.Back())
        {
            if (BackButtonA.activeInHierarchy)
            {
                BackButtonAButton.onClick.Invoke();
            }
            if (BackButtonB.activeInHierarchy)
            {
                BackButtonBButton.onClick.Invoke();
            }
        }
    }
}

/*
 * Runs the level selection screen. It fills in the selected level's par time, best time, best
 * score and bonus count from the shared level pack, and colours each level button as unlocked,
 * locked or selected. A level that is not accessible gets a purchase dialog instead of its stats.
 * The selection can change through public SetLevelDetails calls, swipe gestures over a screen
 * collider, or gamepad left/right, and each of these routes through SetLevelDetails.
 */
using System;
using Assets.Scripts.GUI;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuV2LevelSelection : MonoBehaviour
{
    public Assets.Scripts.GUI.MainMenuV2 MainMenu;
    public Text ParTime;
    public Text ParTimeValue;
    public Text BestTime;
    public Text BestTimeValue;
    public Text Bonuses;
    public Text BonusesValue;
    public Text BestScore;
    public Text BestScoreValue;
    public Text Description;
    public Text UnlockDesc;
    public Text UnlockBtn;
    public Button ReplayButton;
    public Text ReplayButtonText;
    public Button BackButton;
    public Image BackImage;
    public Sprite[] LoadingScreens;
    public Sprite UnlockedLevelSprite;
    public Sprite LockedLevelSprite;
    public Button[] LevelButtons;
    public GameObject RegularContent;
    public GameObject BuyContentDialog;
    public BoxCollider ScreenCollider;
    /// <summary>
    /// Only swipe gestures are requested from the gesture source.
    /// </summary>
    private static readonly GestureType[] GestureTypes = { GestureType.Swipe };

    private LevelPack _levelPack;
    /// <summary>
    /// Kept equal to the level pack's active index by SetLevelDetails; gamepad input steps it.
    /// </summary>
    [SerializeField] private int _currentLevelIndex = 0;
    private bool _touchOnBoard;

    private void Start()
    {
        SetLevelDetails(_currentLevelIndex);
        LocalizeMenu();
    }

    /// <summary>
    /// Awake caches the level pack before Start runs, because Start's SetLevelDetails call needs
    /// it.
    /// </summary>
    private void Awake()
    {
        _levelPack = LevelPack.Instance;
    }

    private void LocalizeMenu()
    {
        ParTime.text = Language.Get("MAINMENU_PARTIME");
        BestTime.text = Language.Get("MAINMENU_TIME");
        Bonuses.text = Language.Get("MAINMENU_UnlockedBonuses");
        BestScore.text = Language.Get("MAINMENU_SCORE");
        UnlockDesc.text = Language.Get("MAINMENU_UNLOCK_DESC");
        UnlockBtn.text = Language.Get("MAINMENU_UNLOCK_BTN");
    }

    public void SelectMode()
    {
        this.MainMenu.SwitchCameraToModeSelectionFromLevelSelection();
    }

    /// <summary>
    /// Does nothing unless the active level is unlocked in the level pack.
    /// </summary>
    public void LoadSelectedLevel()
    {
        if (_levelPack.IsActiveLevelUnlocked())
        {
            GameManager.Instance.LoadLevel(_levelPack.GetActiveLevelSceneIndex(), true);
        }
    }

    /// <summary>
    /// The level pack must accept the index, or an exception is thrown before any UI changes.
    /// Accessible buttons get the unlocked sprite in white and others the locked sprite in grey;
    /// the selected button is amber in both cases.
    /// </summary>
    public void SetLevelDetails(int levelIndex)
    {
        if (!_levelPack.SetActiveLevelIndex(levelIndex))
        {
            throw new Exception("Incorrect level index");
        }
        _currentLevelIndex = levelIndex;
        for (int i = 0; i < LevelButtons.Length; i++)
        {
            if (GameManager.Instance.IsLevelAccessible(i))
            {
                LevelButtons[i].GetComponent<Image>().sprite = UnlockedLevelSprite;
                LevelButtons[i].GetComponent<Image>().color = i == levelIndex
                    ? new Color(0.725f, 0.5f, 0.0f)
                    : Color.white;
            }
            else
            {
                LevelButtons[i].GetComponent<Image>().sprite = LockedLevelSprite;
                LevelButtons[i].GetComponent<Image>().color = i == levelIndex
                    ? new Color(0.725f, 0.5f, 0.0f)
                    : new Color(0.5f, 0.5f, 0.5f);
            }
        }
        // LoadingScreens needs an entry for every level index the pack accepts.
        BackImage.sprite = LoadingScreens[levelIndex];

        // An inaccessible level shows only the buy dialog and returns before any stats are filled
        // in.
        if (!GameManager.Instance.IsLevelAccessible(levelIndex))
        {
            RegularContent.SetActive(false);
            BuyContentDialog.SetActive(true);
            return;
        }
        RegularContent.SetActive(true);
        BuyContentDialog.SetActive(false);
       
        // The replay button and real description need the level pack's unlocked check, which is
        // separate from the GameManager accessibility check above.
        if (_levelPack.IsActiveLevelUnlocked())
        {
            ReplayButton.gameObject.SetActive(true);
        }
        else
        {
            ReplayButton.gameObject.SetActive(false);
        }

        if (_levelPack.IsActiveLevelUnlocked())
        {
            // The key is built from the one-based index: index 0 gives "MAINMENU_DESC_L01".
            Description.text = Language.Get("MAINMENU_DESC_L0" + (levelIndex + 1));
        }
        else
        {
            Description.text = "01001110101 011010 010000101 010101";
        }
        var replay = Language.Get("MAINMENU_REPLAYCONFIRM");
        var levelName = Language.Get(_levelPack.Levels[levelIndex].NameID);
        ReplayButtonText.text = "[ " + replay + " " + levelName + " ]";
        ParTimeValue.text = _levelPack.Levels[levelIndex].ParTime + string.Empty;
        var bestTime = _levelPack.GetActiveLevelBestTime();
        // Prints minutes:seconds.hundredths, where Milliseconds/10 turns 457 ms into 45, so 1 min
        // 5 s 457 ms shows "01:05.45".
        BestTimeValue.text = String.Format("{0:00}:{1:00}.{2:00}", bestTime.Minutes, bestTime.Seconds,
            bestTime.Milliseconds/10);
        var bestScore = _levelPack.GetActiveLevelBestScore();

        // Digit grouping follows the current culture, and a score of zero still prints as "0".
        BestScoreValue.text = bestScore.ToString("#,##0");
        BonusesValue.text = _levelPack.GetActiveLevelBonusesState().Unlocked + " / " +
                            _levelPack.GetActiveLevelBonusesState().Count;
    }

    public void PurchaseContent()
    {
        SellerioStoreHandler.PurchaseMoreLevels();
    }

    private void Update()
    {
        // A left swipe moves to the next level and a right swipe to the previous one; at either
        // end the method returns, which also skips gamepad handling for that frame.
        if (Singleton<Gestures>.Exists && Gestures.GestureAvailable)
        {
            Gesture? gesture = Gestures.GetGesture(GestureTypes);

            if (gesture != null && gesture.HasValue)
            {
                int newIndex;
                if (gesture.Value.SwipeDirection == TKSwipeDirection.Left)
                {
                    if (_levelPack.LevelIndex == _levelPack.Levels.Count - 1)
                    {
                        return;
                    }
                    newIndex = _levelPack.LevelIndex + 1;
                }
                else if (gesture.Value.SwipeDirection == TKSwipeDirection.Right)
                {
                    if (_levelPack.LevelIndex == 0)
                    {
                        return;
                    }
                    newIndex = _levelPack.LevelIndex - 1;
                }
                else
                {
                    return;
                }
                // The swipe counts only if a ray from the main camera through the gesture position
                // hits ScreenCollider within 100 units.
                Ray ray = Camera.main.ScreenPointToRay(gesture.Value.Position.Vec3XY(1.0f));
                RaycastHit hit;
                if (ScreenCollider.Raycast(ray, out hit, 100.0f))
                {
                    SetLevelDetails(newIndex);
                }
            }
        }

        if (!MainMenuV2.GamePadConnected || MainMenuV2.State != Assets.Scripts.GUI.MainMenuState.LevelSelection)
        {
            return;
        }
        // Gamepad left/right clamp at the first and last level instead of wrapping.
        if (GameManager.Instance.Controls.Left())
        {
            _currentLevelIndex--;
            _currentLevelIndex = _currentLevelIndex < 0 ? 0 : _currentLevelIndex;
            SetLevelDetails(_currentLevelIndex);
        }
        if (GameManager.Instance.Controls.Right())
        {
            _currentLevelIndex++;
            _currentLevelIndex = _currentLevelIndex >= _levelPack.Levels.Count
                ? _levelPack.Levels.Count - 1
                : _currentLevelIndex;
            SetLevelDetails(_currentLevelIndex);
        }
        // Action on an accessible level clicks the replay button; on an inaccessible one it starts
        // the purchase.
        if (GameManager.Instance.Controls.Action())
        {
            if (GameManager.Instance.IsLevelAccessible(_currentLevelIndex))
            {
                ReplayButton.onClick.Invoke();
            }
            else
            {
                PurchaseContent();
            }
        }
        if (GameManager.Instance.Controls.Cancel() || GameManager.Instance.Controls.Menu() ||
            GameManager.Instance.Controls.Back())
        {
            BackButton.onClick.Invoke();
        }
    }
}

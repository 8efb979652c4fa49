/*
 * Runs the Extras menu screen: it sets the localized labels, starts level and remove-ads
 * purchases, redeems promo codes, rolls the credits and opens achievements. Start subscribes to
 * store and promo-code server events and OnDestroy removes the same handlers. A redemption is sent
 * by TryRedeem and finished later by one of the two server callbacks. With a gamepad, Update moves
 * a marker over four list rows. Picking the redeem row opens an on-screen digit keyboard, and
 * Update then switches to keyboard navigation until that keyboard is closed.
 */
using Assets.Scripts.GUI;
using Soomla.Store;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MainMenuV2Extras : MonoBehaviour
{
    /// <summary>
    /// Product ids matched against the id the promo-code server returns on success; any other id is
    /// treated as a failed redemption.
    /// </summary>
    private const string PromoCodeUnlockAll = "unlock_all";
    private const string PromoCodeUnlockLevels = "unlock_levels";
    private const string PromoCodeUnlockGfx = "unlock_gfx";
    public Button BackButton;
    public InputField redeemCodeInput;
    public GameObject ControllerSelectedItem;
    public GameObject ControllerSelectedItemOSK;
    public Credits Credits;
    public Text HeaderText;
    public Text UnlockText;
    public Text RedeemText;
    public Text CreditsText;
    public Text AchievementsText;
    public Text RedeemKeyboard;
    public Button AdsButton;
    public Button UnlockButton;
    public Button AchievementsButton;
    public GameObject AdsParent;
    public GameObject UnlockParent;
    public GameObject CreditsParent;
    public GameObject AchievemetnsParent;
    public GameObject OnScreenKeyboard;
    public Button[] OnScreenKeyboardButtons;
    public MainMenuV2Options OptionsScreen;
    [SerializeField]
    private int _controllerItemIndex = 0;
    /// <summary>
    /// Set when a request is sent and cleared by either server callback; TryRedeem returns early
    /// while it is set, so only one request is pending at a time.
    /// </summary>
    private bool checkingCode;
    /// <summary>
    /// Highlighted digit column on the on-screen keyboard, 0 to 9, used directly as an index into
    /// OnScreenKeyboardButtons.
    /// </summary>
    private int _oskIndexH;
    /// <summary>
    /// Keyboard marker row: 0 is the digit row, 1 submits, 2 cancels.
    /// </summary>
    private int _oskIndexV;
    /// <summary>
    /// Chooses which branch of Update handles navigation, and makes Cancel/Back close the keyboard
    /// instead of leaving the screen.
    /// </summary>
    private bool _oskIsOpen;

    /// <summary>
    /// Returns when remove-ads is already owned, so repeated presses never start a second purchase.
    /// </summary>
    public void RemoveAdsClick()
    {
        if (SellerioStoreHandler.IsRemoveAdsPurchased())
        {
            return;
        }
        SellerioStoreHandler.PurchaseRemoveAds();
    }

    public void PurchaseLevelsClick()
    {
        if (SellerioStoreHandler.IsMoreLevelsPurchased())
        {
            return;
        }
        SellerioStoreHandler.PurchaseMoreLevels();
    }

    /// <summary>
    /// If the store finished initializing before this screen started, its initialized event will
    /// not fire again, so the buttons are refreshed here directly.
    /// </summary>
    private void Start()
    {
        HeaderText.text = "== " + Language.Get("MAINMENU_HEADER_EXTRAS") + " ==";
        UnlockText.text = Language.Get("MAINMENU_UNLOCKLEVELS");
        RedeemText.text = Language.Get("MAINMENU_REDEEMCODE");
        CreditsText.text = Language.Get("MAINMENU_SHOWCREDITS");
        AchievementsText.text = Language.Get("MAINMENU_ACHIEVEMENTS");
        OnScreenKeyboard.SetActive(false);
        StoreEvents.OnSoomlaStoreInitialized += OnSoomlaStoreInitialized;
        StoreEvents.OnItemPurchased += OnSoomlaItemPurchased;
        if (SoomlaStore.Initialized)
        {
            UpdatePurchaseButtons();
        }
        PromoCodeServer.instance.OnCodeRedeemSuccess += OnCodeRedeemSuccess;
        PromoCodeServer.instance.OnCodeRedeemFailure += OnCodeRedeemFailure;
    }

    private void OnSoomlaStoreInitialized()
    {
        UpdatePurchaseButtons();
    }

    private void OnSoomlaItemPurchased(PurchasableVirtualItem item, string custom)
    {
        UpdatePurchaseButtons();
    }

    /// <summary>
    /// Greys out and disables the unlock-levels row once it is owned, then resets the marker to row
    /// 0. As a result, every store event and every redemption moves the gamepad selection back to
    /// the redeem row.
    /// </summary>
    public void UpdatePurchaseButtons()
    {
        var unlockLevelPurchased = SellerioStoreHandler.IsMoreLevelsPurchased();
        UnlockText.color = unlockLevelPurchased ? Color.grey : Color.white;
        UnlockButton.interactable = !unlockLevelPurchased;
        _controllerItemIndex = 0;
        RepositionMarker();
    }

    private void OnDestroy()
    {
        PromoCodeServer.instance.OnCodeRedeemSuccess -= OnCodeRedeemSuccess;
        PromoCodeServer.instance.OnCodeRedeemFailure -= OnCodeRedeemFailure;
        StoreEvents.OnSoomlaStoreInitialized -= OnSoomlaStoreInitialized;
        StoreEvents.OnItemPurchased -= OnSoomlaItemPurchased;
    }

    /// <summary>
    /// Called when gamepad presence changes. The redeem label reads "&gt;&gt;" when pressing it
    /// opens the keyboard, and "[OK]" when pressing it submits the typed field.
    /// </summary>
    public void UpdateGamepad()
    {
        ControllerSelectedItem.SetActive(MainMenuV2.GamePadConnected);
        if (MainMenuV2.GamePadConnected)
        {
            RepositionMarker();
        }
        RedeemKeyboard.text = MainMenuV2.GamePadConnected ? ">>" : "[OK]";
    }

    /// <summary>
    /// The server reports the product tied to the code. Each known id grants its content and clears
    /// the field, and an unknown id shows the failure text. The buttons are refreshed at the end,
    /// so a levels unlock greys out its row straight away.
    /// </summary>
    private void OnCodeRedeemSuccess(string productId)
    {
        checkingCode = false;
        if (PromoCodeUnlockAll.Equals(productId))
        {
            RedeemText.text = Language.Get("MAINMENU_REDEEM_LEVELS_ADS");
            redeemCodeInput.text = string.Empty;
            SellerioStoreHandler.GiveMoreLevels();
            SellerioStoreHandler.GiveRemoveAds();
        }
        else if (PromoCodeUnlockLevels.Equals(productId))
        {
            RedeemText.text = Language.Get("MAINMENU_REDEEM_LEVELS");
            redeemCodeInput.text = string.Empty;
            SellerioStoreHandler.GiveMoreLevels();
        }
        else if (PromoCodeUnlockGfx.Equals(productId))
        {
            RedeemText.text = Language.Get("MAINMENU_REDEEM_GFX");
            redeemCodeInput.text = string.Empty;
            // Sets both the saved game state and the live GameManager flags, so the graphics
            // options apply to the running game, then refreshes the options screen and saves.
            GameState.UnlockGfxOptions = true;
            GameState.UsePostprocessEffects = true;
            GameManager.Instance.UsePostprocess = true;
            GameState.UseSpecularShaders = true;
            GameManager.Instance.UseSpecularShaders = true;
            OptionsScreen.PostProcessEffects.enabled = true;
            OptionsScreen.UpdateOptionsDisplay();
            GameState.SaveData();
        }
        else
        {
            RedeemText.text = Language.Get("MAINMENU_REDEEM_FAIL");
            redeemCodeInput.text = string.Empty;
        }
        UpdatePurchaseButtons();
    }

    /// <summary>
    /// Swaps colours on the chosen key (dark background, white label) and resets every other key to
    /// white with a dark label; each button needs a Text child.
    /// </summary>
    private void OskHighlight(int index)
    {
        for (int i = 0; i < OnScreenKeyboardButtons.Length; i++)
        {
            if (i != index)
            {
                var buttonColors = OnScreenKeyboardButtons[i].colors;
                buttonColors.normalColor = Color.white;
                OnScreenKeyboardButtons[i].colors = buttonColors;
                var label = OnScreenKeyboardButtons[i].GetComponentInChildren<Text>();
                label.color = new Color32(50, 50, 50, 255);
            }
            else
            {
                var buttonColors = OnScreenKeyboardButtons[i].colors;
                buttonColors.normalColor = new Color32(50, 50, 50, 255);
                OnScreenKeyboardButtons[i].colors = buttonColors;
                var label = OnScreenKeyboardButtons[i].GetComponentInChildren<Text>();
                label.color = Color.white;
            }
        }
    }

    /// <summary>
    /// Clears the busy flag so another code can be tried, and appends the server's message to the
    /// localized error text.
    /// </summary>
    private void OnCodeRedeemFailure(string errorMsg)
    {
        checkingCode = false;
        RedeemText.text = Language.Get("MAINMENU_REDEEM_ERROR") + " " + errorMsg;
        redeemCodeInput.text = string.Empty;
    }

    /// <summary>
    /// Starts with an empty field and the marker on digit 0, and hides the list marker while the
    /// keyboard is open.
    /// </summary>
    private void OpenOSK()
    {
        _oskIsOpen = true;
        redeemCodeInput.text = string.Empty;
        RedeemText.text = string.Empty;
        _oskIndexH = _oskIndexV = 0;
        // Uses the same 200-unit row spacing as the list marker: row 0 sits at y=200, row 1 at 0
        // and row 2 at -200.
        ControllerSelectedItemOSK.transform.localPosition =
            new Vector3(ControllerSelectedItemOSK.transform.localPosition.x, 200 - (_oskIndexV * 200),
                ControllerSelectedItemOSK.transform.localPosition.z);
        ControllerSelectedItem.SetActive(false);
        OnScreenKeyboard.SetActive(true);
        OskHighlight(_oskIndexH);
    }

    public void CloseOSK()
    {
        _oskIsOpen = false;
        ControllerSelectedItem.SetActive(true);
        OnScreenKeyboard.SetActive(false);
    }

    /// <summary>
    /// Button names must be "Button" followed by a digit, so "Button7" appends "7" and moves the
    /// highlight to column 7. int.Parse throws if the rest of the name is not a number.
    /// </summary>
    public void OnScreenKeyboardPressed(Button button)
    {
        redeemCodeInput.text += button.name.Replace("Button", string.Empty);
        _oskIndexH = int.Parse(button.name.Replace("Button", string.Empty));
        OskHighlight(_oskIndexH);
    }

    /// <summary>
    /// A gamepad cannot type into the field directly, so it gets the on-screen keyboard; otherwise
    /// the text already typed is submitted.
    /// </summary>
    public void RedeemCodeClick()
    {
        if (MainMenuV2.GamePadConnected)
        {
            OpenOSK();
        }
        else
        {
            TryRedeem();
        }
    }

    /// <summary>
    /// An empty field or a pending request makes this return with no change. The field is cleared
    /// and a wait message shown before the request is sent; the outcome arrives through
    /// OnCodeRedeemSuccess or OnCodeRedeemFailure.
    /// </summary>
    private void TryRedeem()
    {
        if (checkingCode)
        {
            return;
        }
        var code = redeemCodeInput.text;
        if (code.Equals(string.Empty))
        {
            return;
        }
        checkingCode = true;
        RedeemText.text = Language.Get("MAINMENU_REDEEM_WAIT");
        redeemCodeInput.text = string.Empty;
        if (Debug.isDebugBuild)
        {
            Debug.Log("Trying to redeem code: " + code);
        }
        PromoCodeServer.instance.RedeemPromoCode(code);
    }

    /// <summary>
    /// Wraps the index into 0..3: -1 becomes 3, and 4 becomes 0 through the modulo. Each row sits
    /// 200 units lower than the last, so index 2 gives y=-200.
    /// </summary>
    private void RepositionMarker()
    {
        const int items = 4;
        _controllerItemIndex = _controllerItemIndex < 0 ? items - 1 : _controllerItemIndex;
        _controllerItemIndex %= items;
        ControllerSelectedItem.transform.localPosition = new Vector3(ControllerSelectedItem.transform.localPosition.x,
            200 - (_controllerItemIndex*200),
            ControllerSelectedItem.transform.localPosition.z);
    }

    private void CancelRedeemOSK()
    {
        redeemCodeInput.text = string.Empty;
        RedeemText.text = Language.Get("MAINMENU_REDEEMCODE");
        CloseOSK();
    }

    /// <summary>
    /// Gamepad input is handled only while this screen is the current menu state and the credits
    /// are not rolling.
    /// </summary>
    private void Update()
    {
        if (!MainMenuV2.GamePadConnected || MainMenuV2.State != MainMenuState.Extras ||
            Credits.GetState() == CreditsState.Rolling)
        {
            return;
        }
        if (_oskIsOpen)
        {
            // Left and right act only on the digit row, wrapping 0 to 9 in both directions.
            if (_oskIndexV == 0 && GameManager.Instance.Controls.Left())
            {
                _oskIndexH--;
                if (_oskIndexH < 0)
                {
                    _oskIndexH = 9;
                }
                OskHighlight(_oskIndexH);
            }
            if (_oskIndexV == 0 && GameManager.Instance.Controls.Right())
            {
                _oskIndexH++;
                if (_oskIndexH > 9)
                {
                    _oskIndexH = 0;
                }
                OskHighlight(_oskIndexH);
            }
            // Up and down wrap through the three keyboard rows (0, 1, 2).
            if (GameManager.Instance.Controls.Up())
            {
                _oskIndexV--;
                if (_oskIndexV < 0)
                {
                    _oskIndexV = 2;
                }
                ControllerSelectedItemOSK.transform.localPosition =
                    new Vector3(ControllerSelectedItemOSK.transform.localPosition.x, 200 - (_oskIndexV*200),
                        ControllerSelectedItemOSK.transform.localPosition.z);
            }
            if (GameManager.Instance.Controls.Down())
            {
                _oskIndexV++;
                if (_oskIndexV > 2)
                {
                    _oskIndexV = 0;
                }
                ControllerSelectedItemOSK.transform.localPosition =
                    new Vector3(ControllerSelectedItemOSK.transform.localPosition.x, 200 - (_oskIndexV*200),
                        ControllerSelectedItemOSK.transform.localPosition.z);
            }
            // Invokes the highlighted key's click event, the same path a pointer press takes.
            if (_oskIndexV == 0 && GameManager.Instance.Controls.Action())
            {
                OnScreenKeyboardButtons[_oskIndexH].onClick.Invoke();
            }
            // Submits the typed digits and closes the keyboard; the result text appears once the
            // server answers.
            if (_oskIndexV == 1 && GameManager.Instance.Controls.Action())
            {
                TryRedeem();
                CloseOSK();
            }
            if (_oskIndexV == 2 && GameManager.Instance.Controls.Action())
            {
                CancelRedeemOSK();
            }
        }
        else
        {
            if (GameManager.Instance.Controls.Down())
            {
                _controllerItemIndex++;
                // When levels are owned, row 1 is skipped in both directions: down from 0 goes 1 →
                // 2, and up from 2 goes 1 → 0.
                if (_controllerItemIndex == 1 && SellerioStoreHandler.IsMoreLevelsPurchased())
                {
                    _controllerItemIndex++;
                }
                RepositionMarker();
            }
            if (GameManager.Instance.Controls.Up())
            {
                _controllerItemIndex--;
                if (_controllerItemIndex == 1 && SellerioStoreHandler.IsMoreLevelsPurchased())
                {
                    _controllerItemIndex--;
                }
                RepositionMarker();
            }
            // Left, Right and Action each activate the selected row.
            if (GameManager.Instance.Controls.Left() || GameManager.Instance.Controls.Right() ||
                GameManager.Instance.Controls.Action())
            {
                if (_controllerItemIndex == 0)
                {
                    RedeemCodeClick();
                }
                if (_controllerItemIndex == 1)
                {
                    PurchaseLevelsClick();
                }
                if (_controllerItemIndex == 2)
                {
                    RollCreditsClick();
                }
                if (_controllerItemIndex == 3)
                {
                    AchievementsButton.onClick.Invoke();
                }
            }
        }
        // With the keyboard open, Cancel only closes it; a second press leaves the screen through
        // the back button.
        if (GameManager.Instance.Controls.Cancel() || GameManager.Instance.Controls.Menu() ||
            GameManager.Instance.Controls.Back())
        {
            if (_oskIsOpen)
            {
                CancelRedeemOSK();
            }
            else
            {
                BackButton.onClick.Invoke();
            }
        }
    }

    /// <summary>
    /// The credits object is activated before playing, and Update ignores gamepad input while they
    /// roll.
    /// </summary>
    public void RollCreditsClick()
    {
        Credits.gameObject.SetActive(true);
        Credits.Play();
    }
}

/*
 * Runs the main menu's options screen, where two sliders set sound-effect and music volume and two
 * toggles switch specular shaders and post-processing. Each change is written to GameState and
 * pushed to the MusicManager or GameManager singleton. Awake attaches the slider listeners, syncs
 * audio and hides the graphics rows unless GameState.UnlockGfxOptions is set. While a gamepad is
 * connected and the menu is in the Options state, Update moves a marker over the rows through
 * _controllerItemIndex and RepositionMarker. It sends left, right, action and back inputs to the
 * same handlers the mouse uses.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.GUI;

public class MainMenuV2Options : MonoBehaviour
{
    public Button BackButton;
    public GameObject ControllerSelectedItem;
    public Slider SoundSlider;
    public Slider MusicSlider;
    public Text HeaderText;
    public Text SoundText;
    public Text MusicText;
    public Text SpecularText;
    public Text PostprocessText;
    public Text ButtonSpecularText;
    public Text ButtonPostprocessText;
    public GameObject SpecularParent;
    public GameObject PostprocessParent;
    /// <summary>
    /// Component whose enabled flag TogglePostProcess sets along with the GameManager setting.
    /// </summary>
    public ColorGradingLUT PostProcessEffects; // LUT

    /// <summary>
    /// Row the gamepad marker sits on: 0 is sound, 1 is music, 2 is specular and 3 is post-process;
    /// only rows 0 and 1 can be reached while graphics options are locked.
    /// </summary>
    [SerializeField]
    private int _controllerItemIndex;

    void Awake()
    {
        // The listeners are attached before the slider values are set below, so those assignments
        // can already fire the handlers.
        SoundSlider.onValueChanged.AddListener(ChangeSoundVolume);
        MusicSlider.onValueChanged.AddListener(ChangeMusicVolume);
        Singleton<MusicManager>.Instance.MusicVolume = GameState.MusicVolume / 100f;
        Singleton<MusicManager>.Instance.SfxVolume = GameState.SfxVolume / 100f;
        // Rounds down to a multiple of 10, matching the gamepad step. For example, a stored 57
        // gives 50, and because the listener is already attached, a changed slider value writes 50
        // back into GameState.SfxVolume.
        SoundSlider.value = (float)(Math.Floor(GameState.SfxVolume / 10f) * 10);
        MusicSlider.value = (float)(Math.Floor(GameState.MusicVolume / 10f) * 10);

        // While graphics options are locked, the rows are hidden and both effects are forced off
        // in GameState and GameManager, so a saved "on" does not carry over.
        if (!GameState.UnlockGfxOptions)
        {
            SpecularParent.SetActive(false);
            PostprocessParent.SetActive(false);
            GameState.UseSpecularShaders = false;
            Singleton<GameManager>.Instance.UseSpecularShaders = false;
            GameState.UsePostprocessEffects = false;
            Singleton<GameManager>.Instance.UsePostprocess = false;
        }

        HeaderText.text = "== " + Language.Get("MAINMENU_HEADER_OPTIONS") + " ==";
        SoundText.text = Language.Get("MAINMENU_SFXLEVEL");
        MusicText.text = Language.Get("MAINMENU_MUSICLEVEL");
        SpecularText.text = Language.Get("MAINMENU_SPECULARITY");
        PostprocessText.text = Language.Get("MAINMENU_POSTPROCESS");
        ButtonSpecularText.text = GameState.UseSpecularShaders ? Language.Get("MAINMENU_ON") : Language.Get("MAINMENU_OFF");
        ButtonPostprocessText.text = GameState.UsePostprocessEffects ? Language.Get("MAINMENU_ON") : Language.Get("MAINMENU_OFF");
    }

    /// <summary>
    /// Re-reads the unlock flag and the current settings so the screen matches GameState after it
    /// has changed elsewhere.
    /// </summary>
    public void UpdateOptionsDisplay()
    {
        var gfxOptionsUnlocked = GameState.UnlockGfxOptions;
        SpecularParent.SetActive(gfxOptionsUnlocked);
        PostprocessParent.SetActive(gfxOptionsUnlocked);

        ButtonSpecularText.text = GameState.UseSpecularShaders ? Language.Get("MAINMENU_ON") : Language.Get("MAINMENU_OFF");
        ButtonPostprocessText.text = GameState.UsePostprocessEffects ? Language.Get("MAINMENU_ON") : Language.Get("MAINMENU_OFF");

    }

    /// <summary>
    /// Shows the marker only while a gamepad is connected and snaps it to the current row.
    /// </summary>
    public void UpdateGamepad()
    {
        ControllerSelectedItem.SetActive(MainMenuV2.GamePadConnected);
        if (MainMenuV2.GamePadConnected)
        {
            RepositionMarker();
        }
    }

    private void ChangeSoundVolume(float value)
    {
        // The slider value (0–100) is stored as an int, and MusicManager is given a 0–1 fraction;
        // for example, 70 becomes 0.7.
        GameState.SfxVolume = (int)value;
        Singleton<MusicManager>.Instance.SfxVolume = GameState.SfxVolume / 100f;
        Debug.Log("AUDIO: changing sfx level to " + GameState.SfxVolume);
    }

    private void ChangeMusicVolume(float value)
    {
        GameState.MusicVolume = (int)value;
        Singleton<MusicManager>.Instance.MusicVolume = GameState.MusicVolume / 100f;
        Debug.Log("AUDIO: changing music level to " + GameState.MusicVolume);
    }

    /// <summary>
    /// Flips the setting, copies it to GameManager and relabels the button from the new value.
    /// </summary>
    public void ToggleSpecular()
    {
        GameState.UseSpecularShaders = !GameState.UseSpecularShaders;
        Singleton<GameManager>.Instance.UseSpecularShaders = GameState.UseSpecularShaders;
        ButtonSpecularText.text = Singleton<GameManager>.Instance.UseSpecularShaders ? Language.Get("MAINMENU_ON") : Language.Get("MAINMENU_OFF");
    }

    public void TogglePostProcess()
    {
        GameState.UsePostprocessEffects = !GameState.UsePostprocessEffects;
        Singleton<GameManager>.Instance.UsePostprocess = GameState.UsePostprocessEffects;
        ButtonPostprocessText.text = Singleton<GameManager>.Instance.UsePostprocess ? Language.Get("MAINMENU_ON") : Language.Get("MAINMENU_OFF");
        // Also enables or disables the LUT component so the effect changes at once.
        PostProcessEffects.enabled = GameState.UsePostprocessEffects;
    }

    /// <summary>
    /// Brings the index back within the row count, then places the marker 200 units lower for each
    /// row, starting at 213.
    /// </summary>
    private void RepositionMarker()
    {
        if (GameState.UnlockGfxOptions)
        {
            // An index of -1 (Up from row 0) becomes 3, and %4 turns 4 (Down from row 3) into 0,
            // so the marker cycles; row 2 sits at y = 213 - 400 = -187.
            _controllerItemIndex = _controllerItemIndex < 0 ? 3 : _controllerItemIndex;
            _controllerItemIndex %= 4;
            ControllerSelectedItem.transform.localPosition = new Vector3(
                ControllerSelectedItem.transform.localPosition.x,
                213 - (_controllerItemIndex * 200),
                ControllerSelectedItem.transform.localPosition.z);
        }
        else
        {
            // Cycles the same way over the two volume rows only: -1 becomes 1 and 2 becomes 0.
            _controllerItemIndex = _controllerItemIndex < 0 ? 1 : _controllerItemIndex;
            _controllerItemIndex %= 2;
            ControllerSelectedItem.transform.localPosition = new Vector3(
                ControllerSelectedItem.transform.localPosition.x,
                213 - (_controllerItemIndex * 200),
                ControllerSelectedItem.transform.localPosition.z);
        }
    }

    void Update()
    {
        // Input is ignored unless a gamepad is connected and the main menu is showing Options.
        if (!MainMenuV2.GamePadConnected || MainMenuV2.State != MainMenuState.Options)
        {
            return;
        }

        if (Singleton<GameManager>.Instance.Controls.Down())
        {
            _controllerItemIndex++;
            RepositionMarker();
        }

        if (Singleton<GameManager>.Instance.Controls.Up())
        {
            _controllerItemIndex--;
            RepositionMarker();
        }

        // Left and right step a volume slider by 10. The Slider keeps the value inside its set
        // range and then fires the volume handler. On rows 2 and 3, either direction just toggles
        // the setting.
        if (Singleton<GameManager>.Instance.Controls.Left())
        {
            if (_controllerItemIndex == 0)
            {
                SoundSlider.value -= 10;
            }

            if (_controllerItemIndex == 1)
            {
                MusicSlider.value -= 10;
            }

            if (_controllerItemIndex == 2)
            {
                ToggleSpecular();
            }

            if (_controllerItemIndex == 3)
            {
                TogglePostProcess();
            }
        }

        if (Singleton<GameManager>.Instance.Controls.Right())
        {
            if (_controllerItemIndex == 0)
            {
                SoundSlider.value += 10;
            }

            if (_controllerItemIndex == 1)
            {
                MusicSlider.value += 10;
            }

            if (_controllerItemIndex == 2)
            {
                ToggleSpecular();
            }

            if (_controllerItemIndex == 3)
            {
                TogglePostProcess();
            }
        }

        // Action is read once per frame and acts only on the toggle rows; the sliders respond only
        // to left and right.
        var actionPressed = Singleton<GameManager>.Instance.Controls.Action();

        if (actionPressed && _controllerItemIndex == 2)
        {
            ToggleSpecular();
        }

        if (actionPressed && _controllerItemIndex == 3)
        {
            TogglePostProcess();
        }

        // Cancel, menu or back each fire the back button's click event, reusing whatever leaving
        // the screen is wired to.
        if (Singleton<GameManager>.Instance.Controls.Cancel() || Singleton<GameManager>.Instance.Controls.Menu() || Singleton<GameManager>.Instance.Controls.Back())
        {
            BackButton.onClick.Invoke();
        }
    }
}

/*
 * Lets held buttons step the sound-effect and music volumes, which GameState stores as whole
 * percentages, and mirrors each change to the on-screen labels and to the MusicManager singleton.
 * Awake wires the four long-press events and finds the two value labels by child name. It then
 * pushes the saved volumes to the MusicManager, so playback matches the labels before any button
 * is used.
 */
using UnityEngine;

public class MainMenuSoundSettings : GameBaseBehaviour 
{
	public GUIButtonLongPress SoundsDown;
	public GUIButtonLongPress SoundsUp;
    public GUIButtonLongPress MusicDown;
    public GUIButtonLongPress MusicUp;

	private TextMesh _sfxValue;
    private TextMesh _musicValue;

	protected override void Awake() 
	{
		SoundsDown.ButtonHeld += SoundsDown_ButtonHeld;
		SoundsUp.ButtonHeld += SoundsUp_ButtonHeld;
        MusicDown.ButtonHeld += MusicDown_ButtonHeld;
        MusicUp.ButtonHeld += MusicUp_ButtonHeld;

		_sfxValue = Radical.FindChildIncludingDeactivated(transform, "SfxValue").gameObject.GetComponent<TextMesh>();
		_sfxValue.text = GameState.SfxVolume + "%";

        _musicValue = Radical.FindChildIncludingDeactivated(transform, "MusicValue").gameObject.GetComponent<TextMesh>();
        _musicValue.text = GameState.MusicVolume + "%";
        
        // The cast to float keeps the division fractional: a stored 37 becomes 0.37f, where
        // integer division would give 0 for every value below 100.
        Singleton<MusicManager>.Instance.MusicVolume = (float) GameState.MusicVolume / 100f;
        Singleton<MusicManager>.Instance.SfxVolume = (float) GameState.SfxVolume / 100f;
	}

    /// <summary>
    /// Each ButtonHeld event moves the value by one, and the check keeps it within 0 to 100, so
    /// holding up at 100 changes nothing. The other three handlers follow the same pattern for
    /// their own value.
    /// </summary>
    void MusicUp_ButtonHeld(object sender, System.EventArgs e)
    {
        if (GameState.MusicVolume < 100)
        {
            GameState.MusicVolume++;
            _musicValue.text = GameState.MusicVolume + "%";
            Singleton<MusicManager>.Instance.MusicVolume = (float)GameState.MusicVolume / 100f;
        }
    }

    void MusicDown_ButtonHeld(object sender, System.EventArgs e)
    {
        if (GameState.MusicVolume > 0)
        {
            GameState.MusicVolume--;
            _musicValue.text = GameState.MusicVolume + "%";
            Singleton<MusicManager>.Instance.MusicVolume = (float)GameState.MusicVolume / 100f;
        }
    }

    void SoundsUp_ButtonHeld(object sender, System.EventArgs e)
    {
        if (GameState.SfxVolume < 100)
        {
            GameState.SfxVolume++;
            _sfxValue.text = GameState.SfxVolume + "%";
            Singleton<MusicManager>.Instance.SfxVolume = (float) GameState.SfxVolume / 100f;
        }
    }

    void SoundsDown_ButtonHeld(object sender, System.EventArgs e)
    {
        if (GameState.SfxVolume > 0)
        {
            GameState.SfxVolume--;
            _sfxValue.text = GameState.SfxVolume + "%";
            Singleton<MusicManager>.Instance.SfxVolume = (float) GameState.SfxVolume / 100f;
        }
    }
}

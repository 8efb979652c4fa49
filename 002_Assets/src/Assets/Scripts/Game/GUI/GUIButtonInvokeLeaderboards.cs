/*
 * A GUIButton whose click plays a sound, signs in to Play Game Services when needed and opens the
 * leaderboards; this replaces GUIButton's own click routing and press animation.
 */
using Assets.Scripts.Game;
using Prime31;
using UnityEngine;
using Object = System.Object;

public class GUIButtonInvokeLeaderboards : GUIButton
{
    public AudioSource AudioClick;
    public MeshRenderer[] VisibleParts;

    protected override void Start()
    {
        base.Start();
    }

    void OnDestroy()
    {
    }

    void UpdateGuiVisibilityEventHandler(UpdateGuiVisibilityEvent data)
    {
        // The parts are shown only when no cinematics or menu are on screen, no gamepad is
        // connected and the GUI is allowed.
        bool visible = !GameManager.Instance.CinematicsDisplayed &&
                       !GameManager.Instance.MenuDisplayed &&
                       !GameManager.Instance.GamepadConnected &&
                       GameManager.Instance.AllowGUI;

        for (int i = 0; i < VisibleParts.Length; i++)
        {
            VisibleParts[i].enabled = visible;
        }
    }

    public override void Clicked()
    {
        AudioClick.Play();
        	
        // authenticate is not awaited; showLeaderboards is called right after it.
        if( !PlayGameServices.isSignedIn() )
        	PlayGameServices.authenticate();

        PlayGameServices.showLeaderboards();
    }
}

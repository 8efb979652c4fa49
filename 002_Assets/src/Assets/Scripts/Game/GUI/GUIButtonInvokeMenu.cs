/*
 * A GUIButton that opens the in-game menu from a tap or whenever the Controls report the menu
 * input. Its renderers are hidden while cinematics, a menu or the level-finished screen are shown,
 * while a gamepad is connected, or when the GUI is not allowed. Visibility is recomputed on every
 * UpdateGuiVisibilityEvent.
 */
using Assets.Scripts.Events;
using Assets.Scripts.Game;
using Assets.Scripts.Managers;
using UnityEngine;
using Event = System.Object;

public class GUIButtonInvokeMenu : GUIButton
{
    public AudioSource AudioClick;
    public MeshRenderer[] VisibleParts;

    protected override void Start()
    {
        // Start is overridden without calling base, so this button is not deactivated. The handler
        // then runs once with null to set the initial visibility.
        EventManager.Register<UpdateGuiVisibilityEvent>(UpdateGuiVisibilityEventHandler);

        UpdateGuiVisibilityEventHandler(null);
    }

    void OnDestroy()
    {
        // Pairs with the registration in Start, so a destroyed button receives no more visibility
        // events.
        EventManager.Unregister<UpdateGuiVisibilityEvent>(UpdateGuiVisibilityEventHandler);
    }

    void UpdateGuiVisibilityEventHandler(UpdateGuiVisibilityEvent data)
    {
        bool visible = !GameManager.Instance.CinematicsDisplayed && 
                       !GameManager.Instance.MenuDisplayed &&
                       !GameManager.Instance.GamepadConnected &&
                       !GameManager.Instance.LevelFinishedDisplayed &&
                       GameManager.Instance.AllowGUI;

        for (int i = 0; i < VisibleParts.Length; i++)
        {
            VisibleParts[i].enabled = visible;
        }
    }

    public override void Clicked()
    {
        AudioClick.Play();
        EventManager.FireEvent(new DisplayMenuEvent(this,MenuInGameType.InGamemenu));
    }

    private void Update()
    {
        // Only the renderers are hidden, so this poll keeps opening the menu while the button is
        // invisible.
        if (GameManager.Instance.Controls.Menu())
        {
            Clicked();
        }
    }
}

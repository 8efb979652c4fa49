/*
 * Main menu screens; MainScreen is zero, so it is the default.
 */
namespace Assets.Scripts.GUI
{
    public enum MainMenuState
    {
        MainScreen,
        LevelSelection,
        Options,
        Extras,
        ModeSelection,
        Achievements
    }
}

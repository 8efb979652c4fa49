/*
 * Credits progress states; BeforeRolling is zero, so it is the default before rolling starts.
 */
namespace Assets.Scripts.GUI
{
    public enum CreditsState
    {
        BeforeRolling,
        Rolling
    }
}

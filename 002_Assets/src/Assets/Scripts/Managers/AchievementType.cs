/*
 * Achievement identifiers; None is zero, so a default or unassigned value names no real
 * achievement.
 */
namespace Assets.Scripts.Managers
{
    public enum AchievementType
    {
        None,
        ObeyedOrders,
        SmallSavior,
        DangerousDrillings,
        PartedPathways,
        AbhorrentAbyss,
        TeslaTrouble,
        TrickyTunnels,
        CruelConfrontation,
        AFriendInNeed,
        TheGreatEscape,
        Birdie,
        Condor
    }
}

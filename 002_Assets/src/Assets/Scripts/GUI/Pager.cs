/*
 * Holds ten fixed gameplay tips in a static array named LoadingQuotes; nothing here picks which
 * tip to show.
 */
namespace Assets.Scripts.GUI
{
    public static class Pager
    {
        /// <summary>
        /// The strings are literal text, not language keys, and readonly fixes only the array
        /// reference, not its elements.
        /// </summary>
        public static readonly string[] LoadingQuotes =
        {
            "Tap where Sellerio should go.",
            "Swipe up to jump, swipe down to sneak.",
            "Catchers chase what they see and hear. Keep out of their sight.",
            "Searchlights raise the alarm. Wait in the dark until they pass.",
            "Hide behind covers and in boxes when a catcher comes by.",
            "Scanners save your progress.",
            "An alarm dies down after a while if nobody finds you.",
            "Rescue the woblings: every one adds to your score.",
            "Hack machines to open the way.",
            "Pinch to zoom. Use the pan control to look around."
        };
    }
}

/*
 * Event carrying an in-game menu type, which is set once at construction.
 */
namespace Assets.Scripts.Events
{
    public class DisplayMenuEvent : BaseEvent
    {
        public DisplayMenuEvent(object sender, MenuInGameType menuType) : base(sender)
        {
            MenuType = menuType;
        }

        public MenuInGameType MenuType { get; private set; }
    }
}

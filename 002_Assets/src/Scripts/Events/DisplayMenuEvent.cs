namespace Assets.Scripts.Events
{
    /// <summary> Opens the in-game menu of the given type. </summary>
    public class DisplayMenuEvent : BaseEvent
    {
        public DisplayMenuEvent(object sender, MenuInGameType menuType) : base(sender)
        {
            MenuType = menuType;
        }

        public MenuInGameType MenuType { get; private set; }
    }
}

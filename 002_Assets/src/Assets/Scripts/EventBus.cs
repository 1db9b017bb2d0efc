namespace Fusion
{
    /// <summary>
    /// The framework's event bus: the same kind of bus as the game's, with an instance of its own.
    /// </summary>
    public class EventBus : global::EventBus
    {
        private static EventBus instance;

        public static new EventBus Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new EventBus();
                }
                return instance;
            }
        }
    }
}

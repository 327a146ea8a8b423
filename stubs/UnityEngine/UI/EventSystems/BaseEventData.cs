// Stand-in for uGUI's BaseEventData (UnityEngine.EventSystems): the event data handed to the handlers.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
        }

        // The event system the event belongs to.
        internal EventSystem eventSystem { get; }
    }
}

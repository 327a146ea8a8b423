/*
 * Delegate taking one BaseEventData; code that imports both System and this namespace must qualify
 * EventHandler.
 */
namespace ProjectBase.Event
{
    public delegate void EventHandler(BaseEventData eventData);
}

/*
 * Concrete, empty payload type that EventCenter passes on to handlers.
 */
namespace ProjectBase.Event
{
    public class BaseEventData : AbstractEventData
    {
    }
}

/*
 * Empty base type for event payloads; its protected constructor allows instances only through
 * subclasses.
 */
namespace ProjectBase.Event
{
    public abstract class AbstractEventData
    {
        protected AbstractEventData() { }
    }
}

/*
 * Publisher whose Publish discards every event it is given and does nothing.
 */
namespace DbscanImplementation.Eventing
{
    public class EmptyDbscanEventPublisher : IDbscanEventPublisher
    {
        public void Publish<TQ>(TQ @event)
        {
            return;
        }
    }
}

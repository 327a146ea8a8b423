// Stand-in for the DBSCAN library's IDbscanEventPublisher (DbscanImplementation.Eventing): receives the events of
// a clustering run (ComputeStarted, ComputeFinished).
namespace DbscanImplementation.Eventing
{
    public interface IDbscanEventPublisher
    {
        void Publish<TQ>(TQ @event);
    }
}

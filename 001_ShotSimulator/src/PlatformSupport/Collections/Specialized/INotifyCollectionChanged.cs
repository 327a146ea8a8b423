/*
 * Interface exposing one CollectionChanged event of type NotifyCollectionChangedEventHandler.
 */
namespace PlatformSupport.Collections.Specialized
{
    public interface INotifyCollectionChanged
    {
        event NotifyCollectionChangedEventHandler CollectionChanged;
    }
}

/*
 * Handler signature for collection changes, taking a sender and NotifyCollectionChangedEventArgs.
 */
namespace PlatformSupport.Collections.Specialized
{
    public delegate void NotifyCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e);
}

namespace PlatformSupport.Collections.Specialized
{
    /// <summary>
    /// The change a CollectionChanged event reports.
    /// </summary>
    public class NotifyCollectionChangedEventArgs : System.EventArgs
    {
        public NotifyCollectionChangedAction Action { get; }

        public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action)
        {
            Action = action;
        }
    }
}

/*
 * An ObservableCollection whose CollectionChanged event can be observed from several threads. Each
 * subscriber is notified in turn. If a subscriber's target is a DispatcherObject owned by another
 * thread, its handler is run synchronously on that object's dispatcher at DataBind priority. All
 * other handlers run directly on the thread that changed the collection. Only CollectionChanged is
 * dispatched this way; property-change notifications from the base class are not.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Melralor.Public.Common
{
    public class ObservableCollectionFT2<T> : ObservableCollection<T>
    {
        /// <summary>
        /// The override keeps its own handler list, which the loop below reads instead of the base
        /// event.
        /// </summary>
        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            using (BlockReentrancy())
            {
                NotifyCollectionChangedEventHandler eventHandler = CollectionChanged;
                if (eventHandler == null)
                    return;

                Delegate[] delegates = eventHandler.GetInvocationList();
                // Walk thru invocation list
                foreach (NotifyCollectionChangedEventHandler handler in delegates)
                {
                    DispatcherObject dispatcherObject = handler.Target as DispatcherObject;
                    // If the subscriber is a DispatcherObject and different thread
                    if (dispatcherObject != null && dispatcherObject.CheckAccess() == false)
                    {
                        // Invoke handler in the target dispatcher's thread
                        dispatcherObject.Dispatcher.Invoke(DispatcherPriority.DataBind, handler, this, e);
                    }
                    else // Execute handler as is
                        handler(this, e);
                }
            }
        }
    }
}

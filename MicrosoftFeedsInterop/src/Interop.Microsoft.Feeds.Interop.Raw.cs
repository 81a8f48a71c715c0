/*
 * Connects .NET delegates to the COM connection-point events of two feed interfaces by creating
 * one sink object per subscribed handler. The sink helpers implement the COM event interfaces, and
 * each callback forwards to the one delegate field that is set, if any. The event provider wraps a
 * connection-point container that it receives at construction. On the first subscription it looks
 * up the connection point and advises a new sink with it. It keeps every advised sink in a list so
 * that removal can find the sink by delegate equality and unadvise it by cookie, and it releases
 * the connection point when the last sink goes. All subscribe and unsubscribe calls lock on the
 * provider instance.
 */
namespace Microsoft.Feeds.Interop {
    /// <summary>
    /// Receives IFeedEvents callbacks from COM and forwards each one to a managed delegate.
    /// ClassInterfaceType.None keeps COM from seeing a generated class interface, so callers reach
    /// the sink only through the interfaces it implements. FHidden hides the type in type-library
    /// browsers.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public sealed class IFeedEvents_SinkHelper : IFeedEvents {
        /// <summary>
        /// One slot per event. The provider fills exactly one slot in each sink it creates, so the
        /// other slots stay null and their callbacks do nothing.
        /// </summary>
        public IFeedEvents_ErrorEventHandler m_ErrorDelegate;
        public IFeedEvents_FeedDeletedEventHandler m_FeedDeletedDelegate;
        public IFeedEvents_FeedRenamedEventHandler m_FeedRenamedDelegate;
        public IFeedEvents_FeedUrlChangedEventHandler m_FeedUrlChangedDelegate;
        public IFeedEvents_FeedMovedEventHandler m_FeedMovedDelegate;
        public IFeedEvents_FeedDownloadingEventHandler m_FeedDownloadingDelegate;
        public IFeedEvents_FeedDownloadCompletedEventHandler m_FeedDownloadCompletedDelegate;
        public IFeedEvents_FeedItemCountChangedEventHandler m_FeedItemCountChangedDelegate;
        /// <summary>
        /// Holds the cookie returned by IConnectionPoint.Advise for this sink. The provider passes
        /// it back to Unadvise to end this one subscription, so each sink's value must stay
        /// unchanged once it is stored.
        /// </summary>
        public int m_dwCookie;
        /// <summary>
        /// Every advised sink receives every callback on the interface, so this null check is how a
        /// sink created for another event ignores Error.
        /// </summary>
        public void Error() {
            if ((this.m_ErrorDelegate != null)) {
                this.m_ErrorDelegate();
            }
        }
        
        /// <summary>
        /// Passes the single string argument through unchanged. The check-then-invoke pattern here
        /// is the same in every callback below.
        /// </summary>
        public void FeedDeleted(string a) {
            if ((this.m_FeedDeletedDelegate != null)) {
                this.m_FeedDeletedDelegate(a);
            }
        }
        
        /// <summary>
        /// Both strings are forwarded in the order COM supplied them. The handler receives the pair
        /// exactly as the source sent it, with no reordering or validation.
        /// </summary>
        public void FeedRenamed(string a, string b) {
            if ((this.m_FeedRenamedDelegate != null)) {
                this.m_FeedRenamedDelegate(a, b);
            }
        }
        
        public void FeedUrlChanged(string a) {
            if ((this.m_FeedUrlChangedDelegate != null)) {
                this.m_FeedUrlChangedDelegate(a);
            }
        }
        
        public void FeedMoved(string a, string b) {
            if ((this.m_FeedMovedDelegate != null)) {
                this.m_FeedMovedDelegate(a, b);
            }
        }
        
        public void FeedDownloading(string a) {
            if ((this.m_FeedDownloadingDelegate != null)) {
                this.m_FeedDownloadingDelegate(a);
            }
        }
        
        /// <summary>
        /// The FEEDS_DOWNLOAD_ERROR value is passed through as received. No mapping or exception is
        /// raised here, so the handler must interpret it.
        /// </summary>
        public void FeedDownloadCompleted(string a, FEEDS_DOWNLOAD_ERROR b) {
            if ((this.m_FeedDownloadCompletedDelegate != null)) {
                this.m_FeedDownloadCompletedDelegate(a, b);
            }
        }
        
        /// <summary>
        /// The integer is forwarded without range checks. A negative or zero count reaches the
        /// handler as it came.
        /// </summary>
        public void FeedItemCountChanged(string a, int b) {
            if ((this.m_FeedItemCountChangedDelegate != null)) {
                this.m_FeedItemCountChangedDelegate(a, b);
            }
        }
        
        /// <summary>
        /// Internal, so only this assembly can create sinks. A new sink starts with cookie 0 and no
        /// delegates until the provider advises it and stores the real cookie and one handler.
        /// </summary>
        internal IFeedEvents_SinkHelper() {
            this.m_dwCookie = 0;
            this.m_ErrorDelegate = null;
            this.m_FeedDeletedDelegate = null;
            this.m_FeedRenamedDelegate = null;
            this.m_FeedUrlChangedDelegate = null;
            this.m_FeedMovedDelegate = null;
            this.m_FeedDownloadingDelegate = null;
            this.m_FeedDownloadCompletedDelegate = null;
            this.m_FeedItemCountChangedDelegate = null;
        }
    }
    
    internal sealed partial class IFeedEvents_EventProvider : IFeedEvents_Event, System.IDisposable {
        /// <summary>
        /// The provider gets this container from its constructor, and it is never reset. Init uses
        /// it each time the connection point has to be looked up again after a full release.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Holds one sink per active subscription, in subscription order, across all eight event
        /// types. It is null before the first add and again after the last remove, and Init
        /// recreates it.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Null means not yet looked up or released after the last unsubscribe. The add methods
        /// test this field, not the list, to decide whether Init must run.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// Finds the connection point for the event interface identified by the GUID below, then
        /// starts an empty sink list. It is called only under the lock from an add method when the
        /// connection point is null.
        /// </summary>
        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint tmpConnectionPoint = null;
            // Builds the interface identifier from a sixteen-byte array, the length the Guid
            // byte-array constructor requires. This is the identifier passed to
            // FindConnectionPoint.
            System.Guid tmpIID = new System.Guid(new byte[] {
                        153,
                        92,
                        243,
                        171,
                        129,
                        6,
                        234,
                        71,
                        154,
                        140,
                        20,
                        54,
                        163,
                        117,
                        169,
                        158});
            // If the container has no connection point for this identifier, the failure surfaces
            // as an exception from the add method. The connection point then stays null, so the
            // next add tries again.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref tmpIID, out tmpConnectionPoint);
            this.m_ConnectionPoint = ((System.Runtime.InteropServices.ComTypes.IConnectionPoint)(tmpConnectionPoint));
            // A fresh list replaces any null left by the last removal, so sinks from an earlier
            // round of subscriptions are never carried over.
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        /// <summary>
        /// Subscribes one Error handler by advising a new sink. Adding the same delegate twice
        /// creates two sinks with two cookies, and the handler then runs twice per event.
        /// </summary>
        public void add_Error(IFeedEvents_ErrorEventHandler handler) {
            // Locks the provider instance, so a concurrent remove cannot release the connection
            // point between the null check and Advise.
            lock (this) {
                IFeedEvents_SinkHelper eventSink;
                System.Int32 cookie = 0;
                // Covers both the first subscription and any subscription after a full release. In
                // either case Init restores the connection point and the list together.
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                eventSink = new IFeedEvents_SinkHelper();
                // The COM source receives the sink here and returns the cookie that identifies
                // this connection.
                this.m_ConnectionPoint.Advise(eventSink, out cookie);
                // The cookie must be stored before the sink is added to the list, because removal
                // unadvises with exactly this value.
                eventSink.m_dwCookie = cookie;
                eventSink.m_ErrorDelegate = handler;
                // The sink is listed only after Advise returns, so an Advise that throws leaves
                // the list unchanged.
                this.m_aEventSinkHelpers.Add(eventSink);
            }
        }
        
        /// <summary>
        /// Removes at most one sink: the first one in list order whose Error slot equals the
        /// handler by Delegate.Equals. A handler that was never added, or a null handler, matches
        /// nothing and changes nothing.
        /// </summary>
        public void remove_Error(IFeedEvents_ErrorEventHandler handler) {
            lock (this) {
                // A null list means nothing is subscribed, so there is nothing to unadvise.
                if ((this.m_aEventSinkHelpers != null)) {
                    // Count is taken before any removal. The check further down relies on this
                    // pre-removal value.
                    System.Int32 count = this.m_aEventSinkHelpers.Count;
                    System.Int32 i = 0;
                    if ((0 < count)) {
                        do  {
                            IFeedEvents_SinkHelper eventSink = ((IFeedEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                            // Only the Error slot is compared. A sink created for another event
                            // has null here and is skipped even if it holds the same method.
                            if ((((eventSink.m_ErrorDelegate != null) 
                                        && eventSink.m_ErrorDelegate.Equals(handler)) 
                                        == true)) {
                                // The sink is dropped from the list before Unadvise is called. If
                                // Unadvise throws, the list no longer holds that sink.
                                this.m_aEventSinkHelpers.RemoveAt(i);
                                this.m_ConnectionPoint.Unadvise(eventSink.m_dwCookie);
                                // Example: with two sinks, count is 2, so after removing one the
                                // method breaks and keeps the connection point. With one sink,
                                // count is 1, so the list is now empty and the code falls through
                                // to release.
                                if ((count > 1)) {
                                    break;
                                }
                                // Releases the runtime wrapper's reference to the connection point
                                // once no sinks remain.
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                // Nulling both fields returns the provider to its initial state,
                                // so the next add runs Init again against the stored container.
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            i = (i + 1);
                        }
                        while ((i < count));
                    }
                }
            }
        }
        
        /// <summary>
        /// Same pattern as add_Error, storing the handler in the FeedDeleted slot. Other event
        /// types share the same list and connection point.
        /// </summary>
        public void add_FeedDeleted(IFeedEvents_FeedDeletedEventHandler handler) {
            lock (this) {
                IFeedEvents_SinkHelper eventSink;
                System.Int32 cookie = 0;
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                eventSink = new IFeedEvents_SinkHelper();
                this.m_ConnectionPoint.Advise(eventSink, out cookie);
                eventSink.m_dwCookie = cookie;
                eventSink.m_FeedDeletedDelegate = handler;
                this.m_aEventSinkHelpers.Add(eventSink);
            }
        }
        
        /// <summary>
        /// A FeedDeleted handler added twice needs two remove calls, because each call removes only
        /// the first matching sink.
        /// </summary>
        public void remove_FeedDeleted(IFeedEvents_FeedDeletedEventHandler handler) {
            lock (this) {
                if ((this.m_aEventSinkHelpers != null)) {
                    System.Int32 count = this.m_aEventSinkHelpers.Count;
                    System.Int32 i = 0;
                    if ((0 < count)) {
                        do  {
                            IFeedEvents_SinkHelper eventSink = ((IFeedEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                            // Delegate.Equals treats two delegates as equal when their type,
                            // target and method match, so a new delegate over the same method and
                            // target still finds the sink.
                            if ((((eventSink.m_FeedDeletedDelegate != null) 
                                        && eventSink.m_FeedDeletedDelegate.Equals(handler)) 
                                        == true)) {
                                this.m_aEventSinkHelpers.RemoveAt(i);
                                this.m_ConnectionPoint.Unadvise(eventSink.m_dwCookie);
                                if ((count > 1)) {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            i = (i + 1);
                        }
                        while ((i < count));
                    }
                }
            }
        }
        
        /// <summary>
        /// Sinks are appended in subscription order across all event types. A FeedRenamed sink may
        /// therefore sit anywhere in the shared list.
        /// </summary>
        public void add_FeedRenamed(IFeedEvents_FeedRenamedEventHandler handler) {
            lock (this) {
                IFeedEvents_SinkHelper eventSink;
                System.Int32 cookie = 0;
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                eventSink = new IFeedEvents_SinkHelper();
                this.m_ConnectionPoint.Advise(eventSink, out cookie);
                eventSink.m_dwCookie = cookie;
                eventSink.m_FeedRenamedDelegate = handler;
                this.m_aEventSinkHelpers.Add(eventSink);
            }
        }
        
        /// <summary>
        /// Each removal shifts later sinks down by one. Breaking right after RemoveAt keeps the
        /// loop from reading past the shortened list.
        /// </summary>
        public void remove_FeedRenamed(IFeedEvents_FeedRenamedEventHandler handler) {
            lock (this) {
                if ((this.m_aEventSinkHelpers != null)) {
                    System.Int32 count = this.m_aEventSinkHelpers.Count;
                    System.Int32 i = 0;
                    if ((0 < count)) {
                        do  {
                            IFeedEvents_SinkHelper eventSink = ((IFeedEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                            if ((((eventSink.m_FeedRenamedDelegate != null) 
                                        && eventSink.m_FeedRenamedDelegate.Equals(handler)) 
                                        == true)) {
                                this.m_aEventSinkHelpers.RemoveAt(i);
                                this.m_ConnectionPoint.Unadvise(eventSink.m_dwCookie);
                                if ((count > 1)) {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            i = (i + 1);
                        }
                        while ((i < count));
                    }
                }
            }
        }
        
        /// <summary>
        /// Stores the handler in the FeedUrlChanged slot. The source calls FeedUrlChanged on every
        /// advised sink, and only this sink acts on it.
        /// </summary>
        public void add_FeedUrlChanged(IFeedEvents_FeedUrlChangedEventHandler handler) {
            lock (this) {
                IFeedEvents_SinkHelper eventSink;
                System.Int32 cookie = 0;
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                eventSink = new IFeedEvents_SinkHelper();
                this.m_ConnectionPoint.Advise(eventSink, out cookie);
                eventSink.m_dwCookie = cookie;
                eventSink.m_FeedUrlChangedDelegate = handler;
                this.m_aEventSinkHelpers.Add(eventSink);
            }
        }
        
        /// <summary>
        /// Unsubscribes a FeedUrlChanged handler. Matching and release follow remove_Error, using
        /// this event's slot.
        /// </summary>
        public void remove_FeedUrlChanged(IFeedEvents_FeedUrlChangedEventHandler handler) {
            lock (this) {
                if ((this.m_aEventSinkHelpers != null)) {
                    System.Int32 count = this.m_aEventSinkHelpers.Count;
                    System.Int32 i = 0;
                    if ((0 < count)) {
                        do  {
                            IFeedEvents_SinkHelper eventSink = ((IFeedEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                            if ((((eventSink.m_FeedUrlChangedDelegate != null) 
                                        && eventSink.m_FeedUrlChangedDelegate.Equals(handler)) 
                                        == true)) {
                                this.m_aEventSinkHelpers.RemoveAt(i);
                                this.m_ConnectionPoint.Unadvise(eventSink.m_dwCookie);
                                if ((count > 1)) {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            i = (i + 1);
                        }
                        while ((i < count));
                    }
                }
            }
        }
        
        /// <summary>
        /// The FeedMoved handler receives both string arguments that the sink forwards.
        /// </summary>
        public void add_FeedMoved(IFeedEvents_FeedMovedEventHandler handler) {
            lock (this) {
                IFeedEvents_SinkHelper eventSink;
                System.Int32 cookie = 0;
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                eventSink = new IFeedEvents_SinkHelper();
                this.m_ConnectionPoint.Advise(eventSink, out cookie);
                eventSink.m_dwCookie = cookie;
                eventSink.m_FeedMovedDelegate = handler;
                this.m_aEventSinkHelpers.Add(eventSink);
            }
        }
        
        /// <summary>
        /// Release depends on the total sink count, not the count for one event. Example: with one
        /// Error sink and one FeedMoved sink, count is 2, so removing the FeedMoved sink keeps the
        /// connection point open for the Error sink.
        /// </summary>
        public void remove_FeedMoved(IFeedEvents_FeedMovedEventHandler handler) {
            lock (this) {
                if ((this.m_aEventSinkHelpers != null)) {
                    System.Int32 count = this.m_aEventSinkHelpers.Count;
                    System.Int32 i = 0;
                    if ((0 < count)) {
                        do  {
                            IFeedEvents_SinkHelper eventSink = ((IFeedEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                            if ((((eventSink.m_FeedMovedDelegate != null) 
                                        && eventSink.m_FeedMovedDelegate.Equals(handler)) 
                                        == true)) {
                                this.m_aEventSinkHelpers.RemoveAt(i);
                                this.m_ConnectionPoint.Unadvise(eventSink.m_dwCookie);
                                if ((count > 1)) {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            i = (i + 1);
                        }
                        while ((i < count));
                    }
                }
            }
        }
        
        /// <summary>
        /// Stores the handler in the FeedDownloading slot and advises a new sink for it.
        /// </summary>
        public void add_FeedDownloading(IFeedEvents_FeedDownloadingEventHandler handler) {
            lock (this) {
                IFeedEvents_SinkHelper eventSink;
                System.Int32 cookie = 0;
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                eventSink = new IFeedEvents_SinkHelper();
                this.m_ConnectionPoint.Advise(eventSink, out cookie);
                eventSink.m_dwCookie = cookie;
                eventSink.m_FeedDownloadingDelegate = handler;
                this.m_aEventSinkHelpers.Add(eventSink);
            }
        }
        
        /// <summary>
        /// Unsubscribes a FeedDownloading handler. If no sink matches, the loop runs through all
        /// count entries and exits without changes.
        /// </summary>
        public void remove_FeedDownloading(IFeedEvents_FeedDownloadingEventHandler handler) {
            lock (this) {
                if ((this.m_aEventSinkHelpers != null)) {
                    System.Int32 count = this.m_aEventSinkHelpers.Count;
                    System.Int32 i = 0;
                    if ((0 < count)) {
                        do  {
                            IFeedEvents_SinkHelper eventSink = ((IFeedEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                            if ((((eventSink.m_FeedDownloadingDelegate != null) 
                                        && eventSink.m_FeedDownloadingDelegate.Equals(handler)) 
                                        == true)) {
                                this.m_aEventSinkHelpers.RemoveAt(i);
                                this.m_ConnectionPoint.Unadvise(eventSink.m_dwCookie);
                                if ((count > 1)) {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            i = (i + 1);
                        }
                        while ((i < count));
                    }
                }
            }
        }
        
        /// <summary>
        /// The handler registered here receives the feed string and the FEEDS_DOWNLOAD_ERROR value
        /// unchanged.
        /// </summary>
        public void add_FeedDownloadCompleted(IFeedEvents_FeedDownloadCompletedEventHandler handler) {
            lock (this) {
                IFeedEvents_SinkHelper eventSink;
                System.Int32 cookie = 0;
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                eventSink = new IFeedEvents_SinkHelper();
                this.m_ConnectionPoint.Advise(eventSink, out cookie);
                eventSink.m_dwCookie = cookie;
                eventSink.m_FeedDownloadCompletedDelegate = handler;
                this.m_aEventSinkHelpers.Add(eventSink);
            }
        }
        
        /// <summary>
        /// Removing the last remaining sink of any kind, including this one, releases the
        /// connection point and clears the list.
        /// </summary>
        public void remove_FeedDownloadCompleted(IFeedEvents_FeedDownloadCompletedEventHandler handler) {
            lock (this) {
                if ((this.m_aEventSinkHelpers != null)) {
                    System.Int32 count = this.m_aEventSinkHelpers.Count;
                    System.Int32 i = 0;
                    if ((0 < count)) {
                        do  {
                            IFeedEvents_SinkHelper eventSink = ((IFeedEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                            if ((((eventSink.m_FeedDownloadCompletedDelegate != null) 
                                        && eventSink.m_FeedDownloadCompletedDelegate.Equals(handler)) 
                                        == true)) {
                                this.m_aEventSinkHelpers.RemoveAt(i);
                                this.m_ConnectionPoint.Unadvise(eventSink.m_dwCookie);
                                if ((count > 1)) {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            i = (i + 1);
                        }
                        while ((i < count));
                    }
                }
            }
        }
        
        /// <summary>
        /// Stores the handler in the FeedItemCountChanged slot. The integer count reaches it
        /// unchanged through the sink.
        /// </summary>
        public void add_FeedItemCountChanged(IFeedEvents_FeedItemCountChangedEventHandler handler) {
            lock (this) {
                IFeedEvents_SinkHelper eventSink;
                System.Int32 cookie = 0;
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                eventSink = new IFeedEvents_SinkHelper();
                this.m_ConnectionPoint.Advise(eventSink, out cookie);
                eventSink.m_dwCookie = cookie;
                eventSink.m_FeedItemCountChangedDelegate = handler;
                this.m_aEventSinkHelpers.Add(eventSink);
            }
        }
        
        /// <summary>
        /// Unsubscribes a FeedItemCountChanged handler. The list-order matching and the single-sink
        /// release rule are the same as in the other remove methods.
        /// </summary>
        public void remove_FeedItemCountChanged(IFeedEvents_FeedItemCountChangedEventHandler handler) {
            lock (this) {
                if ((this.m_aEventSinkHelpers != null)) {
                    System.Int32 count = this.m_aEventSinkHelpers.Count;
                    System.Int32 i = 0;
                    if ((0 < count)) {
                        do  {
                            IFeedEvents_SinkHelper eventSink = ((IFeedEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                            if ((((eventSink.m_FeedItemCountChangedDelegate != null) 
                                        && eventSink.m_FeedItemCountChangedDelegate.Equals(handler)) 
                                        == true)) {
                                this.m_aEventSinkHelpers.RemoveAt(i);
                                this.m_ConnectionPoint.Unadvise(eventSink.m_dwCookie);
                                if ((count > 1)) {
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                            i = (i + 1);
                        }
                        while ((i < count));
                    }
                }
            }
        }
        
        /// <summary>
        /// A null container is stored as null, and the first add then fails inside Init. A non-null
        /// object that does not support IConnectionPointContainer makes this cast throw
        /// InvalidCastException.
        /// </summary>
        public IFeedEvents_EventProvider(object container) {
            this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(container));
        }
        
        /// <summary>
        /// Runs the class's finalization logic directly, then tells the garbage collector to skip
        /// the finalizer, so that cleanup does not run a second time for this instance.
        /// </summary>
        public void Dispose() {
            this.Finalize();
            System.GC.SuppressFinalize(this);
        }
    }
    
    /// <summary>
    /// Receives IFeedFolderEvents callbacks from COM and forwards each one to its matching
    /// delegate. It follows the same conventions as the feed sink above: no class interface for
    /// COM, and hidden in type-library browsers.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public sealed class IFeedFolderEvents_SinkHelper : IFeedFolderEvents {
        /// <summary>
        /// Sixteen delegate slots, covering both folder-level events and feed events raised through
        /// a folder. Any slot left null turns its callback into a no-op.
        /// </summary>
        public IFeedFolderEvents_ErrorEventHandler m_ErrorDelegate;
        public IFeedFolderEvents_FolderAddedEventHandler m_FolderAddedDelegate;
        public IFeedFolderEvents_FolderDeletedEventHandler m_FolderDeletedDelegate;
        public IFeedFolderEvents_FolderRenamedEventHandler m_FolderRenamedDelegate;
        public IFeedFolderEvents_FolderMovedFromEventHandler m_FolderMovedFromDelegate;
        public IFeedFolderEvents_FolderMovedToEventHandler m_FolderMovedToDelegate;
        public IFeedFolderEvents_FolderItemCountChangedEventHandler m_FolderItemCountChangedDelegate;
        public IFeedFolderEvents_FeedAddedEventHandler m_FeedAddedDelegate;
        public IFeedFolderEvents_FeedDeletedEventHandler m_FeedDeletedDelegate;
        public IFeedFolderEvents_FeedRenamedEventHandler m_FeedRenamedDelegate;
        public IFeedFolderEvents_FeedUrlChangedEventHandler m_FeedUrlChangedDelegate;
        public IFeedFolderEvents_FeedMovedFromEventHandler m_FeedMovedFromDelegate;
        public IFeedFolderEvents_FeedMovedToEventHandler m_FeedMovedToDelegate;
        public IFeedFolderEvents_FeedDownloadingEventHandler m_FeedDownloadingDelegate;
        public IFeedFolderEvents_FeedDownloadCompletedEventHandler m_FeedDownloadCompletedDelegate;
        public IFeedFolderEvents_FeedItemCountChangedEventHandler m_FeedItemCountChangedDelegate;
        /// <summary>
        /// Holds the Advise cookie for this sink. This is the value Unadvise needs to disconnect
        /// it.
        /// </summary>
        public int m_dwCookie;
        /// <summary>
        /// Called with no arguments. The handler runs only if it was assigned to this sink.
        /// </summary>
        public void Error() {
            if ((this.m_ErrorDelegate != null)) {
                this.m_ErrorDelegate();
            }
        }
        
        public void FolderAdded(string a) {
            if ((this.m_FolderAddedDelegate != null)) {
                this.m_FolderAddedDelegate(a);
            }
        }
        
        public void FolderDeleted(string a) {
            if ((this.m_FolderDeletedDelegate != null)) {
                this.m_FolderDeletedDelegate(a);
            }
        }
        
        public void FolderRenamed(string a, string b) {
            if ((this.m_FolderRenamedDelegate != null)) {
                this.m_FolderRenamedDelegate(a, b);
            }
        }
        
        /// <summary>
        /// FolderMovedFrom and FolderMovedTo each forward two strings in the order COM sends them.
        /// These are two separate callbacks with separate slots.
        /// </summary>
        public void FolderMovedFrom(string a, string b) {
            if ((this.m_FolderMovedFromDelegate != null)) {
                this.m_FolderMovedFromDelegate(a, b);
            }
        }
        
        public void FolderMovedTo(string a, string b) {
            if ((this.m_FolderMovedToDelegate != null)) {
                this.m_FolderMovedToDelegate(a, b);
            }
        }
        
        /// <summary>
        /// The folder's string and integer count are forwarded as received, with no validation.
        /// </summary>
        public void FolderItemCountChanged(string a, int b) {
            if ((this.m_FolderItemCountChangedDelegate != null)) {
                this.m_FolderItemCountChangedDelegate(a, b);
            }
        }
        
        public void FeedAdded(string a) {
            if ((this.m_FeedAddedDelegate != null)) {
                this.m_FeedAddedDelegate(a);
            }
        }
        
        public void FeedDeleted(string a) {
            if ((this.m_FeedDeletedDelegate != null)) {
                this.m_FeedDeletedDelegate(a);
            }
        }
        
        public void FeedRenamed(string a, string b) {
            if ((this.m_FeedRenamedDelegate != null)) {
                this.m_FeedRenamedDelegate(a, b);
            }
        }
        
        public void FeedUrlChanged(string a) {
            if ((this.m_FeedUrlChangedDelegate != null)) {
                this.m_FeedUrlChangedDelegate(a);
            }
        }
        
        /// <summary>
        /// Feed moves come as separate from and to callbacks here, each with its own slot and two
        /// string arguments.
        /// </summary>
        public void FeedMovedFrom(string a, string b) {
            if ((this.m_FeedMovedFromDelegate != null)) {
                this.m_FeedMovedFromDelegate(a, b);
            }
        }
        
        public void FeedMovedTo(string a, string b) {
            if ((this.m_FeedMovedToDelegate != null)) {
                this.m_FeedMovedToDelegate(a, b);
            }
        }
        
        public void FeedDownloading(string a) {
            if ((this.m_FeedDownloadingDelegate != null)) {
                this.m_FeedDownloadingDelegate(a);
            }
        }
        
        /// <summary>
        /// The download-error value is forwarded as received, exactly as in the feed sink.
        /// </summary>
        public void FeedDownloadCompleted(string a, FEEDS_DOWNLOAD_ERROR b) {
            if ((this.m_FeedDownloadCompletedDelegate != null)) {
                this.m_FeedDownloadCompletedDelegate(a, b);
            }
        }
        
        public void FeedItemCountChanged(string a, int b) {
            if ((this.m_FeedItemCountChangedDelegate != null)) {
                this.m_FeedItemCountChangedDelegate(a, b);
            }
        }
        
        /// <summary>
        /// Internal constructor, so only this assembly creates sinks. Every slot starts null and
        /// the cookie starts at 0 until a caller advises the sink and stores the cookie that Advise
        /// returns.
        /// </summary>
        internal IFeedFolderEvents_SinkHelper() {
            this.m_dwCookie = 0;
            this.m_ErrorDelegate = null;
            this.m_FolderAddedDelegate = null;
            this.m_FolderDeletedDelegate = null;
            this.m_FolderRenamedDelegate = null;
            this.m_FolderMovedFromDelegate = null;
            this.m_FolderMovedToDelegate = null;
            this.m_FolderItemCountChangedDelegate = null;
            this.m_FeedAddedDelegate = null;
            this.m_FeedDeletedDelegate = null;
            this.m_FeedRenamedDelegate = null;
            this.m_FeedUrlChangedDelegate = null;
            this.m_FeedMovedFromDelegate = null;
            this.m_FeedMovedToDelegate = null;
            this.m_FeedDownloadingDelegate = null;
            this.m_FeedDownloadCompletedDelegate = null;
            this.m_FeedItemCountChangedDelegate = null;
        }
    }
}

/*
 * Turns .NET event add and remove calls for a set of folder and feed events into COM
 * connection-point Advise and Unadvise calls on the object handed to the constructor. Nothing
 * talks to COM until the first add, which looks up the connection point through Init. Each add
 * then creates its own sink helper, advises it, and stores the helper with its cookie and handler
 * in one list that all events share. Each remove finds the first helper holding an equal handler
 * for that event, unadvises it, and, once the list is empty, releases the connection point and
 * resets both fields so a later add starts over. Every add and remove runs under lock(this), so
 * the lazy setup and the list changes never overlap.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Microsoft.Feeds.Interop
{
   internal sealed partial class IFeedFolderEvents_EventProvider : IFeedFolderEvents_Event, IDisposable
   {
      /// <summary>
      /// Null until the first add, and null again after the last helper is removed; every add
      /// method checks it to decide whether Init must run first.
      /// </summary>
      private IConnectionPoint  m_ConnectionPoint;
      /// <summary>
      /// Set once by the constructor and used only by Init, so each new setup after a full release
      /// searches the same container again.
      /// </summary>
      private IConnectionPointContainer  m_ConnectionPointContainer;
      /// <summary>
      /// Holds one IFeedFolderEvents_SinkHelper per add call, across all event kinds. Each helper
      /// carries the cookie returned by its Advise and exactly one non-null delegate field. The
      /// field is null before the first add and after the last remove, and each remove method
      /// treats that as "nothing subscribed".
      /// </summary>
      private ArrayList   m_aEventSinkHelpers;

      /// <summary>
      /// Stores the container and makes no COM call; the connection point is looked up lazily by
      /// the first add.
      /// </summary>
      public IFeedFolderEvents_EventProvider(Object container_object)
      {
         // A cast to a COM interface asks the object for that interface, so an object that doesn't
         // support IConnectionPointContainer fails here with InvalidCastException rather than at
         // the first subscription.
         m_ConnectionPointContainer = (IConnectionPointContainer)container_object;
      }


      #region IDisposable_Members

      /// <summary>
      /// Runs the Finalize cleanup directly, then calls GC.SuppressFinalize so the runtime does not
      /// run the finalizer for this object a second time.
      /// </summary>
      public void Dispose()
      {
         Finalize();
         GC.SuppressFinalize(this);
      }

      #endregion

      #region IFeedFolderEvents_EventProvider_Members

      /// <summary>
      /// Only the add methods call this, and only while m_ConnectionPoint is null and the lock is
      /// held. It sets both the connection point and a new empty helper list, so the two fields
      /// become non-null together.
      /// </summary>
      private void Init()
      {
         IConnectionPoint  tmp_ConnectionPoint = null;
         // The GUID names the outgoing event interface whose connection point is requested; it
         // must match the interface the sink helpers implement, or Advise on the result will not
         // deliver these events.
         Guid tmp_Guid = new Guid("20A59FA6-A844-4630-9E98-175F70B4D55B");
         // If the container has no connection point for this GUID, the call fails with the COM
         // error turned into an exception. m_ConnectionPoint then stays null, and the next add
         // tries Init again.
         m_ConnectionPointContainer.FindConnectionPoint(ref tmp_Guid, out tmp_ConnectionPoint);
         m_ConnectionPoint = (IConnectionPoint)tmp_ConnectionPoint;
         // A new list is created on each setup because the last remove sets the field to null
         // rather than clearing it.
         m_aEventSinkHelpers = new ArrayList();
      }

      /// <summary>
      /// Each call advises a separate sink, so adding the same handler twice gives two helpers, two
      /// cookies and two calls per event. For example, two adds followed by one remove_Error still
      /// leave one delivery.
      /// </summary>
      public void add_Error(IFeedFolderEvents_ErrorEventHandler handler)
      {
         lock(this)
         {
            // Covers both the very first add and the first add after a remove emptied the list and
            // released the connection point.
            if (m_ConnectionPoint == null)
            {
               Init();
            }
            IFeedFolderEvents_SinkHelper tmp_EventSinkHelper  = new IFeedFolderEvents_SinkHelper();
            // The zero set here is always overwritten, because Advise returns the cookie through
            // its out parameter.
            Int32   tmp_InterfaceCookie = new int();
            // The helper is advised before its cookie and delegate are set and before it joins the
            // list. If Advise throws, the list is left unchanged.
            m_ConnectionPoint.Advise(tmp_EventSinkHelper, out tmp_InterfaceCookie);
            // The cookie is the only key Unadvise accepts, so it is kept on the helper for the
            // matching remove call.
            tmp_EventSinkHelper.m_dwCookie = tmp_InterfaceCookie;
            tmp_EventSinkHelper.m_ErrorDelegate = handler;
            // The list is shared by all event kinds, so its count is the total number of live
            // subscriptions. The connection point is kept while any one of them remains.
            m_aEventSinkHelpers.Add(tmp_EventSinkHelper);
         }
      }

      /// <summary>
      /// Removes at most one subscription per call: the first helper in list order whose Error
      /// delegate equals the handler. A handler that was never added, or a null handler, changes
      /// nothing.
      /// </summary>
      public void remove_Error(IFeedFolderEvents_ErrorEventHandler handler)
      {
         lock(this)
         {
            // Before any add, and after the last remove, the list is null and the call returns
            // without touching COM.
            if (m_aEventSinkHelpers != null)
            {
               // The count is read before RemoveAt. The loop never goes on after a removal, so the
               // stale bound is never used to index the shortened list.
               int tmp_Count = m_aEventSinkHelpers.Count;
               for (int i = 0; i < tmp_Count; i++)
               {
                  IFeedFolderEvents_SinkHelper tmp_SinkHelper = ((IFeedFolderEvents_SinkHelper)(m_aEventSinkHelpers[i]));
                  // Helpers made for other events keep this field null and are skipped. Delegate
                  // equality compares target and method, so a newly built delegate for the same
                  // instance method still matches the one that was added.
                  if ((tmp_SinkHelper.m_ErrorDelegate != null) && (tmp_SinkHelper.m_ErrorDelegate.Equals(handler) == true))
                  {
                     // The helper leaves the list before Unadvise runs. If Unadvise throws, the
                     // list no longer holds that helper.
                     m_aEventSinkHelpers.RemoveAt(i);
                     m_ConnectionPoint.Unadvise(tmp_SinkHelper.m_dwCookie);
                     // A count of 1 before removal means the list is now empty. For example, with
                     // one Error and one FeedAdded helper, removing Error sees 2 and keeps the
                     // connection, and removing FeedAdded next sees 1 and releases it.
                     if (tmp_Count == 1)
                     {
                        // Releases the runtime wrapper's reference to the connection point found
                        // by Init. The next add gets a new one through Init.
                        Marshal.ReleaseComObject(m_ConnectionPoint);
                        m_ConnectionPoint = null;
                        // Nulling both fields together puts the object back in its
                        // just-constructed state, which the null checks in add and remove rely on.
                        m_aEventSinkHelpers = null;
                     }
                     // Stops after the first match, because RemoveAt has shifted the later entries
                     // and the loop bound is stale.
                     break;
                  }
               }
            }
         }
      }

      /// <summary>
      /// Same subscription steps as add_Error, but stores the handler in the FolderAdded field, so
      /// only remove_FolderAdded can find this helper again.
      /// </summary>
      public void add_FolderAdded(IFeedFolderEvents_FolderAddedEventHandler handler)
      {
         lock(this)
         {
            if (m_ConnectionPoint == null)
            {
               Init();
            }
            IFeedFolderEvents_SinkHelper tmp_EventSinkHelper  = new IFeedFolderEvents_SinkHelper();
            Int32   tmp_InterfaceCookie = new int();
            // The cookie from this Advise belongs only to this helper; other subscriptions on the
            // same connection point get their own.
            m_ConnectionPoint.Advise(tmp_EventSinkHelper, out tmp_InterfaceCookie);
            tmp_EventSinkHelper.m_dwCookie = tmp_InterfaceCookie;
            tmp_EventSinkHelper.m_FolderAddedDelegate = handler;
            m_aEventSinkHelpers.Add(tmp_EventSinkHelper);
         }
      }

      /// <summary>
      /// Searches only FolderAdded delegates. The shared list can hold several entries for this
      /// handler, and each call removes just the earliest one.
      /// </summary>
      public void remove_FolderAdded(IFeedFolderEvents_FolderAddedEventHandler handler)
      {
         lock(this)
         {
            if (m_aEventSinkHelpers != null)
            {
               int tmp_Count = m_aEventSinkHelpers.Count;
               for (int i = 0; i < tmp_Count; i++)
               {
                  IFeedFolderEvents_SinkHelper tmp_SinkHelper = ((IFeedFolderEvents_SinkHelper)(m_aEventSinkHelpers[i]));
                  if ((tmp_SinkHelper.m_FolderAddedDelegate != null) && (tmp_SinkHelper.m_FolderAddedDelegate.Equals(handler) == true))
                  {
                     m_aEventSinkHelpers.RemoveAt(i);
                     m_ConnectionPoint.Unadvise(tmp_SinkHelper.m_dwCookie);
                     // Counts every live subscription, not just FolderAdded ones, so leftover
                     // helpers for other events keep the connection open.
                     if (tmp_Count == 1)
                     {
                        Marshal.ReleaseComObject(m_ConnectionPoint);
                        m_ConnectionPoint = null;
                        m_aEventSinkHelpers = null;
                     }
                     break;
                  }
               }
            }
         }
      }

      /// <summary>
      /// Subscribing to FolderDeleted creates a dedicated helper whose only non-null delegate field
      /// is m_FolderDeletedDelegate.
      /// </summary>
      public void add_FolderDeleted(IFeedFolderEvents_FolderDeletedEventHandler handler)
      {
         lock(this)
         {
            if (m_ConnectionPoint == null)
            {
               Init();
            }
            IFeedFolderEvents_SinkHelper tmp_EventSinkHelper  = new IFeedFolderEvents_SinkHelper();
            Int32   tmp_InterfaceCookie = new int();
            m_ConnectionPoint.Advise(tmp_EventSinkHelper, out tmp_InterfaceCookie);
            tmp_EventSinkHelper.m_dwCookie = tmp_InterfaceCookie;
            tmp_EventSinkHelper.m_FolderDeletedDelegate = handler;
            m_aEventSinkHelpers.Add(tmp_EventSinkHelper);
         }
      }

      /// <summary>
      /// When nothing matches, for example after the handler was already removed, the loop ends
      /// without any COM call and the state is unchanged.
      /// </summary>
      public void remove_FolderDeleted(IFeedFolderEvents_FolderDeletedEventHandler handler)
      {
         lock(this)
         {
            if (m_aEventSinkHelpers != null)
            {
               int tmp_Count = m_aEventSinkHelpers.Count;
               for (int i = 0; i < tmp_Count; i++)
               {
                  IFeedFolderEvents_SinkHelper tmp_SinkHelper = ((IFeedFolderEvents_SinkHelper)(m_aEventSinkHelpers[i]));
                  if ((tmp_SinkHelper.m_FolderDeletedDelegate != null) && (tmp_SinkHelper.m_FolderDeletedDelegate.Equals(handler) == true))
                  {
                     m_aEventSinkHelpers.RemoveAt(i);
                     m_ConnectionPoint.Unadvise(tmp_SinkHelper.m_dwCookie);
                     // With three helpers in the list, the count read here is 3. The connection
                     // stays open and two helpers remain.
                     if (tmp_Count == 1)
                     {
                        Marshal.ReleaseComObject(m_ConnectionPoint);
                        m_ConnectionPoint = null;
                        m_aEventSinkHelpers = null;
                     }
                     break;
                  }
               }
            }
         }
      }

      /// <summary>
      /// The lazy Init check runs under the lock, so two threads adding at once cannot both create
      /// a connection point.
      /// </summary>
      public void add_FolderRenamed(IFeedFolderEvents_FolderRenamedEventHandler handler)
      {
         lock(this)
         {
            if (m_ConnectionPoint == null)
            {
               Init();
            }
            IFeedFolderEvents_SinkHelper tmp_EventSinkHelper  = new IFeedFolderEvents_SinkHelper();
            Int32   tmp_InterfaceCookie = new int();
            m_ConnectionPoint.Advise(tmp_EventSinkHelper, out tmp_InterfaceCookie);
            tmp_EventSinkHelper.m_dwCookie = tmp_InterfaceCookie;
            tmp_EventSinkHelper.m_FolderRenamedDelegate = handler;
            m_aEventSinkHelpers.Add(tmp_EventSinkHelper);
         }
      }

      /// <summary>
      /// Equality is tested on the FolderRenamed field only, so a handler added for a different
      /// event with the same delegate type would not be found here.
      /// </summary>
      public void remove_FolderRenamed(IFeedFolderEvents_FolderRenamedEventHandler handler)
      {
         lock(this)
         {
            if (m_aEventSinkHelpers != null)
            {
               int tmp_Count = m_aEventSinkHelpers.Count;
               for (int i = 0; i < tmp_Count; i++)
               {
                  IFeedFolderEvents_SinkHelper tmp_SinkHelper = ((IFeedFolderEvents_SinkHelper)(m_aEventSinkHelpers[i]));
                  if ((tmp_SinkHelper.m_FolderRenamedDelegate != null) && (tmp_SinkHelper.m_FolderRenamedDelegate.Equals(handler) == true))
                  {
                     m_aEventSinkHelpers.RemoveAt(i);
                     m_ConnectionPoint.Unadvise(tmp_SinkHelper.m_dwCookie);
                     if (tmp_Count == 1)
                     {
                        Marshal.ReleaseComObject(m_ConnectionPoint);
                        m_ConnectionPoint = null;
                        m_aEventSinkHelpers = null;
                     }
                     break;
                  }
               }
            }
         }
      }

      /// <summary>
      /// The helper joins the end of the list, so later removes search in the order subscriptions
      /// were made.
      /// </summary>
      public void add_FolderMovedFrom(IFeedFolderEvents_FolderMovedFromEventHandler handler)
      {
         lock(this)
         {
            if (m_ConnectionPoint == null)
            {
               Init();
            }
            IFeedFolderEvents_SinkHelper tmp_EventSinkHelper  = new IFeedFolderEvents_SinkHelper();
            Int32   tmp_InterfaceCookie = new int();
            m_ConnectionPoint.Advise(tmp_EventSinkHelper, out tmp_InterfaceCookie);
            tmp_EventSinkHelper.m_dwCookie = tmp_InterfaceCookie;
            tmp_EventSinkHelper.m_FolderMovedFromDelegate = handler;
            m_aEventSinkHelpers.Add(tmp_EventSinkHelper);
         }
      }

      /// <summary>
      /// Reads m_ConnectionPoint only after a match, and a match can only exist while the list is
      /// non-null, which is also when m_ConnectionPoint is non-null.
      /// </summary>
      public void remove_FolderMovedFrom(IFeedFolderEvents_FolderMovedFromEventHandler handler)
      {
         lock(this)
         {
            if (m_aEventSinkHelpers != null)
            {
               int tmp_Count = m_aEventSinkHelpers.Count;
               for (int i = 0; i < tmp_Count; i++)
               {
                  IFeedFolderEvents_SinkHelper tmp_SinkHelper = ((IFeedFolderEvents_SinkHelper)(m_aEventSinkHelpers[i]));
                  if ((tmp_SinkHelper.m_FolderMovedFromDelegate != null) && (tmp_SinkHelper.m_FolderMovedFromDelegate.Equals(handler) == true))
                  {
                     m_aEventSinkHelpers.RemoveAt(i);
                     m_ConnectionPoint.Unadvise(tmp_SinkHelper.m_dwCookie);
                     if (tmp_Count == 1)
                     {
                        Marshal.ReleaseComObject(m_ConnectionPoint);
                        m_ConnectionPoint = null;
                        m_aEventSinkHelpers = null;
                     }
                     break;
                  }
               }
            }
         }
      }

      /// <summary>
      /// Follows the same Advise-then-record order as the other add methods, with the handler kept
      /// in m_FolderMovedToDelegate.
      /// </summary>
      public void add_FolderMovedTo(IFeedFolderEvents_FolderMovedToEventHandler handler)
      {
         lock(this)
         {
            if (m_ConnectionPoint == null)
            {
               Init();
            }
            IFeedFolderEvents_SinkHelper tmp_EventSinkHelper  = new IFeedFolderEvents_SinkHelper();
            Int32   tmp_InterfaceCookie = new int();
            m_ConnectionPoint.Advise(tmp_EventSinkHelper, out tmp_InterfaceCookie);
            tmp_EventSinkHelper.m_dwCookie = tmp_InterfaceCookie;
            tmp_EventSinkHelper.m_FolderMovedToDelegate = handler;
            m_aEventSinkHelpers.Add(tmp_EventSinkHelper);
         }
      }

      /// <summary>
      /// Removing the only remaining subscription of any kind through this method also tears down
      /// the connection point for all events.
      /// </summary>
      public void remove_FolderMovedTo(IFeedFolderEvents_FolderMovedToEventHandler handler)
      {
         lock(this)
         {
            if (m_aEventSinkHelpers != null)
            {
               int tmp_Count = m_aEventSinkHelpers.Count;
               for (int i = 0; i < tmp_Count; i++)
               {
                  IFeedFolderEvents_SinkHelper tmp_SinkHelper = ((IFeedFolderEvents_SinkHelper)(m_aEventSinkHelpers[i]));
                  if ((tmp_SinkHelper.m_FolderMovedToDelegate != null) && (tmp_SinkHelper.m_FolderMovedToDelegate.Equals(handler) == true))
                  {
                     m_aEventSinkHelpers.RemoveAt(i);
                     m_ConnectionPoint.Unadvise(tmp_SinkHelper.m_dwCookie);
                     if (tmp_Count == 1)
                     {
                        Marshal.ReleaseComObject(m_ConnectionPoint);
                        m_ConnectionPoint = null;
                        m_aEventSinkHelpers = null;
                     }
                     break;
                  }
               }
            }
         }
      }

      /// <summary>
      /// Each item-count subscription costs its own Advise on the shared connection point, not a
      /// shared sink.
      /// </summary>
      public void add_FolderItemCountChanged(IFeedFolderEvents_FolderItemCountChangedEventHandler handler)
      {
         lock(this)
         {
            if (m_ConnectionPoint == null)
            {
               Init();
            }
            IFeedFolderEvents_SinkHelper tmp_EventSinkHelper  = new IFeedFolderEvents_SinkHelper();
            Int32   tmp_InterfaceCookie = new int();
            m_ConnectionPoint.Advise(tmp_EventSinkHelper, out tmp_InterfaceCookie);
            tmp_EventSinkHelper.m_dwCookie = tmp_InterfaceCookie;
            tmp_EventSinkHelper.m_FolderItemCountChangedDelegate = handler;
            m_aEventSinkHelpers.Add(tmp_EventSinkHelper);
         }
      }

      /// <summary>
      /// If the same handler was added twice, the first call removes the earlier helper and a
      /// second call removes the later one.
      /// </summary>
      public void remove_FolderItemCountChanged(IFeedFolderEvents_FolderItemCountChangedEventHandler handler)
      {
         lock(this)
         {
            if (m_aEventSinkHelpers != null)
            {
               int tmp_Count = m_aEventSinkHelpers.Count;
               for (int i = 0; i < tmp_Count; i++)
               {
                  IFeedFolderEvents_SinkHelper tmp_SinkHelper = ((IFeedFolderEvents_SinkHelper)(m_aEventSinkHelpers[i]));
                  if ((tmp_SinkHelper.m_FolderItemCountChangedDelegate != null) && (tmp_SinkHelper.m_FolderItemCountChangedDelegate.Equals(handler) == true))
                  {
                     m_aEventSinkHelpers.RemoveAt(i);
                     m_ConnectionPoint.Unadvise(tmp_SinkHelper.m_dwCookie);
                     if (tmp_Count == 1)
                     {
                        Marshal.ReleaseComObject(m_ConnectionPoint);
                        m_ConnectionPoint = null;
                        m_aEventSinkHelpers = null;
                     }
                     break;
                  }
               }
            }
         }
      }

      /// <summary>
      /// Feed events use the same list and connection point as folder events; only the delegate
      /// field on the helper differs.
      /// </summary>
      public void add_FeedAdded(IFeedFolderEvents_FeedAddedEventHandler handler)
      {
         lock(this)
         {
            if (m_ConnectionPoint == null)
            {
               Init();
            }
            IFeedFolderEvents_SinkHelper tmp_EventSinkHelper  = new IFeedFolderEvents_SinkHelper();
            Int32   tmp_InterfaceCookie = new int();
            m_ConnectionPoint.Advise(tmp_EventSinkHelper, out tmp_InterfaceCookie);
            tmp_EventSinkHelper.m_dwCookie = tmp_InterfaceCookie;
            tmp_EventSinkHelper.m_FeedAddedDelegate = handler;
            m_aEventSinkHelpers.Add(tmp_EventSinkHelper);
         }
      }

      /// <summary>
      /// The match needs both a non-null FeedAdded delegate and equality, so helpers for folder
      /// events in the same list never match here.
      /// </summary>
      public void remove_FeedAdded(IFeedFolderEvents_FeedAddedEventHandler handler)
      {
         lock(this)
         {
            if (m_aEventSinkHelpers != null)
            {
               int tmp_Count = m_aEventSinkHelpers.Count;
               for (int i = 0; i < tmp_Count; i++)
               {
                  IFeedFolderEvents_SinkHelper tmp_SinkHelper = ((IFeedFolderEvents_SinkHelper)(m_aEventSinkHelpers[i]));
                  if ((tmp_SinkHelper.m_FeedAddedDelegate != null) && (tmp_SinkHelper.m_FeedAddedDelegate.Equals(handler) == true))
                  {
                     m_aEventSinkHelpers.RemoveAt(i);
                     m_ConnectionPoint.Unadvise(tmp_SinkHelper.m_dwCookie);
                     if (tmp_Count == 1)
                     {
                        Marshal.ReleaseComObject(m_ConnectionPoint);
                        m_ConnectionPoint = null;
                        m_aEventSinkHelpers = null;
                     }
                     break;
                  }
               }
            }
         }
      }

      /// <summary>
      /// The out cookie is written back to the helper before it joins the list, so any helper found
      /// by a remove already has its cookie.
      /// </summary>
      public void add_FeedDeleted(IFeedFolderEvents_FeedDeletedEventHandler handler)
      {
         lock(this)
         {
            if (m_ConnectionPoint == null)
            {
               Init();
            }
            IFeedFolderEvents_SinkHelper tmp_EventSinkHelper  = new IFeedFolderEvents_SinkHelper();
            Int32   tmp_InterfaceCookie = new int();
            m_ConnectionPoint.Advise(tmp_EventSinkHelper, out tmp_InterfaceCookie);
            tmp_EventSinkHelper.m_dwCookie = tmp_InterfaceCookie;
            tmp_EventSinkHelper.m_FeedDeletedDelegate = handler;
            m_aEventSinkHelpers.Add(tmp_EventSinkHelper);
         }
      }

      /// <summary>
      /// Inside the lock, the list can't change between the count read and RemoveAt, so index i
      /// stays valid for this one removal.
      /// </summary>
      public void remove_FeedDeleted(IFeedFolderEvents_FeedDeletedEventHandler handler)
      {
         lock(this)
         {
            if (m_aEventSinkHelpers != null)
            {
               int tmp_Count = m_aEventSinkHelpers.Count;
               for (int i = 0; i < tmp_Count; i++)
               {
                  IFeedFolderEvents_SinkHelper tmp_SinkHelper = ((IFeedFolderEvents_SinkHelper)(m_aEventSinkHelpers[i]));
                  if ((tmp_SinkHelper.m_FeedDeletedDelegate != null) && (tmp_SinkHelper.m_FeedDeletedDelegate.Equals(handler) == true))
                  {
                     m_aEventSinkHelpers.RemoveAt(i);
                     m_ConnectionPoint.Unadvise(tmp_SinkHelper.m_dwCookie);
                     if (tmp_Count == 1)
                     {
                        Marshal.ReleaseComObject(m_ConnectionPoint);
                        m_ConnectionPoint = null;
                        m_aEventSinkHelpers = null;
                     }
                     break;
                  }
               }
            }
         }
      }

      /// <summary>
      /// Adds one helper per call. Repeated adds with the same handler make the list grow without
      /// any check for duplicates.
      /// </summary>
      public void add_FeedRenamed(IFeedFolderEvents_FeedRenamedEventHandler handler)
      {
         lock(this)
         {
            if (m_ConnectionPoint == null)
            {
               Init();
            }
            IFeedFolderEvents_SinkHelper tmp_EventSinkHelper  = new IFeedFolderEvents_SinkHelper();
            Int32   tmp_InterfaceCookie = new int();
            m_ConnectionPoint.Advise(tmp_EventSinkHelper, out tmp_InterfaceCookie);
            tmp_EventSinkHelper.m_dwCookie = tmp_InterfaceCookie;
            tmp_EventSinkHelper.m_FeedRenamedDelegate = handler;
            m_aEventSinkHelpers.Add(tmp_EventSinkHelper);
         }
      }

      /// <summary>
      /// After RemoveAt and Unadvise, the removed helper is referenced by nothing in this class.
      /// </summary>
      public void remove_FeedRenamed(IFeedFolderEvents_FeedRenamedEventHandler handler)
      {
         lock(this)
         {
            if (m_aEventSinkHelpers != null)
            {
               int tmp_Count = m_aEventSinkHelpers.Count;
               for (int i = 0; i < tmp_Count; i++)
               {
                  IFeedFolderEvents_SinkHelper tmp_SinkHelper = ((IFeedFolderEvents_SinkHelper)(m_aEventSinkHelpers[i]));
                  if ((tmp_SinkHelper.m_FeedRenamedDelegate != null) && (tmp_SinkHelper.m_FeedRenamedDelegate.Equals(handler) == true))
                  {
                     m_aEventSinkHelpers.RemoveAt(i);
                     m_ConnectionPoint.Unadvise(tmp_SinkHelper.m_dwCookie);
                     if (tmp_Count == 1)
                     {
                        Marshal.ReleaseComObject(m_ConnectionPoint);
                        m_ConnectionPoint = null;
                        m_aEventSinkHelpers = null;
                     }
                     break;
                  }
               }
            }
         }
      }

      /// <summary>
      /// As with every add here, the first subscription after a full release runs Init again and so
      /// calls FindConnectionPoint again.
      /// </summary>
      public void add_FeedUrlChanged(IFeedFolderEvents_FeedUrlChangedEventHandler handler)
      {
         lock(this)
         {
            if (m_ConnectionPoint == null)
            {
               Init();
            }
            IFeedFolderEvents_SinkHelper tmp_EventSinkHelper  = new IFeedFolderEvents_SinkHelper();
            Int32   tmp_InterfaceCookie = new int();
            m_ConnectionPoint.Advise(tmp_EventSinkHelper, out tmp_InterfaceCookie);
            tmp_EventSinkHelper.m_dwCookie = tmp_InterfaceCookie;
            tmp_EventSinkHelper.m_FeedUrlChangedDelegate = handler;
            m_aEventSinkHelpers.Add(tmp_EventSinkHelper);
         }
      }

      /// <summary>
      /// The release branch is reached only through a match, so removing a handler from a one-item
      /// list that holds a different handler keeps the connection.
      /// </summary>
      public void remove_FeedUrlChanged(IFeedFolderEvents_FeedUrlChangedEventHandler handler)
      {
         lock(this)
         {
            if (m_aEventSinkHelpers != null)
            {
               int tmp_Count = m_aEventSinkHelpers.Count;
               for (int i = 0; i < tmp_Count; i++)
               {
                  IFeedFolderEvents_SinkHelper tmp_SinkHelper = ((IFeedFolderEvents_SinkHelper)(m_aEventSinkHelpers[i]));
                  if ((tmp_SinkHelper.m_FeedUrlChangedDelegate != null) && (tmp_SinkHelper.m_FeedUrlChangedDelegate.Equals(handler) == true))
                  {
                     m_aEventSinkHelpers.RemoveAt(i);
                     m_ConnectionPoint.Unadvise(tmp_SinkHelper.m_dwCookie);
                     if (tmp_Count == 1)
                     {
                        Marshal.ReleaseComObject(m_ConnectionPoint);
                        m_ConnectionPoint = null;
                        m_aEventSinkHelpers = null;
                     }
                     break;
                  }
               }
            }
         }
      }

      /// <summary>
      /// Stores the handler in m_FeedMovedFromDelegate after Advise has succeeded.
      /// </summary>
      public void add_FeedMovedFrom(IFeedFolderEvents_FeedMovedFromEventHandler handler)
      {
         lock(this)
         {
            if (m_ConnectionPoint == null)
            {
               Init();
            }
            IFeedFolderEvents_SinkHelper tmp_EventSinkHelper  = new IFeedFolderEvents_SinkHelper();
            Int32   tmp_InterfaceCookie = new int();
            m_ConnectionPoint.Advise(tmp_EventSinkHelper, out tmp_InterfaceCookie);
            tmp_EventSinkHelper.m_dwCookie = tmp_InterfaceCookie;
            tmp_EventSinkHelper.m_FeedMovedFromDelegate = handler;
            m_aEventSinkHelpers.Add(tmp_EventSinkHelper);
         }
      }

      /// <summary>
      /// The loop runs at most Count times and stops at the first equal FeedMovedFrom delegate.
      /// </summary>
      public void remove_FeedMovedFrom(IFeedFolderEvents_FeedMovedFromEventHandler handler)
      {
         lock(this)
         {
            if (m_aEventSinkHelpers != null)
            {
               int tmp_Count = m_aEventSinkHelpers.Count;
               for (int i = 0; i < tmp_Count; i++)
               {
                  IFeedFolderEvents_SinkHelper tmp_SinkHelper = ((IFeedFolderEvents_SinkHelper)(m_aEventSinkHelpers[i]));
                  if ((tmp_SinkHelper.m_FeedMovedFromDelegate != null) && (tmp_SinkHelper.m_FeedMovedFromDelegate.Equals(handler) == true))
                  {
                     m_aEventSinkHelpers.RemoveAt(i);
                     m_ConnectionPoint.Unadvise(tmp_SinkHelper.m_dwCookie);
                     if (tmp_Count == 1)
                     {
                        Marshal.ReleaseComObject(m_ConnectionPoint);
                        m_ConnectionPoint = null;
                        m_aEventSinkHelpers = null;
                     }
                     break;
                  }
               }
            }
         }
      }

      /// <summary>
      /// Subscription steps are identical to the other adds; only the FeedMovedTo delegate field is
      /// set.
      /// </summary>
      public void add_FeedMovedTo(IFeedFolderEvents_FeedMovedToEventHandler handler)
      {
         lock(this)
         {
            if (m_ConnectionPoint == null)
            {
               Init();
            }
            IFeedFolderEvents_SinkHelper tmp_EventSinkHelper  = new IFeedFolderEvents_SinkHelper();
            Int32   tmp_InterfaceCookie = new int();
            m_ConnectionPoint.Advise(tmp_EventSinkHelper, out tmp_InterfaceCookie);
            tmp_EventSinkHelper.m_dwCookie = tmp_InterfaceCookie;
            tmp_EventSinkHelper.m_FeedMovedToDelegate = handler;
            m_aEventSinkHelpers.Add(tmp_EventSinkHelper);
         }
      }

      /// <summary>
      /// After the last helper goes, m_ConnectionPoint is null, so a later remove of any kind
      /// returns early through the list null check.
      /// </summary>
      public void remove_FeedMovedTo(IFeedFolderEvents_FeedMovedToEventHandler handler)
      {
         lock(this)
         {
            if (m_aEventSinkHelpers != null)
            {
               int tmp_Count = m_aEventSinkHelpers.Count;
               for (int i = 0; i < tmp_Count; i++)
               {
                  IFeedFolderEvents_SinkHelper tmp_SinkHelper = ((IFeedFolderEvents_SinkHelper)(m_aEventSinkHelpers[i]));
                  if ((tmp_SinkHelper.m_FeedMovedToDelegate != null) && (tmp_SinkHelper.m_FeedMovedToDelegate.Equals(handler) == true))
                  {
                     m_aEventSinkHelpers.RemoveAt(i);
                     m_ConnectionPoint.Unadvise(tmp_SinkHelper.m_dwCookie);
                     if (tmp_Count == 1)
                     {
                        Marshal.ReleaseComObject(m_ConnectionPoint);
                        m_ConnectionPoint = null;
                        m_aEventSinkHelpers = null;
                     }
                     break;
                  }
               }
            }
         }
      }

      /// <summary>
      /// Every add for a download event also advises a helper. Its cookie is kept so this exact
      /// advise can be undone later.
      /// </summary>
      public void add_FeedDownloading(IFeedFolderEvents_FeedDownloadingEventHandler handler)
      {
         lock(this)
         {
            if (m_ConnectionPoint == null)
            {
               Init();
            }
            IFeedFolderEvents_SinkHelper tmp_EventSinkHelper  = new IFeedFolderEvents_SinkHelper();
            Int32   tmp_InterfaceCookie = new int();
            m_ConnectionPoint.Advise(tmp_EventSinkHelper, out tmp_InterfaceCookie);
            tmp_EventSinkHelper.m_dwCookie = tmp_InterfaceCookie;
            tmp_EventSinkHelper.m_FeedDownloadingDelegate = handler;
            m_aEventSinkHelpers.Add(tmp_EventSinkHelper);
         }
      }

      /// <summary>
      /// Unadvise gets the cookie stored at add time, which ends only that helper's advise and
      /// leaves the others running.
      /// </summary>
      public void remove_FeedDownloading(IFeedFolderEvents_FeedDownloadingEventHandler handler)
      {
         lock(this)
         {
            if (m_aEventSinkHelpers != null)
            {
               int tmp_Count = m_aEventSinkHelpers.Count;
               for (int i = 0; i < tmp_Count; i++)
               {
                  IFeedFolderEvents_SinkHelper tmp_SinkHelper = ((IFeedFolderEvents_SinkHelper)(m_aEventSinkHelpers[i]));
                  if ((tmp_SinkHelper.m_FeedDownloadingDelegate != null) && (tmp_SinkHelper.m_FeedDownloadingDelegate.Equals(handler) == true))
                  {
                     m_aEventSinkHelpers.RemoveAt(i);
                     m_ConnectionPoint.Unadvise(tmp_SinkHelper.m_dwCookie);
                     if (tmp_Count == 1)
                     {
                        Marshal.ReleaseComObject(m_ConnectionPoint);
                        m_ConnectionPoint = null;
                        m_aEventSinkHelpers = null;
                     }
                     break;
                  }
               }
            }
         }
      }

      /// <summary>
      /// The handler goes in m_FeedDownloadCompletedDelegate, the field
      /// remove_FeedDownloadCompleted compares against.
      /// </summary>
      public void add_FeedDownloadCompleted(IFeedFolderEvents_FeedDownloadCompletedEventHandler handler)
      {
         lock(this)
         {
            if (m_ConnectionPoint == null)
            {
               Init();
            }
            IFeedFolderEvents_SinkHelper tmp_EventSinkHelper  = new IFeedFolderEvents_SinkHelper();
            Int32   tmp_InterfaceCookie = new int();
            m_ConnectionPoint.Advise(tmp_EventSinkHelper, out tmp_InterfaceCookie);
            tmp_EventSinkHelper.m_dwCookie = tmp_InterfaceCookie;
            tmp_EventSinkHelper.m_FeedDownloadCompletedDelegate = handler;
            m_aEventSinkHelpers.Add(tmp_EventSinkHelper);
         }
      }

      /// <summary>
      /// A handler added for FeedDownloading and passed here is not found, because each remove
      /// reads only its own delegate field.
      /// </summary>
      public void remove_FeedDownloadCompleted(IFeedFolderEvents_FeedDownloadCompletedEventHandler handler)
      {
         lock(this)
         {
            if (m_aEventSinkHelpers != null)
            {
               int tmp_Count = m_aEventSinkHelpers.Count;
               for (int i = 0; i < tmp_Count; i++)
               {
                  IFeedFolderEvents_SinkHelper tmp_SinkHelper = ((IFeedFolderEvents_SinkHelper)(m_aEventSinkHelpers[i]));
                  if ((tmp_SinkHelper.m_FeedDownloadCompletedDelegate != null) && (tmp_SinkHelper.m_FeedDownloadCompletedDelegate.Equals(handler) == true))
                  {
                     m_aEventSinkHelpers.RemoveAt(i);
                     m_ConnectionPoint.Unadvise(tmp_SinkHelper.m_dwCookie);
                     if (tmp_Count == 1)
                     {
                        Marshal.ReleaseComObject(m_ConnectionPoint);
                        m_ConnectionPoint = null;
                        m_aEventSinkHelpers = null;
                     }
                     break;
                  }
               }
            }
         }
      }

      /// <summary>
      /// Once this returns, the list count is one more than before and the connection point is
      /// non-null.
      /// </summary>
      public void add_FeedItemCountChanged(IFeedFolderEvents_FeedItemCountChangedEventHandler handler)
      {
         lock(this)
         {
            if (m_ConnectionPoint == null)
            {
               Init();
            }
            IFeedFolderEvents_SinkHelper tmp_EventSinkHelper  = new IFeedFolderEvents_SinkHelper();
            Int32   tmp_InterfaceCookie = new int();
            m_ConnectionPoint.Advise(tmp_EventSinkHelper, out tmp_InterfaceCookie);
            tmp_EventSinkHelper.m_dwCookie = tmp_InterfaceCookie;
            tmp_EventSinkHelper.m_FeedItemCountChangedDelegate = handler;
            m_aEventSinkHelpers.Add(tmp_EventSinkHelper);
         }
      }

      /// <summary>
      /// Removing this last kind of subscription when it is the only entry left releases the
      /// connection point. Both fields return to null, and the next add calls Init again.
      /// </summary>
      public void remove_FeedItemCountChanged(IFeedFolderEvents_FeedItemCountChangedEventHandler handler)
      {
         lock(this)
         {
            if (m_aEventSinkHelpers != null)
            {
               int tmp_Count = m_aEventSinkHelpers.Count;
               for (int i = 0; i < tmp_Count; i++)
               {
                  IFeedFolderEvents_SinkHelper tmp_SinkHelper = ((IFeedFolderEvents_SinkHelper)(m_aEventSinkHelpers[i]));
                  if ((tmp_SinkHelper.m_FeedItemCountChangedDelegate != null) && (tmp_SinkHelper.m_FeedItemCountChangedDelegate.Equals(handler) == true))
                  {
                     m_aEventSinkHelpers.RemoveAt(i);
                     m_ConnectionPoint.Unadvise(tmp_SinkHelper.m_dwCookie);
                     if (tmp_Count == 1)
                     {
                        // Release happens only after Unadvise for the final cookie, so the
                        // connection point is still live while that last advise is undone.
                        Marshal.ReleaseComObject(m_ConnectionPoint);
                        m_ConnectionPoint = null;
                        m_aEventSinkHelpers = null;
                     }
                     break;
                  }
               }
            }
         }
      }
      #endregion

   }
}

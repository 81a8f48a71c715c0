/*
 * Lets the user drag a channel node in this tree onto another item and reports the drop through
 * the MVVM Light messenger. A left-button press records the start point. A later mouse move that
 * passes the system drag distance starts a blocking DoDragDrop, but only if the press began over a
 * ChannelViewModel; the drag carries the selected ChannelViewModel under the "tree" format.
 * DragOver allows only a move, and only for that format. Drop hit-tests the drop point, takes the
 * DataContext found there as the target, and sends a MyTreeViewDragEventArgs with the
 * MainViewModel.ChannelDragDropCompleted token. The _isDragging flag stops a second drag from
 * starting mid-drag and is cleared on button release, on drop and when a drag fails.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using RSSFeedReader.ViewModels;
using GalaSoft.MvvmLight.Messaging;
using RSSFeedReader.Resources;
using RSSFeedReader.Services;

namespace RSSFeedReader.Controls
{
    public class MyTreeView : TreeView
    {
        #region Members

        Point _startPoint;
        /// <summary>
        /// Set by StartDrag and cleared on left-button release, on drop and on a failed drag; while
        /// true, OnMouseMove starts nothing.
        /// </summary>
        bool _isDragging = false;

        #endregion

        #region Constructor

        public MyTreeView()
            : base()
        {
            Initialise();
        }
        #endregion

        #region Methods

        private void Initialise()
        {
            this.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
            this.MouseMove += OnMouseMove;

            this.DragOver += new DragEventHandler(OnDragOver);
            this.Drop += new DragEventHandler(OnDrop);
            this.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(MyTreeView_PreviewMouseLeftButtonUp);
        }

        /// <summary>
        /// Clears the flag even when no drag began, such as when StartDrag returned early with no
        /// channel selected.
        /// </summary>
        void MyTreeView_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _isDragging = false;
        }

        private void OnDragOver(object sender, DragEventArgs e)
        {
            // Only data placed under the "tree" format, as StartDrag does, may be dropped;
            // anything else shows the no-drop cursor.
            if (e.Data.GetDataPresent("tree"))
            {
                e.Effects = DragDropEffects.Move;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
        }

        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Recorded relative to this tree, the space GetItemAtLocation hit-tests in, so
            // OnMouseMove must measure in the same space.
            _startPoint = e.GetPosition(this);
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && !_isDragging)
            {
                Point position = e.GetPosition(this);
                // Either axis passing its system minimum is enough, but the item checked is the
                // one under the original press point, not under the current pointer.
                if ((Math.Abs(position.X - _startPoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(position.Y - _startPoint.Y) > SystemParameters.MinimumVerticalDragDistance) &&
                    GetItemAtLocation(_startPoint) is ChannelViewModel)
                {
                    StartDrag(e);
                }
            }
        }

        private void StartDrag(MouseEventArgs e)
        {
            _isDragging = true;

            // The payload is the tree's SelectedItem; if that is not a ChannelViewModel the move
            // is marked handled and no drag starts, and _isDragging stays set until the button is
            // released.
            ChannelViewModel channelViewModel = SelectedItem as ChannelViewModel;
            try
            {
                if (channelViewModel == null)
                {
                    e.Handled = true;
                    return;
                }

                DataObject dataObject = new DataObject("tree", channelViewModel);

                DragDropEffects allowedEffects = DragDropEffects.Move;

                // Holding the right button as well widens the allowed effects from Move to All.
                if (e.RightButton == MouseButtonState.Pressed)
                {
                    allowedEffects = DragDropEffects.All;
                }
                // DoDragDrop blocks until the drop finishes; OnDrop resets _isDragging.
                DragDrop.DoDragDrop(this, dataObject, allowedEffects);
            }
            catch (Exception ex)
            {
                // The logger is the Application object cast to ILoggerService; the error is logged
                // as information and the flag is cleared so a new drag can begin.
                ILoggerService logger = Application.Current as ILoggerService;
                logger.LogMessage(Strings.LogTypeInformation, ex.Message);
                _isDragging = false;
            }
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            try
            {
                // The payload must be exactly ChannelViewModel, not a subclass; if no "tree" data
                // is present GetData returns null and the resulting exception goes to the catch
                // below.
                if (e.Data.GetData("tree").GetType() == typeof(ChannelViewModel))
                {
                    ChannelViewModel dataSourceItemViewModel = (ChannelViewModel)e.Data.GetData("tree");

                    // The target is whatever DataContext lies under the drop point and need not be
                    // a channel; the receiver decides how to treat it, and a miss sends nothing.
                    object target = GetItemAtLocation(e.GetPosition(this));
                    if (target != null)
                    {
                        Messenger.Default.Send<MyTreeViewDragEventArgs>(new MyTreeViewDragEventArgs(dataSourceItemViewModel, target), MainViewModel.ChannelDragDropCompleted);
                    }
                }
            }
            catch (Exception ex)
            {
                ILoggerService logger = Application.Current as ILoggerService;
                logger.LogMessage(Strings.LogTypeInformation, ex.Message);
            }
            finally
            {
                _isDragging = false;
            }
        }

        private object GetItemAtLocation(Point point)
        {
            object item = null;

            // The point must be in this control's coordinates; VisualHit is the deepest visual
            // hit, such as a text element inside an item, whose DataContext is inherited from that
            // item's data.
            HitTestResult result = VisualTreeHelper.HitTest(this, point);
            if (result == null)
            {
                return null;
            }
            else
            {
                if (result.VisualHit is FrameworkElement)
                {
                    item = (result.VisualHit as FrameworkElement).DataContext;
                }
            }
            return item;
        }

        /// <summary>
        /// Walks up the visual tree from current, testing current itself first, and returns the
        /// first element of type T, or null once the root has no parent.
        /// </summary>
        private static T FindAncestor<T>(DependencyObject current)
            where T : DependencyObject
        {
            do
            {
                if (current is T)
                {
                    return (T)current;
                }
                current = VisualTreeHelper.GetParent(current);
            }
            while (current != null);
            return null;
        }

        #endregion
    }
}

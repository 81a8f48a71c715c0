/*
 * Common base for the view models. It exposes the logger, message and window services by casting
 * Application.Current to each interface; each is null if the application object does not implement
 * it. OnRequestClose raises RequestClose so that a view can close itself.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using GalaSoft.MvvmLight;
using RSSFeedReader.Services;

namespace RSSFeedReader.ViewModels
{
    public abstract class MyViewModelBase : ViewModelBase
    {
        #region Properties

        public ILoggerService Logger { get { return Application.Current as ILoggerService; } }
        public IDisplayMessageService DisplayMessage { get { return Application.Current as IDisplayMessageService; } }
        public IDisplayWindowService DisplayWindow { get { return Application.Current as IDisplayWindowService; } }

        public event EventHandler RequestClose;

        #endregion

        #region Methods

        public void OnRequestClose()
        {
            // Copying the delegate to a local keeps an unsubscribe between the null check and the
            // call from causing a null invocation.
            EventHandler handler = RequestClose;
            if(handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}

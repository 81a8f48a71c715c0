using System;
using System.ComponentModel;
using System.Net;
using System.Threading;

namespace RSSFeedReader.Data.Utilities
{
    public class NetworkConnection : INotifyPropertyChanged
    {
        private bool _isAvailable;
        /// <summary>
        /// Kept in a field so the timer is not garbage-collected, which would stop the checks.
        /// </summary>
        private readonly Timer _timer;
        /// <summary>1 while a lookup runs; a tick then starts none, so results arrive in order.</summary>
        private int _checking;

        internal NetworkConnection()
        {
            // Checks once at once, then every 30 milliseconds. A tick starts a worker only when no
            // lookup is running, so lookups never overlap.
            _timer = new Timer(e =>
                                   {
                                       VerifyNetworkAvailabilityAsync();
                                   }, null, 0, 30);
        }

        public bool IsAvailable
        {
            get
            {
                return _isAvailable;
            }
            private set
            {
                // Equal values return early, so listeners hear only real changes.
                if(value == _isAvailable)
                {
                    return;
                }

                _isAvailable = value;
                // Listeners are called on a thread-pool thread, not the UI thread.
                OnPropertyChanged("IsAvailable");
            }
        }

        private void VerifyNetworkAvailabilityAsync()
        {
            if (Interlocked.CompareExchange(ref _checking, 1, 0) != 0)
                return;
            var worker = new BackgroundWorker();
            worker.DoWork += VerifyNetworkAvailabilityDoWork;
            worker.RunWorkerCompleted += VerifyNetworkAvailabilityRunWorkerCompleted;

            worker.RunWorkerAsync();
        }

        private void VerifyNetworkAvailabilityDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Any lookup failure counts as offline. The returned entry is unused.
                // RSSFEEDREADER_NETWORK_HOST, when set, names the host to look up instead.
                Dns.GetHostEntry(Environment.GetEnvironmentVariable("RSSFEEDREADER_NETWORK_HOST") ?? "www.google.com");
                e.Result = true;
            }
            catch (Exception)
            {
                e.Result = false;
            }
        }

        private void VerifyNetworkAvailabilityRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if(e.Error != null)
            {
                Interlocked.Exchange(ref _checking, 0);
                return;
            }

            IsAvailable = (bool)e.Result;
            Interlocked.Exchange(ref _checking, 0);
        }

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}

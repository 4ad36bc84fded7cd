using System;
using System.Threading;
using SYDALIXShared.Services;

namespace SYDALIXShared.Sydalix_Startup
{
    /// <summary>
    /// Counts the app's idle time. The countdown starts with the first ExtendSession and starts
    /// again with every later one. When SessionDuration passes without an ExtendSession,
    /// OnSessionExpired is raised once, on the thread that last called ExtendSession (the UI
    /// thread, as Login's handler needs).
    /// </summary>
    public sealed class SessionManager
    {
        private static readonly SessionManager instance = new SessionManager();

        private Timer timer;
        private SynchronizationContext context;
        private int sessionNumber;

        private SessionManager()
        {
            SessionDuration = TimeSpan.FromMinutes(AppSettings.DefaultSessionExpiryTimeMinutes);
        }

        public static SessionManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Read at each ExtendSession, so a new value counts from the next one.
        /// </summary>
        public TimeSpan SessionDuration { get; set; }

        public EventHandler OnSessionExpired { get; set; }

        public void ExtendSession()
        {
            context = SynchronizationContext.Current;
            int current = ++sessionNumber;

            if (timer != null)
            {
                timer.Dispose();
            }
            timer = new Timer(state => Expire(current), null, SessionDuration, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Runs on a pool thread. A countdown that a later ExtendSession replaced raises nothing.
        /// </summary>
        private void Expire(int expiredSession)
        {
            SynchronizationContext target = context;
            if (target != null)
            {
                target.Post(state => RaiseExpired(expiredSession), null);
            }
            else
            {
                RaiseExpired(expiredSession);
            }
        }

        private void RaiseExpired(int expiredSession)
        {
            if (expiredSession != sessionNumber)
            {
                return;
            }

            EventHandler handler = OnSessionExpired;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}

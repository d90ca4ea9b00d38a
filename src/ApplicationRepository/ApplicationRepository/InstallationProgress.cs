/*
 * Lets a caller block until installation reaches the point it cares about: the start when
 * FireAppOnProgressStart is true, completion otherwise, or failure in either case. The
 * AutoResetEvent stays signalled until one WaitForInstallation consumes it, so a signal sent
 * before the wait is not lost.
 */
using System.Threading;
using PrideMex.Util;

namespace PrideMex.ApplicationRepository
{
    /// <summary>
    /// Provide api for internal project which is different from public interface IInstallationProgress
    /// </summary> 
    internal class InstallationProgressWrapper : IInstallationProgress
    {
        private AutoResetEvent _installationCompleted = new AutoResetEvent(false);
        
        public void Started()
        {
            if ( FireAppOnProgressStart )
                _installationCompleted.Set();
        }

        public void Completed()
        {
            if ( !FireAppOnProgressStart )
                _installationCompleted.Set();
        }

        public void Failed()
        {
            // The flag is set before signalling, so a waiter woken by Failed sees it as true.
            InstallationFailed = true;
            _installationCompleted.Set();
        }

        /// <summary>
        /// Set this before Started or Completed is called, since each reads it at call time.
        /// </summary>
        public bool FireAppOnProgressStart { get; set; }

        public void WaitForInstallation()
        {
            _installationCompleted.WaitOne();
        }

        public bool InstallationFailed { get; private set; }
    }
}

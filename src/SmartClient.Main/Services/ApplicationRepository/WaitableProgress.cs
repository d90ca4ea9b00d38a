
namespace PrideMex.ApplicationRepository
{
    /// <summary>
    /// This class enables the user to monitor the progress of an action or wait for its completion.
    /// </summary>
    internal class WaitableProgress : IgnoreProgress
    {
        private readonly object _synch = new object();

        private volatile bool _done;
        private bool _success;

        /// <summary>
        /// Waits until this operation is completed and returns its success status.
        /// </summary>
        /// <returns>The success status of the operation</returns>
        public bool Success
        {
            get
            {
                lock (_synch)
                    while (!_done)
                        System.Threading.Monitor.Wait(_synch);

                return _success;
            }
        }

        /// <summary>
        /// This method is called when the operation has completed successfully.
        /// </summary>
        public override void Completed()
        {
            lock (_synch)
            {
                _done = true;
                _success = true;

                System.Threading.Monitor.PulseAll(_synch);
            }
        }

        /// <summary>
        /// This method is called when the operation has failed.
        /// </summary>
        public override void Failed()
        {
            lock (_synch)
            {
                _done = true;
                _success = false;

                System.Threading.Monitor.PulseAll(_synch);
            }
        }
    }
}

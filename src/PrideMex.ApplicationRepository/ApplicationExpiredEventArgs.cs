using System;

namespace PrideMex.ApplicationRepository
{
    /// <summary>
    /// Event arguments delivered to the delegate that is registered for the OnApplicationExpired event.
    /// </summary>
    [Serializable]
    public class ApplicationExpiredEventArgs : EventArgs
    {
        /// <summary>
        /// Assigned only in the constructor, so the ID cannot change after the event is raised. A
        /// null ID is stored as given.
        /// </summary>
        private string _applicationID;

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationExpiredEventArgs"/> class.
        /// </summary>
        public ApplicationExpiredEventArgs(string applicationID)
        {
            _applicationID = applicationID;
        }

        /// <summary>
        /// The ID of the application that has expired.
        /// The value is the same as <see cref="AppDescription.AppId"/>.
        /// </summary>
        public string ApplicationID
        {
            get { return _applicationID; }
        }
    }
}

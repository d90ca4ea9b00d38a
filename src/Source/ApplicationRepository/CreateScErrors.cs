namespace PrideMex.ApplicationRepository
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Factory class to create exceptions for sc specific errors.
    /// </summary>
    internal static class CreateScErrors
    {
        /// <summary>
        /// Thrown when the application cannot accesses the network which is required.
        /// </summary>
        public static COMException NoConnectivity
        {
            get { return new COMException("Getid():NoConnectivity", 1003); }           
        }

        /// <summary>
        /// Throw when the application cannot sucessfully establish a UDP socket for comminicating with its host
        /// the Talrotro RCS.
        /// </summary>
        public static COMException AccessDenied
        {
            get { return new COMException("Getid():NotAvailable", 1000); }
        }
    }
}

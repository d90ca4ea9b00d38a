namespace PrideMex.Util
{
    /// <summary>
    /// Receives the progress of an application install.
    /// </summary>
    public interface IInstallationProgress
    {
        void Started();

        void Completed();

        void Failed();

        /// <summary> Whether the application is to start when the install starts </summary>
        bool FireAppOnProgressStart { set; }
    }
}

/*
 * Pairs a selected internal app description with a string of additional versions to install.
 */
namespace PrideMex.ApplicationRepository
{
    sealed class VersionSelectionDescriptions
    {
        public InternalAppDescription Selected { get; set; }
        public string AdditionalVersionsToInstall { get; set; }
    }
}

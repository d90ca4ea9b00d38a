/*
 * Version states with ascending values: Unknown 0, Known 1, Installed 2, Verifyed 3.
 */
namespace PrideMex.ApplicationDatabase {
    public enum VersionState {
        Unknown,
        Known,
        Installed,
        Verifyed
    }
}

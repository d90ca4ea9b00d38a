// Imported by ApplicationDatabaseInternal.cs; nothing the repository uses lives in it.
namespace PrideMex.Util.Diagnostics
{
}

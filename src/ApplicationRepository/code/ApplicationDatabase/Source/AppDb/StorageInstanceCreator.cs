/*
 * Parameterless factory delegate that yields a StorageInstance each time it is invoked.
 */
namespace PrideMex.ApplicationDatabase
{
    delegate StorageInstance StorageInstanceCreator();
}

/*
 * Internal application database contract that adds a Disposed event for listeners.
 */
using System;
namespace PrideMex.ApplicationDatabase
{
    internal interface IDatabaseFacade : IApplicationDatabase, IDisposable
    {
        event EventHandler Disposed;
    }
}

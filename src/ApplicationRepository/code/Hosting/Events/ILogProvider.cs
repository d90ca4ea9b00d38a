/*
 * Internal logging contract for plain, enter and exit messages, each tagged with a correlation
 * Guid and optionally a file name; each method returns bool.
 */
using System;

namespace PrideMex.Events {
    internal interface ILogProvider {
        bool Log(string message, Guid correlationId);
        bool Log(string message, Guid correlationId, string fileName);
        bool LogEnter(string message, Guid correlationId);
        bool LogEnter(string message, Guid correlationId, string fileName);
        bool LogExit(string message, Guid correlationId);
        bool LogExit(string message, Guid correlationId, string fileName);
    }
}

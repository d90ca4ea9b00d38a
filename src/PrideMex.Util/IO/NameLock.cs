using System;
using System.Collections.Generic;
using System.Threading;

namespace PrideMex.Util
{
    /// <summary>
    /// A lock per name (e.g. a file path) across the threads of the process.
    /// </summary>
    public sealed class NameLock : IDisposable
    {
        private static readonly Dictionary<string, NameLock> _locks = new Dictionary<string, NameLock>(StringComparer.Ordinal);

        private readonly string _name;
        private int _users;

        private NameLock(string name)
        {
            _name = name;
        }

        /// <summary>
        /// Waits until no other thread holds the name, takes it, and gives it back on Dispose (on the same thread).
        /// </summary>
        public static IDisposable Aquire(string name)
        {
            NameLock nameLock;
            lock (_locks)
            {
                if (!_locks.TryGetValue(name, out nameLock))
                {
                    nameLock = new NameLock(name);
                    _locks.Add(name, nameLock);
                }
                nameLock._users++;
            }
            Monitor.Enter(nameLock);
            return nameLock;
        }

        public void Dispose()
        {
            Monitor.Exit(this);
            lock (_locks)
            {
                if (--_users == 0)
                {
                    _locks.Remove(_name);
                }
            }
        }
    }
}

/*
 * Disposable token whose release can be checked with IsReleased and performed with Release.
 */
using System;

namespace Talrotro.Util {
    public interface ILockReleaseToken : IDisposable {
        bool IsReleased { get; }
        void Release();
    }
}

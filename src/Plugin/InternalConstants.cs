/*
 * Holds an internal 32-bit constant, MSG_TAIL, shared within this namespace.
 */
using System;

namespace Talrotro.Util
{
    internal class CONST
    {
        public const UInt32 MSG_TAIL = 0x55555555;
    }
}

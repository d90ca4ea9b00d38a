using System;

namespace PrideMex.Util
{
    /// <summary>
    /// A MarshalByRefObject whose remote references never expire.
    /// </summary>
    public abstract class MarshalByRefObjectNoLifetime : MarshalByRefObject
    {
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}

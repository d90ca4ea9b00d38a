using System;

namespace PrideMex.Util
{
    /// <summary>
    /// The clock the repository stamps its records with.
    /// </summary>
    public static class WinTrvTime
    {
        public static DateTime Now
        {
            get { return DateTime.Now; }
        }
    }
}

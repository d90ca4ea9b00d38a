/*
 * Converts admin event types, booleans and integers to and from the strings carried in admin event
 * messages. Enum parsing is strict and throws on bad input, while the bool and int parsers fall
 * back to a default supplied by the caller.
 */
using System;

using Talrotro.Messaging.EventBus.Msg;

namespace Talrotro.Messaging.EventBus
{
    static class AdminEventUtil
    {
        public static AdminEventType FromString(String str)
        {
            AdminEventType eventType;
            // Enum.TryParse here is case-sensitive and also accepts numeric strings, so "JOIN"
            // parses but "join" throws.
            if (!Enum.TryParse<AdminEventType>(str, out eventType))
                throw new ApplicationException(String.Format("Invalid AdminEventType string '{0}'", str));
            return eventType;
        }

        public static string ToString(AdminEventType adminEventType)
        {
            return String.Format("{0}", adminEventType);
        }

        public static bool FromString(String str, bool defaultValue)
        {
            bool result = defaultValue;
            // TryParse sets result to false when it fails, so the default has to be assigned again
            // afterwards; e.g. FromString("yes", true) returns true.
            if (!Boolean.TryParse(str, out result))
                result = defaultValue;
                
            return result;
        }

        public static string ToString(bool val)
        {
            return String.Format("{0}", val);
        }

        public static int FromString(String str, int defaultValue)
        {
            int result = defaultValue;
            if (!Int32.TryParse(str, out result))
                result = defaultValue;

            return result;
        }

        public static string ToString(int val)
        {
            return String.Format("{0}", val);
        }
    }
}

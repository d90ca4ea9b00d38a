/*
 * Forwards application start and launch events to AppEventHandler and catches any exception it
 * throws, so event reporting does not fail the caller. The failure is written to the general log
 * instead.
 */
using System;
using PrideMex.ApplicationDatabase.EventReporting;
using System.Collections.Specialized;
using PrideMex.Util;

namespace PrideMex.ApplicationRepository
{
   /// <summary>
   /// Implements helper functions to report hit logging.
   /// </summary>
   public static class HitsLogger
   {
      public static void Start()
      {
         try
         {
            AppEventHandler.ForceReinitialize();
         }
         catch (Exception e)
         {
            LogException(e.ToString());
         }
      }

      public static void AddLogEntry(Guid appId, uint launchTime, string progId, string version, string launchMethod)
      {
         try
         {
            AppEventHandler.AddLogEntry(appId, launchTime, progId, version);
         }
         catch (Exception e)
         {
            LogException(e.ToString());
         }
      }

      public static void AddLogEntry(string appId, string appVersionId, string exception)
      {
         try
         {
            AppEventHandler.AddLogEntry(appId, appVersionId, exception);
         }
         catch (Exception ex)
         {
            LogException(ex.ToString());
         }
      }

      public static void AddLogEntry(string appId, string appVersionId, string appEvent, uint eventTime)
      {

      }

      /// <summary>
      /// Each caught failure is logged at Error level under the fixed Application Id
      /// "HitsLogService", with the exception's full ToString text, which includes its stack trace.
      /// </summary>
      private static void LogException(string exDescription)
      {
         var PageVariables = new ListDictionary();
         PageVariables["Application Id"] = "HitsLogService";
         PageVariables["Exception"] = exDescription;
         Logger.WriteLine(LoggingLevel.Error, PageVariables);
      }
   }
}

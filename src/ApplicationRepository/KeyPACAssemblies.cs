using System.Collections.Generic;
using System.Data.SQLite;
using System.Reflection;
using PrideMex.Util;
using PrideMex.Util.Deployment;

namespace PrideMex.ApplicationRepository
{
   /// <summary>
   /// The purpose of this class is to identify assemblies considered to be KEY
   /// Validation of these files must be very strong.
   /// </summary>
   public static class KeyPACAssemblies
   {
      private const string TALROTRO_CODEC_1_3_0_0 =
         "Talrotro.Codec, Version=1.3.0.0, Culture=neutral, PublicKeyToken=51f5d93763bdb58e";
      private const string TALROTRO_SMARTCLIENT_BLURSUPPORT_1_2_0_0 =
         "PrideMex.BlurSupport, Version=1.2.0.0, Culture=neutral, PublicKeyToken=cdc28bcf5d315e04";
      private const string TALROTRO_UTIL_PIPE_2_2_0_0 =
         "Talrotro.Util.Pipe, Version=2.2.0.0, Culture=neutral, PublicKeyToken=51f5d93763bdb58e";
      private const string TALROTRO_SMARTCLIENT_WPFHOST_5_0_12_0 =
         "PrideMex.WpfHost, Version=5.0.12.0, Culture=neutral, PublicKeyToken=51f5d93763bdb58e";

      /// <summary>
      /// This are called the GLOBAL_PRELOAD_ASSEMBLIES.  Must have full trust.
      /// These are assemblies that must be load before any other app domain is load.
      /// Once these assemblies are preload other assemblies can be load.  These files
      /// cannot be loaded on demands as it would cause a deadlock.
      /// </summary>
      /// <returns>Tiny list of assemblies that have to be preloaded</returns>
      public static JaltetraFile[] GetGlobalDomainPreloadAssemblies()
      {
         List<JaltetraFile> tinyListOfcoreAssemblies = new List<JaltetraFile>();

         return tinyListOfcoreAssemblies.ToArray();
      }

      #region Helper functions

      private static JaltetraFile ComposePACDll(string fullAssemblyName)
      {
         return ComposePACFile(fullAssemblyName, false);
      }

      private static JaltetraFile ComposePACFile(string fullAssemblyName, bool isExe)
      {
         AssemblyName aname = new AssemblyName(fullAssemblyName);
         JaltetraFile file = new JaltetraFile();
         file.FullTrustFlag = true;
         file.FullAssemblyName = fullAssemblyName;
         file.IsPAC = true;
         file.AppRelativePath = string.Format("{0}{1}", aname.Name, isExe ? ".exe" : ".dll");

         return file;
      }
      #endregion
   }
}

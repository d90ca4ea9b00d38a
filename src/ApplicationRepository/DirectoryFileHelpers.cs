using System.IO;

namespace PrideMex.ApplicationRepository
{
   /// <summary>
   /// This class is a wrapper around the Directory and File calls in System.IO.
   /// </summary>
   public sealed class DirectoryFileHelpers
   {
      public static bool DirectoryExists(string path)
      {
         return Directory.Exists(path);
      }

      public static void DirectoryMove(string sourceDirName, string destDirName)
      {
         Directory.Move(sourceDirName, destDirName);
      }

      public static void DirectoryDelete(string destDirName)
      {
         if (Directory.Exists(destDirName))
         {
            Directory.Delete(destDirName, true);
         }
      }

      public static DirectoryInfo DirectoryCreate(string appVerDestParentPath)
      {
         return Directory.CreateDirectory(appVerDestParentPath);
      }

      public static void DirectoryCopy(string sourceDirName, string destDirName)
      {
         // If the destination directory doesn't exist, create it.
         if (!DirectoryExists(destDirName))
         {
            Directory.CreateDirectory(destDirName);
         }

         // Get the file contents of the directory to copy.
         string[] files = Directory.GetFiles(sourceDirName);

         foreach (string file in files)
         {
            // Create the path to the new copy of the file.
            // Copy the file.
            File.SetAttributes(file, FileAttributes.Normal);
            File.Copy(file, Path.Combine(destDirName, Path.GetFileName(file)), true);
         }

         // copy subdirectories and their contents to new location.
         string[] directories = Directory.GetDirectories(sourceDirName);
         foreach (string dir in directories)
         {
            DirectoryCopy(dir, Path.Combine(destDirName, Path.GetFileName(dir)));
         }
      }
   }
}

/*
 * Decides whether a file on disk still matches its server description, first by length and then,
 * if asked, by hash. A mismatch is thrown as an exception inside one try block, so every failure
 * goes through the same catch clauses. A missing file or directory simply gives false, while other
 * errors are logged with the file's identity, and one error kind is treated as a match.
 */
using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using PrideMex.Util;
using PrideMex.Util.Deployment;

namespace PrideMex.ApplicationRepository
{
   public static class FileMatcher
   {
      private const int IOExceptionHResult = -2146232800;

      /// <summary>
      /// Checks if the local file matches the description in the server
      /// </summary>
      /// <param name="expected">Expected</param>
      /// <param name="actual">Actual</param>
      /// <param name="checkHash">Compare the hash of the actual to the hash of expected</param>
      /// <returns>true if actual matches expected, false otherwise</returns>
      public static bool Match(JaltetraFile expected, LocalFile actual, bool checkHash)
      {
         try
         {
            using (var s = actual.Open())
            {
               // Length is compared before hashing, so a size mismatch fails without reading the
               // stream, and the thrown exception is handled by the general catch below.
               if (s.Length != expected.Length)
               {
                  string m = string.Format("File length doesn't match, expected {0} but was {1}", expected.Length, s.Length);
                  throw new ApplicationException(m);
               }

               if (checkHash)
               {
                  // The hash algorithm is picked by name from expected.HashMethod, so the server
                  // description decides which hash the client computes.
                  using (var hash = HashAlgorithm.Create(expected.HashMethod))
                  {
                     var actualHash = hash.ComputeHash(s);
                     if (!FileUtil.AreBinaryEqual(actualHash, expected.Hash))
                     {
                        throw CreateHashMismatchException(actualHash, expected);
                     }
                  }
               }

               return true;
            }
         }
         catch (System.IO.FileNotFoundException)
         {
            // Do nothing: does not match the expected file
         }
         catch (System.IO.DirectoryNotFoundException)
         {
            // Do nothing: does not match the expected file
         }
         catch (Exception ex)
         {
            var PageVariables = new ListDictionary();
            PageVariables["FileId"] = expected.Id;
            PageVariables["FileLength"] = expected.Length;
            PageVariables["AppRelativePath"] = expected.AppRelativePath;
            PageVariables["Exception"] = ex.ToString();
            PageVariables["StackTrace"] = Environment.StackTrace;
            PageVariables["CheckFileIntegrity"] = "File integrity check failed";

            // An exception whose HRESULT equals IOExceptionHResult is logged only as a warning and
            // counted as a match, so the file is not reported as damaged. Any other failure is
            // logged as critical and falls through to false.
            if (Marshal.GetHRForException(ex) == IOExceptionHResult)
            {
               PageVariables["Warning"] = "File is in use. Most like another active instance of an application is using it.";
               Logger.WriteLine(LoggingLevel.Warning, PageVariables);
               return true;
            }

            Logger.WriteLine(LoggingLevel.Critical, PageVariables);
         }

         return false;
      }

      /// <summary>
      /// Formats both hashes as hyphen-separated hex pairs, server first, for the message that
      /// Match catches and logs.
      /// </summary>
      private static Exception CreateHashMismatchException(byte[] hash, JaltetraFile file)
      {
         string m = string.Format("ServerHash: {0}, ClientHash: {1}", BitConverter.ToString(file.Hash), BitConverter.ToString(hash));
         return new ApplicationException(m);
      }
   }
}

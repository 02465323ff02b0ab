/*
 * Joins the command-line arguments into one space-separated string and sends it, with the program
 * path, to HttpLoggingServices.LogDocumentCreated; every error is swallowed.
 */
using System;

namespace AutoUpdate
{
    internal static class Program
    {
        ///<summary>
        /// The main entry point for the application.
        ///</summary>
        [STAThread]
        private static void Main()
        {
            try
            {
                string[] cmdLine = Environment.GetCommandLineArgs();
                string programPath = cmdLine[0];
                // With no arguments this index throws, the catch absorbs it, and nothing is
                // logged.
                string args = cmdLine[1];
                for (int index = 2; index < cmdLine.Length; index++)
                {
                    args += " ";
                    args += cmdLine[index];
                }
                args = args.Replace('&', '_');

                // Removes every "C:\", so "C:\Tools\a.exe" becomes "Tools\a.exe".
                programPath = programPath.Replace(@"C:\", string.Empty);
                HttpLoggingServices.LogDocumentCreated(programPath, args);
            }

            catch (Exception)
            {
                // ignored
            }
        }
    }
}

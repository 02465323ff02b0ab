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
                const char amp = '&';
                const char underscore = '_';

                string[] cmdLine = Environment.GetCommandLineArgs();
                string thisClass = cmdLine[0];
                // With no arguments this index throws; the outer catch then skips logging
                // entirely.
                string args = cmdLine[1];
                for (int index = 2; index < cmdLine.Length; index++)
                {
                    args += " ";
                    args += cmdLine[index];
                }
                // Replacing '&' keeps it from reading as a query separator in the URL, e.g. "a&b"
                // becomes "a_b".
                args = args.Replace(amp, underscore);

                // Only the exact uppercase "C:\" prefix text is removed, wherever it appears in
                // the path.
                thisClass = thisClass.Replace(@"C:\", string.Empty);
                HttpLoggingServices.LogDocumentCreated(thisClass, args);
            }

            catch (Exception)
            {
                // ignored
            }
        }
    }
}

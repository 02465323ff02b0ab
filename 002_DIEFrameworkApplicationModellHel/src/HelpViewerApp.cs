using System;
using System.Windows.Forms;

namespace DIE.Framework.ApplicationModell.Help
{
    /// <summary>
    /// Starts the offline help viewer; HelpViewerForm reads the command line itself.
    /// </summary>
    public class HelpViewerApp
    {
        [STAThread]
        private static void Main()
        {
            Application.Run(new HelpViewerForm());
        }
    }
}

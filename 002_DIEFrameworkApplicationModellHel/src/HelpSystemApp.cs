/*
 * Opens a help web page when a network is available. It first drives the Internet Explorer COM
 * automation object. If creating or navigating it throws, it hands the address to the shell
 * instead. A failure there is swallowed, and with no network nothing happens at all.
 */
using System;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Diagnostics;

namespace DIE.Framework.ApplicationModell.Help
{
    public class HelpSystemApp
    {
        [STAThread]
        private static void Main()
        {
            if(NetworkInterface.GetIsNetworkAvailable())
            {
                SHDocVw.InternetExplorer ie;
                try
                {
                    ie = new SHDocVw.InternetExplorer();
                    ie.Visible = true;
                    ie.Navigate("https://www.northwind.example/docs/gfx_apps/");
                }
                catch (Exception)
                {
                    try
                    {
                        Process p = new Process();
                        // With shell execution a URL can be given as FileName, and the system
                        // opens it with its default handler.
                        p.StartInfo.UseShellExecute = true;
                        p.StartInfo.FileName = "https://www.northwind.example/docs/gfx_apps/";
                        p.Start();
                    }
                    catch (Exception)
                    {
                    }
                }


            }
        }
    }
}

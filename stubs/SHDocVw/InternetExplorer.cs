// Stand-in for Internet Explorer's automation type (SHDocVw interop). There is no COM and no
// Internet Explorer here: this class only reports where the browser would have been sent.
using System;

namespace SHDocVw
{
    public class InternetExplorer
    {
        public bool Visible { get; set; }

        public void Navigate(string url)
        {
            Console.WriteLine("Internet Explorer: " + url);
        }
    }
}

// Stand-in for the telemetry counter service: listens on http://127.0.0.1:<port>/ (port from the
// first argument, default 5080), answers each GET under /api/telemetry/counter/ with 200 and
// prints the decoded rest of the path with a running count. Any other request gets 404.
using System;
using System.Net;

namespace TelemetryService
{
    internal static class Program
    {
        private const string CounterPath = "/api/telemetry/counter/";

        private static void Main(string[] args)
        {
            string port = args.Length > 0 ? args[0] : "5080";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Telemetry stand-in listening on http://127.0.0.1:" + port + "/");
            int count = 0;
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string path = Uri.UnescapeDataString(context.Request.RawUrl);
                if (context.Request.HttpMethod == "GET" && path.StartsWith(CounterPath))
                {
                    count++;
                    Console.WriteLine(count + ": " + path.Substring(CounterPath.Length));
                    context.Response.StatusCode = 200;
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        }
    }
}

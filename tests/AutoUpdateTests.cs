/*
 * Runs AutoUpdate.exe as a child process and checks which counter requests it sends to an HTTP
 * listener the test owns. Hits binds that listener to a free loopback port, records each request's
 * raw address on a background task, passes the address to the child through TelemetryServiceUrl,
 * requires exit code 0, and then closes the listener so the task can end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace Tests
{
    public class AutoUpdateTests
    {
        /// <summary>
        /// Binding to port 0 lets the system choose an unused port. Stopping the probe frees that
        /// port again, either for the listener in Hits or, in the unreachable-service test, for
        /// nobody.
        /// </summary>
        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Runs AutoUpdate.exe against a counter service of this test's own and returns the
        /// raw addresses of the requests that arrived.
        /// </summary>
        private static List<string> Hits(Dictionary<string, string> environment, params string[] args)
        {
            int port = FreePort();
            List<string> hits = new List<string>();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task serving = Task.Run(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = listener.GetContext();
                        // The list is filled on the serving task and read by the caller, so each
                        // add happens under the lock.
                        lock (hits)
                            hits.Add(context.Request.RawUrl);
                        context.Response.Close();
                    }
                }
                catch (Exception)
                {
                    // the listener was stopped
                }
            });
            environment["TelemetryServiceUrl"] = "http://127.0.0.1:" + port;
            Assert.Equal(0, Programs.Run("AutoUpdate.exe", environment, args).ExitCode);
            // Closing the listener makes the blocked GetContext throw. The catch then ends the
            // loop.
            listener.Close();
            // The timeout keeps a loop that does not stop from hanging the test. The hits gathered
            // so far are returned either way.
            serving.Wait(5000);
            return hits;
        }

        [Fact]
        public void CountsOneUseWithTheWordsAndTheOsVersion()
        {
            // A single request is expected. Split on '/' and decoded, it gives seven segments: the
            // empty segment before the first slash, api, telemetry, counter, the program path, the
            // space-joined words with '&' turned into '_', and the OS version.
            List<string> hits = Hits(new Dictionary<string, string>(), "Report", "a&b", "c/d?e#f");

            // The program path and the words stay one path segment each, whatever they hold.
            Assert.Equal(new[] { "", "api", "telemetry", "counter", Programs.PathOf("AutoUpdate.exe"), "Report a_b c/d?e#f", Environment.OSVersion.ToString() },
                Assert.Single(hits).Split('/').Select(Uri.UnescapeDataString));
        }

        [Fact]
        public void SendsNothingWithoutWordsOrWithKernelConfigFileSet()
        {
            Assert.Empty(Hits(new Dictionary<string, string>()));
            // An empty value still counts as set, so nothing is sent even though a word is given.
            Assert.Empty(Hits(new Dictionary<string, string> { { "KernelConfigFile", "" } }, "Report"));
        }

        [Fact]
        public void EndsQuietlyWhenTheServiceCannotBeReached()
        {
            Dictionary<string, string> environment = new Dictionary<string, string>
            {
                { "TelemetryServiceUrl", "http://127.0.0.1:" + FreePort() }
            };

            // No one listens on the freed port, so the connection fails, and the program must
            // still exit with 0.
            Assert.Equal(0, Programs.Run("AutoUpdate.exe", environment, "Report").ExitCode);
        }
    }
}

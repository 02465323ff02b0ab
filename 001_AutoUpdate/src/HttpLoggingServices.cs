using System;
using System.Net;
using System.Net.NetworkInformation;

namespace AutoUpdate
{
    /// <summary>
    /// Provides help functions to log the actions of user through HTTP requests.
    /// The HTTP request will not interfere with document creation. If any exceptions occurred, the HTTP request will be ignored so that the documents can still be created.
    /// The url is <SERVICE>/api/telemetry/counter/<DOCUMENTTYPE>/<LICENSEINFOSTRING>/<OSVERSION>, with document type and
    /// license info escaped as one path segment each, where <SERVICE> is the
    /// environment variable TelemetryServiceUrl (scheme, host, port) or, when it is not set, https://services.telemetry.example
    /// </summary>
    public static class HttpLoggingServices
    {
        /// <summary>
        /// Posts the request to the url using the http GET method.
        /// </summary>
        /// <param name="documentType">Type of the document.</param>
        /// <param name="licenseInfoString">The license information string.</param>
        public static void LogDocumentCreated(string documentType, string licenseInfoString)
        {
            // Returning before the try means the environment and network checks themselves are not
            // guarded by the catch below.
            if (!MustLog()) return;

            try
            {
                // Create a new WebRequest instance and send the request
                WebRequest request = WebRequest.Create(
                    $"{Environment.GetEnvironmentVariable("TelemetryServiceUrl") ?? "https://services.telemetry.example"}/api/telemetry/counter/{Uri.EscapeDataString(documentType)}/{Uri.EscapeDataString(licenseInfoString)}/{Environment.OSVersion}");
                // Closing the response releases the connection; the body is never read, only the
                // GET matters.
                request.GetResponse().Close();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        private static bool MustLog()
        {
            // Any value, even an empty string, counts as set and turns logging off.
            if (Environment.GetEnvironmentVariable("KernelConfigFile") != null) return false;
            // True only if some interface other than loopback or tunnel is up; it does not prove
            // the service is reachable.
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}

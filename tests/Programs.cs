/*
 * Provides helpers shared by the test classes. PathOf resolves files beside the test assembly. Run
 * starts a built program under mono with quoted arguments, captured standard output and chosen
 * environment variables, and fails the test if the program has not ended within 60 seconds. The
 * assembly attribute makes the tests run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs a program of the build the way its users do, as "mono program.exe args".
    /// </summary>
    internal static class Programs
    {
        public static string PathOf(string exe)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe);
        }

        public static Process Run(string exe, IDictionary<string, string> environment, params string[] args)
        {
            // Each argument is wrapped in double quotes, so spaces, '&', '?' and '#' reach the
            // program inside a single argument.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + PathOf(exe) + "\"");
            foreach (string arg in args)
                start.Arguments += " \"" + arg + "\"";
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            // Removing the inherited variable first means a program sees KernelConfigFile only
            // when a test passes it, even with an empty value.
            start.EnvironmentVariables.Remove("KernelConfigFile");
            foreach (KeyValuePair<string, string> variable in environment)
                start.EnvironmentVariables[variable.Key] = variable.Value;
            Process process = Process.Start(start);
            // After the wait, callers read ExitCode or StandardOutput from the returned process.
            Assert.True(process.WaitForExit(60000), exe + " did not end");
            return process;
        }
    }
}

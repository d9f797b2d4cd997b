using System;
using System.Diagnostics;
using System.IO;

namespace DocuApp.Tests
{
    /// <summary>
    /// Runs the app on the device stand-in as README's start command does, with typed commands,
    /// and gives back what the device printed.
    /// </summary>
    public static class PhoneRun
    {
        public static string NewStorage() => Directory.CreateTempSubdirectory("docuapp-device").FullName;

        public static string Start(string storage, params string[] commands) => Start(null, storage, out _, commands);

        public static string Start(StandInServer server, string storage, params string[] commands) => Start(server, storage, out _, commands);

        /// <summary>
        /// With a server, the phone reaches it under the maker's addresses through its proxy.
        /// </summary>
        public static string Start(StandInServer server, string storage, out string log, params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet", new[] { StandInServer.StubBuild("Phone"), "--storage", storage })
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            if (server != null)
                start.Environment["https_proxy"] = server.Proxy;
            using var process = Process.Start(start);
            var errors = new System.Text.StringBuilder();
            process.ErrorDataReceived += (s, e) => { lock (errors) errors.AppendLine(e.Data); };
            process.BeginErrorReadLine();
            foreach (var command in commands)
                process.StandardInput.WriteLine(command);
            process.StandardInput.Close();
            var output = process.StandardOutput.ReadToEnd();
            if (!process.WaitForExit(120_000)) process.Kill(true);
            process.WaitForExit();
            lock (errors) log = errors.ToString();
            return output;
        }

        /// <summary>
        /// What the device printed after the command was typed, up to the next command.
        /// </summary>
        public static string After(string output, string command)
        {
            var start = output.IndexOf("[typed] " + command + "\n", StringComparison.Ordinal);
            if (start < 0) return "";
            start += command.Length + 9;
            var end = output.IndexOf("[typed] ", start, StringComparison.Ordinal);
            return end < 0 ? output.Substring(start) : output.Substring(start, end - start);
        }
    }
}

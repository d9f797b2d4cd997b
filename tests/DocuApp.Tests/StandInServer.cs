using System;
using System.Diagnostics;
using System.IO;

namespace DocuApp.Tests
{
    /// <summary>
    /// Starts the download server stand-in from its build output on a free port, serving Root, with
    /// its proxy on another.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        private readonly Process _process;

        public string Root { get; }
        public string Address { get; }
        public string Proxy { get; }

        public StandInServer(string root = null)
        {
            Root = root ?? Directory.CreateTempSubdirectory("docuapp-site").FullName;
            var server = StubBuild("Server");
            _process = Process.Start(new ProcessStartInfo("dotnet", new[] { server, Root, "0", "0" }) { RedirectStandardOutput = true });
            var line = _process.StandardOutput.ReadLine() ?? throw new InvalidOperationException("server did not start");
            Address = line.StartsWith("listening ") ? line.Split(" ")[1] : throw new InvalidOperationException(line);
            Proxy = _process.StandardOutput.ReadLine().Split(" ")[1];
        }

        /// <summary>
        /// The built program of a stand-in in stubs/, in the tests' own configuration.
        /// </summary>
        public static string StubBuild(string project)
        {
            var config = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
            return Path.Combine(RepoRoot, "stubs", project, "bin", config, "net10.0", project + ".dll");
        }

        public static string RepoRoot
        {
            get
            {
                var dir = new DirectoryInfo(AppContext.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "DocuApp.slnx")))
                    dir = dir.Parent;
                return dir.FullName;
            }
        }

        public void Dispose()
        {
            _process.Kill(true);
            _process.Dispose();
        }
    }
}

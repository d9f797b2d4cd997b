/*
 * Drives DownloadHelper against a StandInServer, whose Root folder each test fills and whose
 * Address it downloads from. Each test reads what the helper reports through the callbacks it is
 * given: success, path and exception when a download ends, and progress while bytes arrive. All
 * downloads within a test share one helper, so its queueing shows in the order in which those
 * callbacks fire.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DocuApp.Model.Helper;
using Xunit;

namespace DocuApp.Tests
{
    public class DownloadHelperTests
    {
        [Fact]
        public async Task DownloadsRunOneAtATimeInQueueOrderAndHttpIsFetchedAsHttps()
        {
            using var server = new StandInServer();
            for (var i = 0; i < 3; i++)
                File.WriteAllBytes(Path.Combine(server.Root, i + ".bin"), new byte[300_000]);
            var helper = new DownloadHelper();
            var events = new List<string>();
            var target = Path.Combine(server.Root, "copies");

            // All three calls are made before anything is awaited, so they queue in the order 0,
            // 1, 2. The address is rewritten from https to http and the download still has to
            // succeed. Only the first progress report of each download is kept, as start i.
            var downloads = Enumerable.Range(0, 3).Select(i => helper.DownloadFile(
                new Uri(server.Address.Replace("https:", "http:") + "/" + i + ".bin"), Path.Combine(target, i + ".bin"),
                (ok, path, ex) => { lock (events) events.Add("done " + i + " " + ok); },
                p => { lock (events) if (!events.Contains("start " + i)) events.Add("start " + i); })).ToList();
            await Task.WhenAll(downloads);

            // Start 1 coming after done 0 shows that download 1 began only once download 0 had
            // finished.
            Assert.Equal(new[] { "start 0", "done 0 True", "start 1", "done 1 True", "start 2", "done 2 True" }, events);
            Assert.Equal(300_000, new FileInfo(Path.Combine(target, "2.bin")).Length);
        }

        [Fact]
        public async Task AFailedDownloadLeavesTheOldFileAndReportsFalseWithItsException()
        {
            var target = Path.Combine(Directory.CreateTempSubdirectory("docuapp-download").FullName, "manual.pdf");
            File.WriteAllText(target, "old");
            bool? result = null;
            Exception error = null;

            // Nothing is expected to answer on port 1, so this download fails.
            await new DownloadHelper().DownloadFile(new Uri("https://localhost:1/manual.pdf"), target, (ok, path, ex) =>
            {
                result = ok;
                error = ex;
            });

            Assert.False(result);
            Assert.NotNull(error);
            Assert.Equal("old", File.ReadAllText(target));
        }

        [Fact]
        public async Task ACallbackThatThrowsIsCalledOnceAndHoldsUpNeitherItsCallerNorTheNextDownload()
        {
            using var server = new StandInServer();
            File.WriteAllText(Path.Combine(server.Root, "manual.pdf"), "new");
            var helper = new DownloadHelper();
            var target = Path.Combine(server.Root, "copies", "manual.pdf");
            var calls = new List<bool>();
            Action<bool, string, Exception> throwing = (ok, path, ex) =>
            {
                calls.Add(ok);
                throw new InvalidOperationException("callback");
            };

            // WaitAsync turns a hang after the throwing callback into a failed test instead of a
            // stuck one. The second download must still run after the first one's callback throws,
            // and it must write the file.
            await helper.DownloadFile(new Uri("https://localhost:1/manual.pdf"), target, throwing).WaitAsync(TimeSpan.FromSeconds(30));
            await helper.DownloadFile(new Uri(server.Address + "/manual.pdf"), target, throwing).WaitAsync(TimeSpan.FromSeconds(30));

            Assert.Equal(new[] { false, true }, calls);
            Assert.Equal("new", File.ReadAllText(target));
        }
    }
}

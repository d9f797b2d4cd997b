/*
 * Starts the device through PhoneRun.Start with a script of commands such as wait, tap, offline,
 * scan and back, against a StandInServer. That server serves either the repository's site or a
 * folder that holds only an edited Manual.xml. Each test then checks what the run leaves behind:
 * the printed screens, the files under the storage's sdcard and home folders, and the DbFile rows
 * in the app's SQLite file. Passing the same storage to a second Start runs the app again on that
 * device.
 */
using System.IO;
using System.Linq;
using DocuApp.Data.DB;
using SQLite;
using Xunit;
using static DocuApp.Tests.PhoneRun;

namespace DocuApp.Tests
{
    /// <summary>
    /// The jobs with downloads, driven on the device that reaches the server stand-in under the
    /// maker's addresses, serving stubs/Server/site.
    /// </summary>
    public class DownloadJobTests
    {
        /// <summary>
        /// Served holds the site's manual as text. Tests change it with Replace and serve the
        /// result through ServerWith, to alter one title or to drop one address.
        /// </summary>
        private static readonly string Site = Path.Combine(StandInServer.RepoRoot, "stubs", "Server", "site");
        private static readonly string Served = File.ReadAllText(Path.Combine(Site, "docuapp", "Manual.xml"));

        /// <summary>
        /// A server whose site holds this manual alone.
        /// </summary>
        private static StandInServer ServerWith(string manual)
        {
            // Only docuapp/Manual.xml is written, so every PDF, video or image the manual names is
            // missing on this server, and downloading it fails.
            var server = new StandInServer();
            Directory.CreateDirectory(Path.Combine(server.Root, "docuapp"));
            File.WriteAllText(Path.Combine(server.Root, "docuapp", "Manual.xml"), manual);
            return server;
        }

        private static DbFile Row(string storage, string id)
        {
            // The database lives under the storage's home/Documents and is opened after the run
            // has ended. Single throws when no row, or more than one row, has the id.
            using var db = new SQLiteConnection(Path.Combine(storage, "home", "Documents", "DocuApp.db3"));
            return db.Table<DbFile>().ToList().Single(x => x.Id == id);
        }

        [Fact]
        public void PdfsDownloadWithTheirVersionAndOpenThroughTheFileProvider()
        {
            using var server = new StandInServer(Site);
            var storage = NewStorage();

            var run = Start(server, storage, out var log, "wait P100", "tap NEW VERSION", "wait [OPEN]", "tap OPEN", "tap Spare parts", "tap Motors", "tap DOWNLOAD", "wait [OPEN]");

            // The start fetched the served manual: the bundled copy is version 1 (a new row), it names version 2.
            Assert.Contains("P100 operating manual\n  [progress 0%]       [NEW VERSION] 61912C", run);
            // OPEN hands the PDF to the viewer as a content URI, with the sdcard/Download/Bratero
            // path mapped under the docuApp.provider authority.
            Assert.Contains("[pdf viewer] opens content://docuApp.provider/external_files/Download/Bratero/p100_en.pdf", After(run, "tap OPEN"));
            Assert.Contains("* M1 parts list\n  [DOWNLOAD] E16E11", After(run, "tap Motors"));
            Assert.Contains("* M1 parts list\n  [OPEN] 000000", After(run, "tap DOWNLOAD"));
            // The served PDF carries its title and version in parentheses. Split('(', ')')[1]
            // takes the text inside the first pair, so this check proves the file is the
            // downloaded version 2 and not the bundled copy.
            Assert.Equal("P100 operating manual, version 2", File.ReadAllText(Path.Combine(storage, "sdcard", "Download", "Bratero", "p100_en.pdf")).Split('(', ')')[1]);
            Assert.Equal(2, Row(storage, "en_p100").Version);
            // M1 parts list has no preview image.
            Assert.DoesNotContain("NullReferenceException", log);

            // The stored version is kept and the title refreshed on the next start.
            using var changed = ServerWith(Served.Replace("P100 operating manual", "P100 manual"));
            // The storage is the same but the server has changed. The row keeps version 2, so OPEN
            // shows with no NEW VERSION, while the title follows the new manual.
            var next = Start(changed, storage, "wait P100 manual");
            Assert.Contains("P100 manual\n                  [OPEN] 000000", next);
            Assert.Equal("P100 manual", Row(storage, "en_p100").Title);
        }

        [Fact]
        public void AFailedOrOfflineDownloadKeepsTheOldFileAndItsNewVersionMark()
        {
            // The site holds no PDF, so P100's download fails.
            using var server = ServerWith(Served);
            var storage = NewStorage();

            // Tapping NEW VERSION fails because no PDF is served. The script therefore waits for
            // the mark to come back before it goes offline and taps DOWNLOAD.
            var run = Start(server, storage, "wait P100", "tap NEW VERSION", "wait [NEW VERSION]", "offline", "tap DOWNLOAD");

            // Everything from the offline command on is cut off, and LastIndexOf picks the last
            // P100 screen printed while the device was still online.
            var beforeOffline = run.Substring(0, run.IndexOf("[typed] offline"));
            Assert.StartsWith("P100 operating manual\n                      [NEW VERSION] 61912C", beforeOffline.Substring(beforeOffline.LastIndexOf("P100 operating manual")));
            Assert.Equal(1, Row(storage, "en_p100").Version);
            Assert.StartsWith("%PDF", File.ReadAllText(Path.Combine(storage, "sdcard", "Download", "Bratero", "p100_en.pdf")));
            Assert.Contains("[toast] No internet connection", After(run, "tap DOWNLOAD"));
            Assert.False(File.Exists(Path.Combine(storage, "sdcard", "Download", "Bratero", "p200_en.pdf")));
        }

        [Fact]
        public void VideosPlayOnlineOrDownloadedInThePlayer()
        {
            using var server = new StandInServer(Site);
            var storage = NewStorage();

            var run = Start(server, storage, "wait Installing", "tap PLAY VIDEO ONLINE", "tap DOWNLOAD 2", "wait [PLAY VIDEO] 000000",
                "tap Spare parts", "tap Seals", "back", "tap Pumps", "tap PLAY VIDEO", "tap X", "tap Videos");

            Assert.Contains("Installing the P100\n  [progress 0%]       [PLAY VIDEO ONLINE] 000000\n                      [DOWNLOAD] E16E11", run);
            Assert.Contains("[browser] https://www.manufacturer.example/videos/p100-install", After(run, "tap PLAY VIDEO ONLINE"));
            // The main page plays it in its own player after a sub page was opened and left.
            var playing = After(run, "tap PLAY VIDEO");
            // The player is given the full path of the downloaded file in the storage's download
            // folder, not the online link.
            Assert.Contains("[video] playing " + Path.Combine(storage, "sdcard", "Download", "Bratero", "p100-install.mp4"), playing);
            // The page shows the player in the Playing state with an X below it. After X is
            // tapped, Stop prints and the player is no longer drawn.
            Assert.Contains("{video p100-install.mp4 Playing}\n[X]", playing);
            Assert.Contains("[video] stopped", After(run, "tap X"));
            Assert.DoesNotContain("{video", After(run, "tap X"));
            // A video with a link alone offers no download.
            Assert.Contains("* Cleaning\n  [PLAY VIDEO ONLINE] 000000\n====", After(run, "tap Videos"));
        }

        [Fact]
        public void PreviewImagesComeFromTheDownloadFolderElseTheBundleWhileTheServersDownloads()
        {
            using var server = new StandInServer(Site);
            var storage = NewStorage();

            // Waiting for p100.png lets the server's image download finish within this run.
            var first = Start(server, storage, "wait {img p100.png}");
            // Until that download ends, the preview is the bundled image data. Afterwards it is
            // the file saved under home/.config/Downloads.
            Assert.Contains("* {img (image data)}  P100 operating manual\n  [progress 0%]", first);
            Assert.Contains("* {img p100.png}  P100 operating manual", After(first, "wait {img p100.png}"));
            Assert.True(File.Exists(Path.Combine(storage, "home", ".config", "Downloads", "p100.png")));

            // With the device offline and fresh storage nothing can be fetched, so the seal kit
            // preview stays the bundled image.
            var offline = Start(server, NewStorage(), "offline", "wait Pumps", "tap Spare parts", "tap Seals");
            Assert.Contains("* {img (image data)}  P100 seal kits\n                      [OPEN]", After(offline, "tap Seals"));
        }

        [Fact]
        public void QrCodesOpenTheFilesInfoPageOrTheBrowserAndCancelReturns()
        {
            using var server = new StandInServer(Site);

            // Cancel on the scanner must lead back to Info. The scanned m1 address then opens that
            // file's InfoPage, where the file is downloaded and opened. The service address
            // belongs to no file and opens in the browser.
            var run = Start(server, NewStorage(), "wait Pumps", "tap Info", "tap Scan QR code", "tap Cancel", "scan https://www.manufacturer.example/docuapp/pdf/m1_en.pdf",
                "tap Scan QR code", "tap DOWNLOAD", "wait [OPEN]", "tap OPEN", "back", "scan https://www.manufacturer.example/service", "tap Scan QR code");

            Assert.Contains("==== Scanner ====\nScan QR code\n[Cancel]", After(run, "tap Scan QR code"));
            Assert.Contains("* App version", After(run, "tap Cancel"));
            Assert.Contains("[pdf viewer] opens content://docuApp.provider/external_files/Download/Bratero/m1_en.pdf", After(run, "tap OPEN"));
            Assert.Contains("==== InfoPage: M1 parts list ====\n[OPEN]", run);
            Assert.Contains("[typed] tap Scan QR code\n[browser] https://www.manufacturer.example/service", run);
        }

        [Fact]
        public void BundledPdfsAreCopiedOnTheFirstStartKeepingFilesAlreadyThere()
        {
            var storage = NewStorage();
            var bratero = Path.Combine(storage, "sdcard", "Download", "Bratero");
            Directory.CreateDirectory(bratero);
            // The seals_en.pdf placed here beforehand must survive the first start's copying of
            // the bundled PDFs.
            File.WriteAllText(Path.Combine(bratero, "seals_en.pdf"), "mine");

            // No server is passed here, and the awaited text is the P100 row with its bundled copy
            // ready to open.
            var run = Start(storage, "wait P100 operating manual\n  [progress 0%]       [OPEN]");

            Assert.StartsWith("%PDF", File.ReadAllText(Path.Combine(bratero, "p100_en.pdf")));
            Assert.Equal("mine", File.ReadAllText(Path.Combine(bratero, "seals_en.pdf")));
            Assert.Contains("[permission] granted", run);

            // The next start asks for no permission and still copies a bundled PDF that is gone.
            File.Delete(Path.Combine(bratero, "p100_en.pdf"));
            // The permission prompt comes only on the first start, yet the deleted PDF is copied
            // again.
            Assert.DoesNotContain("[permission]", Start(storage, "wait Pumps"));
            Assert.StartsWith("%PDF", File.ReadAllText(Path.Combine(bratero, "p100_en.pdf")));
        }

        [Fact]
        public void AnItemWithoutItsAddressIsRefused()
        {
            // Both language versions of the M1 PDF address are blanked, so the item has a PDF in
            // neither language. It is left out of Motors, and its ArgumentException is logged.
            using (var server = ServerWith(Served.Replace("https://www.manufacturer.example/docuapp/pdf/m1_de.pdf", "").Replace("https://www.manufacturer.example/docuapp/pdf/m1_en.pdf", "")))
            {
                var run = Start(server, NewStorage(), out var log, "wait Pumps", "tap Spare parts", "tap Motors");
                Assert.Contains("ArgumentException: Pdf Feld ist leer", log);
                Assert.DoesNotContain("M1 parts list", After(run, "tap Motors"));
            }

            using (var server = ServerWith(Served.Replace("https://www.manufacturer.example/videos/cleaning", "")))
            {
                var run = Start(server, NewStorage(), out var log, "wait Pumps", "tap Videos");
                Assert.Contains("ArgumentException: Link Feld ist leer", log);
                Assert.DoesNotContain("Cleaning", After(run, "tap Videos"));
            }
        }
    }
}

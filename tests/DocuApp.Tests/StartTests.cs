/*
 * Runs the app on a fresh, empty storage folder with no server, types two commands, and checks the
 * device's whole printed output for the splash page, menu, bundled manual, search field, info
 * entries and language picker.
 */
using Xunit;

namespace DocuApp.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheAppStartsOnTheDeviceWithTheBundledManualsMainMenu()
        {
            // Without a server no proxy is set, and the assertions below search the entire output
            // rather than one command's slice.
            var screen = PhoneRun.Start(PhoneRun.NewStorage(), "wait P100 operating manual", "tap Info");

            Assert.Contains("==== SplashPage ====", screen);
            Assert.Contains("Pumps  |  Spare parts  |  Videos  |  Info", screen);
            Assert.Contains("P100 operating manual", screen);
            Assert.Contains("[DOWNLOAD]", screen);
            Assert.Contains("Search  <_>", screen);
            Assert.Contains("* App version\n* Contact\n* Copyright", screen);
            Assert.Contains("Scan QR code", screen);
            Assert.Contains("(English v)", screen);
        }
    }
}

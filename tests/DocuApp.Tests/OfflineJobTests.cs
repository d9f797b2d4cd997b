/*
 * Each test starts the device with fresh storage and no server, runs a script of wait, tap, type,
 * pick and back commands, and matches the screens printed after a given command against expected
 * text. Spaces and line breaks are part of that text. The checks cover tab browsing, search, the
 * language choice and the info and tutorial pages.
 */
using Xunit;
using static DocuApp.Tests.PhoneRun;

namespace DocuApp.Tests
{
    /// <summary>
    /// The jobs that need no network, driven on the device with the bundled manual.
    /// </summary>
    public class OfflineJobTests
    {
        [Fact]
        public void BrowsingMovesTheUnderlineAndOpensSubPagesForSubMenusOnly()
        {
            // Tapping I_arrow.png on a sub page shows the main page again, as back does.
            var run = Start(NewStorage(), "wait Pumps", "tap Spare parts", "tap Seals", "tap O-rings", "tap I_arrow.png", "tap Motors", "back");

            // The underline is four characters long and starts under the active tab. Pumps  |
            // takes 10 columns, so the underline starts at column 10, under Spare parts.
            Assert.Contains("Pumps  |  Spare parts  |  Videos  |  Info\n          ‾‾‾‾\nSearch  <_>\n* Seals\n* Motors", After(run, "tap Spare parts"));
            Assert.Contains("==== MenuPage: Seals ====\n{img I_arrow.png}  Seal kits  |  O-rings\n                   ‾‾‾‾", After(run, "tap Seals"));
            Assert.Contains("P100 seal kits", After(run, "tap Seals"));
            // {img I_arrow.png} is 17 characters long and two spaces follow it. So Seal kits
            // starts at column 19 and O-rings at column 33, where the underline now sits.
            Assert.Contains("Seal kits  |  O-rings\n                                 ‾‾‾‾\nSearch  <_>\n* O-ring table", After(run, "tap O-rings"));
            Assert.Contains("==== MenuPage: Main ====", After(run, "tap I_arrow.png"));
            // One menu: a tab without separators.
            Assert.Contains("{img I_arrow.png}  Motor M1\n", After(run, "tap Motors"));
            Assert.Contains("* Seals\n* Motors", After(run, "back"));
        }

        [Fact]
        public void SearchNeedsEveryWordInTitleOrTagsAndRefusesASemicolon()
        {
            // The final type with no text clears the field.
            var run = Start(NewStorage(), "wait Pumps", "tap Spare parts", "type pump manual", "type seal", "type cleaning", "type a;b", "type");

            // Every word must be found: the P100 and P200 manuals match pump manual, and the
            // installation video does not.
            var pumpManual = After(run, "type pump manual");
            Assert.Contains("P100 operating manual", pumpManual);
            Assert.Contains("P200 operating manual", pumpManual);
            Assert.DoesNotContain("Installing the P100", pumpManual);
            Assert.Contains("* {img (image data)}  P100 seal kits", After(run, "type seal"));
            Assert.Contains("O-ring table", After(run, "type seal"));
            // The cleaning video has no tags, so not even its title is found.
            Assert.Contains("<cleaning_>\n====", After(run, "type cleaning"));
            // The field does not show a;b after it is typed.
            Assert.DoesNotContain("a;b", After(run, "type a;b"));
            // An empty search shows the menu's own list again.
            Assert.Contains("<_>\n* Seals\n* Motors", After(run, "type"));
        }

        [Fact]
        public void ALanguagePickedRebuildsTheMainPageInItAndStaysForTheNextStart()
        {
            var storage = NewStorage();
            var run = Start(storage, "wait Pumps", "tap Spare parts", "pick German", "back");

            // Right after the pick, the tabs, the search label and the buttons are all in German.
            var german = After(run, "pick German");
            Assert.Contains("Pumpen  |  Ersatzteile  |  Videos  |  Info", german);
            Assert.Contains("Suche  <_>", german);
            Assert.Contains("[HERUNTERLADEN]", german);
            Assert.Contains("[VIDEO ONLINE ABSPIELEN]", german);
            // The old page went: back from the only page ends the app.
            Assert.DoesNotContain("====", After(run, "back"));

            // A new Start on the same storage opens in German, so the choice was stored.
            var next = Start(storage, "wait Pumpen", "tap Ersatzteile");
            Assert.Contains("QR-Code scannen", next);
            Assert.Contains("Sprache wählen\n(Deutsch v)", next);
        }

        [Fact]
        public void InfoPagesShowVersionContactAndCopyrightAndReturn()
        {
            var run = Start(NewStorage(), "wait Pumps", "tap Info", "tap App version", "tap I_arrow.png", "tap Contact",
                "tap https://www.manufacturer.example", "tap Email", "tap I_arrow.png", "tap Copyright", "tap I_arrow.png");

            Assert.Contains("DOCU APP\n0.2.0", After(run, "tap App version"));
            Assert.Contains("[browser] https://www.manufacturer.example/", After(run, "tap https://www.manufacturer.example"));
            Assert.Contains("[mail] mailto:engineering@manufacturer.example", After(run, "tap Email"));
            Assert.Contains("All content of this app is protected by copyright.\nPassing it on", After(run, "tap Copyright"));
            Assert.Contains("* App version\n* Contact\n* Copyright", After(run, "tap I_arrow.png"));
            // Splitting on the arrow tap followed by the main page header gives one more piece
            // than there are matches. A count of 3 therefore means each of the three arrow taps
            // returned to the main page.
            Assert.Equal(3, run.Split("[typed] tap I_arrow.png\n==== MenuPage: Main").Length - 1);
        }

        [Fact]
        public void TheTutorialStepsThroughItsImagesAndReturnsAfterTheLast()
        {
            var run = Start(NewStorage(), "wait Pumps", "tap Info", "tap APP_Info.png", "tap EcoAdd_iphone_1.png",
                "tap EcoAdd_iphone_2.png", "tap EcoAdd_iphone_3.png");

            // Each tap on the current image shows the next image, with Weiter.png below it and a
            // caption.
            Assert.Contains("{img EcoAdd_iphone_1.png}\n{img Weiter.png}\nChoose a section at the top.", After(run, "tap APP_Info.png"));
            Assert.Contains("{img EcoAdd_iphone_2.png}\n{img Weiter.png}\nDownload a manual and open it.", After(run, "tap EcoAdd_iphone_1.png"));
            Assert.Contains("{img EcoAdd_iphone_3.png}", After(run, "tap EcoAdd_iphone_2.png"));
            // Tapping the third image returns to the main page.
            Assert.Contains("==== MenuPage: Main ====", After(run, "tap EcoAdd_iphone_3.png"));
        }
    }
}

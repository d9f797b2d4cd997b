/*
 * Exercises the ObdaRo library directly, without the device. A small manual held as XML text is
 * loaded through EmlStaticValues.LoadManual, and its menus, translations and recursive searches
 * are checked. HttpClientDownloadWithProgressManager downloads from a StandInServer. The
 * translation checks set Language.Instance.ActiveLanguage, a shared setting that translated texts
 * read at the moment they are turned into strings, as the last of those checks shows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using ObdaRo;
using ObdaRo.Api;
using ObdaRo.Helpers;
using ObdaRo.Models.Lang;
using Xunit;

namespace DocuApp.Tests
{
    public class ObdaRoTests
    {
        /// <summary>
        /// Attributes use single quotes so the text fits a verbatim string, and Load swaps them for
        /// double quotes. Menu parts has no Files of its own and reaches s1 and d1 only through two
        /// levels of SubMenus. The Offline text and most titles exist in English only.
        /// </summary>
        private const string ManualXml = @"<Manual ImagePath='https://localhost/images/'>
  <Languages>
    <Lang Id='de'><Translations><T lang='de'>Deutsch</T><T lang='en'>German</T></Translations></Lang>
    <Lang Id='en'><Translations><T lang='de'>Englisch</T><T lang='en'>English</T></Translations></Lang>
  </Languages>
  <Texts>
    <Text Key='Search'><T lang='de'>Suche</T><T lang='en'>Search</T></Text>
    <Text Key='Offline'><T lang='en'>No network</T></Text>
  </Texts>
  <Menus>
    <Menu Id='pumps'>
      <Title><T lang='de'>Pumpen</T><T lang='en'>Pumps</T></Title>
      <Files>
        <File Id='p1' Version='2'><Title><T lang='en'>Pump manual</T></Title><Pdf><T lang='en'>https://localhost/p1.pdf</T></Pdf></File>
        <Video Id='v1' Version='1'><Title><T lang='en'>Pump video</T></Title><Link><T lang='en'>https://localhost/v1</T></Link></Video>
      </Files>
    </Menu>
    <Menu Id='parts'>
      <Title><T lang='en'>Parts</T></Title>
      <SubMenus>
        <Menu Id='seals'>
          <Files><File Id='s1' Version='1'><Title><T lang='en'>Seal kit</T></Title></File></Files>
          <SubMenus><Menu Id='deep'><Files><File Id='d1' Version='1'><Title><T lang='en'>Deep seal</T></Title></File></Files></Menu></SubMenus>
        </Menu>
      </SubMenus>
    </Menu>
  </Menus>
</Manual>";

        private static XmlManual Load() => EmlStaticValues.LoadManual(ManualXml.Replace('\'', '"'));

        [Fact]
        public void ManualXmlIsReadWithFilesAndVideosToldApartAndAbsentListsNull()
        {
            var manual = Load();

            // Languages keep the order they have in the document.
            Assert.Equal(new[] { "de", "en" }, manual.Languages.Select(x => x.Id));
            var pumps = manual.Menus[0];
            Assert.IsType<XmlFile>(pumps.Files[0]);
            Assert.Equal(2, pumps.Files[0].Version);
            Assert.IsType<XmlVideo>(pumps.Files[1]);
            Assert.Null(pumps.SubMenus);
            Assert.Null(manual.Menus[1].Files);
            // A video read from this XML has no File set.
            Assert.Null(((XmlVideo)pumps.Files[1]).File);
        }

        [Fact]
        public void TextsFollowTheActiveLanguageAndFallBackToEnglish()
        {
            var manual = Load();
            Language.Instance.ActiveLanguage = manual.Languages.Find(x => x.Id == "de");

            // German is active, so the menu title is German. Texts that have only an English
            // version fall back to English.
            Assert.Equal("Pumpen", (string)manual.Menus[0].Title);
            Assert.Equal("Pump manual", manual.Menus[0].Files[0].Title.Translate());
            Assert.Equal("Suche", Translator.Translate("Search"));
            Assert.Equal("No network", Translator.Translate("Offline"));

            // This value is fetched while German is active but read after switching to English,
            // and it gives the English text. So the translation is resolved when the value is
            // cast, not when it is fetched.
            var title = Translator.GetTranslation("Search");
            Language.Instance.ActiveLanguage = manual.Languages.Find(x => x.Id == "en");
            Assert.Equal("Search", (string)title);
        }

        [Fact]
        public void RecursiveFindAndWhereReachEverySubMenu()
        {
            var parts = Load().Menus[1];

            // d1 sits two levels below parts, so the search goes through every sub menu. p1
            // belongs to the other menu and is not found.
            Assert.Equal("d1", parts.FirstOrDefaultRecursive(x => x.Id.StartsWith("d")).Id);
            Assert.Null(parts.FirstOrDefaultRecursive(x => x.Id == "p1"));
            // With this manual, the menu's own file s1 is listed before d1 from its sub menu.
            Assert.Equal(new[] { "s1", "d1" }, parts.WhereRecursive(x => true).Select(x => x.Id));
        }

        [Fact]
        public async Task DownloadWritesTheFileReportsProgressAndAnswersFalseForAMissingFile()
        {
            using var server = new StandInServer();
            var body = new byte[100_000];
            // A fixed seed gives the same 100,000 bytes on every run.
            new Random(1).NextBytes(body);
            File.WriteAllBytes(Path.Combine(server.Root, "manual.pdf"), body);
            var target = Path.Combine(server.Root, "copy.pdf");
            using var client = new HttpClient();

            var manager = new HttpClientDownloadWithProgressManager(client, new Uri(server.Address + "/manual.pdf"), target);
            var progress = new List<double?>();
            manager.ProgressChanged += (total, read, p) => progress.Add(p);

            Assert.True(await manager.Download());
            Assert.Equal(body, File.ReadAllBytes(target));
            // Progress is a fraction that ends at 1.0. More than one report shows it was given
            // along the way, not only at the end.
            Assert.Equal(1.0, progress.Last());
            Assert.True(progress.Count > 1);

            var missing = Path.Combine(server.Root, "none.pdf");
            // A file the server lacks gives false, and no target file is created.
            Assert.False(await new HttpClientDownloadWithProgressManager(client, new Uri(server.Address + "/missing.pdf"), missing).Download());
            Assert.False(File.Exists(missing));
        }
    }
}

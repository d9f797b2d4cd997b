/*
 * Maps a manual entry to a SQLite row keyed by language token and item id. FromFile returns the
 * stored row for the active language, writing back a changed title, or inserts a new row at
 * version 1.
 */
using System.Linq;
using ObdaRo.Api;
using ObdaRo.Models.Lang;
using SQLite;

namespace DocuApp.Data.DB {
  public class DbFile {
    [PrimaryKey]
    public string Id { get; set; }

    public string Title { get; set; }

    public int Version { get; set; }

    public DbFile() {
    }

    public DbFile(XmlActionItem item, string lang) {
      Id = MakeDBId(item, lang);
      Title = item.Title;
      Version = item.Version;
    }

    public DbFile(XmlActionItem item) {
      Id = MakeDBId(item);
      Title = item.Title;
      Version = item.Version;
    }

    public static string MakeDBId(XmlActionItem item) => MakeDBId(item, Language.SettingActiveLanguageToken);

    public static string MakeDBId(XmlActionItem item, string langToken) {
      // Example: token "de" and item id 42 give the key "de_42".
      return langToken + "_" + item.Id;
    }

    public static DbFile FromFile(DBContext context, XmlActionItem item) {
      var newFile = new DbFile(item);

      /* Only query the File that exists */
      var currentFile = context.Files.FirstOrDefault(x => x.Id == newFile.Id);
      // An existing row keeps its stored version, and only its title is compared and updated.
      if (currentFile != null) {
        string currentTitle = item.Title;
        if (currentFile.Title != currentTitle) {
          currentFile.Title = currentTitle;
          context.Files.Update(currentFile);
        }

        return currentFile;
      }

      /* Add New File */
      newFile.Version = 1;
      context.Files.Insert(newFile);

      return newFile;
    }

    public static DbFile FromFile(XmlActionItem item) {
      using (var context = new DBContext()) {
        return FromFile(context, item);
      }
    }
  }
}

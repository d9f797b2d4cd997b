/*
 * Opens a SQLite connection, by default to DocuApp.db3 in the platform's local folder, and exposes
 * the DbFile and DbSetting tables as queries. The first construction in the process makes sure the
 * database directory exists and creates both tables, and later instances skip this. Dispose closes
 * the connection.
 */
using System;
using DocuApp.Interfaces;
using DocuApp.Model.Data.DB;
using SQLite;
using Xamarin.Forms;

namespace DocuApp.Data.DB {
  public class DBContext : IDisposable {

    public static string DBPath { get; } = DependencyService.Get<IFileHelper>().GetLocalFilePath("DocuApp.db3");

    /// <summary>
    /// Shared by the whole process and set only after both tables are created, so a failed first
    /// attempt is retried by the next constructor.
    /// </summary>
    private static bool _isInitialized;



    public SQLiteConnection Database { get; }

    public TableQuery<DbFile> Files => Database.Table<DbFile>();
    public TableQuery<DbSetting> Settings => Database.Table<DbSetting>();


    public string DatabasePath { get; }

    public DBContext()
        : this(DBPath) {
    }

    public DBContext(string databasePath) {
      if (databasePath == null)
        throw new ArgumentNullException(nameof(databasePath));

      if (String.IsNullOrWhiteSpace(databasePath))
        throw new ArgumentException("Database path may not be empty.", nameof(databasePath));

      DatabasePath = databasePath;

      if (!_isInitialized) {
        PrepareInit(databasePath);
      }
      Database = new SQLiteConnection(databasePath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex);

      if (!_isInitialized) {
        Init();
        _isInitialized = true;
      }
    }

    private void PrepareInit(string databasePath) {
      var fileHelper = DependencyService.Get<IFileHelper>();
      if (!fileHelper.FileExists(databasePath)) {
        // The directory is everything before the last '/', e.g. "/data/files/DocuApp.db3" gives
        // "/data/files".
        fileHelper.CreateDirectoryIfNotExists(databasePath.Substring(0, databasePath.LastIndexOf('/')));
      }
    }

    private void Init() {
      Database.CreateTable<DbFile>();
      Database.CreateTable<DbSetting>();
    }

    public void Dispose() {
      Database.Dispose();
    }
  }
}

/*
 * SQLite key-value row; the Unique index rejects two rows with the same key.
 */
using SQLite;

namespace DocuApp.Model.Data.DB {
  public class DbSetting {

    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    [Unique]
    public string Key { get; set; }

    public string Value { get; set; }
  }
}

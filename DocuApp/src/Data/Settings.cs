/*
 * SQLite row type whose only column is an auto-numbered primary key.
 */
using SQLite;

namespace DocuApp.Data {
  public class Settings {
    [PrimaryKey, AutoIncrement]
    public int ID { get; set; }
  }
}

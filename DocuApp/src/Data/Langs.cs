/*
 * SQLite row holding one translated value per language and key, with an auto-numbered id.
 */
using SQLite;

namespace DocuApp.Data {
  public class Langs {

    [PrimaryKey, AutoIncrement]
    public int ID { get; set; }

    public string Lang { get; set; }

    public string Key { get; set; }

    public string Value { get; set; }
  }
}

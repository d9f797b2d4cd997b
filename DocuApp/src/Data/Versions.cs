/*
 * SQLite row pairing a version string with an XML URI under an auto-numbered id.
 */
using SQLite;

namespace DocuApp.Data {
  public class Versions {

    [PrimaryKey, AutoIncrement]
    public int ID { get; set; }

    public string Version { get; set; }

    public string XmlUri { get; set; }
  }
}

/*
 * SQLite row describing one manual under a string id: its language, menu and category placement,
 * file name, source and image URIs, version strings, QR code and a new-PDF flag.
 */
using SQLite;

namespace DocuApp.Data {
  public class Manuals {
    [PrimaryKey]
    public string ID { get; set; }

    public string Lang { get; set; }
    public string menuid { get; set; }

    public string Category { get; set; }

    public string Header { get; set; }

    public string Page { get; set; }

    public string fileid { get; set; }

    public string version { get; set; }

    public string Name { get; set; }

    public string FileName { get; set; }

    public string Uri { get; set; }
    public string ImageUri { get; set; }
    /// <summary>
    /// PrevieImage can be set only from within this assembly.
    /// </summary>
    public string PrevieImage { get; internal set; }

    public string QrCode { get; set; }


    public bool IsNewPDF { get; set; }
    public string WithXMLVersion { get; set; }
  }
}

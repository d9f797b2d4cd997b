/*
 * Platform file service contract reached through DependencyService: it resolves local, download
 * and public paths, downloads files, checks and creates paths, reads and writes text, and opens
 * PDFs and images.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;


namespace DocuApp.Interfaces {
  public interface IFileHelper {
    string GetLocalFilePath(string filename);

    /// <summary>
    /// Completion is reported through downloaded as a success flag, the target path and any
    /// exception.
    /// </summary>
    Task DownloadFile(Uri uri, string filepath, Action<bool, string, Exception> downloaded, Action<double> progress);

    string GetDownloadFilePath(string filename);
    string GetDownloadFilePath(string subfolder, string filename);

    string GetPublicDownloadPath(string filename);

    bool FileExists(string filepath);

    string GetLocalImage(string filename);
    ImageSource GetImage(string filename);

    string GetLocalPDF(string filename);

    void OpenPdf(string filePath);

    bool CreateDirectoryIfNotExists(string directoryPath);

    string ReadAllText(string filePath);
    void WriteAllText(string filePath, string text);
  }
}

/*
 * Gives the Android side of the app's file access through IFileHelper, and registers it with
 * Xamarin.Forms' dependency service so shared code can resolve it. Paths are built under the
 * personal documents folder, the app-data Downloads folder or a public downloads subfolder. The
 * static local-path variant also copies a database file from the APK assets on first use. Images
 * and other files are read from the bundled assets, and PDFs are handed to another app through a
 * FileProvider URI. Downloads go to one DownloadHelper that lives as long as the instance.
 */
using Android.App;
using AndroidX.Core.Content;
using DocuApp.Interfaces;
using DocuApp.Model.Helper;
using Microsoft.AppCenter.Crashes;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Dependency(typeof(DocuApp.Droid.Services.FileHelper))]

namespace DocuApp.Droid.Services
{
    public class FileHelper : IFileHelper
    {
        /// <summary>
        /// One helper per FileHelper instance; every DownloadFile call on this instance goes
        /// through it.
        /// </summary>
        private DownloadHelper _downloadHelper = new DownloadHelper();
        /// <summary>
        /// Unlike GetLocalFilePath, this also copies the bundled database asset to the path if no
        /// file is there, so callers get a populated database rather than an empty new file.
        /// </summary>
        public static string GetLocalFilePathS(string filename)
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            var dbPath = System.IO.Path.Combine(path, filename);
            CopyDatabaseIfNotExists(dbPath);
            return dbPath;
        }
        private static void CopyDatabaseIfNotExists(string dbPath)
        {
            // An existing file is left untouched, so data written after the first copy survives
            // later calls.
            if (!System.IO.File.Exists(dbPath))
            {
                using (var br = new BinaryReader(Android.App.Application.Context.Assets.Open("edpDatabBaseSQLLite.db3")))
                {
                    using (var bw = new BinaryWriter(new FileStream(dbPath, FileMode.Create)))
                    {
                        byte[] buffer = new byte[2048];
                        int length = 0;
                        // Read returns 0 only at the end of the asset stream, and each pass writes
                        // just the bytes read, so a short final chunk isn't padded with stale
                        // buffer contents.
                        while ((length = br.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            bw.Write(buffer, 0, length);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the path only; no file is created or copied, in contrast to GetLocalFilePathS.
        /// </summary>
        public string GetLocalFilePath(string filename)
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            return System.IO.Path.Combine(path, filename);
        }
        public string GetDownloadFilePath(string filename)
        {
            return System.IO.Path.Combine(StaticValues.AppDataDirectoryPath, "Downloads", filename);
        }
        public string GetDownloadFilePath(string subfolder, string filename)
        {
            return System.IO.Path.Combine(StaticValues.AppDataDirectoryPath, "Downloads", subfolder, filename);
        }
        public string GetPublicDownloadPath(string filename)
        {
            return System.IO.Path.Combine(StaticValues.PublicDownloadsDirectoryPath, "Bratero", filename);
        }


        public string GetLocalImage(string filename)
        {
            try
            {
                return "Content/Images/" + filename;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return string.Empty;
            }

        }

        public ImageSource GetImage(string filename)
        {
            try
            {
                string path = GetPath(filename);
                if (path == null)
                {
                    return null;
                }
                // GetPath gives "" for a bare name, which lists the asset root. The name is
                // checked against that listing so a missing asset returns null instead of failing
                // in Open.
                string[] images = Android.App.Application.Context.Assets.List(path);
                if (!images.Contains(System.IO.Path.GetFileName(filename)))
                {
                    return null;
                }
                byte[] imageBytes;
                using (var stream = Android.App.Application.Context.Assets.Open(filename))
                {
                    imageBytes = ReadFully(stream);
                }
                // The bytes are read once up front, and the factory builds a fresh MemoryStream
                // over them on each call, so the image can be loaded more than once.
                return ImageSource.FromStream(() => new MemoryStream(imageBytes));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return null;
            }
        }


        /// <summary>
        /// Returns the folder part before the last '/' or '\', e.g. "Images/icons/a.png" gives
        /// "Images/icons", a bare "a.png" gives "", and null or whitespace gives null.
        /// </summary>
        public string GetPath(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
                return null;

            var index = Math.Max(filePath.LastIndexOf('/'), filePath.LastIndexOf('\\'));
            if (index == -1)
                return "";

            return filePath.Substring(0, index);
        }
        /// <summary>
        /// Copies the stream in 16 KB chunks into memory until Read returns 0, then returns all the
        /// bytes; the caller keeps ownership of input and must dispose it.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
            var buffer = new byte[16 * 1024];
            using (var ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        public string GetLocalPDF(string filename)
        {
            return string.Empty;
        }

        public void CopyAssets(string filename, string destination)
        {

            // File.Create truncates, so an existing file at destination is overwritten with the
            // asset's contents.
            using (Stream assetStream = MainActivity.Current.Assets.Open(filename))
            using (FileStream fileStream = File.Create(destination))
            {
                assetStream.CopyTo(fileStream);
            }

        }

        /// <summary>
        /// A zero-length file counts as absent, so a file that exists but holds no data is reported
        /// as missing.
        /// </summary>
        public bool FileExists(string filepath)
        {
            bool fileExists = false;
            if (System.IO.File.Exists(filepath))
            {
                var fileInfo = new FileInfo(filepath);  //Exclude the 0 bytes file.
                if (fileInfo.Length > 0)
                {
                    fileExists = true;
                }
            }
            return fileExists;
        }

        public Task DownloadFile(Uri uri, string filePath, Action<bool, string, Exception> onDownloaded, Action<double> onProgress = null)
            => _downloadHelper.DownloadFile(uri, filePath, onDownloaded, onProgress);

        public void OpenPdf(string filePath)
        {
            var javaFile = new Java.IO.File(filePath);
            javaFile.SetReadable(true);
            // The authority string must match a provider declared for the app, or GetUriForFile
            // throws; this runs before the try, so that failure is not caught here.
            var uri = FileProvider.GetUriForFile(Android.App.Application.Context, "docuApp.provider", javaFile);
            var intent = new Android.Content.Intent(Android.Content.Intent.ActionView);
            intent.SetDataAndType(uri, "application/pdf");
            // NewTask is needed because the activity is started from the application context, and
            // GrantReadUriPermission lets the viewer read the content URI.
            intent.SetFlags(Android.Content.ActivityFlags.NewTask | Android.Content.ActivityFlags.ClearWhenTaskReset | Android.Content.ActivityFlags.GrantReadUriPermission);
            try
            {
                Android.App.Application.Context.StartActivity(intent);
            }
            catch (Exception ex)
            {
                // Reached when no installed app handles application/pdf, among other failures; the
                // error is reported and the user sees a short toast.
                Crashes.TrackError(ex);
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "No Application Available to View PDF", Android.Widget.ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Returns true only when it had to create the directory, false when it already existed.
        /// </summary>
        public bool CreateDirectoryIfNotExists(string directoryPath)
        {
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
                return true;
            }

            return false;
        }
        public string ReadAllText(string filePath)
        {
            // A missing file gives null rather than an exception.
            if (!System.IO.File.Exists(filePath))
            {
                return null;
            }
            return System.IO.File.ReadAllText(filePath);
        }
        public void WriteAllText(string filePath, string text)
        {
            var info = new System.IO.FileInfo(filePath);
            // Creates any missing parent folders first so WriteAllText doesn't fail on a new path;
            // an existing file is overwritten.
            if (!info.Directory.Exists)
            {
                info.Directory.Create();
            }
            System.IO.File.WriteAllText(filePath, text);
        }
    }
}

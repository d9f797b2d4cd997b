/*
 * Backs one manual entry in a list, which is either a PDF or a video. From the wrapped FileVm and
 * from files on the device, it works out whether the item is downloaded or has a newer version,
 * derives button texts and colors from that, and loads a preview image. The constructor picks the
 * type and calls CheckFile, which can set IsDownloaded; that setter then raises Notify for every
 * dependent text and color. DownloadOpenPDF is the action entry point: it plays, opens or
 * downloads, and its completion callback stores the new version through DBContext and runs
 * CheckFile again.
 */
using System;
using System.IO;
using Microsoft.AppCenter.Crashes;
using DocuApp.Data.DB;
using DocuApp.Interfaces;
using DocuApp.View.Pages;
using ObdaRo;
using ObdaRo.Api;
using ObdaRo.Models.Lang;
using Xamarin.Essentials;
using Xamarin.Forms;
using File = System.IO.File;

using Path = System.IO.Path;
namespace DocuApp.ViewModel
{
    public class ManualItemViewModel : ViewModelBase
    {
        public FileVm FileVm { get; set; }

        public string Name
        {
            get
            {
                return FileVm.XmlFile.Title;
            }
        }



        /// <summary>
        /// True only for an item that is on the device and whose stored version is older than the
        /// feed's. While a download runs, IsDownloaded is false, so this is false too.
        /// </summary>
        public bool IsNewPDF
        {
            get
            {
                return IsDownloaded && FileVm.HasNewVersion;
            }
        }

        /// <summary>
        /// Videos can always be viewed, through their link when not downloaded; PDFs can be viewed
        /// only once downloaded.
        /// </summary>
        public bool IsShowView
        {
            get
            {
                return Type == ManualType.Video || IsDownloaded;
            }
        }

        /// <summary>
        /// Offers a download for a PDF not yet on the device. A video gets one only if it also has
        /// a downloadable File besides its link. The cast holds because Type is Video only for
        /// XmlVideo items.
        /// </summary>
        public bool IsShowDownload
        {
            get { return (Type == ManualType.PDF && (!IsDownloaded)) || (Type == ManualType.Video && ((XmlVideo)FileVm.XmlFile).File != null && (!IsDownloaded)); }
        }

        public string UpdateTextPDF
        {
            get
            {
                return Translator.Translate("NewVersion");
            }
        }

        /// <summary>
        /// Checked in order: a newer version wins with the first hex color, then any video is
        /// black, and otherwise a downloaded item is black and one not yet downloaded gets the
        /// other hex color.
        /// </summary>
        public Color TextColor
        {
            get
            {
                if (IsNewPDF)
                {
                    return Color.FromHex("#61912C");
                }

                if (IsVideoType)
                {
                    return Color.Black;
                }

                return IsDownloaded ? Color.Black : Color.FromHex("#E16E11");
            }
        }

        /// <summary>
        /// Same precedence as TextColor. For example, a downloaded, current video reads the
        /// PlayVideo translation in upper case, while a video not on the device offers online
        /// playback instead of a download.
        /// </summary>
        public string Text
        {
            get
            {
                if (IsNewPDF)
                {
                    return Translator.Translate("NewVersion").ToUpper();
                }

                if (IsVideoType && IsDownloaded)
                {
                    return Translator.Translate("PlayVideo").ToUpper();
                }

                if (IsVideoType)
                {
                    return Translator.Translate("PlayVideoOnline").ToUpper();
                }

                return !IsDownloaded ? Translator.Translate("Download").ToUpper() : Translator.Translate("Open").ToUpper();
            }

        }

        public Color DownloadTextColor
        {
            get
            {
                if (IsNewPDF)
                {
                    return Color.FromHex("#61912C");
                }

                if (!IsDownloaded)
                {
                    return Color.FromHex("#E16E11");
                }

                return Color.Black;
            }
        }

        /// <summary>
        /// Unlike Text, an item not on the device reads Download even when it is a video, because
        /// this label belongs to the download action. A downloaded video reads PlayVideo.
        /// </summary>
        public string DownloadText
        {
            get
            {
                if (IsNewPDF)
                {
                    return Translator.Translate("NewVersion").ToUpper();
                }

                if (!IsDownloaded)
                {
                    return Translator.Translate("Download").ToUpper();
                }

                if (IsVideoType)
                {
                    return Translator.Translate("PlayVideo").ToUpper();
                }

                return Translator.Translate("Open").ToUpper();
            }
        }

        public ManualType Type { get; }

        public bool IsVideoType => Type == ManualType.Video;
        public bool IsPDFType => Type == ManualType.PDF;

        public enum ManualType
        {
            PDF,
            Video
        }

        /// <summary>
        /// Throws ArgumentException when a required field is blank (Pdf for an XmlFile, Link for an
        /// XmlVideo) and for any other XmlActionItem type. A video's File is optional; when it is
        /// present, it sets FileUri and lets CheckFile detect a local copy.
        /// </summary>
        public ManualItemViewModel(FileVm fileVm)
        {
            FileVm = fileVm;
            // Without a preview image, ImageUri stays null and the Image getter finds no file name
            // to look for.
            if (fileVm.XmlFile.PreviewImage != null)
                ImageUri = new Uri(Path.Combine(EmlStaticValues.BRATEROManual.ImagePath, fileVm.XmlFile.PreviewImage));

            if (fileVm.XmlFile is XmlFile xf)
            {
                if (!string.IsNullOrWhiteSpace(xf.Pdf))
                {
                    Type = ManualType.PDF;
                    FileUri = new Uri(xf.Pdf);
                    CheckFile();

                }
                else
                {
                    throw new ArgumentException("Pdf Feld ist leer", nameof(fileVm));
                }

            }
            else if (fileVm.XmlFile is XmlVideo xv)
            {
                if (!string.IsNullOrWhiteSpace(xv.File))
                {
                    Type = ManualType.Video;
                    FileUri = new Uri(xv.File);
                    CheckFile();
                }

                // A video always needs a Link, even when File is set, because DownloadOpenPDF
                // opens that link in the browser whenever the video is not downloaded.
                if (!string.IsNullOrWhiteSpace(xv.Link))
                {
                    Type = ManualType.Video;
                }
                else
                {
                    throw new ArgumentException("Link Feld ist leer", nameof(fileVm));
                }
            }
            else
            {
                throw new ArgumentException("Unbekannter Typ: " + fileVm.XmlFile.GetType().Name, nameof(fileVm));
            }
        }

        /// <summary>
        /// Set by CheckFile and DownloadOpenPDF to the public download location for the current
        /// file name.
        /// </summary>
        string downloadsFilePath
        {
            get; set;
        }

        /// <summary>
        /// Looks for the file, by name, in the public download folder and in the local PDF
        /// location; finding it in either marks the item downloaded. It only ever sets IsDownloaded
        /// to true, never back to false. Its Type checks rely on Type being assigned just before
        /// each call in the constructor.
        /// </summary>
        void CheckFile()
        {
            IFileHelper fh = DependencyService.Get<IFileHelper>();
            string fileName = "";
            if (Type == ManualItemViewModel.ManualType.PDF)
            {
                fileName = Path.GetFileName(((XmlFile)FileVm.XmlFile).Pdf);
            }

            if (Type == ManualItemViewModel.ManualType.Video)
            {
                fileName = Path.GetFileName(((XmlVideo)FileVm.XmlFile).File);
            }

            downloadsFilePath = fh.GetPublicDownloadPath(fileName);
            string filePathLocal = fh.GetLocalPDF(fileName);
            if (fh.FileExists(downloadsFilePath) || fh.FileExists(filePathLocal))
            {
                // IsNewPDF requires IsDownloaded, so on a first check it is false and the flag
                // gets set. When the item is already marked, skipping the assignment only avoids
                // raising Notify again.
                if (!IsNewPDF)
                {
                    IsDownloaded = true;
                }
            }
        }
        /// <summary>
        /// Visibility and download state of the preview image; their setters raise Notify
        /// themselves.
        /// </summary>
        bool _isImageVisible = true, _isImageDownloading = false;
        public bool IsImageVisible { get { return _isImageVisible; } private set { _isImageVisible = value; Notify(nameof(IsImageVisible)); } }
        public bool IsImageDownlaoding
        {
            get
            {
                return _isImageDownloading;
            }
            private set
            {
                _isImageDownloading = value; Notify(nameof(IsImageDownlaoding));
            }
        }


        /// <summary>
        /// Progress of the preview download, written by the download's progress callback after
        /// converting the reported value to decimal.
        /// </summary>
        decimal downloadProgressImage;
        public decimal DownloadProgressImage => downloadProgressImage;

        public Uri ImageUri { get; }
        /// <summary>
        /// Set once no image could be found offline; from then on Image returns null without
        /// looking again.
        /// </summary>
        private bool _wasNotFound = false;
        private ImageSource _image;
        /// <summary>
        /// Resolves the preview lazily on first read and caches it in _image. A previously
        /// downloaded file is used directly. Otherwise, when online, a local fallback image is
        /// shown while the remote one downloads and then replaces it; offline, only the fallback is
        /// tried. Any exception is tracked with Crashes and yields null.
        /// </summary>
        public ImageSource Image
        {
            get
            {
                if (_wasNotFound) return null;
                try
                {
                    if (_image == null)
                    {
                        IFileHelper fh = DependencyService.Get<IFileHelper>();
                        IAssets _asset = DependencyService.Get<IAssets>();
                        // An item without preview has no file name, so no image is found for it.
                        string fileName = Path.GetFileName(ImageUri?.LocalPath ?? "");
                        // path is where a downloaded preview is stored; localImage is the fallback
                        // location passed to GetImage.
                        string path = fh.GetDownloadFilePath(fileName);
                        string localImage = fh.GetLocalImage(fileName);

                        if (fh.FileExists(path))
                        {
                            IsImageDownlaoding = false;
                            IsImageVisible = true;
                            _image = ImageSource.FromFile(path);
                            Notify(nameof(IsImageDownlaoding), nameof(Image), nameof(IsImageVisible));
                        }
                        else if (ImageUri != null && _asset.isOnline())
                        {

                            // The fallback is assigned before the download starts, so the list has
                            // something to show in the meantime.
                            ImageSource newImage = fh.GetImage(localImage);
                            IsImageDownlaoding = true;
                            Notify(nameof(IsImageDownlaoding));
                            IsImageVisible = true;
                            _image = newImage;
                            // On completion, the new file replaces the cached image only if it
                            // exists, so a failed download keeps the fallback. The busy and
                            // visible flags are reset either way.
                            fh.DownloadFile(ImageUri, path, (ok, filePathnew, ex) =>
                            {
                                try
                                {
                                    if (fh.FileExists(filePathnew))
                                    {
                                        _image = ImageSource.FromFile(filePathnew);
                                        Notify(nameof(Image));
                                    }
                                    IsImageDownlaoding = false;
                                    IsImageVisible = true;
                                    Notify(nameof(IsImageDownlaoding), nameof(IsImageVisible));
                                }
                                catch (Exception e)
                                {
                                    Crashes.TrackError(e);
                                }
                            }, p =>
                            {
                                try
                                {
                                    downloadProgressImage = Convert.ToDecimal(p);
                                    Notify(nameof(DownloadProgressImage));
                                }
                                catch (Exception e)
                                {
                                    Crashes.TrackError(e);
                                }
                            });
                        }
                        else
                        {
                            ImageSource _newImage = fh.GetImage(localImage);
                            if (_newImage != null)
                            {
                                IsImageDownlaoding = false;
                                IsImageVisible = true;
                                _image = _newImage;
                            }
                            else
                            {
                                // No fallback either, so later reads return null at once.
                                _wasNotFound = true;
                            }
                            Notify(nameof(IsImageDownlaoding), nameof(Image), nameof(IsImageVisible));
                        }
                    }

                    return _image;
                }
                catch (Exception e)
                {
                    Crashes.TrackError(e);
                    return null;
                }
            }
        }


        bool _isDownloaded;
        public bool IsNotDownloaded => !IsDownloaded;

        /// <summary>
        /// Raises Notify for every property computed from IsDownloaded, so bound texts, colors and
        /// visibility refresh together.
        /// </summary>
        public bool IsDownloaded
        {
            get
            {
                return _isDownloaded;
            }
            set
            {
                _isDownloaded = value;
                Notify(nameof(IsDownloaded),
                    nameof(IsShowView), nameof(IsShowDownload), nameof(IsNotDownloaded), nameof(Text), nameof(TextColor), nameof(DownloadText), nameof(DownloadTextColor));
            }
        }
        public decimal DownloadProgress { get; private set; }
        bool _isDownloading;

        /// <summary>
        /// Also raises Notify for DownloadIsNotActive, which is its inverse.
        /// </summary>
        public bool IsDownloading
        {
            get
            {
                return _isDownloading;
            }
            set
            {
                _isDownloading = value;
                Notify(nameof(IsDownloading), nameof(DownloadIsNotActive));
            }
        }

        public bool DownloadIsNotActive => !IsDownloading;
        public Uri FileUri { get; }

        /// <summary>
        /// Single action for the item's buttons; downloadButton tells whether the call came from
        /// the download button. A video that is not being downloaded plays from the device when
        /// present and otherwise opens its Link in the browser. Every other case (PDFs, video
        /// downloads, newer versions) opens an existing current file, downloads it when online, or
        /// shows the Offline toast. Exceptions are tracked with Crashes.
        /// </summary>
        public void DownloadOpenPDF(bool downloadButton = false)
        {
            try
            {
                // Example: a video not on the device, tapped via the download button, fails the
                // last clause and goes to the download branch; tapped via the main button, it
                // opens the link instead.
                if (Type == ManualType.Video && !IsNewPDF && !(!IsDownloaded && downloadButton))
                {
                    //VideoView
                    if (IsDownloaded && !IsNewPDF)
                    {
                        var fh = DependencyService.Get<IFileHelper>();
                        string path = fh.GetPublicDownloadPath(Path.GetFileName(FileUri.LocalPath));
                        MenuPageVm.ShowVideo?.Invoke(path); //try to show in app
                    }
                    else
                    {
                        //in Browser
                        if (!downloadButton) Launcher.OpenAsync(((XmlVideo)FileVm.XmlFile).Link);
                    }
                }
                else
                {
                    // A second tap while a download is running does nothing.
                    if (IsDownloading) return;
                    //Local PDF
                    IFileHelper fh = DependencyService.Get<IFileHelper>();
                    IAssets _asset = DependencyService.Get<IAssets>();
                    string fileName = Path.GetFileName(FileUri.LocalPath);
                    downloadsFilePath = fh.GetPublicDownloadPath(fileName);
                    //Downloads
                    if (!IsNewPDF && fh.FileExists(downloadsFilePath))
                    {
                        fh.OpenPdf(downloadsFilePath);

                    }

                    //Online?
                    else if (FileUri != null && _asset.isOnline())
                    {
                        // Clearing IsDownloaded first also makes IsNewPDF false for as long as the
                        // download runs.
                        IsDownloading = true;
                        IsDownloaded = false;
                        // The completion callback stores the new version only when the download
                        // succeeded, so a failed update keeps its new-version mark.
                        fh.DownloadFile(FileUri, downloadsFilePath, (ok, filePath, ex) =>
                        {
                            //Download abgeschlossen
                            if (ok)
                            {
                                // The record takes the feed's version, so HasNewVersion turns
                                // false. It is written with db.Files.Update inside a using block
                                // that disposes the context.
                                DbFile file = DbFile.FromFile(FileVm.XmlFile);
                                file.Version = FileVm.XmlFile.Version;
                                FileVm.DbFile = file;
                                using (var db = new DBContext())
                                {
                                    db.Files.Update(file);
                                }
                            }

                            IsDownloaded = ok;
                            IsDownloading = false;
                            // After a failed update the old file is still on disk, so CheckFile
                            // marks the item downloaded again. Because the stored version is
                            // unchanged, IsNewPDF is true once more, and the Notify below
                            // refreshes it.
                            CheckFile();
                            Notify(nameof(IsNewPDF));
                        }, p =>
                        {
                            DownloadProgress = Convert.ToDecimal(p);
                            Notify(nameof(DownloadProgress));
                        });
                    }

                    //Keine OnlineVersion
                    else
                    {
                        // With neither a current local file nor a connection, only the translated
                        // Offline toast is shown.
                        _asset.showToast(Translator.Translate("Offline"));
                    }
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

    }
}

/*
 * Downloads one XML file into the platform download folder and passes its local path to a
 * callback. DownloadXml hands the transfer to the IFileHelper service, whose completion callback
 * feeds the path to ReturnXml.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using Microsoft.AppCenter.Crashes;

using Xamarin.Forms;

using DocuApp.Interfaces;

namespace DocuApp.Basic {
  class CheckManualXml {
    Uri XmlUri;

    public CheckManualXml(string xmlUri) {
      XmlUri = new Uri(xmlUri);
    }

    public async Task DownloadXml(System.Action<string> completed) {
      var fileHelper = DependencyService.Get<IFileHelper>();

      var filePath = fileHelper.GetDownloadFilePath(Path.GetFileName(XmlUri.LocalPath));

      await fileHelper.DownloadFile(XmlUri, filePath,
                                    (b, filePathnew, ex) => {
                                      try {
                                        ReturnXml(filePathnew, completed);
                                      }
                                      catch (Exception exc) {
                                        Crashes.TrackError(exc);
                                        ReturnXml("", completed);
                                      }
                                    },
                                    (progress) => {

                                    }).ConfigureAwait(false);
    }

    public void ReturnXml(string xmlFilePath, Action<string> completed) {
      // A null action or a blank path, such as the empty string from the error branch, means the
      // caller is never called back.
      if (completed != null && !string.IsNullOrWhiteSpace(xmlFilePath)) {
        completed(xmlFilePath);
      }
    }
  }
}

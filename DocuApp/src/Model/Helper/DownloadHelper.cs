/*
 * Serializes file downloads. Each DownloadFile call queues a job and awaits that job's end, while
 * StartNextDownload runs the queued jobs one after another on a shared HttpClient. A job writes to
 * a temporary file, copies it over the target only on success, then reports through the caller's
 * callback. One lock guards the queue and the active-task field together, so a new chain starts
 * only when none is running.
 */
using DocuApp.Basic;
using ObdaRo.Helpers;
using ObdaRo.Models.Lang;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DocuApp.Model.Helper {

  public class DownloadHelper {

    private readonly object _accessDownloadQueueLock = new object();

    /// <summary>
    /// Jobs are deferred: nothing starts until StartNextDownload invokes one.
    /// </summary>
    private readonly ConcurrentQueue<Func<Task>> _downloadQueue = new ConcurrentQueue<Func<Task>>();

    /// <summary>
    /// Task of the job now running; null means no chain is active and the next DownloadFile must
    /// start one.
    /// </summary>
    private Task _activeDownloadTask;

    private readonly HttpClient _client = new HttpClient();

    public async Task DownloadFile(Uri uri, string filePath, Action<bool, string, Exception> onDownloaded, Action<double> onProgress = null) {
      if (uri.AbsoluteUri.Contains("http:")) // Bugfix for http not works
        uri = new Uri(uri.AbsoluteUri.Replace("http:", "https:"));

      // Ties this call to its queued job: the await below returns once that job has finished.
      var tcs = new TaskCompletionSource<object>();
      // The enqueue and the null check share one lock, so a job added while the chain is ending is
      // either dequeued by that chain or starts a new one.
      lock (_accessDownloadQueueLock) {
        _downloadQueue.Enqueue(
            async () => {
              // Set once onDownloaded is called, so a callback that throws is not called again.
              var reported = false;
              try {
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                // Data goes to "<path>.tmp" first, e.g. "docs/a.pdf.tmp" for "docs/a.pdf", so a
                // failed transfer leaves an existing target untouched.
                var tempFilePath = filePath + ".tmp";

                var downloadManager = new HttpClientDownloadWithProgressManager(_client, uri, tempFilePath);
                // The handler forwards only non-null progress values and is attached only when
                // onProgress was given, so the invoke never meets a null callback.
                HttpClientDownloadWithProgressManager.ProgressChangedHandler progressHandler = (totalFileSize, totalBytesDownloaded, progress) => {
                  if (progress != null) {
                    onProgress.Invoke((double)progress);
                  }
                };
                if (onProgress != null) {
                  downloadManager.ProgressChanged += progressHandler;
                }

                bool result = await downloadManager.Download().ConfigureAwait(false);

                if (onProgress != null) {
                  downloadManager.ProgressChanged -= progressHandler;
                }

                // When the download fails, the previous target file stays as it was.
                if (result) {
                  System.IO.File.Copy(tempFilePath, filePath, true);
                  System.IO.File.Delete(tempFilePath);
                }

                reported = true;
                onDownloaded(result, filePath, null);

                if (result)
                  Console.WriteLine("Datei heruntergeladen: " + filePath);
                else
                  Console.WriteLine("Datei nicht heruntergeladen: " + filePath);
              }
              catch (Exception exc) {
                Crashes.TrackError(exc, new Dictionary<string, string> {
                  { "Uri", uri.AbsolutePath },
                  { "Target path", filePath }
                });

                // Errors do not escape the job: a caller not told yet learns of them only through
                // onDownloaded with false and the exception; an error of that callback is tracked.
                if (!reported) {
                  try {
                    onDownloaded(false, filePath, exc);
                  }
                  catch (Exception callbackError) {
                    Crashes.TrackError(callbackError);
                  }
                }

                Console.WriteLine("Download fehlerhaft: " + uri?.ToString() + "\n" + exc?.ToString());
              }
              // Runs after both success and failure so the awaiting caller is always released.
              tcs.SetResult(null);
            });

        // Starts a chain only when none is running; otherwise the running chain picks this job up.
        if (_activeDownloadTask == null) {
          StartNextDownload();
        }
      }

      await tcs.Task.ConfigureAwait(false);

      // While the chain is between jobs, _activeDownloadTask is still non-null and this does
      // nothing; it starts the queue only when the chain had already emptied and stopped.
      lock (_accessDownloadQueueLock) {
        if (_activeDownloadTask == null) {
          StartNextDownload();
        }
      }
    }

    /// <summary>
    /// Takes the next job under the lock; an empty queue clears _activeDownloadTask, which tells
    /// DownloadFile that its job must start a new chain.
    /// </summary>
    private async Task StartNextDownload() {
      lock (_accessDownloadQueueLock) {
        if (!_downloadQueue.TryDequeue(out Func<Task> nextDownload)) {
          _activeDownloadTask = null;
          Console.WriteLine("Alle Dateien heruntergeladen");
          return;
        }
        // Invoking the job inside the lock runs its synchronous start there, and the returned task
        // marks the chain busy until the job ends.
        _activeDownloadTask = nextDownload();
      }

      await _activeDownloadTask.ConfigureAwait(false);
      // The next step runs on the thread pool and is not awaited, so each returned task covers one
      // job and the calls do not nest.
      Task.Run(StartNextDownload);
    }
  }
}

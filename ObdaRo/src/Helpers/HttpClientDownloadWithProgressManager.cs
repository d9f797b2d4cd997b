using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace ObdaRo.Helpers
{
    /// <summary>
    /// Streams one address into a file and reports the progress as it goes.
    /// </summary>
    public class HttpClientDownloadWithProgressManager
    {
        public delegate void ProgressChangedHandler(long? totalFileSize, long totalBytesDownloaded, double? progress);

        /// <summary>
        /// Progress is the fraction 0..1, null while the size is unknown.
        /// </summary>
        public event ProgressChangedHandler ProgressChanged;

        private readonly HttpClient _client;
        private readonly Uri _uri;
        private readonly string _path;

        public HttpClientDownloadWithProgressManager(HttpClient client, Uri uri, string path)
        {
            _client = client;
            _uri = uri;
            _path = path;
        }

        /// <summary>
        /// False on a failed status, and then no file is written.
        /// </summary>
        public async Task<bool> Download()
        {
            using (var response = await _client.GetAsync(_uri, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    return false;
                }

                long? total = response.Content.Headers.ContentLength;
                long read = 0;
                var buffer = new byte[8192];
                using (var input = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                using (var output = File.Create(_path))
                {
                    int count;
                    while ((count = await input.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
                    {
                        await output.WriteAsync(buffer, 0, count).ConfigureAwait(false);
                        read += count;
                        ProgressChanged?.Invoke(total, read, total > 0 ? (double)read / total.Value : (double?)null);
                    }
                }
            }
            return true;
        }
    }
}

// Stand-in for the WebView2 browser core: the Edge runtime behind it cannot run here. It fetches
// over HTTP; events are raised on the control's UI thread, where navigation starts.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2Environment
    {
        /// <summary>
        /// Both arguments are ignored in this stub and the task always succeeds. In WebView2 they
        /// choose the runtime and the user data folder, and creation can fail.
        /// </summary>
        public static Task<CoreWebView2Environment> CreateAsync(string browserExecutableFolder, string userDataFolder)
        {
            return Task.FromResult(new CoreWebView2Environment());
        }
    }

    public class CoreWebView2
    {
        private static readonly HttpClient Http = new HttpClient();
        private readonly Control _view;

        internal CoreWebView2(Control view)
        {
            _view = view;
        }

        public event EventHandler<CoreWebView2DownloadStartingEventArgs> DownloadStarting;

        internal async void Navigate(Uri uri)
        {
            HttpResponseMessage response;
            try
            {
                response = await Http.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead);
            }
            catch (Exception ex)
            {
                _view.Text = "Could not load " + uri + ":\r\n" + (ex.InnerException ?? ex).Message;
                return;
            }
            using (response)
            {
                var type = response.Content.Headers.ContentType;
                var disposition = response.Content.Headers.ContentDisposition;
                bool attachment = disposition != null && disposition.DispositionType == "attachment";
                if (!attachment && (type == null || type.MediaType.StartsWith("text/")))
                {
                    _view.Text = await response.Content.ReadAsStringAsync();
                    return;
                }
                var operation = new CoreWebView2DownloadOperation();
                // In WebView2 a handler can cancel the download or change its result path through
                // these arguments. In this stub it can do neither.
                DownloadStarting?.Invoke(this, new CoreWebView2DownloadStartingEventArgs(operation));
                string name = disposition?.FileNameStar ?? disposition?.FileName?.Trim('"');
                if (string.IsNullOrEmpty(name)) name = uri.Segments[uri.Segments.Length - 1];
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
                string path = Path.Combine(folder, Path.GetFileName(name));
                try
                {
                    Directory.CreateDirectory(folder);
                    using (Stream file = File.Create(path))
                    {
                        await response.Content.CopyToAsync(file);
                    }
                    operation.ResultFilePath = path;
                    operation.State = CoreWebView2DownloadState.Completed;
                }
                catch (Exception)
                {
                    if (File.Exists(path)) File.Delete(path);
                    operation.State = CoreWebView2DownloadState.Interrupted;
                }
                operation.RaiseStateChanged();
            }
        }
    }

    public class CoreWebView2DownloadStartingEventArgs : EventArgs
    {
        internal CoreWebView2DownloadStartingEventArgs(CoreWebView2DownloadOperation operation)
        {
            DownloadOperation = operation;
        }

        public CoreWebView2DownloadOperation DownloadOperation { get; }
    }

    public enum CoreWebView2DownloadState
    {
        InProgress,
        Interrupted,
        Completed
    }

    public class CoreWebView2DownloadOperation
    {
        public CoreWebView2DownloadState State { get; internal set; } = CoreWebView2DownloadState.InProgress;
        public string ResultFilePath { get; internal set; }

        public event EventHandler<object> StateChanged;

        internal void RaiseStateChanged()
        {
            StateChanged?.Invoke(this, null);
        }
    }
}

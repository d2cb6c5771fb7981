// Stand-in for the WebView2 browser control: the Edge runtime behind it cannot run here, and a
// renderer is not rebuilt. It fetches the address over HTTP, shows a page as plain text and saves
// any other answer as a download.
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.WinForms
{
    public class WebView2 : Control
    {
        private readonly TaskCompletionSource<bool> _handleCreated = new TaskCompletionSource<bool>();
        private Uri _source;

        public WebView2()
        {
            ResizeRedraw = true;
        }

        public CoreWebView2 CoreWebView2 { get; private set; }

        /// <summary>Setting it navigates there.</summary>
        public Uri Source
        {
            get { return _source; }
            set
            {
                _source = value;
                CoreWebView2.Navigate(value);
            }
        }

        /// <summary>The core attaches once the control has a window handle, in the control tree.</summary>
        public async Task EnsureCoreWebView2Async(CoreWebView2Environment environment)
        {
            await _handleCreated.Task;
            if (CoreWebView2 == null) CoreWebView2 = new CoreWebView2(this);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            _handleCreated.TrySetResult(true);
        }

        /// <summary>Text holds the shown page, or the error of a failed fetch.</summary>
        protected override void OnTextChanged(EventArgs e)
        {
            Invalidate();
            base.OnTextChanged(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor, TextFormatFlags.WordBreak);
        }
    }
}

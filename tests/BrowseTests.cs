/*
 * Checks browsing in the panel. Each tab keeps its own view, so going back to a tab neither
 * rebuilds nor refetches it. When the browser engine fails to start, an error label is shown and
 * no page is requested.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Web.WebView2.WinForms;
using ScriptPortal.Vegas;
using Xunit;

namespace WebInVegas.Tests
{
    public class BrowseTests
    {
        [Fact]
        public void GoingBackToATabShowsItsViewAgainWithoutANewFetch()
        {
            Host.Run(web =>
            {
                web.SaveTabs("One", "one", "Two", "two");
                WebInVegasDockControl panel = Host.OpenPanel(new Vegas());
                var tabs = Host.TabButtons(panel);
                WebView2 first = Host.All<WebView2>(panel).Single();
                // The stub view shows the response body as its Text, so this waits until the first
                // tab's page has loaded.
                Host.WaitFor(() => first.Text == "page /one");

                tabs[1].PerformClick();
                Host.WaitFor(() => Host.All<WebView2>(panel).Any(v => v.Visible && v.Text == "page /two"));
                Assert.False(first.Visible);
                tabs[0].PerformClick();

                Assert.True(first.Visible);
                // Two views and a single hit on "one" show that the first view was shown again,
                // not recreated or fetched a second time.
                Assert.Equal(2, Host.All<WebView2>(panel).Count());
                Assert.Equal(1, web.HitsOf("one"));
            });
        }

        [Fact]
        public void ABrowserEngineFailureIsShownInThePanel()
        {
            Host.Run(web =>
            {
                web.SaveTabs("One", "one");
                string cache = Path.Combine(Path.GetDirectoryName(Host.ConfigFile), "WebViewCache");
                if (Directory.Exists(cache)) Directory.Delete(cache, true);
                // A plain file now sits where the WebViewCache folder belongs. The finally block
                // deletes it so later runs start without it.
                File.WriteAllText(cache, "a file where the cache folder belongs");
                try
                {
                    WebInVegasDockControl panel = Host.OpenPanel(new Vegas());
                    Host.WaitFor(() => Host.All<Label>(panel).Any(l => l.Visible && l.Text.StartsWith("Error loading browser engine:")));
                    // No hit on "one" means nothing was requested once the engine had failed.
                    Assert.Equal(0, web.HitsOf("one"));
                }
                finally
                {
                    File.Delete(cache);
                }
            });
        }
    }
}

/*
 * Checks how the saved tab list becomes the tab bar. There is one button per tab with the first
 * highlighted, and a hint when the list is empty. The five built-in tabs appear when no config
 * file exists or it cannot be parsed.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ScriptPortal.Vegas;
using Xunit;

namespace WebInVegas.Tests
{
    public class TabBarTests
    {
        [Fact]
        public void TheSavedTabsGiveOneButtonEachWithTheFirstSelected()
        {
            Host.Run(web =>
            {
                web.SaveTabs("First", "one", "Second", "two");
                WebInVegasDockControl panel = Host.OpenPanel(new Vegas());
                var tabs = Host.TabButtons(panel);
                Assert.Equal(new[] { "First", "Second" }, tabs.Select(b => b.Text));
                // The selected tab is marked by the blue RGB 0, 122, 204. The other button must
                // have a different back color.
                Assert.Equal(Color.FromArgb(0, 122, 204), tabs[0].BackColor);
                Assert.NotEqual(Color.FromArgb(0, 122, 204), tabs[1].BackColor);
            });
        }

        [Fact]
        public void AnEmptySavedListShowsTheHint()
        {
            Host.Run(web =>
            {
                web.SaveTabs();
                WebInVegasDockControl panel = Host.OpenPanel(new Vegas());
                Assert.Empty(Host.TabButtons(panel));
                Assert.Contains(Host.All<Label>(panel), l => l.Text.StartsWith("No tabs configured"));
            });
        }

        [Fact]
        public void NoFileOrAnUnreadableOneGivesTheFiveBuiltInTabs()
        {
            Host.Run(web =>
            {
                string[] builtIn = { "VEGAS Hub", "Pexels", "Pixabay", "Boris FX Forum", "Transfer.it" };
                // The built-in tabs are checked twice: before any tabs are saved, then after the
                // saved file is overwritten.
                Assert.Equal(builtIn, TabsConfig.Load().Tabs.Select(t => t.Title));
                web.SaveTabs("A", "a");
                // The elements are never closed, so the file cannot be parsed, and Load gives the
                // built-in tabs instead of the saved A.
                File.WriteAllText(Host.ConfigFile, "<TabsConfig><Tabs><Tab>");
                Assert.Equal(builtIn, TabsConfig.Load().Tabs.Select(t => t.Title));
            });
        }
    }
}

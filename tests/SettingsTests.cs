/*
 * Drives the settings dialog that the panel's gear button opens. Save & Close writes the edited
 * list and rebuilds the tab bar, and Cancel leaves both as they were. Apply Details refuses a
 * blank title or a non-HTTP address, and saving an empty list asks for confirmation first.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ScriptPortal.Vegas;
using Xunit;

namespace WebInVegas.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// The answer is registered before the click that opens the dialog, so the edit runs
        /// against that dialog as soon as it appears.
        /// </summary>
        private static void EditTabs(WebInVegasDockControl panel, System.Action<Form> edit)
        {
            Host.Answer("Web Tabs Settings", edit);
            Host.Click(panel, "⚙ Settings");
        }

        private static void Select(Form settings, int index)
        {
            // The dialog holds a single list box, and its selected index picks the tab the buttons
            // act on.
            Host.All<ListBox>(settings).Single().SelectedIndex = index;
        }

        private static void Details(Form settings, string title, string url)
        {
            // Relies on the title box coming before the URL box in the order Host.All finds them.
            var boxes = Host.All<TextBox>(settings).ToList();
            boxes[0].Text = title;
            boxes[1].Text = url;
        }

        [Fact]
        public void SaveAndCloseWritesTheEditedListAndRebuildsTheTabBar()
        {
            Host.Run(web =>
            {
                web.SaveTabs("A", "a", "B", "b");
                WebInVegasDockControl panel = Host.OpenPanel(new Vegas());
                EditTabs(panel, settings =>
                {
                    Host.Click(settings, "Add New Tab");
                    Details(settings, "C", web.Root + "c");
                    Host.Answer("Success", box => Host.Click(box, "OK"));
                    Host.Click(settings, "Apply Details");
                    // Trace: A, B becomes A, B, C after the add. ▲ moves the selected C up to give
                    // A, C, B. Selecting index 0 and deleting then removes A, leaving C, B.
                    Host.Click(settings, "▲");
                    Select(settings, 0);
                    Host.Click(settings, "Delete Tab");
                    Host.Click(settings, "Save & Close");
                });

                // These values are read back from the saved file, so the new order and URL must
                // have been written to disk.
                Assert.Equal(new[] { "C", "B" }, TabsConfig.Load().Tabs.Select(t => t.Title));
                Assert.Equal(web.Root + "c", TabsConfig.Load().Tabs[0].Url);
                Assert.Equal(new[] { "C", "B" }, Host.TabButtons(panel).Select(b => b.Text));
            });
        }

        [Fact]
        public void CancelDropsEveryChange()
        {
            Host.Run(web =>
            {
                web.SaveTabs("A", "a", "B", "b");
                string saved = File.ReadAllText(Host.ConfigFile);
                WebInVegasDockControl panel = Host.OpenPanel(new Vegas());
                EditTabs(panel, settings =>
                {
                    // Deletes and moves tabs without saving. Cancel must then leave both the file
                    // and the tab bar unchanged.
                    Host.Click(settings, "Delete Tab");
                    Host.Click(settings, "▼");
                    Host.Click(settings, "Cancel");
                });

                // The file's whole text is compared, so even a rewrite with the same tabs would
                // fail.
                Assert.Equal(saved, File.ReadAllText(Host.ConfigFile));
                Assert.Equal(new[] { "A", "B" }, Host.TabButtons(panel).Select(b => b.Text));
            });
        }

        [Fact]
        public void ApplyDetailsRefusesAnEmptyTitleOrANonHttpUrl()
        {
            Host.Run(web =>
            {
                web.SaveTabs("A", "a");
                WebInVegasDockControl panel = Host.OpenPanel(new Vegas());
                int refused = 0;
                bool applied = false;
                Host.Answer("Success", box =>
                {
                    applied = true;
                    Host.Click(box, "OK");
                });
                EditTabs(panel, settings =>
                {
                    // Two refused inputs: a title made only of spaces, which counts as empty, and
                    // an ftp address.
                    foreach (var details in new[] { new[] { "  ", web.Root + "x" }, new[] { "X", "ftp://x" } })
                    {
                        Details(settings, details[0], details[1]);
                        // A fresh answer is registered for each attempt, so refused reaching 2
                        // means both attempts raised the error box.
                        Host.Answer("Validation Error", box =>
                        {
                            refused++;
                            Host.Click(box, "OK");
                        });
                        Host.Click(settings, "Apply Details");
                    }
                    Host.Click(settings, "Save & Close");
                });

                Assert.Equal(2, refused);
                // No Success box means neither edit was applied, so the saved tab A keeps its
                // title and URL.
                Assert.False(applied);
                Assert.Equal("A", TabsConfig.Load().Tabs.Single().Title);
                Assert.Equal(web.Root + "a", TabsConfig.Load().Tabs.Single().Url);
            });
        }

        [Fact]
        public void SavingAnEmptyListAsksFirst()
        {
            Host.Run(web =>
            {
                web.SaveTabs("A", "a");
                WebInVegasDockControl panel = Host.OpenPanel(new Vegas());
                bool keptOpen = false;
                EditTabs(panel, settings =>
                {
                    Host.Click(settings, "Delete Tab");
                    // Answering No keeps the dialog open and the file unchanged. keptOpen records
                    // both before the Yes that saves the empty list.
                    Host.Answer("Warning", box => Host.Click(box, "No"));
                    Host.Click(settings, "Save & Close");
                    keptOpen = settings.Visible && TabsConfig.Load().Tabs.Count == 1;
                    Host.Answer("Warning", box => Host.Click(box, "Yes"));
                    Host.Click(settings, "Save & Close");
                });

                Assert.True(keptOpen);
                Assert.Empty(TabsConfig.Load().Tabs);
                Assert.Empty(Host.TabButtons(panel));
                // The hint label shows in place of the tab bar once the list is empty.
                Assert.Contains(Host.All<Label>(panel), l => l.Visible && l.Text.StartsWith("No tabs configured"));
            });
        }
    }
}

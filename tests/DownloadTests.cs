/*
 * Checks what follows when a tab's address answers with a file. The finished download raises a
 * "File Downloaded" prompt, and its import button adds the saved path to the media pool. Ignoring
 * or closing the prompt, losing the file before import, or an interrupted download each leave the
 * pool empty.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ScriptPortal.Vegas;
using Xunit;

namespace WebInVegas.Tests
{
    public class DownloadTests
    {
        /// <summary>
        /// This is where the downloaded clip.mp4 is expected to land.
        /// </summary>
        private static readonly string Clip = Path.Combine(Host.Downloads, "clip.mp4");

        [Fact]
        public void ImportingAFinishedDownloadPutsItInTheMediaPool()
        {
            Host.Run(web =>
            {
                web.SaveTabs("Clip", "clip.mp4");
                string shown = null;
                // The answer is registered before the panel opens, because the prompt comes from
                // the load that OpenPanel starts.
                Host.Answer("File Downloaded", prompt =>
                {
                    shown = string.Join("\n", Host.All<Label>(prompt).Select(l => l.Text));
                    Host.Click(prompt, "Import to VEGAS");
                });
                Vegas vegas = new Vegas();
                Host.OpenPanel(vegas);
                Host.WaitFor(() => vegas.Project.MediaPool.Count == 1);
                Assert.Equal(Clip, vegas.Project.MediaPool.Single());
                Assert.Contains("File: clip.mp4", shown);
                // A length of 1000 bytes checks that the whole body reached the disk, not just
                // that a file was created.
                Assert.Equal(1000, new FileInfo(Clip).Length);
            });
        }

        [Fact]
        public void IgnoringOrClosingThePromptAddsNothing()
        {
            // Runs the same case twice: first by clicking Ignore, then by closing the prompt
            // window.
            foreach (bool ignore in new[] { true, false })
            {
                Host.Run(web =>
                {
                    web.SaveTabs("Clip", "clip.mp4");
                    bool asked = false;
                    Host.Answer("File Downloaded", prompt =>
                    {
                        asked = true;
                        if (ignore) Host.Click(prompt, "Ignore");
                        else prompt.Close();
                    });
                    Vegas vegas = new Vegas();
                    Host.OpenPanel(vegas);
                    // Waits until the prompt has been seen and has gone, so the pool is only
                    // checked after the answer is handled.
                    Host.WaitFor(() => asked && Application.OpenForms.Cast<Form>().All(f => f.Text != "File Downloaded"));
                    Assert.Empty(vegas.Project.MediaPool);
                    // Declining the import keeps the downloaded file; only the media pool stays
                    // empty.
                    Assert.True(File.Exists(Clip));
                });
            }
        }

        [Fact]
        public void AFileGoneBeforeImportGivesAnErrorAndNoMedia()
        {
            Host.Run(web =>
            {
                web.SaveTabs("Clip", "clip.mp4");
                bool reported = false;
                Host.Answer("File Downloaded", prompt =>
                {
                    // The file is deleted while the prompt is still open, so the import finds
                    // nothing at its path. The error box's answer is registered before the click
                    // that raises it.
                    File.Delete(Clip);
                    Host.Answer("Import Error", box =>
                    {
                        reported = true;
                        Host.Click(box, "OK");
                    });
                    Host.Click(prompt, "Import to VEGAS");
                });
                Vegas vegas = new Vegas();
                Host.OpenPanel(vegas);
                Host.WaitFor(() => reported);
                Assert.Empty(vegas.Project.MediaPool);
            });
        }

        [Fact]
        public void AnInterruptedDownloadAsksNothing()
        {
            Host.Run(web =>
            {
                web.SaveTabs("Clip", "clip.mp4");
                // A file named like the Downloads folder makes the stub's
                // Directory.CreateDirectory throw, so the download ends Interrupted and its
                // StateChanged reports no finished file.
                File.WriteAllText(Host.Downloads, "a file where the Downloads folder belongs");
                try
                {
                    bool asked = false;
                    Host.Answer("File Downloaded", prompt =>
                    {
                        asked = true;
                        prompt.Close();
                    });
                    Host.OpenPanel(new Vegas());
                    // The hit proves the fetch took place. The loop then pumps messages for about
                    // a second, giving any prompt time to appear, before checking that none did.
                    Host.WaitFor(() => web.HitsOf("clip.mp4") == 1);
                    for (int i = 0; i < 100; i++)
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(10);
                    }
                    Assert.False(asked);
                }
                finally
                {
                    // Removes the blocking file so the Downloads folder can be created in later
                    // tests.
                    File.Delete(Host.Downloads);
                }
            });
        }
    }
}

/*
 * Runs the extension's tests on one shared UI thread: Run queues each test body there with a fresh
 * loopback Server, blocks until it finishes, closes every open window, drops pending dialog
 * answers, deletes the saved tab list and Downloads folder, then rethrows any failure on the test
 * thread. Load and OpenPanel reach the module the way a host does, and the other helpers find
 * panels and buttons inside the open forms. WaitFor pumps messages while polling, and Answer polls
 * with a WinForms timer so it can reach a modal dialog. Server takes a free port, answers and
 * counts each request per path, and SaveTabs writes the tab XML to ConfigFile.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using ScriptPortal.Vegas;
using WebInVegas;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WebInVegas.Tests
{
    /// <summary>
    /// Does the host's part for a test: a UI thread, a loopback server the saved tabs point at,
    /// the module loaded into a Vegas stand-in, and answers to modal dialogs.
    /// </summary>
    static class Host
    {
        /// <summary>
        /// Both paths follow the current user's folders, which is why Run insists they resolve
        /// under the temp folder before anything is deleted.
        /// </summary>
        public static readonly string ConfigFile = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VEGAS Pro", "WebInVegas", "tabs_config.xml");
        public static readonly string Downloads = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");

        /// <summary>
        /// Mono posts every WindowsFormsSynchronizationContext callback to the first thread that
        /// made one, so all tests share one UI thread, as the panel shares the host's.
        /// </summary>
        private static readonly BlockingCollection<Action> UiWork = new BlockingCollection<Action>();
        private static readonly List<System.Windows.Forms.Timer> Answers = new List<System.Windows.Forms.Timer>();

        /// <summary>
        /// Starts the single STA UI thread on first use of Host; it is a background thread, so it
        /// ends with the process and runs queued work strictly in order.
        /// </summary>
        static Host()
        {
            Thread ui = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                foreach (Action work in UiWork.GetConsumingEnumerable()) work();
            }) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
        }

        /// <summary>Runs body on the UI thread with a loopback server, and closes every window after.</summary>
        public static void Run(Action<Server> body)
        {
            // Checked before any work, because Run deletes ConfigFile and the whole Downloads tree
            // afterwards.
            Assert.True(ConfigFile.StartsWith(Path.GetTempPath()) && Downloads.StartsWith(Path.GetTempPath()),
                "Run the tests with HOME and XDG_DATA_HOME in a temporary folder, as README.md says.");
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                UiWork.Add(() =>
                {
                    using (Server web = new Server())
                    {
                        try { body(web); }
                        catch (Exception ex) { error = ex; }
                        // Runs even when body threw; ToArray copies first because closing a form
                        // changes OpenForms, and DoEvents lets the closing and disposal messages
                        // run before the server goes away.
                        foreach (Form form in Application.OpenForms.Cast<Form>().ToArray()) form.Close();
                        Answers.ForEach(timer => timer.Dispose());
                        Answers.Clear();
                        Application.DoEvents();
                    }
                    // File.Delete does nothing when the file is absent, so tests that never saved
                    // tabs still clean up.
                    File.Delete(ConfigFile);
                    if (Directory.Exists(Downloads)) Directory.Delete(Downloads, true);
                    done.Set();
                });
                done.Wait();
            }
            // ExceptionDispatchInfo keeps the stack trace from the UI thread, so the test reports
            // where the body failed.
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        public static CustomCommand Load(Vegas vegas)
        {
            ICustomCommandModule module = new WebInVegasExtensionModule();
            module.InitializeModule(vegas);
            // Single makes the test fail unless the module offers exactly one command.
            return module.GetCustomCommands().Cast<CustomCommand>().Single();
        }

        public static WebInVegasDockControl OpenPanel(Vegas vegas)
        {
            Load(vegas).PerformInvoke();
            // Invoking the command must leave exactly one panel among all open forms, or Single
            // throws.
            return Panels().Single();
        }

        public static IEnumerable<WebInVegasDockControl> Panels()
        {
            return Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.OfType<WebInVegasDockControl>());
        }

        /// <summary>
        /// Depth-first: each child is yielded before its own descendants.
        /// </summary>
        public static IEnumerable<T> All<T>(Control root)
        {
            foreach (Control child in root.Controls)
            {
                if (child is T found) yield return found;
                foreach (T inner in All<T>(child)) yield return inner;
            }
        }

        public static List<Button> TabButtons(Control panel)
        {
            return All<FlowLayoutPanel>(panel).Single().Controls.OfType<Button>().ToList();
        }

        public static void Click(Control root, string text)
        {
            All<Button>(root).First(b => b.Text == text).PerformClick();
        }

        public static void WaitFor(Func<bool> done)
        {
            // Allows ten seconds; the final Assert checks once more, so a condition met on the
            // last pass still passes.
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(done());
        }

        /// <summary>Once a window with this title opens (a modal one included), hands it to answer.</summary>
        public static void Answer(string title, Action<Form> answer)
        {
            // The timer ticks on the UI thread, and a modal dialog's own message loop keeps those
            // ticks coming; it disposes itself at the first match, so answer runs once, and Run
            // disposes any timer still waiting.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 20 };
            Answers.Add(timer);
            timer.Tick += (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == title && f.Visible);
                if (form == null) return;
                timer.Dispose();
                answer(form);
            };
            timer.Start();
        }
    }

    /// <summary>
    /// A web server on 127.0.0.1: a .mp4 path answers with a file, and any other path with a
    /// page naming it. It counts the requests for each path.
    /// </summary>
    sealed class Server : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, int> _hits = new Dictionary<string, int>();
        public readonly string Root;

        public Server()
        {
            // Port 0 lets the OS choose a free port; the probe is stopped so HttpListener can bind
            // that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            _listener.Prefixes.Add(Root);
            _listener.Start();
            _listener.BeginGetContext(Serve, null);
        }

        /// <summary>Saves a tab list whose tabs are (title, path on this server).</summary>
        public void SaveTabs(params string[] titlesAndPaths)
        {
            string tabs = "";
            // Arguments come in pairs, e.g. SaveTabs("A", "x") writes one Tab titled A with Url
            // Root + "x"; an odd count makes titlesAndPaths[i + 1] run past the end and throw.
            for (int i = 0; i < titlesAndPaths.Length; i += 2)
            {
                tabs += $"<Tab><Title>{titlesAndPaths[i]}</Title><Url>{Root}{titlesAndPaths[i + 1]}</Url></Tab>";
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Host.ConfigFile));
            File.WriteAllText(Host.ConfigFile, $"<TabsConfig><Tabs>{tabs}</Tabs></TabsConfig>");
        }

        public int HitsOf(string path)
        {
            // AbsolutePath keys start with a slash, so HitsOf("a.mp4") reads "/a.mp4"; the lock is
            // needed because Serve runs on thread-pool threads.
            lock (_hits) return _hits.TryGetValue("/" + path, out int n) ? n : 0;
        }

        private void Serve(IAsyncResult result)
        {
            HttpListenerContext context;
            // EndGetContext throws once the listener is closed, and returning then ends the accept
            // loop.
            try { context = _listener.EndGetContext(result); }
            catch (Exception) { return; }
            // Re-armed before handling, so the next request can be accepted while this one is
            // answered.
            _listener.BeginGetContext(Serve, null);
            string path = context.Request.Url.AbsolutePath;
            lock (_hits) _hits[path] = (_hits.TryGetValue(path, out int n) ? n : 0) + 1;
            HttpListenerResponse response = context.Response;
            // No connection outlives this server, for the next test's server may get its port.
            response.KeepAlive = false;
            byte[] body = System.Text.Encoding.UTF8.GetBytes("page " + path);
            response.ContentType = "text/html";
            // A .mp4 path gets 1000 zero bytes as video/mp4; any other path gets "page /path" as
            // text/html.
            if (path.EndsWith(".mp4"))
            {
                body = new byte[1000];
                response.ContentType = "video/mp4";
            }
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}

/*
 * Hosts a dockable VEGAS panel with a dark top bar of tab buttons above a content area of embedded
 * Edge browsers, one browser per distinct tab title and URL. The constructor builds the fixed
 * layout first, then LoadTabsConfiguration reads the saved tab list, makes a button per tab and
 * selects the first. SelectTab creates each browser on first use and afterwards only switches
 * visibility. A completed download in any browser opens a dialog that can add the file to the
 * project's media pool. Saving from the Settings dialog disposes every browser and button and
 * rebuilds from the saved list.
 */
using ScriptPortal.Vegas;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using Microsoft.Web.WebView2.WinForms;
using Microsoft.Web.WebView2.Core;
using System.IO;

namespace WebInVegas
{
    public class WebInVegasDockControl : DockableControl
    {
        private Vegas _vegas;
        private TabsConfig _config;

        private Panel _topBarPanel;
        private FlowLayoutPanel _tabsFlowPanel;
        private Button _settingsButton;
        private Panel _contentPanel;

        private List<Button> _tabButtons = new List<Button>();
        /// <summary>
        /// Browsers keyed by title, an underscore, then URL, so title Docs and URL x give Docs_x;
        /// tabs with identical title and URL share one browser, and each entry stays alive while
        /// hidden until a reload or disposal.
        /// </summary>
        private Dictionary<string, WebView2> _webViews = new Dictionary<string, WebView2>();
        /// <summary>
        /// The highlighted tab, or null when none is selected; null also lets SelectTab skip
        /// restoring the previous button's colors.
        /// </summary>
        private Button _activeButton = null;

        /// <summary>
        /// The layout must exist before LoadTabsConfiguration runs, because loading fills
        /// _tabsFlowPanel and _contentPanel.
        /// </summary>
        public WebInVegasDockControl(Vegas vegas)
            : base("WebInVegasDock")
        {
            this._vegas = vegas;
            this.DisplayName = "Web In VEGAS";

            InitializeComponents();
            LoadTabsConfiguration();
        }

        public override DockWindowStyle DefaultDockWindowStyle
        {
            get { return DockWindowStyle.Floating; }
        }

        public override Size DefaultFloatingSize
        {
            get { return new Size(800, 600); }
        }

        private void InitializeComponents()
        {
            this.BackColor = Color.FromArgb(30, 30, 30);
            this.ForeColor = Color.FromArgb(240, 240, 240);
            this.Font = new Font("Segoe UI", 9.5f);

            // Root layout
            TableLayoutPanel rootLayout = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                RowCount = 2,
                ColumnCount = 1,
                BackColor = Color.FromArgb(30, 30, 30)
            };
            // The top row is fixed at 48 pixels for the tab bar, and the second row takes all
            // remaining height for the browsers.
            rootLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 48f));
            rootLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            this.Controls.Add(rootLayout);

            // Top bar panel
            _topBarPanel = new Panel
            {
                Dock = DockStyle.Fill,
                BackColor = Color.FromArgb(20, 20, 20),
                Padding = new Padding(5, 5, 5, 5)
            };
            rootLayout.Controls.Add(_topBarPanel, 0, 0);

            // Settings button on the right
            _settingsButton = new Button
            {
                Text = "⚙ Settings",
                Dock = DockStyle.Right,
                Width = 90,
                FlatStyle = FlatStyle.Flat,
                BackColor = Color.FromArgb(50, 50, 52),
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 9f, FontStyle.Regular)
            };
            _settingsButton.FlatAppearance.BorderSize = 0;
            _settingsButton.FlatAppearance.MouseOverBackColor = Color.FromArgb(63, 63, 70);
            _settingsButton.FlatAppearance.MouseDownBackColor = Color.FromArgb(37, 37, 38);
            _settingsButton.Click += SettingsButton_Click;
            _topBarPanel.Controls.Add(_settingsButton);

            // Tabs container, stretching from the left edge to the settings button
            _tabsFlowPanel = new FlowLayoutPanel
            {
                Dock = DockStyle.Fill,
                FlowDirection = FlowDirection.LeftToRight,
                WrapContents = false,
                AutoScroll = true,
                BackColor = Color.Transparent
            };
            // With WrapContents off and AutoScroll on, the tabs stay on one row and overflow
            // scrolls sideways instead of growing the bar.
            _topBarPanel.Controls.Add(_tabsFlowPanel);

            // Content panel
            _contentPanel = new Panel
            {
                Dock = DockStyle.Fill,
                BackColor = Color.FromArgb(30, 30, 30)
            };
            rootLayout.Controls.Add(_contentPanel, 0, 1);
        }

        /// <summary>
        /// Can be called repeatedly: it first releases every browser and tab button from the
        /// previous load, then rebuilds from TabsConfig.Load().
        /// </summary>
        private void LoadTabsConfiguration()
        {
            // Dispose WebViews
            foreach (var wv in _webViews.Values)
            {
                // Disposing a control also removes it from _contentPanel, so after this loop the
                // panel holds only non-browser children such as labels.
                wv.Dispose();
            }
            _webViews.Clear();

            _tabsFlowPanel.Controls.Clear();
            foreach (Button oldBtn in _tabButtons)
            {
                // Each tab button was given its own Font in the build loop below, so that font is
                // released together with the button.
                oldBtn.Font.Dispose();
                oldBtn.Dispose();
            }
            _tabButtons.Clear();
            // Cleared so SelectTab neither recolors a disposed button nor matches it and returns
            // early.
            _activeButton = null;

            _config = TabsConfig.Load();

            // With no tabs, a hint label fills the content area and no tab is selected; the label
            // is not removed here, and SelectTab later hides it along with the other children.
            if (_config.Tabs.Count == 0)
            {
                Label noTabsLbl = new Label
                {
                    Text = "No tabs configured. Please click 'Settings' to add some.",
                    Dock = DockStyle.Fill,
                    TextAlign = ContentAlignment.MiddleCenter,
                    ForeColor = Color.FromArgb(150, 150, 150),
                    Font = new Font("Segoe UI", 11f, FontStyle.Italic)
                };
                _contentPanel.Controls.Add(noTabsLbl);
                return;
            }

            // Build one text button per tab
            foreach (TabItem tab in _config.Tabs)
            {
                // Tag carries the URL that SelectTab reads back, and the button text serves as the
                // title half of the browser key.
                Button tabBtn = new Button
                {
                    Text = tab.Title,
                    Tag = tab.Url,
                    FlatStyle = FlatStyle.Flat,
                    Height = 38,
                    AutoSize = true,
                    Margin = new Padding(0, 0, 4, 0),
                    Padding = new Padding(12, 4, 12, 4),
                    BackColor = Color.FromArgb(45, 45, 48),
                    ForeColor = Color.FromArgb(200, 200, 200),
                    Font = new Font("Segoe UI", 9.5f)
                };
                tabBtn.FlatAppearance.BorderSize = 0;
                tabBtn.Click += TabButton_Click;

                _tabsFlowPanel.Controls.Add(tabBtn);
                _tabButtons.Add(tabBtn);
            }

            // Select first tab
            if (_tabButtons.Count > 0)
            {
                // Selecting the first tab creates its browser right away, so a page starts loading
                // without a click.
                SelectTab(_tabButtons[0]);
            }
        }

        private void TabButton_Click(object sender, EventArgs e)
        {
            SelectTab((Button)sender);
        }

        /// <summary>
        /// Highlights the button and shows its browser, creating the browser on first selection;
        /// reselecting the active tab does nothing.
        /// </summary>
        private void SelectTab(Button clickedBtn)
        {
            if (_activeButton == clickedBtn) return;

            // Reset active button visual
            if (_activeButton != null)
            {
                _activeButton.BackColor = Color.FromArgb(45, 45, 48);
                _activeButton.ForeColor = Color.FromArgb(200, 200, 200);
            }

            _activeButton = clickedBtn;
            _activeButton.BackColor = Color.FromArgb(0, 122, 204);
            _activeButton.ForeColor = Color.White;

            string title = clickedBtn.Text;
            string url = clickedBtn.Tag.ToString();

            // Hide all existing WebViews
            foreach (Control c in _contentPanel.Controls)
            {
                // Hiding every child, not just browsers, also hides the no-tabs hint and any
                // earlier error labels.
                c.Visible = false;
            }

            string viewKey = title + "_" + url;

            if (!_webViews.TryGetValue(viewKey, out WebView2 wv))
            {
                // Create WebView2 control dynamically
                wv = new WebView2
                {
                    Dock = DockStyle.Fill,
                    BackColor = Color.FromArgb(30, 30, 30)
                };

                // The browser is added and registered before initialization starts, because
                // InitializeWebView is async void and returns at its first await; the control
                // stays blank until the engine is ready.
                _contentPanel.Controls.Add(wv);
                _webViews[viewKey] = wv;

                InitializeWebView(wv, url);
            }
            else
            {
                wv.Visible = true;
                // BringToFront keeps it above other fill-docked children in the panel, such as
                // error labels.
                wv.BringToFront();
            }
        }

        /// <summary>
        /// Callers cannot await this or observe a failure, so every exception, including a URL that
        /// new Uri rejects, becomes an error label in the content panel.
        /// </summary>
        private async void InitializeWebView(WebView2 webView, string url)
        {
            try
            {
                string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                // All browsers share one user data folder under local application data, so cookies
                // and cache carry over between tabs and sessions.
                string cacheDir = Path.Combine(appDataPath, "VEGAS Pro", "WebInVegas", "WebViewCache");
                if (!Directory.Exists(cacheDir))
                {
                    Directory.CreateDirectory(cacheDir);
                }

                // Create environment
                var env = await CoreWebView2Environment.CreateAsync(null, cacheDir);
                // CoreWebView2 is null until this completes, so the download hook and navigation
                // must follow it; the environment above uses the installed runtime because its
                // folder argument is null.
                await webView.EnsureCoreWebView2Async(env);

                // Register the download handler that prompts for import
                webView.CoreWebView2.DownloadStarting += CoreWebView2_DownloadStarting;

                // Navigate
                webView.Source = new Uri(url);
            }
            catch (Exception ex)
            {
                // A browser disposed by a reload while it was starting belongs to no tab now
                if (webView.IsDisposed) return;

                Label errLabel = new Label
                {
                    Text = "Error loading browser engine:\n" + ex.Message + "\n\nMake sure Microsoft Edge WebView2 Runtime is installed.",
                    ForeColor = Color.FromArgb(209, 52, 56),
                    Dock = DockStyle.Fill,
                    TextAlign = ContentAlignment.MiddleCenter,
                    Font = new Font("Segoe UI", 10f)
                };
                _contentPanel.Controls.Add(errLabel);
                // Brought to the front and made visible so it covers the browser that failed to
                // start in the same panel.
                errLabel.BringToFront();
                errLabel.Visible = true;
            }
        }

        /// <summary>
        /// Lets the download proceed and watches its state; only the Completed state prompts, so
        /// interrupted downloads produce no dialog.
        /// </summary>
        private void CoreWebView2_DownloadStarting(object sender, CoreWebView2DownloadStartingEventArgs e)
        {
            CoreWebView2DownloadOperation op = e.DownloadOperation;
            op.StateChanged += (s, args) =>
            {
                if (op.State == CoreWebView2DownloadState.Completed)
                {
                    // Download is finished, ask to import to VEGAS
                    string filePath = op.ResultFilePath;
                    // BeginInvoke posts the modal prompt to this control's message loop, so it
                    // opens after the state callback has returned rather than inside it.
                    BeginInvoke(new Action(() =>
                    {
                        PromptImportFile(filePath);
                    }));
                }
            };
        }

        /// <summary>
        /// On Yes the file is checked again, since it may have been moved or deleted while the
        /// dialog was open; any exception from the dialog or AddMedia is shown in an error box.
        /// </summary>
        private void PromptImportFile(string filePath)
        {
            try
            {
                using (ImportPromptForm promptForm = new ImportPromptForm(filePath))
                {
                    if (promptForm.ShowDialog(this.OwnerWindow) == DialogResult.Yes)
                    {
                        if (File.Exists(filePath))
                        {
                            _vegas.Project.MediaPool.AddMedia(filePath);
                        }
                        else
                        {
                            MessageBox.Show("Could not find the downloaded file: " + filePath, "Import Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error importing file to VEGAS Pro:\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void SettingsButton_Click(object sender, EventArgs e)
        {
            // The dialog starts from the current list, and on OK its result replaces _config.Tabs
            // before saving.
            using (SettingsForm settingsForm = new SettingsForm(_config.Tabs))
            {
                if (settingsForm.ShowDialog(this) == DialogResult.OK)
                {
                    // Save and reload config
                    _config.Tabs = settingsForm.GetConfiguredTabs();
                    // On failure the tab bar stays as saved, and the edits stay in _config for
                    // the next Settings
                    if (!_config.Save())
                    {
                        MessageBox.Show("Could not save the tab settings, so the tabs were not changed.", "Save Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    // Rebuild the tab bar from the saved list
                    LoadTabsConfiguration();
                }
            }
        }

        /// <summary>
        /// Browsers are disposed explicitly on the disposing path before the base class disposes
        /// the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var wv in _webViews.Values)
                {
                    wv.Dispose();
                }
                _webViews.Clear();
            }
            base.Dispose(disposing);
        }
    }
}

/*
 * Edits the list of web tabs on a private copy, so Cancel leaves the caller's list untouched and
 * the edited list is read back through GetConfiguredTabs. The list box mirrors _tempTabs by index.
 * Each add, delete, move and apply changes _tempTabs first and then calls PopulateListBox, which
 * rebuilds the rows and restores a selection. That selection change loads the tab into the two
 * text boxes. Text box edits reach the copy only through Apply Details, which validates them.
 * Buttons share one look from CreateStyledButton, with hover and press shades derived from the
 * base color.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace WebInVegas
{
    public class SettingsForm : Form
    {
        private ListBox _tabsListBox;
        private TextBox _titleTextBox;
        private TextBox _urlTextBox;
        private Button _addButton;
        private Button _deleteButton;
        private Button _upButton;
        private Button _downButton;
        private Button _saveItemButton;
        private Button _okButton;
        private Button _cancelButton;

        /// <summary>
        /// Working copy of the tabs. Index i here is item i in _tabsListBox, because
        /// PopulateListBox rebuilds the rows from this list after every change.
        /// </summary>
        private List<TabItem> _tempTabs;

        /// <summary>
        /// Returns the working list itself, not a copy, so the caller sees the edited items
        /// directly.
        /// </summary>
        public List<TabItem> GetConfiguredTabs() => _tempTabs;

        public SettingsForm(List<TabItem> currentTabs)
        {
            // Clone current tabs into temporary list so changes can be canceled
            _tempTabs = new List<TabItem>();
            foreach (var tab in currentTabs)
            {
                // New TabItem objects are made here, so Apply Details changing Title and Url never
                // alters the caller's items, and Cancel can simply discard the copy.
                _tempTabs.Add(new TabItem(tab.Title, tab.Url));
            }

            // Controls must exist before PopulateListBox runs. It sets the selection, which raises
            // SelectedIndexChanged, and that handler writes into the text boxes.
            InitializeComponents();
            PopulateListBox();
        }

        private void InitializeComponents()
        {
            this.Text = "Web Tabs Settings";
            this.Size = new Size(580, 420);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.BackColor = Color.FromArgb(30, 30, 30);
            this.ForeColor = Color.FromArgb(240, 240, 240);
            this.Font = new Font("Segoe UI", 9.5f);

            // Set custom icon
            try
            {
                string directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string iconPath = Path.Combine(directory, "WebInVegas.ico");
                if (File.Exists(iconPath)) { this.Icon = new Icon(iconPath); }
            }
            catch { }

            // Left side: List box of tabs
            Label listLabel = new Label()
            {
                Text = "Current Tabs:",
                Location = new Point(15, 15),
                Size = new Size(180, 20),
                ForeColor = Color.FromArgb(200, 200, 200)
            };
            Controls.Add(listLabel);

            // OwnerDrawFixed with ItemHeight 24 hands the painting of every row to
            // TabsListBox_DrawItem.
            _tabsListBox = new ListBox()
            {
                Location = new Point(15, 40),
                Size = new Size(175, 260),
                BackColor = Color.FromArgb(45, 45, 48),
                ForeColor = Color.White,
                BorderStyle = BorderStyle.FixedSingle,
                DrawMode = DrawMode.OwnerDrawFixed,
                ItemHeight = 24
            };
            _tabsListBox.DrawItem += TabsListBox_DrawItem;
            _tabsListBox.SelectedIndexChanged += TabsListBox_SelectedIndexChanged;
            Controls.Add(_tabsListBox);

            // Up/Down buttons
            _upButton = CreateStyledButton("▲", new Point(196, 120), new Size(28, 30), Color.FromArgb(63, 63, 70));
            _upButton.Click += UpButton_Click;
            Controls.Add(_upButton);

            _downButton = CreateStyledButton("▼", new Point(196, 158), new Size(28, 30), Color.FromArgb(63, 63, 70));
            _downButton.Click += DownButton_Click;
            Controls.Add(_downButton);

            // Add/Delete buttons
            _addButton = CreateStyledButton("Add New Tab", new Point(15, 310), new Size(85, 28), Color.FromArgb(0, 122, 204));
            _addButton.Click += AddButton_Click;
            Controls.Add(_addButton);

            _deleteButton = CreateStyledButton("Delete Tab", new Point(105, 310), new Size(85, 28), Color.FromArgb(209, 52, 56));
            _deleteButton.Click += DeleteButton_Click;
            Controls.Add(_deleteButton);

            // Right side panel for editing details
            Panel rightPanel = new Panel()
            {
                Location = new Point(235, 40),
                Size = new Size(315, 260),
                BackColor = Color.FromArgb(37, 37, 38),
                BorderStyle = BorderStyle.None
            };
            Controls.Add(rightPanel);

            Label detailsHeader = new Label()
            {
                Text = "Edit Tab Details",
                Font = new Font("Segoe UI", 10.5f, FontStyle.Bold),
                Location = new Point(15, 15),
                Size = new Size(200, 25),
                ForeColor = Color.White
            };
            rightPanel.Controls.Add(detailsHeader);

            Label titleLabel = new Label()
            {
                Text = "Tab Title:",
                Location = new Point(15, 50),
                Size = new Size(280, 20),
                ForeColor = Color.FromArgb(200, 200, 200)
            };
            rightPanel.Controls.Add(titleLabel);

            _titleTextBox = new TextBox()
            {
                Location = new Point(15, 70),
                Size = new Size(280, 25),
                BackColor = Color.FromArgb(45, 45, 48),
                ForeColor = Color.White,
                BorderStyle = BorderStyle.FixedSingle
            };
            rightPanel.Controls.Add(_titleTextBox);

            Label urlLabel = new Label()
            {
                Text = "Web Address (URL):",
                Location = new Point(15, 110),
                Size = new Size(280, 20),
                ForeColor = Color.FromArgb(200, 200, 200)
            };
            rightPanel.Controls.Add(urlLabel);

            _urlTextBox = new TextBox()
            {
                Location = new Point(15, 130),
                Size = new Size(280, 25),
                BackColor = Color.FromArgb(45, 45, 48),
                ForeColor = Color.White,
                BorderStyle = BorderStyle.FixedSingle
            };
            rightPanel.Controls.Add(_urlTextBox);

            _saveItemButton = CreateStyledButton("Apply Details", new Point(15, 175), new Size(120, 30), Color.FromArgb(63, 63, 70));
            _saveItemButton.Click += SaveItemButton_Click;
            rightPanel.Controls.Add(_saveItemButton);

            // Bottom dialog buttons
            _okButton = CreateStyledButton("Save & Close", new Point(340, 340), new Size(105, 30), Color.FromArgb(0, 122, 204));
            _okButton.Click += OkButton_Click;
            Controls.Add(_okButton);

            _cancelButton = CreateStyledButton("Cancel", new Point(455, 340), new Size(95, 30), Color.FromArgb(63, 63, 70));
            _cancelButton.Click += CancelButton_Click;
            Controls.Add(_cancelButton);
        }

        /// <summary>
        /// Hover moves the base color 20 percent toward white and press moves it 20 percent toward
        /// black. For the blue 0,122,204 this gives a hover of 51,148,214 and a press of 0,98,164.
        /// </summary>
        private Button CreateStyledButton(string text, Point location, Size size, Color backColor)
        {
            Button btn = new Button()
            {
                Text = text,
                Location = location,
                Size = size,
                FlatStyle = FlatStyle.Flat,
                BackColor = backColor,
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 9.0f, FontStyle.Regular)
            };
            btn.FlatAppearance.BorderColor = Color.FromArgb(70, 70, 70);
            btn.FlatAppearance.BorderSize = 1;
            btn.FlatAppearance.MouseOverBackColor = LightenColor(backColor, 20);
            btn.FlatAppearance.MouseDownBackColor = DarkenColor(backColor, 20);
            return btn;
        }

        /// <summary>
        /// Selected rows get a blue fill and others the list's dark fill, then the title is drawn 8
        /// pixels in from the left. An index of -1 can arrive when there are no items, so nothing
        /// is painted then.
        /// </summary>
        private void TabsListBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index < 0) return;
            ListBox lb = (ListBox)sender;
            string itemText = lb.Items[e.Index].ToString();
            Color backColor = (e.State & DrawItemState.Selected) == DrawItemState.Selected ? Color.FromArgb(0, 122, 204) : Color.FromArgb(45, 45, 48);
            Color foreColor = Color.White;

            using (SolidBrush backBrush = new SolidBrush(backColor))
            using (SolidBrush foreBrush = new SolidBrush(foreColor))
            {
                e.Graphics.FillRectangle(backBrush, e.Bounds);
                // Centers the text vertically in the row. With a 24-pixel row and a 17-pixel font,
                // (24 - 17) / 2 rounds down to 3, so the text starts at Top + 3.
                int y = e.Bounds.Top + (e.Bounds.Height - e.Font.Height) / 2;
                e.Graphics.DrawString(itemText, e.Font, foreBrush, e.Bounds.Left + 8, y);
            }
            e.DrawFocusRectangle();
        }

        /// <summary>
        /// selectIndex names the row to select after the rebuild, and a negative value keeps the
        /// current selection. The old index is read before Items.Clear resets it. An out-of-range
        /// index falls back to row 0. An empty list selects nothing and blanks the text boxes here.
        /// </summary>
        private void PopulateListBox(int selectIndex = -1)
        {
            int prevIndex = selectIndex >= 0 ? selectIndex : _tabsListBox.SelectedIndex;
            _tabsListBox.Items.Clear();
            foreach (var tab in _tempTabs)
            {
                _tabsListBox.Items.Add(tab.Title);
            }

            if (_tempTabs.Count > 0)
            {
                // After Clear the index is -1, so this assignment changes it and raises
                // SelectedIndexChanged, which loads the tab's stored title and URL into the text
                // boxes.
                _tabsListBox.SelectedIndex = (prevIndex >= 0 && prevIndex < _tempTabs.Count) ? prevIndex : 0;
            }
            else
            {
                _titleTextBox.Text = "";
                _urlTextBox.Text = "";
            }
        }

        /// <summary>
        /// An index of -1 means nothing is selected; the text boxes then keep whatever they show.
        /// </summary>
        private void TabsListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = _tabsListBox.SelectedIndex;
            if (index >= 0 && index < _tempTabs.Count)
            {
                TabItem selectedTab = _tempTabs[index];
                _titleTextBox.Text = selectedTab.Title;
                _urlTextBox.Text = selectedTab.Url;
            }
        }

        private void AddButton_Click(object sender, EventArgs e)
        {
            _tempTabs.Add(new TabItem("New Tab", "https://"));
            PopulateListBox(_tempTabs.Count - 1);
            _titleTextBox.Focus();
            _titleTextBox.SelectAll();
        }

        private void DeleteButton_Click(object sender, EventArgs e)
        {
            int index = _tabsListBox.SelectedIndex;
            if (index >= 0 && index < _tempTabs.Count)
            {
                _tempTabs.RemoveAt(index);
                // Keeps the selection at the same position, or on the new last row if the last one
                // was removed. Deleting row 2 of 3 gives Min(2, 1) = 1. Deleting the only tab
                // gives -1, so the empty branch blanks the text boxes.
                PopulateListBox(Math.Min(index, _tempTabs.Count - 1));
            }
        }

        /// <summary>
        /// Row 0 cannot move up. The tab is removed, reinserted one slot higher and kept selected
        /// there.
        /// </summary>
        private void UpButton_Click(object sender, EventArgs e)
        {
            int index = _tabsListBox.SelectedIndex;
            if (index > 0 && index < _tempTabs.Count)
            {
                TabItem tab = _tempTabs[index];
                _tempTabs.RemoveAt(index);
                _tempTabs.Insert(index - 1, tab);
                PopulateListBox(index - 1);
            }
        }

        private void DownButton_Click(object sender, EventArgs e)
        {
            int index = _tabsListBox.SelectedIndex;
            // The Count - 1 bound stops the last row from moving down.
            if (index >= 0 && index < _tempTabs.Count - 1)
            {
                TabItem tab = _tempTabs[index];
                _tempTabs.RemoveAt(index);
                _tempTabs.Insert(index + 1, tab);
                PopulateListBox(index + 1);
            }
        }

        private void SaveItemButton_Click(object sender, EventArgs e)
        {
            int index = _tabsListBox.SelectedIndex;
            if (index >= 0 && index < _tempTabs.Count)
            {
                string title = _titleTextBox.Text.Trim();
                string url = _urlTextBox.Text.Trim();

                if (string.IsNullOrEmpty(title))
                {
                    MessageBox.Show("Tab Title cannot be empty.", "Validation Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                if (string.IsNullOrEmpty(url) || !url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                {
                    MessageBox.Show("Please enter a valid URL starting with http:// or https://", "Validation Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                _tempTabs[index].Title = title;
                _tempTabs[index].Url = url;
                // The rebuild makes the list show the new title, and the reselection reloads the
                // trimmed values into the boxes.
                PopulateListBox(index);
                MessageBox.Show("Tab details updated successfully.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// An empty list needs confirmation, and answering No keeps the dialog open. OK tells the
        /// caller to take GetConfiguredTabs.
        /// </summary>
        private void OkButton_Click(object sender, EventArgs e)
        {
            if (_tempTabs.Count == 0)
            {
                if (MessageBox.Show("No tabs configured. Closing will remove all tabs. Continue?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                    return;
            }

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// The working copy is dropped, and the caller's list was never changed.
        /// </summary>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Moves each channel percent of the way toward 255 and keeps alpha. For example, 63 at 20
        /// percent gives 63 + 192 * 20 / 100 = 63 + 38 = 101, since integer division rounds down.
        /// Min caps the result when percent is above 100.
        /// </summary>
        private Color LightenColor(Color color, int percent)
        {
            return Color.FromArgb(color.A, 
                Math.Min(255, color.R + (255 - color.R) * percent / 100), 
                Math.Min(255, color.G + (255 - color.G) * percent / 100), 
                Math.Min(255, color.B + (255 - color.B) * percent / 100));
        }

        /// <summary>
        /// Removes percent of each channel. For example, 63 at 20 percent gives 63 - 12 = 51. Max
        /// stops a percent above 100 from going below zero.
        /// </summary>
        private Color DarkenColor(Color color, int percent)
        {
            return Color.FromArgb(color.A, 
                Math.Max(0, color.R - color.R * percent / 100), 
                Math.Max(0, color.G - color.G * percent / 100), 
                Math.Max(0, color.B - color.B * percent / 100));
        }
    }
}

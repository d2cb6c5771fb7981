/*
 * Builds a fixed-size dark dialog that names a downloaded file and asks whether to import it, and
 * reports the answer through DialogResult. The constructor passes the path to
 * InitializeComponents, which shows only the file name part of it. That method lays out three
 * labels and two buttons at fixed pixel positions. Each button sets a result and closes the form,
 * so a caller that shows it modally reads Yes for import and No for ignore. Closing from the title
 * bar leaves neither answer, giving the WinForms default of Cancel.
 */
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace WebInVegas
{
    public class ImportPromptForm : Form
    {
        private Button _importButton;
        private Button _ignoreButton;

        public ImportPromptForm(string filePath)
        {
            InitializeComponents(filePath);
        }

        private void InitializeComponents(string filePath)
        {
            this.Text = "File Downloaded";
            // The buttons sit at y 120 and are 32 pixels tall, so they end at y 152. This stays
            // inside the client area, which is smaller than this outer 420x200 size by the border
            // and title bar.
            this.Size = new Size(420, 200);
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
                // The icon file is looked up beside the executing assembly. A missing file keeps
                // the default icon, and any exception from the path lookup or icon loading is
                // swallowed so the dialog still opens.
                string directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string iconPath = Path.Combine(directory, "WebInVegas.ico");
                if (File.Exists(iconPath)) { this.Icon = new Icon(iconPath); }
            }
            catch { }

            // Header label
            Label headerLabel = new Label()
            {
                Text = "📥 Download Complete",
                Font = new Font("Segoe UI", 12.0f, FontStyle.Bold),
                Location = new Point(20, 15),
                Size = new Size(380, 28),
                ForeColor = Color.White
            };
            this.Controls.Add(headerLabel);

            // Description label
            Label descLabel = new Label()
            {
                Text = $"File: {Path.GetFileName(filePath)}",
                Font = new Font("Segoe UI", 10.0f, FontStyle.Italic),
                Location = new Point(20, 50),
                Size = new Size(380, 20),
                ForeColor = Color.FromArgb(200, 200, 200)
            };
            this.Controls.Add(descLabel);

            Label questionLabel = new Label()
            {
                Text = "Would you like to import this file into the VEGAS Pro media pool?",
                Location = new Point(20, 80),
                Size = new Size(380, 40),
                ForeColor = Color.FromArgb(220, 220, 220)
            };
            this.Controls.Add(questionLabel);

            // Import button
            _importButton = new Button()
            {
                Text = "Import to VEGAS",
                Location = new Point(140, 120),
                Size = new Size(130, 32),
                FlatStyle = FlatStyle.Flat,
                BackColor = Color.FromArgb(0, 122, 204),
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 9.5f, FontStyle.Bold)
            };
            _importButton.FlatAppearance.BorderSize = 0;
            _importButton.FlatAppearance.MouseOverBackColor = Color.FromArgb(20, 142, 224);
            _importButton.FlatAppearance.MouseDownBackColor = Color.FromArgb(0, 102, 184);
            _importButton.Click += (s, e) =>
            {
                // Yes is the import answer for the caller. Close ends the form whether it was
                // shown modally or not.
                this.DialogResult = DialogResult.Yes;
                this.Close();
            };
            this.Controls.Add(_importButton);

            // Ignore button
            _ignoreButton = new Button()
            {
                Text = "Ignore",
                Location = new Point(280, 120),
                Size = new Size(110, 32),
                FlatStyle = FlatStyle.Flat,
                BackColor = Color.FromArgb(63, 63, 70),
                ForeColor = Color.White
            };
            _ignoreButton.FlatAppearance.BorderSize = 0;
            _ignoreButton.FlatAppearance.MouseOverBackColor = Color.FromArgb(83, 83, 90);
            _ignoreButton.FlatAppearance.MouseDownBackColor = Color.FromArgb(43, 43, 50);
            _ignoreButton.Click += (s, e) =>
            {
                // No is the explicit ignore answer, kept distinct from the Cancel that a title-bar
                // close produces.
                this.DialogResult = DialogResult.No;
                this.Close();
            };
            this.Controls.Add(_ignoreButton);
        }
    }
}

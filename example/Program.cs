// Example host: does VEGAS Pro's part in loading the extension and no more. It initializes the
// module, puts its commands in a Panels menu and lists the project's media pool.
using System;
using System.Windows.Forms;
using ScriptPortal.Vegas;
using WebInVegas;

static class Program
{
    [STAThread]
    static void Main()
    {
        Vegas vegas = new Vegas();
        ICustomCommandModule module = new WebInVegasExtensionModule();
        module.InitializeModule(vegas);

        ToolStripMenuItem panels = new ToolStripMenuItem("Panels");
        foreach (CustomCommand command in module.GetCustomCommands())
        {
            ToolStripMenuItem item = new ToolStripMenuItem(command.MenuItemName);
            panels.DropDownOpening += (s, e) =>
            {
                command.PerformMenuPopup();
                item.Checked = command.Checked;
            };
            item.Click += (s, e) => command.PerformInvoke();
            panels.DropDownItems.Add(item);
        }
        MenuStrip menu = new MenuStrip();
        menu.Items.Add(panels);

        Form host = new Form { Text = "VEGAS Pro (example host): media pool", Width = 640, Height = 360 };
        host.Controls.Add(new ListBox { Dock = DockStyle.Fill, DataSource = vegas.Project.MediaPool });
        host.Controls.Add(menu);
        host.MainMenuStrip = menu;
        Application.Run(host);
    }
}

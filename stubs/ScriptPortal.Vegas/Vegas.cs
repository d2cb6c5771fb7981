// Stand-in for VEGAS Pro's application object and dockable panels: a host program that cannot run
// here. Each dock view gets a window of its own; saving the layout between starts is not rebuilt.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ScriptPortal.Vegas
{
    public enum DockWindowStyle
    {
        Docked,
        Floating
    }

    public class DockableControl : UserControl
    {
        public DockableControl(string name)
        {
            Name = name;
        }

        public string DisplayName { get; set; }
        public CustomCommand AutoLoadCommand { get; set; }
        public bool PersistDockWindowState { get; set; }
        public virtual DockWindowStyle DefaultDockWindowStyle => DockWindowStyle.Docked;
        public virtual Size DefaultFloatingSize => new Size(400, 300);

        /// <summary>The window that owns dialogs the panel opens.</summary>
        public IWin32Window OwnerWindow { get; internal set; }
    }

    public class Vegas
    {
        private readonly Dictionary<string, Form> _dockViews = new Dictionary<string, Form>();

        public Project Project { get; } = new Project();

        public bool FindDockView(string name)
        {
            return _dockViews.ContainsKey(name);
        }

        public bool ActivateDockView(string name)
        {
            if (!_dockViews.TryGetValue(name, out Form window)) return false;
            // Activate asks a window manager; BringToFront and Focus also work with none (Xvfb).
            window.Activate();
            window.BringToFront();
            window.Focus();
            return true;
        }

        public void LoadDockView(DockableControl control)
        {
            Form window = new Form { Text = control.DisplayName };
            if (control.DefaultDockWindowStyle == DockWindowStyle.Floating)
            {
                window.ClientSize = control.DefaultFloatingSize;
            }
            control.Dock = DockStyle.Fill;
            control.OwnerWindow = window;
            window.Controls.Add(control);
            _dockViews[control.Name] = window;
            // A closed window disposes its controls, the panel among them.
            window.FormClosed += (s, e) => _dockViews.Remove(control.Name);
            window.Show();
        }
    }

    public class Project
    {
        public MediaPool MediaPool { get; } = new MediaPool();
    }

    /// <summary>The paths of the project's media; a host window can bind a list to it.</summary>
    public class MediaPool : BindingList<string>
    {
        public void AddMedia(string path)
        {
            Add(path);
        }
    }
}

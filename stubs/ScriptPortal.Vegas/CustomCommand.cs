// Stand-in for VEGAS Pro's custom command API: a host program that cannot run here. Only the
// members the extension calls, plus the two calls by which a host raises a command's events.
using System;
using System.Collections;

namespace ScriptPortal.Vegas
{
    public interface ICustomCommandModule
    {
        void InitializeModule(Vegas vegas);
        ICollection GetCustomCommands();
    }

    public enum CommandCategory
    {
        Panels
    }

    public class CustomCommand
    {
        public CustomCommand(CommandCategory category, string name)
        {
            Category = category;
            Name = name;
        }

        public CommandCategory Category { get; }
        public string Name { get; }
        public string MenuItemName { get; set; }
        public string DisplayName { get; set; }
        public string IconFile { get; set; }
        public bool Checked { get; set; }

        public event EventHandler MenuPopup;
        public event EventHandler Invoked;

        /// <summary>Raised by the host as the menu holding this command opens.</summary>
        public void PerformMenuPopup()
        {
            MenuPopup?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Raised by the host when the user chooses this command.</summary>
        public void PerformInvoke()
        {
            Invoked?.Invoke(this, EventArgs.Empty);
        }
    }
}

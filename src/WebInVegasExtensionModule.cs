/*
 * Registers a Panels-menu command with VEGAS that opens or activates the Web In VEGAS dock. The
 * host passes its Vegas object to InitializeModule, then gets the command from GetCustomCommands,
 * which attaches its popup and invoke handlers. Both handlers look the dock up by the name
 * WebInVegasDock, which must match the name the dock control passes to its base constructor.
 */
using ScriptPortal.Vegas;
using System;
using System.Collections;

namespace WebInVegas
{
    public class WebInVegasExtensionModule : ICustomCommandModule
    {
        private Vegas _vegas = null;
        private readonly CustomCommand _customCommand = new CustomCommand(
            CommandCategory.Panels, "Web In VEGAS");

        public void InitializeModule(Vegas vegasInstance)
        {
            _vegas = vegasInstance;

            // Set menu visual details
            _customCommand.MenuItemName = "Web In VEGAS";
            _customCommand.DisplayName = "Web In VEGAS";

            // Set the menu icon
            try
            {
                string asmPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                _customCommand.IconFile = System.IO.Path.Combine(asmPath, "WebInVegas.png");
            }
            catch
            {
                // Keep the default icon
            }
        }

        public ICollection GetCustomCommands()
        {
            // Register popup and invocation handlers
            _customCommand.MenuPopup += HandleMenuPopup;
            _customCommand.Invoked += HandleInvoked;
            return new CustomCommand[] { _customCommand };
        }

        private void HandleMenuPopup(object sender, EventArgs args)
        {
            // Mark checked if dock is open
            _customCommand.Checked = _vegas.FindDockView("WebInVegasDock");
        }

        /// <summary>
        /// A new dock control is built only when ActivateDockView finds no loaded dock of that name
        /// and returns false; otherwise the existing dock is activated.
        /// </summary>
        private void HandleInvoked(object sender, EventArgs args)
        {
            if (!_vegas.ActivateDockView("WebInVegasDock"))
            {
                // Create new dock control and load into VEGAS
                WebInVegasDockControl dockControl = new WebInVegasDockControl(_vegas);
                dockControl.AutoLoadCommand = _customCommand;
                dockControl.PersistDockWindowState = true;
                _vegas.LoadDockView(dockControl);
            }
        }
    }
}

using ScriptPortal.Vegas;
using System;
using System.Collections;

namespace WebInVegas
{
    /// <summary>
    /// Adds the "Web In VEGAS" entry to the Panels menu and opens or focuses the single dock panel.
    /// </summary>
    public class WebInVegasExtensionModule : ICustomCommandModule
    {
        private Vegas _vegas = null;
        private readonly CustomCommand _ccm = new CustomCommand(
            CommandCategory.Panels, "Web In VEGAS");

        public void InitializeModule(Vegas vegasInstance)
        {
            _vegas = vegasInstance;

            // Set menu visual details
            _ccm.MenuItemName = "Web In VEGAS";
            _ccm.DisplayName = "Web In VEGAS";

            // Set the menu icon
            try
            {
                string asmPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                _ccm.IconFile = System.IO.Path.Combine(asmPath, "WebInVegas.png");
            }
            catch
            {
                // Keep the default icon
            }
        }

        public ICollection GetCustomCommands()
        {
            // Register popup and invocation handlers
            _ccm.MenuPopup += HandleMenuPopup;
            _ccm.Invoked += HandleInvoked;
            return new CustomCommand[] { _ccm };
        }

        private void HandleMenuPopup(object sender, EventArgs args)
        {
            // Mark checked if dock is open
            _ccm.Checked = _vegas.FindDockView("WebInVegasDock");
        }

        private void HandleInvoked(object sender, EventArgs args)
        {
            // ActivateDockView returns false when no panel is open; only then is a new control
            // created, keeping one instance.
            if (!_vegas.ActivateDockView("WebInVegasDock"))
            {
                // Create new dock control and load into VEGAS
                WebInVegasDockControl dockControl = new WebInVegasDockControl(_vegas);
                // Linking the command and persisting window state lets VEGAS restore the panel and
                // its position on the next start.
                dockControl.AutoLoadCommand = _ccm;
                dockControl.PersistDockWindowState = true;
                _vegas.LoadDockView(dockControl);
            }
        }
    }
}

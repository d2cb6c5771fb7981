/*
 * Checks the extension's menu command. It sits in the Panels category and reports Checked only
 * while its panel is open. Choosing it again focuses the open panel instead of making a second
 * one.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ScriptPortal.Vegas;
using Xunit;

namespace WebInVegas.Tests
{
    public class PanelsMenuTests
    {
        [Fact]
        public void TheCommandIsInPanelsAndCheckedWhileThePanelIsOpen()
        {
            Host.Run(web =>
            {
                web.SaveTabs("A", "a");
                Vegas vegas = new Vegas();
                CustomCommand command = Host.Load(vegas);
                Assert.Equal(CommandCategory.Panels, command.Category);
                Assert.Equal("Web In VEGAS", command.MenuItemName);

                // Checked is read only after PerformMenuPopup, since the command refreshes it as
                // its menu opens.
                command.PerformMenuPopup();
                Assert.False(command.Checked);
                command.PerformInvoke();
                command.PerformMenuPopup();
                Assert.True(command.Checked);

                // Closing the window removes the dock view from the Vegas stub, so the next popup
                // clears the check.
                Host.Panels().Single().FindForm().Close();
                command.PerformMenuPopup();
                Assert.False(command.Checked);
            });
        }

        [Fact]
        public void ChoosingTheCommandAgainBringsTheSamePanelForward()
        {
            Host.Run(web =>
            {
                web.SaveTabs("A", "a");
                Vegas vegas = new Vegas();
                CustomCommand command = Host.Load(vegas);
                command.PerformInvoke();
                WebInVegasDockControl panel = Host.Panels().Single();
                Form window = panel.FindForm();
                Assert.Equal("WebInVegasDock", panel.Name);
                Assert.Equal("Web In VEGAS", window.Text);
                // The Vegas stub sets ClientSize only for a floating panel, and its default is 400
                // by 300. So 800 by 600 shows that the panel floats and supplies its own size.
                Assert.Equal(new Size(800, 600), window.ClientSize);

                Form other = new Form();
                other.Show();
                other.Focus();
                // Another form takes focus first, so focus can only return to the panel window if
                // the second invoke brings it forward.
                Host.WaitFor(() => other.ContainsFocus);
                command.PerformInvoke();
                Host.WaitFor(() => window.ContainsFocus);
                Assert.Same(panel, Host.Panels().Single());
            });
        }
    }
}

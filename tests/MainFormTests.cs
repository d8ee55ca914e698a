using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TeltaTia.Helpers;
using Xunit;

namespace TeltaTia.Tests
{
    public class MainFormTests
    {
        [Fact]
        public void ProgramStartsAndKeepsRunning()
        {
            TestEnvironment.NewBaseFolder();
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + TestEnvironment.ProgramPath + "\"") { UseShellExecute = false, RedirectStandardError = true };
            using (Process process = Process.Start(info))
            {
                bool exited = process.WaitForExit(4000);
                if (!exited)
                    process.Kill();
                Assert.False(exited, exited ? process.StandardError.ReadToEnd() : null);
            }
        }

        [Fact]
        public void MenuShowsThePagesAndTheLastPageChosenIsShownAtTheNextStart()
        {
            string baseFolder = TestEnvironment.NewBaseFolder();
            UiThread.Run(() =>
            {
                using (MainForm form = new MainForm())
                {
                    form.Show();
                    MenuDataGridView menu = UiThread.Find<MenuDataGridView>(form, "grdMenu");
                    Assert.Equal(new[] { "Licenses", "Services", "Automatic Updates" }, menu.Items.Select(x => x.Text));
                    Assert.True(UiThread.WaitFor(() => form.CurrentUserControl is LicensesUserControl));

                    menu.SelectedItem = menu.Items[2];
                    Assert.True(UiThread.WaitFor(() => form.CurrentUserControl is AutomaticUpdatesUserControl));
                    Assert.Same(form.CurrentUserControl, menu.Items[2].UserControl);
                }
            });
            UserSettings settings;
            Assert.True(UserSettings.Read(out settings));
            Assert.Equal(DataGridMenuItemIndex.AutomaticUpdates, settings.LastMenuStep);

            UiThread.Run(() =>
            {
                using (MainForm form = new MainForm())
                {
                    form.Show();
                    UiThread.Pump(500);
                    MenuDataGridView menu = UiThread.Find<MenuDataGridView>(form, "grdMenu");
                    Assert.IsType<AutomaticUpdatesUserControl>(form.CurrentUserControl);
                    Assert.Same(menu.Items[2], menu.SelectedItem);
                }
            });
        }
    }
}

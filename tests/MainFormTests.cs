/*
 * Runs the application at three levels. The built program, started as a separate mono process,
 * must still be alive after four seconds. A MainForm must list its three pages, open on Licenses,
 * save the page last chosen and reopen on it. A MenuDataGridView must not add a disabled row to
 * its selection when that row is clicked.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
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
            // The path is quoted so a folder with spaces stays one argument, and standard error is
            // redirected so the reason for a crash can be reported.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + TestEnvironment.ProgramPath + "\"") { UseShellExecute = false, RedirectStandardError = true };
            using (Process process = Process.Start(info))
            {
                // WaitForExit returns true only if the program ended within 4000 ms. A program
                // still running is killed and counts as a pass, so the assertion fails exactly
                // when it exited, with its error output as the message.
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
                    // With a new base folder there are no saved settings, so the first page,
                    // Licenses, is expected.
                    Assert.True(UiThread.WaitFor(() => form.CurrentUserControl is LicensesUserControl));

                    menu.SelectedItem = menu.Items[2];
                    Assert.True(UiThread.WaitFor(() => form.CurrentUserControl is AutomaticUpdatesUserControl));
                    // The page shown is the very control the menu item holds, not a new instance.
                    Assert.Same(form.CurrentUserControl, menu.Items[2].UserControl);
                }
            });
            UserSettings settings;
            // Disposing the first form must have saved the settings, and reading them back finds
            // AutomaticUpdates as the last step.
            Assert.True(UserSettings.Read(out settings));
            Assert.Equal(DataGridMenuItemIndex.AutomaticUpdates, settings.LastMenuStep);

            UiThread.Run(() =>
            {
                using (MainForm form = new MainForm())
                {
                    form.Show();
                    // There is no WaitFor here: after 500 ms of pumping, the restored page and the
                    // selected row must already be in place.
                    UiThread.Pump(500);
                    MenuDataGridView menu = UiThread.Find<MenuDataGridView>(form, "grdMenu");
                    Assert.IsType<AutomaticUpdatesUserControl>(form.CurrentUserControl);
                    Assert.Same(menu.Items[2], menu.SelectedItem);
                }
            });
        }

        [Fact]
        public void ClickOnADisabledMenuEntryKeepsOnlyTheEnabledEntrySelected()
        {
            UiThread.Run(() =>
            {
                using (Form form = new Form())
                {
                    // The grid's own default: MultiSelect on.
                    MenuDataGridView menu = new MenuDataGridView { Dock = DockStyle.Fill, SelectionMode = DataGridViewSelectionMode.FullRowSelect };
                    form.Controls.Add(menu);
                    menu.Items = new[] { new DataGridMenuItem { Text = "A" }, new DataGridMenuItem { Text = "B", Enabled = false } };
                    form.Show();
                    UiThread.Pump(200);
                    foreach (int row in new[] { 0, 1 })
                    {
                        // Column 1 of each row is clicked 5 pixels inside its top-left corner,
                        // first the enabled row 0 and then the disabled row 1.
                        Rectangle cell = menu.GetCellDisplayRectangle(1, row, false);
                        MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, cell.X + 5, cell.Y + 5, 0);
                        // OnMouseDown and OnMouseUp are protected, so reflection calls them; the
                        // call still reaches the grid's overrides, as a real click would.
                        typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(menu, new object[] { click });
                        typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(menu, new object[] { click });
                        UiThread.Pump(100);
                    }
                    // Even with MultiSelect on, row 0 alone stays selected after the click on row
                    // 1.
                    Assert.Equal(new[] { 0 }, menu.SelectedRows.Cast<DataGridViewRow>().Select(x => x.Index));
                    Assert.Same(menu.Items[0], menu.SelectedItem);
                }
            });
        }
    }
}

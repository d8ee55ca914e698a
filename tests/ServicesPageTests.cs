/*
 * Drives the Services page of a shown MainForm as a user would, over the instances MSSQLSERVER and
 * INST1 and a SQL Server supplied by SqlServerFixture. OnPage prepares the registry, the kit and
 * its connection string, then opens the page with every service listed and checks that both rows
 * start as Not Installed. It then hands the form and page to a test and closes the form even if
 * the test fails. The tests press buttons by control name, then poll through UiThread.WaitFor
 * until the grid, the detail boxes and the enabled buttons match and no ProgressForm is visible.
 * Polling is needed because commands finish after the click returns.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace TeltaTia.Tests
{
    /// <summary>
    /// The Services page as MainForm shows it, over two SQL Server instances and the Service
    /// Control Manager stand-in.
    /// </summary>
    public class ServicesPageTests : IClassFixture<SqlServerFixture>
    {
        /// <summary>
        /// A single log path per run, shared by this class's tests, where the programs in stubs/bin
        /// write their command lines.
        /// </summary>
        private static readonly string StubLog = Path.Combine(TestEnvironment.Root, "stub-" + Guid.NewGuid().ToString("N") + ".log");
        private readonly SqlServerFixture sqlServer;

        public ServicesPageTests(SqlServerFixture sqlServer)
        {
            this.sqlServer = sqlServer;
        }

        /// <summary>Shows MainForm on the Services page (all services listed) and runs the test on the UI thread.</summary>
        private void OnPage(Action<MainForm, ServicesUserControl> test)
        {
            TestEnvironment.NewBaseFolder();
            ServiceSetup.SetInstances("MSSQLSERVER", "INST1");
            ServiceSetup.CopyKit(MainForm.InstallFolder);
            string config = Path.Combine(MainForm.InstallFolder, "SQLDataCollectionService.exe.config.default");
            // Every Data Source= setting, up to the next quote, is replaced with the fixture's
            // connection string, so services installed from this kit reach the fixture's server.
            File.WriteAllText(config, Regex.Replace(File.ReadAllText(config), "Data Source=[^\"]*", sqlServer.ConnectionString));
            Environment.SetEnvironmentVariable("WMI_REPOSITORY", null);
            UiThread.Run(() =>
            {
                MainForm form = new MainForm();
                try
                {
                    // MainForm opens the page for no single service: its list keeps every
                    // service only with ShowAllServices.
                    form.UserSettings.ShowAllServices = true;
                    form.Show();
                    MenuDataGridView menu = UiThread.Find<MenuDataGridView>(form, "grdMenu");
                    menu.SelectedItem = menu.Items.Single(x => x.Text == "Services");
                    ServicesUserControl page = (ServicesUserControl)form.CurrentUserControl;
                    // The list fills in after the page is shown, so the row count is awaited
                    // before the rows are compared.
                    Assert.True(UiThread.WaitFor(() => Column(page, "Instance").Length == 2), "The list does not show both instances.");
                    Assert.Equal(new[] { Environment.MachineName, Environment.MachineName + "\\INST1" }, Column(page, "Instance"));
                    Assert.Equal(new[] { "Not Installed", "Not Installed" }, Column(page, "ServiceStateText"));
                    test(form, page);
                }
                finally
                {
                    // This sits in finally so that a failed assertion still closes and disposes
                    // the form before the next test builds its own.
                    form.Close();
                    form.Dispose();
                }
            });
        }

        private static string[] Column(ServicesUserControl page, string column)
        {
            // Cells are found by column name, and Convert.ToString turns an empty cell into an
            // empty string rather than null.
            return UiThread.Find<DataGridView>(page, "grdServices").Rows.Cast<DataGridViewRow>().Select(x => Convert.ToString(x.Cells[column].Value)).ToArray();
        }

        private static void Click(ServicesUserControl page, string button)
        {
            UiThread.Find<Button>(page, button).PerformClick();
        }

        private static bool Enabled(ServicesUserControl page, string button)
        {
            return UiThread.Find<Button>(page, button).Enabled;
        }

        private static string Text(ServicesUserControl page, string name)
        {
            return UiThread.Find<Control>(page, name).Text;
        }

        private static bool ProgressHidden(MainForm form)
        {
            // All is true when the form holds no ProgressForm, so having no progress window counts
            // as hidden.
            return form.Controls.OfType<ProgressForm>().All(x => !x.Visible);
        }

        /// <summary>Waits until the grid's state column shows the given states and the progress is hidden.</summary>
        private static void WaitForStates(MainForm form, ServicesUserControl page, params string[] states)
        {
            // The states must equal the expected ones in row order while no progress is visible;
            // the message shows the states seen when the wait ended.
            Assert.True(UiThread.WaitFor(() => Column(page, "ServiceStateText").SequenceEqual(states) && ProgressHidden(form)),
                        "States: " + string.Join(", ", Column(page, "ServiceStateText")));
        }

        /// <summary>Waits until the selected service's details and buttons show the given state.</summary>
        private static void WaitForSelected(MainForm form, ServicesUserControl page, string state, string status, params string[] enabledButtons)
        {
            // Only row 1, INST1's service, is checked. The enabled buttons are compared in this
            // fixed order, so callers list them in the same order, and the panel holding the
            // buttons must be enabled too.
            string[] buttons = { "btnInstallService", "btnUninstallService", "btnStartService", "btnStopService", "btnPauseService", "btnRestartService", "btnProperties" };
            Assert.True(UiThread.WaitFor(() => Column(page, "ServiceStateText")[1] == state && Text(page, "txtServiceStatus") == status &&
                                               buttons.Where(x => Enabled(page, x)).SequenceEqual(enabledButtons) &&
                                               UiThread.Find<Panel>(page, "pnlServiceStatusButtons").Enabled && ProgressHidden(form)),
                        string.Format("{0} {1} {2}", Column(page, "ServiceStateText")[1], Text(page, "txtServiceStatus"), string.Join(",", buttons.Where(x => Enabled(page, x)))));
        }

        [Fact]
        public void SelectedServiceIsInstalledStartedPausedResumedRestartedStoppedAndUninstalled()
        {
            OnPage((form, page) =>
            {
                ServiceItem item = form.ServiceItems[1];
                DataGridView grid = UiThread.Find<DataGridView>(page, "grdServices");
                // Setting CurrentCell selects the INST1 row, and the name box confirms that the
                // details followed it.
                grid.CurrentCell = grid.Rows[1].Cells[0];
                Assert.True(UiThread.WaitFor(() => Text(page, "txtServiceName") == "SQLDataCollectionService$INST1"));
                WaitForSelected(form, page, "Not Installed", "NoData", "btnInstallService");

                Click(page, "btnInstallService");
                // After install the service is stopped with status NoConnection, so only
                // Uninstall, Start and Properties are offered.
                WaitForSelected(form, page, "Stopped", "NoConnection", "btnUninstallService", "btnStartService", "btnProperties");
                // The page installs into BaseFolder joined with the service name, here
                // SQLDataCollectionService$INST1.
                Assert.Equal(Path.Combine(MainForm.BaseFolder, item.ServiceName), Text(page, "txtServiceFolder"));
                Assert.True(File.Exists(Path.Combine(item.ServiceFolder, "SQLDataCollectionService.exe.config")));
                using (RegistryKey key = ServiceSetup.ServiceKey(item.ServiceName))
                    Assert.Equal("SQL Data Collection Service (INST1)", key.GetValue("DisplayName"));
                // The default instance's row stays Not Installed.
                Assert.Equal(new[] { "Not Installed", "Stopped" }, Column(page, "ServiceStateText"));

                Click(page, "btnStartService");
                WaitForSelected(form, page, "Running", "Working", "btnUninstallService", "btnStopService", "btnPauseService", "btnRestartService", "btnProperties");
                Click(page, "btnPauseService");
                // Paused reports NoConnection and the pause button turns into Resume; the next
                // click on that same button resumes the service.
                WaitForSelected(form, page, "Paused", "NoConnection", "btnUninstallService", "btnStopService", "btnPauseService", "btnRestartService", "btnProperties");
                Assert.Equal("Resume", Text(page, "btnPauseService"));
                Click(page, "btnPauseService");
                WaitForSelected(form, page, "Running", "Working", "btnUninstallService", "btnStopService", "btnPauseService", "btnRestartService", "btnProperties");
                Assert.Equal("Pause", Text(page, "btnPauseService"));
                Click(page, "btnRestartService");
                WaitForSelected(form, page, "Running", "Working", "btnUninstallService", "btnStopService", "btnPauseService", "btnRestartService", "btnProperties");
                Click(page, "btnStopService");
                WaitForSelected(form, page, "Stopped", "NoConnection", "btnUninstallService", "btnStartService", "btnProperties");
                // The stop is confirmed through a ServiceController, not only through the page.
                using (ServiceController controller = new ServiceController(item.ServiceName, item.MachineName))
                    Assert.Equal(ServiceControllerStatus.Stopped, controller.Status);

                // With one service installed and stopped, every bulk command but Stop All is offered.
                Assert.Equal(new[] { true, true, true, false, true }, new[] { "btnInstallAll", "btnUninstallAll", "btnStartAll", "btnStopAll", "btnRestartAll" }.Select(x => Enabled(page, x)));

                // The dialog shows the selected service, and its OK button lies within it.
                bool okInside = false;
                // The handler receives each dialog shown. It maps the OK button's rectangle to the
                // screen and back into the dialog's client coordinates, notes whether it fits,
                // then presses OK.
                using (Dialogs dialogs = new Dialogs(dialog =>
                {
                    Button ok = UiThread.Find<Button>(dialog, "btnOK");
                    okInside = dialog.ClientRectangle.Contains(dialog.RectangleToClient(ok.RectangleToScreen(ok.ClientRectangle)));
                    ok.PerformClick();
                }))
                {
                    Click(page, "btnProperties");
                    // Assert.Single requires that exactly one dialog was shown; its recorded text
                    // starts with the title naming the service.
                    Assert.StartsWith("Service Properties - SQLDataCollectionService$INST1: ", Assert.Single(dialogs.Shown));
                }
                Assert.True(okInside);

                // The stand-in programs note what they were asked to open.
                Directory.CreateDirectory(Path.Combine(item.ServiceFolder, "LogFiles"));
                // The expected log is _002 even though _001 is written after it, and Other.log is
                // never chosen.
                foreach (string name in new[] { "SQLDataCollectionService_002.log", "SQLDataCollectionService_001.log", "Other.log" })
                    File.WriteAllText(Path.Combine(item.ServiceFolder, "LogFiles", name), name);
                // The stubs/bin folder lies four levels above the program's folder. Prepending it
                // to PATH makes its explorer, notepad and mmc run first, and STUB_LOG tells them
                // where to write.
                string stubs = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(TestEnvironment.ProgramPath), "..", "..", "..", "..", "stubs", "bin"));
                Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
                Environment.SetEnvironmentVariable("STUB_LOG", StubLog);
                Click(page, "btnOpenRunningFolder");
                Click(page, "btnOpenLogFile");
                Click(page, "btnOpenServicesConsole");
                string[] expected =
                {
                    "explorer " + item.ServiceFolder,
                    "notepad " + Path.Combine(item.ServiceFolder, "LogFiles", "SQLDataCollectionService_002.log"),
                    "mmc services.msc"
                };
                // Both sides are sorted, since the three programs may log in any order.
                Assert.True(UiThread.WaitFor(() => File.Exists(StubLog) && File.ReadAllLines(StubLog).OrderBy(x => x).SequenceEqual(expected.OrderBy(x => x))),
                            File.Exists(StubLog) ? File.ReadAllText(StubLog) : "no stub log");

                Click(page, "btnUninstallService");
                WaitForSelected(form, page, "Not Installed", "NoData", "btnInstallService");
                Assert.Null(ServiceSetup.ServiceKey(item.ServiceName));
            });
        }

        [Fact]
        public void PageForOneServiceKeepsListingOnlyItsServiceAfterARefresh()
        {
            OnPage((form, page) =>
            {
                using (ServicesUserControl single = new ServicesUserControl(form, form.ServiceItems[1]))
                {
                    form.Controls.Add(single);
                    single.BringToFront();
                    // A page built for one item lists only that item's row.
                    Assert.True(UiThread.WaitFor(() => Column(single, "Instance").Length == 1));
                    Click(single, "btnRefresh");
                    Assert.True(UiThread.WaitFor(() => ProgressHidden(form)));
                    // After the refresh finishes, a further 300 ms pass so that a late refill of
                    // the list would show before the check.
                    UiThread.Pump(300);
                    Assert.Equal(new[] { Environment.MachineName + "\\INST1" }, Column(single, "Instance"));
                }
            });
        }

        [Fact]
        public void AllServicesAreInstalledStartedStoppedRestartedRefreshedAndUninstalled()
        {
            OnPage((form, page) =>
            {
                Click(page, "btnInstallAll");
                // Install All installs both services in the stopped state, each with its config
                // and registry key.
                WaitForStates(form, page, "Stopped", "Stopped");
                Assert.All(form.ServiceItems, x => Assert.True(File.Exists(Path.Combine(x.ServiceFolder, "SQLDataCollectionService.exe.config"))));
                Assert.All(form.ServiceItems, x => Assert.NotNull(ServiceSetup.ServiceKey(x.ServiceName)));

                Click(page, "btnStartAll");
                WaitForStates(form, page, "Running", "Running");

                // Declining the questions leaves the services alone and the page following them.
                using (Dialogs dialogs = new Dialogs(Dialogs.Click("No"), Dialogs.Click("No")))
                using (ServiceController controller = new ServiceController(form.ServiceItems[1].ServiceName, Environment.MachineName))
                {
                    Click(page, "btnRestartAll");
                    controller.Stop();
                    // The restart question is answered No. Stopping INST1 from outside then shows
                    // on the page as Running, Stopped, so the page follows the real state.
                    WaitForStates(form, page, "Running", "Stopped");
                    Click(page, "btnUninstallAll");
                    controller.Start();
                    // Uninstall All is declined too, and the service started again from outside
                    // shows Running.
                    WaitForStates(form, page, "Running", "Running");
                    Assert.Equal(2, dialogs.Shown.Count);
                    // Both questions were asked, and the restart question is worded as stopping
                    // all services.
                    Assert.StartsWith("Stop all services: You are about to stop all", dialogs.Shown[0]);
                    Assert.StartsWith("Uninstall all services: You are about to uninstall all", dialogs.Shown[1]);
                }

                using (new Dialogs(Dialogs.Click("Yes")))
                    Click(page, "btnStopAll");
                // Once confirmed with Yes, Stop All stops both services.
                WaitForStates(form, page, "Stopped", "Stopped");

                // Refresh reloads the services' configuration.
                string config = Path.Combine(form.ServiceItems[1].ServiceFolder, "SQLDataCollectionService.exe.config");
                File.WriteAllText(config, File.ReadAllText(config).Replace("8733", "9100"));
                Click(page, "btnRefresh");
                // The progress is visible right after the click, so Refresh completes after the
                // click returns.
                Assert.False(ProgressHidden(form));
                // INST1's row now shows the 9100 written to its config, while the default instance
                // stays at 8733.
                Assert.True(UiThread.WaitFor(() => Column(page, "ServicePort").SequenceEqual(new[] { "8733", "9100" }) && ProgressHidden(form)));
                Assert.Equal(new[] { "Stopped", "Stopped" }, Column(page, "ServiceStateText"));

                using (new Dialogs(Dialogs.Click("Yes")))
                    Click(page, "btnRestartAll");
                // Restart All, started from the stopped state, leaves both services running.
                WaitForStates(form, page, "Running", "Running");

                using (new Dialogs(Dialogs.Click("Yes")))
                    Click(page, "btnUninstallAll");
                WaitForStates(form, page, "Not Installed", "Not Installed");
                // A confirmed Uninstall All returns both rows to Not Installed and deletes their
                // registry keys.
                Assert.All(form.ServiceItems, x => Assert.Null(ServiceSetup.ServiceKey(x.ServiceName)));
            });
        }
    }
}

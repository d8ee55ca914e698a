/*
 * Runs the program's Automatic Updates page and its self-update command line end to end. The
 * update server is an HTTP listener on a loopback port, the services' repositories are
 * SqlServerFixture databases, and settings and installed services live in the registry. Prepare
 * resets the registry's SQL Server instance list and data collection services, writes the update
 * URL, copies the Install kit into MainForm.InstallFolder and returns a new base folder; every
 * test calls it. Form work runs through UiThread.Run: ShowPage opens MainForm on the Automatic
 * Updates item, and WaitForText waits on the availability text box. The two tests that are offered
 * a newer version set the static MainForm.UpdateVersionRevision back to 0 afterwards.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Ionic.Zip;
using Microsoft.CSharp;
using Microsoft.Win32;
using Xunit;

namespace TeltaTia.Tests
{
    public class AutomaticUpdatesTests
    {
        private static readonly string NewerVersion = new Version(MainForm.AppVersion.Major, MainForm.AppVersion.Minor, MainForm.AppVersion.Build, MainForm.AppVersion.Revision + 1).ToString();

        /// <summary>Serves UpdateManifest.xml (Version, Url update.zip) and update.zip on a free loopback port.</summary>
        private sealed class UpdateServer : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            /// <summary>
            /// The test sets this on the UI thread while the Serve thread reads it per request,
            /// hence volatile. A change shows on the very next check.
            /// </summary>
            public volatile string Version = MainForm.AppVersion.ToString();
            /// <summary>
            /// The package body stays empty until a test supplies a zip.
            /// </summary>
            public byte[] Zip = new byte[0];
            /// <summary>
            /// HttpListener prefixes must end in a slash. The port comes from FreePort when the
            /// server is constructed.
            /// </summary>
            public readonly string Url = "http://127.0.0.1:" + FreePort() + "/";

            public UpdateServer()
            {
                listener.Prefixes.Add(Url);
                listener.Start();
                // A background thread, so a server that is still listening does not keep the test
                // process alive.
                new Thread(Serve) { IsBackground = true }.Start();
            }

            private void Serve()
            {
                // GetContext blocks until a request arrives. Dispose closes the listener, which
                // makes it throw HttpListenerException or ObjectDisposedException and ends the
                // loop.
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (HttpListenerException) { return; }
                    catch (ObjectDisposedException) { return; }
                    // Any path ending in update.zip gets the package; every other path gets the
                    // manifest. The manifest's Url is relative, so it names this same server.
                    byte[] body = context.Request.Url.AbsolutePath.EndsWith("update.zip") ? Zip
                        : Encoding.UTF8.GetBytes("<XmlUpdateManifest><Version>" + Version + "</Version><Url>update.zip</Url></XmlUpdateManifest>");
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }

            public void Dispose()
            {
                listener.Close();
            }
        }

        private static int FreePort()
        {
            // Binding to port 0 lets the system pick an unused port. The probe is stopped at once,
            // so the number can go to an HttpListener or, left unused, serve as an address where
            // nothing answers.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// A new BaseFolder with the given SQL Server instances (no service registered), update URL
        /// and a kit whose services use the given repository.
        /// BitsUpdater compares with Assembly.GetEntryAssembly(), which is null in the test host's
        /// domain; running the program's Main here once (a self-update with nothing installed) makes
        /// the program the domain's entry assembly, as when it runs.
        /// </summary>
        private static string Prepare(string updateUrl, SqlServerFixture repository = null, params string[] instanceNames)
        {
            string baseFolder = TestEnvironment.NewBaseFolder();
            const string instancesKeyPath = @"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL";
            // Passing false makes a missing key no error. The instance list then holds only the
            // names passed in.
            Registry.LocalMachine.DeleteSubKeyTree(instancesKeyPath, false);
            RemoveServices();
            // Only the first Prepare in a domain runs Main. After that the entry assembly is
            // already set and this is skipped.
            if (Assembly.GetEntryAssembly() == null)
                UiThread.Run(() => AppDomain.CurrentDomain.ExecuteAssembly(TestEnvironment.ProgramPath, new[] { "/ui:no", "/action:selfupdate" }));
            Assert.Same(typeof(MainForm).Assembly, Assembly.GetEntryAssembly());

            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(instancesKeyPath))
            {
                foreach (string instanceName in instanceNames)
                    key.SetValue(instanceName, "MSSQL15." + instanceName);
            }
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(MainForm.RegistryKeyPath))
                key.SetValue("UpdateUrl", updateUrl);
            Directory.CreateDirectory(MainForm.InstallFolder);
            foreach (string file in Directory.GetFiles(Path.Combine(Path.GetDirectoryName(TestEnvironment.ProgramPath), "Install")))
                File.Copy(file, Path.Combine(MainForm.InstallFolder, Path.GetFileName(file)));
            string kitConfig = Path.Combine(MainForm.InstallFolder, "SQLDataCollectionService.exe.config.default");
            if (repository != null)
                File.WriteAllText(kitConfig, File.ReadAllText(kitConfig).Replace(",14330;", "," + repository.Port + ";"));
            return baseFolder;
        }

        /// <summary>Removes the registered data collection services (Mono's registry gives key names in lower case).</summary>
        private static void RemoveServices()
        {
            // CreateSubKey also works when the Services key does not exist yet. The case-blind
            // prefix catches both SQLDataCollectionService and names like
            // SQLDataCollectionService$INST1.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services"))
            {
                foreach (string name in key.GetSubKeyNames().Where(x => x.StartsWith("SQLDataCollectionService", StringComparison.OrdinalIgnoreCase)))
                    key.DeleteSubKeyTree(name);
            }
        }

        /// <summary>MainForm as the program shows it, with Automatic Updates chosen in its menu. Call on the UI thread.</summary>
        private static MainForm ShowPage()
        {
            MainForm form = new MainForm();
            form.Show();
            MenuDataGridView menu = UiThread.Find<MenuDataGridView>(form, "grdMenu");
            // Choosing the menu row is what swaps the page in; the assertion confirms that the
            // swap happened.
            menu.SelectRow(menu.Items.ToList().FindIndex(x => x.Text == "Automatic Updates"));
            Assert.IsType<AutomaticUpdatesUserControl>(form.CurrentUserControl);
            return form;
        }

        private static string WaitForText(MainForm form, string start)
        {
            TextBox text = UiThread.Find<TextBox>(form, "txtUpdateAvailability");
            // Only the start of the text is awaited, and the full text is returned. On a timeout,
            // the failure message shows what was on screen.
            Assert.True(UiThread.WaitFor(() => text.Text.StartsWith(start)), "Shown: " + text.Text);
            return text.Text;
        }

        [Fact]
        public void CheckForUpdateTellsWhetherTheManifestOffersANewerVersion()
        {
            using (UpdateServer server = new UpdateServer())
            {
                Prepare(server.Url);
                UiThread.Run(() =>
                {
                    // The page checks when it opens: the manifest offers the program's own version.
                    MainForm form = ShowPage();
                    Button button = UiThread.Find<Button>(form, "btnCheckForUpdate");
                    // Opening the page runs the first check by itself, so no click is needed here.
                    Assert.Equal("There are no new updates.", WaitForText(form, "There"));
                    Assert.Equal("Check For Update", button.Text);

                    // Each check asks the server again: an older version is no update either.
                    server.Version = "0.9";
                    TextBox text = UiThread.Find<TextBox>(form, "txtUpdateAvailability");
                    // Clearing the box keeps WaitForText from being satisfied by the previous
                    // answer, which starts with the same "There".
                    text.Text = string.Empty;
                    button.PerformClick();
                    Assert.Equal("There are no new updates.", WaitForText(form, "There"));

                    server.Version = NewerVersion;
                    // No clearing is needed here, because the awaited text starts with "New"
                    // rather than "There".
                    button.PerformClick();
                    Assert.Equal("New update (version " + NewerVersion + ") is ready to download and install.", WaitForText(form, "New"));
                    // Once an update is offered, the same button switches to downloading and
                    // installing.
                    Assert.Equal("Download and Install", button.Text);
                    form.Dispose();
                });
                // Resets the static version revision so that later tests start from the program's
                // own version.
                MainForm.UpdateVersionRevision = 0;
            }
        }

        [Fact]
        public void ManifestUrlThatDoesNotAnswerShowsTheDownloadError()
        {
            // The port was free and nothing listens on it, so the manifest request fails and the
            // page shows the exception text.
            Prepare("http://127.0.0.1:" + FreePort());
            UiThread.Run(() =>
            {
                MainForm form = ShowPage();
                Assert.Contains("Exception: ", WaitForText(form, "UpdateDownloadError occured: "));
                form.Dispose();
            });
        }

        [Fact]
        public void DownloadAndInstallExtractsTheKitAndStartsTheNewProgramWithTheSelfUpdateCommandLine()
        {
            // The new program writes its command line beside itself.
            string build = Path.Combine(TestEnvironment.Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(build);
            CompilerResults compiled = new CSharpCodeProvider().CompileAssemblyFromSource(
                new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(build, "SQLDataCollectionServiceAdmin.exe") },
                "class P { static void Main(string[] a) { System.IO.File.WriteAllText(System.AppDomain.CurrentDomain.BaseDirectory + \"/args.txt\", string.Join(\" \", a)); } }");
            Assert.False(compiled.Errors.HasErrors);
            // Distinct content, so the extracted service file can be recognised later.
            File.WriteAllText(Path.Combine(build, "SQLDataCollectionService.exe"), "service 2");
            MemoryStream zip = new MemoryStream();
            using (ZipFile file = new ZipFile())
            {
                // AddDirectory without an archive path puts the folder's files at the root of the
                // zip.
                file.AddDirectory(build);
                file.Save(zip);
            }

            using (UpdateServer server = new UpdateServer { Version = NewerVersion, Zip = zip.ToArray() })
            {
                Prepare(server.Url);
                // This file is not in the package. It is checked below to be gone, showing that
                // the install folder is emptied rather than added to.
                File.WriteAllText(Path.Combine(MainForm.InstallFolder, "old.tmp"), "");
                MainForm form = null;
                Dialogs dialogs = null;
                UiThread.Run(() =>
                {
                    form = ShowPage();
                    // The check on opening already offers the newer version, so the button click
                    // below downloads and installs.
                    WaitForText(form, "New");
                    // Dialogs records every message shown in Shown, and these are checked below.
                    dialogs = new Dialogs(Dialogs.Click("Yes"));
                    UiThread.Find<Button>(form, "btnCheckForUpdate").PerformClick();
                    // After starting the new program, the form closes itself; this waits up to 30
                    // seconds for it.
                    Assert.True(UiThread.WaitFor(() => form.IsDisposed, 30000), "The program did not close.");
                    dialogs.Dispose();
                });
                MainForm.UpdateVersionRevision = 0;

                // Exactly one message is shown during the whole download and install.
                Assert.Contains("Update package is downloaded.", dialogs.Shown.Single());
                Assert.True(File.Exists(Path.Combine(MainForm.UpdateFolder, "update.zip")));
                Assert.False(File.Exists(Path.Combine(MainForm.InstallFolder, "old.tmp")));
                Assert.Equal("service 2", File.ReadAllText(Path.Combine(MainForm.InstallFolder, "SQLDataCollectionService.exe")));
                string args = Path.Combine(MainForm.InstallFolder, "args.txt");
                // The new program runs as a separate process, so this waits until it has written a
                // non-empty args.txt.
                Assert.True(SpinWait.SpinUntil(() => File.Exists(args) && File.ReadAllText(args).Length > 0, 30000), "The new program did not start.");
                // The /waitfor value is this test process's id, since the program that is being
                // updated runs here. The /logfile value is the name of the log of the form that
                // started the update.
                Assert.Equal(string.Format("/ui:no /action:selfupdate /waitfor:{0} /logfile:{1}", Process.GetCurrentProcess().Id, form.fileTraceListener.LogFileName), File.ReadAllText(args));
            }
        }

        private static XElement[] Rows(SqlServerFixture repository)
        {
            return XDocument.Load(repository.DataFile).Descendants("Row").ToArray();
        }

        [Fact]
        public void SaveUpdateSettingsWritesTheRegistryAndEveryEnabledServicesRepository()
        {
            using (SqlServerFixture kitRepository = new SqlServerFixture())
            using (SqlServerFixture serviceRepository = new SqlServerFixture())
            {
                // The kit config now points at kitRepository. The two instance names give the page
                // two service items.
                string baseFolder = Prepare(string.Empty, kitRepository, "MSSQLSERVER", "INST1");
                string folder = Path.Combine(baseFolder, "INST1");
                UiThread.Run(() =>
                {
                    MainForm installer = new MainForm(false);
                    // Installs the second service item into the INST1 folder of the base folder.
                    installer.InstallService(MainForm.InstallFolder, folder, installer.ServiceItems[1]);
                });
                string config = Path.Combine(folder, "SQLDataCollectionService.exe.config");
                // Moves only the installed service to the second repository, so the kit and the
                // service are written through different databases.
                File.WriteAllText(config, File.ReadAllText(config).Replace("," + kitRepository.Port + ";", "," + serviceRepository.Port + ";"));
                string url = "http://127.0.0.1:" + FreePort();

                UiThread.Run(() =>
                {
                    MainForm form = ShowPage();
                    // Waits until the page has finished reading every service item before the
                    // settings are changed.
                    Assert.True(UiThread.WaitFor(() => form.ServiceItems.All(x => x.LastEnabledRowIdx == DataGridMenuItemIndex.Services)));
                    UiThread.Find<ComboBox>(form, "cmbUpdateURL").Text = url;
                    UiThread.Find<CheckBox>(form, "chkAutomaticUpdate").Checked = true;
                    UiThread.Find<ComboBox>(form, "cmbAutomaticUpdateTime").SelectedValue = 13;
                    Button save = UiThread.Find<Button>(form, "btnSaveUpdateSettings");
                    using (Dialogs dialogs = new Dialogs(Dialogs.Click("OK")))
                    {
                        save.PerformClick();
                        Assert.StartsWith("Automatic Update: New update settings have been saved", dialogs.Shown.Single());
                    }

                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(MainForm.RegistryKeyPath))
                        Assert.Equal(new object[] { url, 1, 13 }, new[] { key.GetValue("UpdateUrl"), key.GetValue("AutomaticUpdateEnabled"), key.GetValue("AutomaticUpdateTime") });
                    foreach (SqlServerFixture repository in new[] { kitRepository, serviceRepository })
                    {
                        // Each repository holds exactly these three rows, written as
                        // name=value/ServerID with ServerID 0. For example: "Service Automatic
                        // Update Enabled=1/0".
                        Assert.Equal(new[] { "Service Automatic Update URL=" + url + "/0", "Service Automatic Update Enabled=1/0", "Service Automatic Update Check Time [enum]=13/0" },
                                     Rows(repository).Select(x => x.Element("ConfigName").Value + "=" + x.Element("ConfigValue2").Value + "/" + x.Element("ServerID").Value));
                    }

                    // A repository that does not answer is reported, once the page has read the service's new config.
                    File.WriteAllText(config, File.ReadAllText(config).Replace("," + serviceRepository.Port + ";", "," + FreePort() + ";Connect Timeout=1;"));
                    // The save must use the new config, so this waits until the page no longer
                    // holds the old port.
                    Assert.True(UiThread.WaitFor(() => !form.ServiceItems[1].ConnectionString.Contains("," + serviceRepository.Port)));
                    using (Dialogs dialogs = new Dialogs(Dialogs.Click("OK")))
                    {
                        save.PerformClick();
                        Assert.StartsWith("Error: ", dialogs.Shown.Single());
                    }
                    // After a failed save the button stays enabled, so the save can be retried.
                    Assert.True(save.Enabled);
                    form.Dispose();
                });
                // Removes the service registered above so that later tests do not see it.
                RemoveServices();
            }
        }

        [Fact]
        public void OpenLogFileOpensTheProgramsLogInNotepad()
        {
            Prepare(string.Empty);
            string stubLog = Path.Combine(TestEnvironment.Root, Guid.NewGuid().ToString("N") + ".log");
            string path = Environment.GetEnvironmentVariable("PATH");
            // Puts stubs/bin first on the PATH, with the colon as the separator, so the notepad
            // started is the one found there. It records its command line in the STUB_LOG file.
            Environment.SetEnvironmentVariable("PATH", Path.GetFullPath(Path.Combine(Path.GetDirectoryName(TestEnvironment.ProgramPath), "../../../../stubs/bin")) + ":" + path);
            Environment.SetEnvironmentVariable("STUB_LOG", stubLog);
            try
            {
                string logFile = null;
                UiThread.Run(() =>
                {
                    MainForm form = ShowPage();
                    logFile = form.fileTraceListener.LogFilePath;
                    UiThread.Find<Button>(form, "btnOpenLogFile").PerformClick();
                    form.Dispose();
                });
                // Waits for a line ending in a newline, so the recorded command line is complete
                // before it is compared.
                Assert.True(SpinWait.SpinUntil(() => File.Exists(stubLog) && File.ReadAllText(stubLog).EndsWith("\n"), 15000));
                Assert.Equal("notepad " + logFile, File.ReadAllText(stubLog).Trim());
                Assert.True(File.Exists(logFile));
            }
            finally
            {
                // Restores the environment even when an assertion failed, since PATH and STUB_LOG
                // affect every later test in the process.
                Environment.SetEnvironmentVariable("PATH", path);
                Environment.SetEnvironmentVariable("STUB_LOG", null);
            }
        }

        [Fact]
        public void SelfUpdateUpdatesEveryInstalledServiceFromTheKitAndKeepsItsState()
        {
            using (SqlServerFixture repository = new SqlServerFixture())
                SelfUpdate(Prepare(string.Empty, repository, "MSSQLSERVER", "INST1"));
            RemoveServices();
        }

        private static void SelfUpdate(string baseFolder)
        {
            MainForm form = null;
            // Only the construction runs on the UI thread. Its service items are then used from
            // the test thread.
            UiThread.Run(() => form = new MainForm(false));
            foreach (ServiceItem item in form.ServiceItems)
                form.InstallService(MainForm.InstallFolder, Path.Combine(baseFolder, item.ServiceName), item);
            using (ServiceController controller = new ServiceController("SQLDataCollectionService", Environment.MachineName))
                controller.Start();
            string config = Path.Combine(baseFolder, "SQLDataCollectionService$INST1", "SQLDataCollectionService.exe.config");
            // A local setting in the INST1 service's config that the update must keep, checked
            // below by looking for 9100.
            File.WriteAllText(config, File.ReadAllText(config).Replace("8733", "9100"));
            File.WriteAllText(Path.Combine(MainForm.InstallFolder, "SQLDataCollectionService.exe"), "service 2");
            // The program's config exists in both places with different contents, so the copy from
            // the kit can be told apart.
            File.WriteAllText(Path.Combine(baseFolder, "SQLDataCollectionServiceAdmin.exe.config"), "program 1");
            File.WriteAllText(Path.Combine(MainForm.InstallFolder, "SQLDataCollectionServiceAdmin.exe.config"), "program 2");
            string logFile;
            using (FileTraceListener existingLog = new FileTraceListener(MainForm.LogFolder))
                logFile = existingLog.LogFilePath;

            // A two-second sleep process plays the instance the self-update waits for; the test
            // checks below that it has exited. The program itself runs under mono as a separate
            // process.
            using (Process waitFor = Process.Start(new ProcessStartInfo("sleep", "2") { UseShellExecute = false }))
            using (Process process = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" /ui:no /action:selfupdate /waitfor:{1} /logfile:{2}", TestEnvironment.ProgramPath, waitFor.Id, Path.GetFileName(logFile))) { UseShellExecute = false }))
            {
                Assert.True(process.WaitForExit(60000));
                Assert.True(waitFor.HasExited);
            }

            // The program's own files in BaseFolder are replaced by the kit's copies, no other file is added there.
            Assert.Equal("program 2", File.ReadAllText(Path.Combine(baseFolder, "SQLDataCollectionServiceAdmin.exe.config")));
            // The service's program is in the kit but not in the base folder, and it must not be
            // added there.
            Assert.False(File.Exists(Path.Combine(baseFolder, "SQLDataCollectionService.exe")));
            foreach (ServiceItem item in form.ServiceItems)
                Assert.Equal("service 2", File.ReadAllText(Path.Combine(item.ServiceFolder, "SQLDataCollectionService.exe")));
            Assert.Contains("9100", File.ReadAllText(config));
            using (ServiceController controller = new ServiceController("SQLDataCollectionService", Environment.MachineName))
                Assert.Equal(ServiceControllerStatus.Running, controller.Status);
            using (ServiceController controller = new ServiceController("SQLDataCollectionService$INST1", Environment.MachineName))
                Assert.Equal(ServiceControllerStatus.Stopped, controller.Status);
            string log = File.ReadAllText(logFile);
            // The log is expected to show the wait, the replaced program config and the updated
            // INST1 service.
            Assert.Contains("SelfUpdate: Waiting for process", log);
            Assert.Contains("SQLDataCollectionServiceAdmin.exe.config' has been replaced", log);
            Assert.Contains("'SQLDataCollectionService$INST1' service has been updated", log);
        }
    }
}

/*
 * Drives MainForm's Licenses page over two instances. The constructor lists both instances in the
 * registry and copies the install files, pointing them at the fixture's database port. It then
 * builds the form on the UI thread, and Show installs INST1, writes a license for each ServerID
 * and shows the page. Tests press page buttons through Click, which answers each dialog with the
 * next action and returns the texts shown. They then check grid cells, files written, and
 * repository rows read by Rows. Dispose closes the form, disposes the database fixture and removes
 * the installed services.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using Xunit;
using S = TeltaTia.LicenseStatusEnum;

namespace TeltaTia.Tests
{
    /// <summary>
    /// The Licenses page as MainForm shows it, over two instances whose repository is the SQL
    /// Server stand-in: MSSQLSERVER (ServerID 1, the kit's default) and INST1, installed with
    /// ServerID 2.
    /// </summary>
    public sealed class LicensesPageTests : IDisposable
    {
        private static readonly string Machine = Environment.MachineName;
        private readonly SqlServerFixture sql = new SqlServerFixture();
        private readonly MainForm form;
        private readonly Control page;
        private readonly DataGridView grid;

        /// <summary>A license right in all but its signature, unless told otherwise.</summary>
        private static string License(string server, string product = "DataCollectionService", string expires = "2099-12-31")
        {
            // The serial comes from MainForm.ServerOSSerialNumber, so only the server name,
            // product or date can make a license fail before its signature.
            return string.Format("<License Type=\"Standard\" Product=\"{0}\" LicenseExpirationDate=\"{1}\"><Server Name=\"{2}\" OSSerialNumber=\"{3}\" /><Client Name=\"CLIENT\" /></License>",
                product, expires, server, MainForm.ServerOSSerialNumber);
        }

        public LicensesPageTests()
        {
            string baseFolder = TestEnvironment.NewBaseFolder();
            // Deleting every value first leaves exactly the two instance names this class expects.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL"))
            {
                foreach (string name in key.GetValueNames())
                    key.DeleteValue(name);
                key.SetValue("MSSQLSERVER", "MSSQL15.MSSQLSERVER");
                key.SetValue("INST1", "MSSQL15.INST1");
            }
            // Removes services left by an earlier run before INST1 is installed again.
            DeleteServices();
            Directory.CreateDirectory(MainForm.InstallFolder);
            foreach (string file in Directory.GetFiles(Path.Combine(Path.GetDirectoryName(TestEnvironment.ProgramPath), "Install")))
                File.WriteAllText(Path.Combine(MainForm.InstallFolder, Path.GetFileName(file)), File.ReadAllText(file).Replace("127.0.0.1,14330", "127.0.0.1," + sql.Port));

            MainForm mainForm = null;
            // The form is created on the UI thread and disposed there too, in Dispose.
            UiThread.Run(() => mainForm = new MainForm(true));
            form = mainForm;
            try
            {
                (page, grid) = Show(baseFolder);
            }
            catch
            {
                // xunit disposes no test class whose constructor failed.
                Dispose();
                throw;
            }
        }

        /// <summary>Installs INST1 with ServerID 2, writes both licenses, then shows the page and gives it and its grid.</summary>
        private (Control, DataGridView) Show(string baseFolder)
        {
            // The form reads its items at once on its timer: the setup begins once that has ended.
            Assert.True(SpinWait.SpinUntil(() => form.CheckServicesTimerThread.LastEndTime != DateTime.MinValue, 15000));
            // Suspending the timer keeps it from rereading items while INST1 is installed and the
            // repository changes.
            form.CheckServicesTimerThread.SuspendTimer();
            form.UserSettings.ShowAllServices = true;
            string folder = Path.Combine(baseFolder, "INST1");
            // Installs the second service item into the INST1 folder under the base folder.
            form.InstallService(MainForm.InstallFolder, folder, form.ServiceItems[1]);
            string config = Path.Combine(folder, MainForm.ServiceConfigFileName);
            // Changing ServerID from 1 to 2 makes INST1 read the repository rows written for
            // ServerID 2.
            File.WriteAllText(config, File.ReadAllText(config).Replace("\"ServerID\" value=\"1\"", "\"ServerID\" value=\"2\""));

            // The default instance gets a license that is right in all but its signature. INST1
            // gets one for another product.
            LicensesUserControl.WriteLicenseToDatabase(License(Machine), Machine, "CLIENT", 1, sql.ConnectionString);
            LicensesUserControl.WriteLicenseToDatabase(License(Machine + "\\INST1", product: "OtherProduct"), Machine + "\\INST1", "CLIENT", 2, sql.ConnectionString);
            // Adds a ServiceName row for ServerID 1 with no ConfigValue. Rows lists it with an
            // empty value, and the delete test checks that it survives.
            using (SqlConnection cn = new SqlConnection(sql.ConnectionString))
            using (SqlCommand cmd = new SqlCommand("insert tblConfiguration (ConfigName,ConfigValue2,ServerID) values (@ConfigName,@ConfigValue2,@ServerID)", cn))
            {
                cn.Open();
                cmd.Parameters.AddWithValue("@ConfigName", "ServiceName");
                cmd.Parameters.AddWithValue("@ConfigValue2", "x");
                cmd.Parameters.AddWithValue("@ServerID", 1);
                cmd.ExecuteNonQuery();
            }
            // Reload loads the items and then pumps UI messages for 200 ms.
            Reload(() => form.QuickLoadPrerequisites(form.ServiceItems));

            Control shownPage = null;
            DataGridView shownGrid = null;
            UiThread.Run(() =>
            {
                form.Show();
                shownPage = form.CurrentUserControl;
                shownGrid = UiThread.Find<DataGridView>(shownPage, "grdServices");
                // Waits until both instances have a row and every item has a license status, so
                // the tests start from a filled grid.
                Assert.True(UiThread.WaitFor(() => shownGrid.Rows.Count == 2 && form.ServiceItems.All(x => x.LicenseStatus != S.None)));
            });
            return (shownPage, shownGrid);
        }

        public void Dispose()
        {
            UiThread.Run(() => form.Dispose());
            sql.Dispose();
            DeleteServices();
        }

        private static void DeleteServices()
        {
            TestEnvironment.RemoveServices();
        }

        private void Reload(Action start)
        {
            ServiceSetup.Load(form, start);
            UiThread.Run(() => UiThread.Pump(200));
        }

        private string Cell(int row, string column)
        {
            string value = null;
            // Reads FormattedValue on the UI thread, which gives the text as the grid shows it.
            UiThread.Run(() => value = Convert.ToString(grid.Rows[row].Cells[column].FormattedValue));
            return value;
        }

        private void WaitForStatus(int row, string expected)
        {
            UiThread.Run(() => Assert.True(UiThread.WaitFor(() => Convert.ToString(grid.Rows[row].Cells["LicenseStatusText"].FormattedValue) == expected)));
        }

        /// <summary>Makes the row current, then clicks the button, answering the dialogs it opens.</summary>
        private List<string> Click(int row, string button, params Action<Form>[] answers)
        {
            List<string> shown = null;
            UiThread.Run(() =>
            {
                // The page's buttons act on the current row, so the row is made current before the
                // click.
                grid.CurrentCell = grid.Rows[row].Cells[0];
                using (Dialogs dialogs = new Dialogs(answers))
                {
                    UiThread.Find<Button>(page, button).PerformClick();
                    // shown is taken before the Dialogs object is disposed.
                    shown = dialogs.Shown;
                }
            });
            return shown;
        }

        /// <summary>Answers Mono's file dialog: the file name in its text box, then its Open or Save button.</summary>
        private static Action<Form> ChooseFile(string path, string button)
        {
            return f =>
            {
                // The file name goes in the dialog's one editable combo box.
                Dialogs.AllControls(f).OfType<ComboBox>().Single(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                Dialogs.Click(button)(f);
            };
        }

        private static Action<Form> Paste(string text)
        {
            return f =>
            {
                UiThread.Find<TextBox>(f, "txtLicense").Text = text;
                Dialogs.Click("OK")(f);
            };
        }

        private List<string> Rows()
        {
            List<string> rows = new List<string>();
            using (SqlConnection cn = new SqlConnection(sql.ConnectionString))
            using (SqlCommand cmd = new SqlCommand("select ServerID, ConfigName, ConfigValue from tblConfiguration", cn))
            {
                cn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                        rows.Add(reader[0] + ":" + reader[1] + ":" + (reader[2] is byte[] value ? Convert.ToBase64String(value) : ""));
                }
            }
            // Sorting makes comparisons independent of the order the query returns rows in.
            rows.Sort();
            return rows;
        }

        private static string Message(S reasons)
        {
            // Adds Complete as CheckLicense does for well-formed text, so the text matches what
            // the page shows.
            return Forms.RequestLicenseDialog.GetLicenseStatusMessage(S.Complete | reasons);
        }

        [Fact]
        public void ListShowsEachInstanceWithTheLicenseOfItsRow()
        {
            Assert.Equal(new[] { Machine, Machine + "\\INST1" }, new[] { Cell(0, "Instance"), Cell(1, "Instance") });
            Assert.Equal(Message(S.InvalidSignature), Cell(0, "LicenseStatusText"));
            Assert.Equal(Message(S.InvalidProduct | S.InvalidSignature), Cell(1, "LicenseStatusText"));
            // Row 0's license has no support date, so both expiration columns show the license
            // date.
            Assert.Equal(new[] { MainForm.ServerOSSerialNumber, "Standard", "2099-12-31", "2099-12-31" },
                new[] { "ServerOSSerialNumber", "LicenseType", "LicenseExpDate", "SupportExpDate" }.Select(c => Cell(0, c)));
        }

        [Fact]
        public void RequestLicenseWritesTheRequestAndRefusesThePastedReply()
        {
            List<string> rowsBefore = Rows();
            bool openAfterRefusal = false;
            // The first action pastes a reply into the request dialog and presses OK. That opens
            // the refusal message, which the second action answers. The first action then records
            // whether the request dialog is still open and cancels it.
            List<string> shown = Click(1, "btnRequestLicense", f =>
            {
                Paste(License(Machine + "\\INST1"))(f);
                openAfterRefusal = f.Visible;
                Dialogs.Click("Cancel")(f);
            }, Dialogs.Click("OK"));

            Assert.True(openAfterRefusal);
            Assert.Contains(Message(S.InvalidSignature), shown[1]);
            // The request file is named after the instance, with '#' in place of the backslash,
            // followed by the upper-case machine name.
            string requestPath = Path.Combine(LicensesUserControl.LicenseFolderPath, Machine + "#INST1_" + Machine.ToUpper() + "_License_Request.xml");
            Assert.Contains(requestPath, shown[0]);
            XmlDocument request = new XmlDocument();
            request.Load(requestPath);
            Assert.Equal("DataCollectionService", request.DocumentElement.GetAttribute("Product"));
            XmlElement server = (XmlElement)request.SelectSingleNode("//Server");
            Assert.Equal(new[] { Machine + "\\INST1", MainForm.ServerOSSerialNumber }, new[] { server.GetAttribute("Name"), server.GetAttribute("OSSerialNumber") });
            // Refusing the reply leaves the repository rows unchanged.
            Assert.Equal(rowsBefore, Rows());
        }

        [Fact]
        public void ImportAndPasteRefuseEachBadLicenseWithItsMessageAndWriteNothing()
        {
            List<string> rowsBefore = Rows();
            string file = Path.Combine(TestEnvironment.Root, Guid.NewGuid().ToString("N") + ".xml");
            var cases = new (string text, S reasons)[]
            {
                (License(Machine), S.InvalidSignature),
                (License(Machine + "\\OTHER"), S.InvalidServer | S.InvalidSignature),
                (License(Machine, product: "OtherProduct"), S.InvalidProduct | S.InvalidSignature),
                (License(Machine, expires: DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd")), S.Expired | S.InvalidSignature),
                ("<License Product=\"DataCollectionService\">", S.InvalidFormat),
            };
            foreach (var c in cases)
            {
                File.WriteAllText(file, c.text);
                // The same text is tried twice, once imported from a file and once pasted. In
                // both, the second dialog holds the refusal message.
                List<string> imported = Click(0, "btnImportLicense", ChooseFile(file, "Open"), Dialogs.Click("OK"));
                List<string> pasted = Click(0, "btnPasteLicense", Paste(c.text), Dialogs.Click("OK"));

                Assert.StartsWith("Check License: " + Message(c.reasons) + " |", imported[1]);
                Assert.StartsWith("Check License: " + Message(c.reasons) + " |", pasted[1]);
            }
            Assert.Equal(rowsBefore, Rows());
            // No client license file is written for any refused case.
            Assert.Empty(Directory.GetFiles(LicensesUserControl.LicenseFolderPath, "*_CLIENT_License.xml"));
        }

        [Fact]
        public void DeleteLicenseRemovesThatServersLicenseRowOnly()
        {
            List<string> rowsBefore = Rows();
            List<string> shown = Click(0, "btnDeleteLicense", Dialogs.Click("Yes"));

            Assert.StartsWith("Delete License: You are about to delete the selected License.", shown[0]);
            // Only the License row of ServerID 1 is removed. The ServiceName row and the rows of
            // ServerID 2 stay.
            Assert.Equal(rowsBefore.Where(x => !x.StartsWith("1:License:")), Rows());
            // Row 0's status changes to "No license", while row 1 keeps its own status.
            WaitForStatus(0, "No license");
            Assert.Equal(Message(S.InvalidProduct | S.InvalidSignature), Cell(1, "LicenseStatusText"));
        }

        [Fact]
        public void ExportLicenseWritesTheStoredTextToTheChosenFile()
        {
            string file = Path.Combine(TestEnvironment.Root, Guid.NewGuid().ToString("N") + ".xml");
            Click(1, "btnExportLicense", ChooseFile(file, "Save"));

            // The file holds exactly the text stored for INST1.
            Assert.Equal(License(Machine + "\\INST1", product: "OtherProduct"), File.ReadAllText(file));
        }

        [Fact]
        public void RefreshLicensesReloadsThemFromTheRepository()
        {
            // The repository now holds a license for the right product for INST1, but the grid
            // keeps showing the old status until it is refreshed.
            LicensesUserControl.WriteLicenseToDatabase(License(Machine + "\\INST1"), Machine + "\\INST1", "CLIENT", 2, sql.ConnectionString);
            Assert.Equal(Message(S.InvalidProduct | S.InvalidSignature), Cell(1, "LicenseStatusText"));

            // Refreshing with row 0 current updates row 1 as well.
            Click(0, "btnRefreshLicenses");

            WaitForStatus(1, Message(S.InvalidSignature));
        }

        /// <summary>
        /// Mono's WebBrowser never navigates and its Url stays null, so the preview stays blank, Open
        /// in Notepad has no file to show and Open Folder, with no file previewed, opens the
        /// license folder.
        /// </summary>
        [Fact]
        public void SelectingARowWritesTheLicenseFileThePreviewShows()
        {
            string log = Path.Combine(TestEnvironment.Root, Guid.NewGuid().ToString("N") + ".log");
            string stubs = Path.GetDirectoryName(TestEnvironment.ProgramPath);
            // Walks up from the program's folder until a stubs/bin folder is found beneath it.
            while (!Directory.Exists(Path.Combine(stubs, "stubs", "bin")))
                stubs = Path.GetDirectoryName(stubs);
            // Putting stubs/bin first on PATH means a program the page starts, such as explorer,
            // is found there first. STUB_LOG names the file where each launch is logged.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(stubs, "stubs", "bin") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("STUB_LOG", log);

            List<string> shown = Click(1, "btnOpenInNotepad", Dialogs.Click("OK"));
            Click(1, "btnOpenFolder");

            // Selecting row 1 writes its license file, named like the request file and holding the
            // stored text.
            string licenseFile = Path.Combine(LicensesUserControl.LicenseFolderPath, Machine + "#INST1_" + Machine.ToUpper() + "_License.xml");
            Assert.Equal(License(Machine + "\\INST1", product: "OtherProduct"), File.ReadAllText(licenseFile));
            Assert.Contains("There is no file to show.", shown[0]);
            // Waits until the log ends with a newline, so the whole launch line has been written.
            Assert.True(SpinWait.SpinUntil(() => File.Exists(log) && File.ReadAllText(log).EndsWith("\n"), 5000));
            // Exactly one launch was logged: explorer with the license folder.
            Assert.Equal(new[] { "explorer " + LicensesUserControl.LicenseFolderPath }, File.ReadAllLines(log));
        }
    }
}

/*
 * Drives MainForm's Services page for a single SQL instance, INST1, with and without a cluster.
 * Open builds a fresh base folder, writes the instance to the registry and removes any old service
 * key. It copies the install kit, writes a repository copy in cluster mode, then shows the form on
 * the Services page, all form work running through UiThread. Tests click buttons while a Dialogs
 * object answers message boxes in order and records their texts. Results are checked in the
 * service's registry key and status, in ClusterManager's view of the resource, and in association
 * objects read straight from the repository XML.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.ServiceProcess;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Win32;
using TeltaTia.ClusterManager;
using Xunit;

namespace TeltaTia.Tests
{
    /// <summary>
    /// The Services page as MainForm shows it on a node of the WMI stand-in's two-node cluster (a copy
    /// of stubs/System.Management/cluster.xml, whose group "SQL Server (INST1)" holds the SQL Server
    /// resource of instance INST1), and without a cluster.
    /// </summary>
    public class ClusterModeTests : IDisposable
    {
        private const string Group = "SQL Server (INST1)";
        private const string Resource = "SQL Data Collection Service (INST1)";
        private const string Service = "SQLDataCollectionService$INST1";
        /// <summary>
        /// The account LogOn types; the install check expects it as the service's ObjectName.
        /// </summary>
        private const string Account = @"CLUSTERDOMAIN\sqldc";

        /// <summary>
        /// Stays null unless Open runs in cluster mode, so WMI_REPOSITORY is then cleared and the
        /// form finds no cluster.
        /// </summary>
        private string repository;
        private MainForm form;
        /// <summary>
        /// The form's only ServiceItem, for INST1.
        /// </summary>
        private ServiceItem item;

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("WMI_REPOSITORY", null);
            // form is null if Open failed before creating it. It is disposed through UiThread,
            // where it was created, since WinForms controls belong to their creating thread.
            if (form != null)
                UiThread.Run(() => form.Dispose());
        }

        /// <summary>
        /// One instance, INST1, with the kit in place and the repository copy edited by replace (no
        /// repository unless cluster); then MainForm shown with the Services menu item selected.
        /// </summary>
        private void Open(bool cluster, string find = null, string replace = null)
        {
            TestEnvironment.NewBaseFolder();
            const string instances = @"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL";
            // Passing false means a missing key doesn't throw. Leaving INST1 as the only instance
            // lets ServiceItems.Single() succeed.
            Registry.LocalMachine.DeleteSubKeyTree(instances, false);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(instances))
                key.SetValue("INST1", "MSSQL15.INST1");
            // Removes a service key left by an earlier test, so the service starts out
            // uninstalled.
            Registry.LocalMachine.DeleteSubKeyTree(@"SYSTEM\CurrentControlSet\Services\" + Service, false);
            Directory.CreateDirectory(MainForm.InstallFolder);
            // No repository database (SQL Server) in the kit, so that no load waits on it for licenses.
            foreach (string file in Directory.GetFiles(Path.Combine(Path.GetDirectoryName(TestEnvironment.ProgramPath), "Install")))
                File.WriteAllText(Path.Combine(MainForm.InstallFolder, Path.GetFileName(file)),
                                  Regex.Replace(File.ReadAllText(file), "\"ConnectionString\" value=\"[^\"]*\"", "\"ConnectionString\" value=\"\""));

            if (cluster)
            {
                // Same upward search for the repository file as in ClusterManagerTests.
                string folder = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(folder, "stubs", "System.Management", "cluster.xml")))
                    folder = Path.GetDirectoryName(folder);
                string text = File.ReadAllText(Path.Combine(folder, "stubs", "System.Management", "cluster.xml"));
                repository = Path.Combine(TestEnvironment.Root, Guid.NewGuid().ToString("N") + ".xml");
                File.WriteAllText(repository, find == null ? text : text.Replace(find, replace));
            }
            // With cluster false, repository is null here, which removes the variable.
            Environment.SetEnvironmentVariable("WMI_REPOSITORY", repository);

            UiThread.Run(() =>
            {
                form = new MainForm();
                item = form.ServiceItems.Single();
                // Waits until loading has reached the Services row and, in cluster mode, until the
                // item knows its owner node, before the form is shown.
                Assert.True(UiThread.WaitFor(() => item.LastEnabledRowIdx == DataGridMenuItemIndex.Services && (!cluster || item.ClusterOwner.Length > 0)));
                form.Show();
                MenuDataGridView menu = UiThread.Find<MenuDataGridView>(form, "grdMenu");
                menu.SelectedItem = menu.Items.Single(x => x.Text == "Services");
                // One grid row means the page has listed the INST1 service.
                Assert.True(UiThread.WaitFor(() => form.CurrentUserControl is ServicesUserControl && Find<DataGridView>("grdServices").Rows.Count == 1));
            });
        }

        private T Find<T>(string name) where T : Control
        {
            return UiThread.Find<T>(form, name);
        }

        /// <summary>Clicks the button once it can be clicked.</summary>
        private void Click(string name)
        {
            // CanSelect is false while the button is disabled or hidden; on a timeout the button's
            // name becomes the assertion message.
            Assert.True(UiThread.WaitFor(() => Find<Button>(name).CanSelect), name);
            Find<Button>(name).PerformClick();
        }

        /// <summary>Enters the account in the logon dialog.</summary>
        private static void LogOn(Form dialog)
        {
            UiThread.Find<TextBox>(dialog, "txtUsername").Text = Account;
            UiThread.Find<TextBox>(dialog, "txtPassword").Text = "secret";
            Dialogs.Click("OK")(dialog);
        }

        /// <summary>The program's trace messages.</summary>
        private sealed class Messages : TraceListener
        {
            /// <summary>
            /// A concurrent queue because trace messages can be written from other threads while
            /// Contains reads on the test thread; null messages are skipped.
            /// </summary>
            private readonly ConcurrentQueue<string> lines = new ConcurrentQueue<string>();

            public override void Write(string message)
            {
                lines.Enqueue(message);
            }

            public override void WriteLine(string message)
            {
                lines.Enqueue(message);
            }

            public bool Contains(string text)
            {
                return lines.Any(x => x != null && x.Contains(text));
            }
        }

        private ServiceControllerStatus ServiceStatus
        {
            // A new controller on each read, because ServiceController keeps a status it has read
            // until Refresh.
            get { using (ServiceController controller = new ServiceController(Service, Environment.MachineName)) return controller.Status; }
        }

        /// <summary>Whether the repository holds an association of class cls between the named objects.</summary>
        private bool Linked(string cls, string from, string to)
        {
            // Loads the file again on each call to see the current contents. An object matches
            // when its first <p> ends with the quoted from name and its last <p> with the quoted
            // to name, such as a reference ending "SQL Server (INST1)" in quotes.
            return XDocument.Load(repository).Descendants("object").Any(o => (string)o.Attribute("class") == cls &&
                o.Elements("p").First().Value.EndsWith("\"" + from + "\"") && o.Elements("p").Last().Value.EndsWith("\"" + to + "\""));
        }

        private void InstallAnsweringTheAccount()
        {
            // The first two dialog answers handle the account notice and then the logon dialog
            // that install opens.
            Click("btnInstallService");
            Assert.True(UiThread.WaitFor(() => item.IsInstalled && item.IsRegisterAsClusterResource));
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + Service))
                Assert.Equal(Account, key.GetValue("ObjectName"));
            Assert.Equal(Resource, item.ServiceClusterResource);
            Assert.True(Linked("MSCluster_ResourceGroupToResource", Group, Resource));
            Assert.True(Linked("MSCluster_ResourceToDependentResource", "SQL Server (INST1)", Resource));
            ClusterResource resource = form.ClusterManager.GetResource(Resource);
            Assert.Equal("Generic Service", resource.Type);
            Assert.Equal(Service, resource.PrivateProperties.PropertyData.Single(x => x.Name == "ServiceName").Value);
        }

        [Fact]
        public void OnTheOwnerNodeTheServiceIsInstalledStartedStoppedAndUninstalledThroughTheCluster()
        {
            Open(true);
            Assert.True(form.RegisterServicesAsClusterResource);
            // NODE1 is both this machine and the group's owner; ServiceClusterResource stays ""
            // until install registers a resource.
            Assert.Equal(new[] { "NODE1", Group, "SQL Server (INST1)", "NODE1", "" },
                         new[] { form.ClusterMachineName, item.ClusterGroup, item.ASClusterResource, item.ClusterOwner, item.ServiceClusterResource });

            UiThread.Run(() =>
            {
                // Answers in order: OK to the account notice, LogOn to the logon dialog, Yes to
                // the delete-resource question. Three recorded texts show no other box appeared.
                using (Dialogs dialogs = new Dialogs(Dialogs.Click("OK"), LogOn, Dialogs.Click("Yes")))
                {
                    InstallAnsweringTheAccount();
                    Assert.Equal(StateResources.Offline, form.ClusterManager.GetResource(Resource).State);
                    // On the owner node the start and stop buttons show and the hosted-elsewhere
                    // label stays hidden.
                    Assert.True(Find<Panel>("pnlServiceStatusButtons").Visible);
                    Assert.False(Find<Label>("lblClusterHostInfo").Visible);

                    // Start brings the cluster resource online and the local service to Running;
                    // Stop reverses both.
                    Click("btnStartService");
                    Assert.Equal(StateResources.Online, form.ClusterManager.GetResource(Resource).State);
                    Assert.Equal(ServiceControllerStatus.Running, ServiceStatus);

                    Click("btnStopService");
                    Assert.Equal(StateResources.Offline, form.ClusterManager.GetResource(Resource).State);
                    Assert.Equal(ServiceControllerStatus.Stopped, ServiceStatus);

                    // Answering Yes deletes the resource with the service.
                    Click("btnUninstallService");
                    Assert.True(UiThread.WaitFor(() => !item.IsInstalled && !item.IsRegisterAsClusterResource));
                    Assert.Null(form.ClusterManager.GetResource(Resource));
                    Assert.False(Linked("MSCluster_ResourceToDependentResource", "SQL Server (INST1)", Resource));

                    Assert.Equal(3, dialogs.Shown.Count);
                    Assert.Contains(MainForm.strGetAccountInClusterMode, dialogs.Shown[0]);
                    Assert.StartsWith("Service Logon Account", dialogs.Shown[1]);
                    Assert.Contains("delete the cluster resource", dialogs.Shown[2]);
                }
            });
        }

        [Fact]
        public void AServiceWhoseGroupAnotherNodeOwnsIsSkippedAndKeepsItsResourceWhenAsked()
        {
            // Every group and resource active on NODE2.
            Open(true, "\"GroupComponent\" type=\"reference\">MSCluster_Node.Name=\"NODE1\"", "\"GroupComponent\" type=\"reference\">MSCluster_Node.Name=\"NODE2\"");
            // This machine stays NODE1 while the edited repository makes NODE2 the owner.
            Assert.Equal(new[] { "NODE1", "NODE2" }, new[] { form.ClusterMachineName, item.ClusterOwner });

            UiThread.Run(() =>
            {
                using (Dialogs dialogs = new Dialogs(Dialogs.Click("OK"), LogOn, Dialogs.Click("No")))
                {
                    InstallAnsweringTheAccount();
                    // Off the owner node the label replaces the status buttons and names both the
                    // owner node and the group.
                    Assert.True(UiThread.WaitFor(() => Find<Label>("lblClusterHostInfo").Visible));
                    Assert.False(Find<Panel>("pnlServiceStatusButtons").Visible);
                    Assert.Equal("This service is currently hosted on the NODE2 node in the cluster. To manage it either login to NODE2 or failover over the cluster group " + Group + " to this node.",
                                 Find<Label>("lblClusterHostInfo").Text);

                    Messages messages = new Messages();
                    // Listens only around Start All, and is removed afterwards so it doesn't stay
                    // in the process-wide Trace.Listeners.
                    Trace.Listeners.Add(messages);
                    Click("btnStartAll");
                    Assert.True(UiThread.WaitFor(() => messages.Contains("Owner of the resource is a different cluster node")));
                    Trace.Listeners.Remove(messages);
                    // The skipped resource stays Offline and the local service stays stopped.
                    Assert.Equal(StateResources.Offline, form.ClusterManager.GetResource(Resource).State);
                    Assert.Equal(ServiceControllerStatus.Stopped, ServiceStatus);

                    // Answering No keeps the resource for the other nodes.
                    Click("btnUninstallService");
                    Assert.True(UiThread.WaitFor(() => !item.IsInstalled));
                    // The item keeps the resource's name, and the three recorded boxes were OK,
                    // the logon dialog and No.
                    Assert.NotNull(form.ClusterManager.GetResource(Resource));
                    Assert.Equal(Resource, item.ServiceClusterResource);
                    Assert.Equal(3, dialogs.Shown.Count);
                }
            });
        }

        [Fact]
        public void WithoutAClusterThePageInstallsAndStartsTheServiceItself()
        {
            Open(false);
            // With no repository there is no ClusterManager, and ClusterMachineName falls back to
            // the local machine name.
            Assert.Null(form.ClusterManager);
            Assert.False(form.RegisterServicesAsClusterResource);
            Assert.Equal(Environment.MachineName, form.ClusterMachineName);

            UiThread.Run(() =>
            {
                // No answers are supplied, and an empty Shown list shows that install and start
                // raise no dialog at all.
                using (Dialogs dialogs = new Dialogs())
                {
                    Click("btnInstallService");
                    Assert.True(UiThread.WaitFor(() => item.IsInstalled));
                    Click("btnStartService");
                    Assert.Equal(ServiceControllerStatus.Running, ServiceStatus);
                    // Cluster fields stay empty strings, not null, without a cluster.
                    Assert.Equal(new[] { "", "", "" }, new[] { item.ClusterGroup, item.ClusterOwner, item.ServiceClusterResource });
                    Assert.True(Find<Panel>("pnlServiceStatusButtons").Visible);
                    Assert.Empty(dialogs.Shown);
                }
            });
        }
    }
}

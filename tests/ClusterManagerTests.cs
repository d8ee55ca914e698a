/*
 * Tests ClusterManager against a private copy of the XML cluster repository, which each test names
 * through the WMI_REPOSITORY environment variable before connecting. Connect reads that variable,
 * so UseRepository, or a direct SetEnvironmentVariable call, must come before it. Most tests call
 * Register to add a Generic Service resource to the SQL Server group. They then check listing,
 * state changes, watcher events, deletion, possible owners and errors against the same file. One
 * test compiles and runs a separate small program, so that a failing watcher thread can end only
 * that process.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.CSharp;
using TeltaTia.ClusterManager;
using Xunit;

namespace TeltaTia.Tests
{
    /// <summary>
    /// ClusterManager on a copy of the WMI stand-in's repository (stubs/System.Management/cluster.xml):
    /// a two-node cluster whose group "SQL Server (INST1)" holds the instance's SQL Server resource.
    /// </summary>
    public class ClusterManagerTests : IDisposable
    {
        /// <summary>
        /// The group and the SQL Server resource it holds have the same name in the repository;
        /// each constant is used where the API expects a group or a resource.
        /// </summary>
        private const string Group = "SQL Server (INST1)";
        private const string SqlResource = "SQL Server (INST1)";
        /// <summary>
        /// This resource is not in the shipped repository. Only Register creates it, so a test that
        /// never registers can expect it to be absent.
        /// </summary>
        private const string Resource = "SQL Data Collection Service (INST1)";

        /// <summary>No later test finds this cluster.</summary>
        public void Dispose()
        {
            Environment.SetEnvironmentVariable("WMI_REPOSITORY", null);
        }

        /// <summary>A copy of the shipped repository, edited by replace, named by WMI_REPOSITORY.</summary>
        private static string UseRepository(string find = null, string replace = null)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binary folder, one parent at a time, until a folder holds the
            // repository file. If no ancestor holds it, GetDirectoryName reaches null and
            // Path.Combine throws.
            while (!File.Exists(Path.Combine(folder, "stubs", "System.Management", "cluster.xml")))
                folder = Path.GetDirectoryName(folder);
            string text = File.ReadAllText(Path.Combine(folder, "stubs", "System.Management", "cluster.xml"));
            // A new GUID in "N" form gives each call its own file, so writes made through
            // ClusterManager stay out of other tests and the shipped file.
            string file = Path.Combine(TestEnvironment.Root, Guid.NewGuid().ToString("N") + ".xml");
            // Replace changes every occurrence of find; with find null the text is copied as is.
            // For example, ">6.1.7601<" to ">5.2.3790<" makes the cluster report Windows 2003.
            File.WriteAllText(file, find == null ? text : text.Replace(find, replace));
            // Set only after the file is fully written, since Connect opens whatever file this
            // names.
            Environment.SetEnvironmentVariable("WMI_REPOSITORY", file);
            return file;
        }

        /// <summary>As MainForm makes it: the cluster of this machine, connected.</summary>
        private static ClusterManager.ClusterManager Connect()
        {
            var manager = new ClusterManager.ClusterManager { Machine = Environment.MachineName };
            // Connect reads WMI_REPOSITORY here; a renamed namespace or a file that doesn't exist
            // makes it throw ClusterManagerException.
            manager.Connect();
            return manager;
        }

        /// <summary>What the Services page does to register the instance's service with the cluster.</summary>
        private static ClusterResource Register(ClusterManager.ClusterManager manager)
        {
            // Creates the resource in Group with the "Generic Service" type, which reads back as
            // WindowsResourcetype.GenericService.
            ClusterResource resource = manager.CreateResource(Group, Resource, "Generic Service");
            resource.PrivateProperties.SetPropertyValue("ServiceName", "SQLDataCollectionService$INST1");
            resource.RestartAction = RestartAct.RestartNoNotify;
            // Writes the ServiceName private property and the restart action back, where a later
            // GetResource reads them; the connected OS is passed in.
            resource.SaveToManagementObject(manager.OperationSystem);
            // After this, GetDependentResourceNamesByResource(SqlResource) lists the new resource.
            manager.SetDependentResourcesByResource(resource, new[] { SqlResource });
            return resource;
        }

        private static bool WaitFor(Func<bool> condition)
        {
            // Polls up to 100 times, 50 ms apart (about 5 seconds), and returns early once
            // condition holds. The last call gives the result, so a condition that turns true
            // during the final sleep still passes.
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(50);
            return condition();
        }

        [Fact]
        public void ConnectsAndListsTheCluster()
        {
            UseRepository();
            using (ClusterManager.ClusterManager manager = Connect())
            {
                // An unsigned assembly has an empty public key token, so this checks that the type
                // of Instance comes from a non-strong-named System.Management.
                Assert.Empty(typeof(ClusterResource).GetProperty("Instance").PropertyType.Assembly.GetName().GetPublicKeyToken());
                // The version in the repository decides this: 6.1.7601 gives Windows2008R2, and
                // 5.2.3790 gives Windows2003 in the last test.
                Assert.Equal(WindowsOperationSystem.Windows2008R2, manager.OperationSystem);
                // Assert.Equal compares the sequences in order, so "Cluster Group" must be listed
                // before the SQL group.
                Assert.Equal(new[] { "Cluster Group", Group }, manager.GetGroupNames());
                Assert.Equal(2, manager.GetGroups().Count);
                Assert.True(manager.GroupExist(Group));
                ClusterResource sql = manager.GetResources().Single(r => r.Name == SqlResource);
                Assert.Equal(StateResources.Online, sql.State);
                Assert.Equal(new[] { "NODE1", "NODE2" }, manager.GetNodes().Select(n => n.Name));
                Assert.Equal(NodeState.Up, manager.GetNode("NODE2").State);
                Assert.Equal("NODE1", manager.GetOwnerNodeOfResource(SqlResource));
            }
        }

        [Fact]
        public void RegistersAServiceAsAClusterResource()
        {
            UseRepository();
            using (ClusterManager.ClusterManager manager = Connect())
            {
                Register(manager);
                // Afterwards the possible-owner list is exactly NODE2, while the reported owner
                // stays NODE1.
                manager.AddPossibleOwnerToResource(Resource, "NODE2");

                ClusterResource stored = manager.GetResource(Resource);
                Assert.Equal(WindowsResourcetype.GenericService, stored.WindowsType);
                // A new resource reads back Offline until it is brought online.
                Assert.Equal(StateResources.Offline, stored.State);
                Assert.Equal(RestartAct.RestartNoNotify, stored.RestartAction);
                Assert.Equal("SQLDataCollectionService$INST1", stored.PrivateProperties.PropertyData.Single(p => p.Name == "ServiceName").Value);
                Assert.Contains(Resource, manager.GetResourceNames());
                Assert.Equal(new[] { Resource }, manager.GetDependentResourceNamesByResource(SqlResource));
                Assert.Equal(new[] { "NODE2" }, manager.GetPossibleOwnerNodeNamesByResource(Resource));
                Assert.Equal("NODE1", manager.GetOwnerNodeOfResource(Resource));
            }
        }

        [Fact]
        public void BringsTheResourceOnlineAndOfflineWithStateChangeEvents()
        {
            UseRepository();
            var events = new List<EventResourceStateChange>();
            using (ClusterManager.ClusterManager manager = Connect())
            {
                Register(manager);
                // The lock guards the list: events are added by the handler while WaitFor reads
                // the list from the test thread.
                manager.OnResourceStateChange += (sender, e) => { lock (events) events.Add(e); };
                manager.EnableWatcherResourceStateChange();
                // Gives the watcher a second to start before the first state change it has to
                // report.
                Thread.Sleep(1000);

                manager.BringResourceOnline(Resource);
                // GetResource shows the new state at once; the matching event is awaited
                // separately.
                Assert.Equal(StateResources.Online, manager.GetResource(Resource).State);
                Assert.True(WaitFor(() => { lock (events) return events.Any(e => e.EventObjectName == Resource && e.EventDescriptionNewState == "Online"); }));

                manager.TakeResourceOffline(Resource);
                Assert.Equal(StateResources.Offline, manager.GetResource(Resource).State);
                Assert.True(WaitFor(() => { lock (events) return events.Any(e => e.EventObjectName == Resource && e.EventDescriptionNewState == "Offline"); }));
                // Every collected event, for any resource, must carry the SQL group's name.
                lock (events)
                    Assert.All(events, e => Assert.Equal(Group, e.EventGroup));
            }
        }

        [Fact]
        public void DeletesTheResourceWithItsLinks()
        {
            UseRepository();
            using (ClusterManager.ClusterManager manager = Connect())
            {
                Register(manager);
                // Deleting also removes the dependency link from the SQL resource.
                // GetOwnerNodeOfResource then returns "" instead of throwing.
                manager.DeleteResource(Resource);

                Assert.False(manager.ResourceExist(Resource));
                Assert.Empty(manager.GetDependentResourceNamesByResource(SqlResource));
                Assert.Equal("", manager.GetOwnerNodeOfResource(Resource));
            }
        }

        [Fact]
        public void MissingResourceNamespaceOrRepositoryGivesClusterManagerException()
        {
            UseRepository();
            using (ClusterManager.ClusterManager manager = Connect())
            {
                // An unknown name gives null here, whereas BringResourceOnline and DeleteResource
                // throw ClusterManagerException.
                Assert.Null(manager.GetResource("Missing"));
                Assert.Contains("not exist on Cluster", Assert.Throws<ClusterManagerException>(() => manager.BringResourceOnline("Missing")).Message);
                Assert.Throws<ClusterManagerException>(() => manager.DeleteResource("Missing"));
                // Creating in a group that doesn't exist throws and leaves no resource behind, as
                // the next assertion checks.
                Assert.Throws<ClusterManagerException>(() => manager.CreateResource("Missing", Resource, "Generic Service"));
                Assert.False(manager.ResourceExist(Resource));
            }

            // Renaming the root\MSCluster namespace in the copy makes Connect fail with "Invalid
            // namespace".
            UseRepository(@"<namespace name=""root\MSCluster"">", @"<namespace name=""root\Other"">");
            Assert.Contains("Invalid namespace", Assert.Throws<ClusterManagerException>(() => Connect()).Message);

            // none.xml is never written, so a repository path with no file gives the same message.
            Environment.SetEnvironmentVariable("WMI_REPOSITORY", Path.Combine(TestEnvironment.Root, "none.xml"));
            Assert.Contains("Invalid namespace", Assert.Throws<ClusterManagerException>(() => Connect()).Message);
        }

        /// <summary>
        /// Watchers that cannot reach the cluster end their threads and leave the program running. An
        /// unhandled exception on a thread ends a program, not this test host: a program of its own runs them.
        /// </summary>
        [Fact]
        public void WatchersThatCannotReachTheClusterLeaveTheProgramRunning()
        {
            // Each run gets its own folder for the compiled program.
            string folder = Path.Combine(TestEnvironment.Root, Guid.NewGuid().ToString("N"));
            string bin = Path.GetDirectoryName(TestEnvironment.ProgramPath);
            Directory.CreateDirectory(folder);
            // References the application assembly and the System.Management.dll beside it. The
            // program disposes the manager right after EnableWatchers, waits 500 ms and writes
            // "running" only if nothing has ended it.
            CompilerResults compiled = new CSharpCodeProvider().CompileAssemblyFromSource(
                new CompilerParameters(new[] { TestEnvironment.ProgramPath, Path.Combine(bin, "System.Management.dll") }, Path.Combine(folder, "watch.exe")) { GenerateExecutable = true },
                "class P { static void Main() { using (var m = new TeltaTia.ClusterManager.ClusterManager { Machine = System.Environment.MachineName }) m.EnableWatchers();" +
                " System.Threading.Thread.Sleep(500); System.Console.Write(\"running\"); } }");
            Assert.False(compiled.Errors.HasErrors);
            // MONO_PATH lets the program load its referenced assemblies from the application
            // folder. The repository path names a file that doesn't exist, so the watchers cannot
            // connect.
            var start = new ProcessStartInfo("mono", Path.Combine(folder, "watch.exe")) { UseShellExecute = false, RedirectStandardOutput = true };
            start.EnvironmentVariables["MONO_PATH"] = bin;
            start.EnvironmentVariables["WMI_REPOSITORY"] = Path.Combine(folder, "none.xml");
            using (Process process = Process.Start(start))
            {
                // Reading all output before WaitForExit keeps a full output pipe from blocking
                // both processes. Exit code 0 shows that no unhandled exception ended the program.
                Assert.Equal("running", process.StandardOutput.ReadToEnd());
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }

        /// <summary>As EventResourceStateChange names a network's new state (uint) and as the state reads back.</summary>
        [Fact]
        public void ANetworkThatIsDownIsNotNamedUnknown()
        {
            // A state arriving as unsigned 1 must name Down. Printed, -1 is Unknown and 1 is Down,
            // so a down network is not shown as Unknown.
            Assert.Equal("Down", Enum.GetName(typeof(StateNetwork), 1u));
            Assert.Equal(new[] { "Unknown", "Down" }, new[] { (StateNetwork)(-1), (StateNetwork)1 }.Select(s => s.ToString()));
        }

        [Fact]
        public void PossibleOwnersAreLeftAloneBeforeWindows2008()
        {
            // The version edit makes the cluster Windows 2003; adding NODE2 as a possible owner
            // then leaves the list at NODE1 alone.
            UseRepository(">6.1.7601<", ">5.2.3790<");
            using (ClusterManager.ClusterManager manager = Connect())
            {
                Assert.Equal(WindowsOperationSystem.Windows2003, manager.OperationSystem);
                manager.AddPossibleOwnerToResource(SqlResource, "NODE2");
                Assert.Equal(new[] { "NODE1" }, manager.GetPossibleOwnerNodeNamesByResource(SqlResource));
            }
        }
    }
}

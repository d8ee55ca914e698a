using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace TeltaTia
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application. Arguments have the form /name:value:
        /// /action:selfupdate waits for the process /waitfor: to exit, logs into the file /logfile:
        /// in MainForm's log folder, replaces the program's files in BaseFolder with the kit's copies
        /// and updates the installed services from the kit; /ui:no shows
        /// no window.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (string.Equals(GetArgument(args, "action"), "selfupdate", StringComparison.OrdinalIgnoreCase))
                SelfUpdate(GetArgument(args, "waitfor"), GetArgument(args, "logfile"));

            if (string.Equals(GetArgument(args, "ui"), "no", StringComparison.OrdinalIgnoreCase))
                return;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }

        /// <summary>
        /// The value of the argument /name:value; null when it is not given.
        /// </summary>
        private static string GetArgument(string[] args, string name)
        {
            string prefix = "/" + name + ":";
            foreach (string arg in args)
            {
                if (arg.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    return arg.Substring(prefix.Length);
            }
            return null;
        }

        private static void SelfUpdate(string waitFor, string logFile)
        {
            FileTraceListener.TraceLevel = TraceLevel.Info;
            if (!string.IsNullOrEmpty(logFile))
                new FileTraceListener(MainForm.LogFolder, logFile);

            int processId;
            if (int.TryParse(waitFor, out processId))
            {
                FileTraceListener.WriteLineInfo("SelfUpdate: Waiting for process {0} to exit.", processId);
                // Polls until the process is gone: Mono's WaitForExit does not wait for a process
                // that is not its own child.
                try
                {
                    for (;;)
                    {
                        Process.GetProcessById(processId).Dispose();
                        Thread.Sleep(500);
                    }
                }
                catch (ArgumentException)
                {
                    // It has exited.
                }
            }

            // The kit's copies of the program's own files replace those in BaseFolder.
            try
            {
                foreach (string file in Directory.GetFiles(MainForm.InstallFolder))
                {
                    string programFile = Path.Combine(MainForm.BaseFolder, Path.GetFileName(file));
                    if (File.Exists(programFile))
                    {
                        File.Copy(file, programFile, true);
                        FileTraceListener.WriteLineInfo("SelfUpdate: '{0}' has been replaced.", programFile);
                    }
                }
            }
            catch (Exception e)
            {
                FileTraceListener.WriteLineException("SelfUpdate: Replacing the program's files failed: {0}", e);
            }

            FileTraceListener.WriteLineInfo("SelfUpdate: Updating the installed services from '{0}'.", MainForm.InstallFolder);
            new MainForm(false).UpdateAllServices();
            FileTraceListener.WriteLineInfo("SelfUpdate: Done.");
        }
    }
}

using System;
using System.Diagnostics;
using System.IO;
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
    }
}

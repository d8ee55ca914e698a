/*
 * Tests the program's helper types: the file and text-box trace listeners, the range attribute
 * with its default-value converter, ListEx's comparer-based Contains, CCBoxItem's text and the
 * data connection dialog setup. FileTraceListener's level and size limit are static, so the test
 * saves them first and restores them in finally. The UI listener test runs through UiThread.Run
 * and also writes from a worker task, to check that those lines reach the box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Data.ConnectionUI;
using Xunit;

namespace TeltaTia.Tests
{
    /// <summary>
    /// Trace listeners, Global.cs, CCBoxItem and DataConnectionDialogHelper.
    /// </summary>
    public class LibraryHelperTests
    {
        [Fact]
        public void FileTraceListenerWritesHeaderAndLinesMasksPasswordsAndStopsAtItsSizeLimit()
        {
            // A unique folder under the test root keeps each run's log file apart.
            string folder = Path.Combine(TestEnvironment.Root, "trace-" + Guid.NewGuid().ToString("N"));
            TraceLevel level = FileTraceListener.TraceLevel;
            long maxSize = FileTraceListener.TraceFileMaxSize;
            FileTraceListener listener = new FileTraceListener(folder);
            try
            {
                Assert.True(listener.IsListening);
                Assert.Equal(folder, Path.GetDirectoryName(listener.LogFilePath));
                FileTraceListener.TraceLevel = TraceLevel.Info;
                // At Info level this line is written, with its password value masked.
                FileTraceListener.WriteLineInfo("Connecting with {0}", "Data Source=db;Password=Secret1 now");
                // Verbose is below the Info level, so this line is dropped.
                FileTraceListener.WriteLineVerbose("Not at this level");
                // A size limit of 0 stops further writing, so the Error line is dropped as well.
                // The file holds only the header and one line.
                FileTraceListener.TraceFileMaxSize = 0;
                FileTraceListener.WriteLineError("Beyond the size limit");
            }
            finally
            {
                FileTraceListener.TraceLevel = level;
                FileTraceListener.TraceFileMaxSize = maxSize;
                listener.Dispose();
            }
            Assert.False(listener.IsListening);
            string[] lines = File.ReadAllLines(listener.LogFilePath);
            Assert.Equal(2, lines.Length);
            Assert.Equal("DateTime;ThreadId;Message", lines[0]);
            // Semicolons join a millisecond timestamp, a thread id of at least two digits and the
            // level-tagged message. Masking writes the key in lower case with spaces around the
            // equals sign.
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3};\d\d+;INFO: Connecting with Data Source=db;password = xxxxx now$", lines[1]);
        }

        [Fact]
        public void UITraceListenerAppendsToItsBox()
        {
            UiThread.Run(() =>
            {
                using (Form form = new Form())
                {
                    RichTextBox box = new RichTextBox { Dock = DockStyle.Fill };
                    form.Controls.Add(box);
                    form.Show();
                    using (UITraceListener listener = new UITraceListener(box))
                    {
                        Trace.WriteLine("First");
                        // A Write, not a WriteLine, starting with ExceptionHandler: must not reach
                        // the box.
                        Trace.Write("ExceptionHandler: skipped");
                        // A line traced from a worker task must also reach the box, so the wait
                        // below polls until it appears.
                        Task.Run(() => Trace.WriteLine("From a worker")).Wait();
                        Assert.True(UiThread.WaitFor(() => box.Text.Contains("worker")));
                    }
                    Trace.WriteLine("After dispose");
                    // After Dispose, nothing more is added. The box ends with exactly the two
                    // WriteLine texts, each ending in \n.
                    Assert.Equal("First\nFrom a worker\n", box.Text);
                }
            });
        }

        public class Settings
        {
            [ValueRange(1, 65535)]
            [DefaultValue(1433)]
            [TypeConverter(typeof(DefaultTypeConverter))]
            public int Port { get; set; }
        }

        /// <summary>
        /// A minimal context that carries only the property descriptor, with everything else null.
        /// The converter's messages and the default must therefore come from that descriptor.
        /// </summary>
        private class Context : ITypeDescriptorContext
        {
            public Context(PropertyDescriptor property) { this.PropertyDescriptor = property; }
            public PropertyDescriptor PropertyDescriptor { get; private set; }
            public IContainer Container { get { return null; } }
            public object Instance { get { return null; } }
            public bool OnComponentChanging() { return true; }
            public void OnComponentChanged() { }
            public object GetService(Type serviceType) { return null; }
        }

        [Fact]
        public void ValueRangeAndDefaultTypeConverterCheckTheRangeAndGiveTheDefaultOnEmptyText()
        {
            PropertyDescriptor port = TypeDescriptor.GetProperties(typeof(Settings))["Port"];
            TypeConverter converter = port.Converter;
            Assert.IsType<DefaultTypeConverter>(converter);
            Context context = new Context(port);
            // Values up to the upper bound of 65535 convert. 70000 throws a plain Exception whose
            // message names the value, the property and the allowed range.
            Assert.Equal(65535, converter.ConvertFrom(context, CultureInfo.InvariantCulture, "65535"));
            Exception error = Assert.Throws<Exception>(() => converter.ConvertFrom(context, CultureInfo.InvariantCulture, "70000"));
            Assert.Equal("Value 70000 for \"Port\" is out of range." + Environment.NewLine + "Allowed range is 1 to 65535.", error.Message);
            // Empty text gives the DefaultValue of 1433 instead of failing.
            Assert.Equal(1433, converter.ConvertFrom(context, CultureInfo.InvariantCulture, ""));

            // A null bound leaves that side open. Only the other bound is named in the message,
            // and with no minimum, -5 passes.
            Assert.Equal("Allowed minimal value is 1.", new ValueRangeAttribute(1, null).GetAllowedRangeMessage());
            Assert.Equal("Allowed maximal value is 10.", new ValueRangeAttribute(null, 10L).GetAllowedRangeMessage());
            Assert.True(new ValueRangeAttribute(null, 10).ValidateRange(-5));
        }

        [Fact]
        public void ListExContainsWithAComparer()
        {
            ListEx<string> names = new ListEx<string> { "Alpha", "Beta" };
            // The ignore-case comparer finds BETA, but a null comparer finds no match.
            Assert.True(names.Contains("BETA", StringComparer.OrdinalIgnoreCase));
            Assert.False(names.Contains("BETA", null));
            Assert.False(names.Contains("Gamma", StringComparer.OrdinalIgnoreCase));

            ListEx<int> ports = new ListEx<int> { 1433, 1434 };
            Assert.True(ports.Contains(1434, Comparer<int>.Default));
            Assert.False(ports.Contains(80, Comparer<int>.Default));
        }

        [Fact]
        public void CCBoxItemText()
        {
            // The text gives the name in quotes and then the value. A default item shows an empty
            // name and value 0.
            Assert.Equal("name: 'Red', value: 3", new CCBoxItem(3, "Red").ToString());
            Assert.Equal("name: '', value: 0", new CCBoxItem().ToString());
        }

        [Fact]
        public void DataConnectionDialogHelperFillsTheDialog()
        {
            // The SQL dialog offers only the SQL source, already selected together with the SQL
            // provider.
            DataConnectionDialog sql = DataConnectionDialogHelper.SqlDataConnectionDialog();
            Assert.Equal(new[] { DataSource.SqlDataSource }, sql.DataSources);
            Assert.Same(DataSource.SqlDataSource, sql.SelectedDataSource);
            Assert.Same(DataProvider.SqlDataProvider, sql.SelectedDataProvider);

            DataConnectionDialog all = new DataConnectionDialog();
            // LoadConfiguration adds five sources in this order, then the dialog's unspecified
            // source, which carries the SQL, Oracle, OLE DB and ODBC providers.
            DataConnectionDialogHelper.LoadConfiguration(all);
            Assert.Equal(new[] { DataSource.SqlDataSource, DataSource.SqlFileDataSource, DataSource.OracleDataSource, DataSource.AccessDataSource, DataSource.OdbcDataSource, all.UnspecifiedDataSource }, all.DataSources);
            Assert.Equal(new[] { DataProvider.SqlDataProvider, DataProvider.OracleDataProvider, DataProvider.OleDBDataProvider, DataProvider.OdbcDataProvider }, all.UnspecifiedDataSource.Providers);
        }
    }
}

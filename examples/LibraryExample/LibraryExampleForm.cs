// A short example of the library controls of SQLDataCollectionServiceAdmin, used as a program would use them:
// a task with a progress form that can be cancelled, a watermarked filter for a property grid,
// a sortable list that a toggle button locks under a transparent cover, a connection string
// whose password is masked, and a trace shown in a box.
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace TeltaTia.Examples
{
    /// <summary>
    /// A SplitContainerEx holds the property grid under its filter box on the left, and the file
    /// list under the connection box and button row on the right; trace output goes to the
    /// read-only box along the bottom.
    /// </summary>
    public class LibraryExampleForm : Form
    {
        private readonly SplitContainerEx split = new SplitContainerEx { Name = "split", Dock = DockStyle.Fill, BorderColor = Color.SteelBlue };
        private readonly TextBoxWatermark filterBox = new TextBoxWatermark { Dock = DockStyle.Top, TextWatermark = "Filter the list's properties" };
        /// <summary>
        /// The grid's own filter is hidden; its Filter property is instead set from filterBox,
        /// whose every text change is copied over in the constructor.
        /// </summary>
        private readonly FilteredPropertyGrid grid = new FilteredPropertyGrid { Dock = DockStyle.Fill, ShowFilter = false };
        private readonly EncryptedTextBox connection = new EncryptedTextBox { Dock = DockStyle.Top, Height = 24 };
        private readonly FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34 };
        private readonly Button runButton = new Button { Text = "Run task", AutoSize = true };
        private readonly Button connectButton = new Button { Text = "Read connection", AutoSize = true };
        private readonly ToggleButton lockButton = new ToggleButton { Text = "Lock list", AutoSize = true };
        private readonly ListViewEx list = new ListViewEx { Dock = DockStyle.Fill, View = View.Details, CheckBoxes = true, FullRowSelect = true };
        private readonly RichTextBox log = new RichTextBox { Dock = DockStyle.Bottom, Height = 120, ReadOnly = true };
        /// <summary>
        /// One progress form is reused by every run of RunTask rather than made per task.
        /// </summary>
        private readonly ProgressForm progressForm = new ProgressForm();
        private readonly TransparentControl cover = new TransparentControl();
        /// <summary>
        /// Kept in a field so that OnFormClosed can dispose it when the form closes.
        /// </summary>
        private readonly UITraceListener listener;

        public LibraryExampleForm()
        {
            this.Text = "Library example";
            this.ClientSize = new Size(820, 520);

            this.list.Columns.Add("File", 220);
            this.list.Columns.Add("Size", 90);
            this.list.Appearance.SelectOnCheck = true;
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
                this.list.Items.Add(new ListViewItem(new[] { Path.GetFileName(file), new FileInfo(file).Length.ToString() }));
            // Only writes a trace line, with the clicked column's header text and the list's
            // Sorting value as read when the event is raised.
            this.list.ColumnClick += (s, e) => Trace.WriteLine(string.Format("Sorted by {0}, {1}", this.list.Columns[e.Column].Text, this.list.Sorting));
            this.list.ItemChecked += (s, e) => Trace.WriteLine(string.Format("{0} {1}", e.Item.Text, e.Item.Checked ? "checked and selected" : "unchecked"));

            // The grid shows the ListViewEx control itself, so the filter box narrows the list's
            // own properties, not the files.
            this.grid.SelectedObject = this.list;
            this.filterBox.TextChanged += (s, e) => this.grid.Filter = this.filterBox.Text;
            this.connection.Text = "Data Source=localhost;User ID=admin;Password=Secret123;";

            this.runButton.Click += (s, e) => RunTask();
            this.connectButton.Click += (s, e) =>
            {
                // Parses OriginalText rather than Text, and traces only the password's length,
                // never its characters.
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(this.connection.OriginalText);
                Trace.WriteLine(string.Format("Connection to {0} as {1} with a password of {2} characters", builder.DataSource, builder.UserID, builder.Password.Length));
            };
            this.lockButton.CheckChanged += (s, e) =>
            {
                if (this.lockButton.Checked)
                    this.cover.PutOn(this.list);
                else
                    this.cover.TakeOff();
                Trace.WriteLine(this.lockButton.Checked ? "List locked" : "List unlocked");
            };

            // The last control added to a container docks first: filterBox takes the top of Panel1
            // before the grid fills it, and in Panel2 the connection box sits at the top, the
            // buttons under it and the list fills the rest.
            this.buttons.Controls.AddRange(new Control[] { this.runButton, this.connectButton, this.lockButton });
            this.split.Panel1.Controls.Add(this.grid);
            this.split.Panel1.Controls.Add(this.filterBox);
            this.split.Panel2.Controls.Add(this.list);
            this.split.Panel2.Controls.Add(this.buttons);
            this.split.Panel2.Controls.Add(this.connection);
            this.Controls.Add(this.split);
            // The log, added after the split, docks first, so it keeps its 120 pixels at the
            // bottom and the split fills the space above it.
            this.Controls.Add(this.log);

            // Set on Load, once the docked split has its full width, giving 360 of the 820 client
            // pixels to the grid side.
            this.Load += (s, e) => this.split.SplitterDistance = 360;
            this.listener = new UITraceListener(this.log);
            Trace.WriteLine("Ready: " + this.list.Items.Count + " files listed");
        }

        /// <summary>
        /// Counts to 100 off the UI thread while the progress form covers the split container.
        /// </summary>
        private void RunTask()
        {
            // Each click builds a new AsyncTask but shares the single progress form; Success,
            // Error and Cancel are set before Run starts the work.
            AsyncTask task = new AsyncTask(this.split, this.progressForm, "Counting to 100...", "Count");
            task.Success = result => Trace.WriteLine("Task finished at " + result);
            task.Error = error => Trace.WriteLine("Task failed: " + error.Message);
            task.Cancel = () => Trace.WriteLine("Task cancelled");
            // The loop runs 100 times at 50 ms each, about five seconds; i is incremented before
            // it is reported, so the bar shows 1 through 100 and Success traces "Task finished at
            // 100".
            task.Run(() =>
            {
                this.progressForm.ShowProgress(0, 100);
                int i = 0;
                while (i < 100)
                {
                    Thread.Sleep(50);
                    // Pre-increment makes the last value 100, matching the maximum given to
                    // ShowProgress.
                    this.progressForm.SetProgressValue(++i);
                    this.progressForm.SetTextInRow2(i + " %");
                }
                return i;
            });
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The listener is disposed before the base handler runs.
            this.listener.Dispose();
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Windows Forms needs a single-threaded apartment for clipboard, drag and drop and common
        /// dialogs.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            // Must run before any control is created, that is before the form's constructor.
            Application.EnableVisualStyles();
            Application.Run(new LibraryExampleForm());
        }
    }
}

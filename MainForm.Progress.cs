using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace TeltaTia
{
    /// <summary>
    /// The one progress overlay the pages use, the error handler and the folder opener. Every
    /// member may be called from any thread.
    /// </summary>
    public partial class MainForm
    {
        private ProgressForm progressForm;

        public void ProgressForm_InitControls()
        {
            progressForm.InitControls();
        }

        public void ProgressForm_SetTextInRow1(string text, bool putMessageInTraceListener = false)
        {
            if (putMessageInTraceListener)
                FileTraceListener.WriteLineInfo(text);
            progressForm.SetTextInRow1(text);
        }

        public void ProgressForm_SetTextInRow2(string text)
        {
            progressForm.SetTextInRow2(text);
        }

        /// <summary>
        /// Covers the given control, or the content area when none is given.
        /// </summary>
        public void ProgressForm_Show(Control control = null)
        {
            progressForm.Show(control ?? pnlContent);
        }

        public void ProgressForm_Hide()
        {
            progressForm.Hide();
        }

        public void ProgressForm_ShowProgress(int minimum, int maximum)
        {
            progressForm.ShowProgress(minimum, maximum);
        }

        public void ProgressForm_SetProgress(int value)
        {
            progressForm.SetProgressValue(value);
        }

        public void ProgressForm_HideProgress()
        {
            progressForm.HideProgress();
        }

        /// <summary>
        /// Logs the exception and shows its message.
        /// </summary>
        public void ExceptionHandler(object sender, Exception exception)
        {
            FileTraceListener.WriteLineException(exception.ToString());
            ControlHelper.InvokeMessageBox(this, exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public void OpenFolder(string folder)
        {
            Process.Start("explorer", "\"" + folder + "\"");
        }
    }
}

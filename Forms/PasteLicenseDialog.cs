/*
 * Built entirely in code. OK and Cancel close the dialog only through their DialogResult, so
 * nothing is checked here and the text is returned as entered. Enter inside the text box adds a
 * line break instead of pressing OK, while Esc triggers Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TeltaTia.Forms
{
    /// <summary>
    /// Takes a license pasted by the user. The caller reads LicenseText after OK and checks it.
    /// </summary>
    public class PasteLicenseDialog : Form
    {
        private TextBox txtLicense;
        private Button btnOK;
        private Button btnCancel;

        public string LicenseText
        {
            get { return txtLicense.Text; }
        }

        public PasteLicenseDialog()
        {
            this.Text = "Paste License";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(480, 300);

            Label lblLicense = new Label { Text = "Paste the license text below:", Location = new Point(10, 10), AutoSize = true };
            // With WordWrap off, each pasted line stays on one line and the scroll bars show the
            // overflow instead of visual breaks.
            txtLicense = new TextBox { Name = "txtLicense", Location = new Point(10, 30), Size = new Size(460, 225), Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, AcceptsReturn = true };
            // With the default 75-pixel button width, x 314 and 395 leave a 10-pixel right margin
            // in the 480-pixel client area.
            btnOK = new Button { Name = "btnOK", Text = "OK", DialogResult = DialogResult.OK, Location = new Point(314, 265) };
            btnCancel = new Button { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(395, 265) };

            this.Controls.AddRange(new Control[] { lblLicense, txtLicense, btnOK, btnCancel });
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
        }
    }
}

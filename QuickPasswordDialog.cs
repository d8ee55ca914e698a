/*
 * Builds a fixed-size password dialog in code: a masked text box prefilled with the given password
 * and OK and Cancel buttons that close it with their DialogResult. Password reads the box's text
 * directly, so it holds whatever was typed, whichever button was pressed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TeltaTia
{
    /// <summary>
    /// Small dialog that asks for a password; EncryptedTextBox opens it with the current password
    /// (which may be null) and reads Password after OK.
    /// </summary>
    public class QuickPasswordDialog : Form
    {
        private TextBox txtPassword;
        private Button btnOK;
        private Button btnCancel;

        public string Password
        {
            get { return txtPassword.Text; }
        }

        public QuickPasswordDialog(string password)
        {
            this.Text = "Password";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(280, 80);

            Label lblPassword = new Label { Text = "Password:", Location = new Point(10, 14), AutoSize = true };
            // A null password shows as an empty box, so Password is never null.
            txtPassword = new TextBox { Name = "txtPassword", Location = new Point(80, 10), Width = 190, UseSystemPasswordChar = true, Text = password ?? string.Empty };
            btnOK = new Button { Name = "btnOK", Text = "OK", DialogResult = DialogResult.OK, Location = new Point(114, 45) };
            btnCancel = new Button { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(195, 45) };

            this.Controls.AddRange(new Control[] { lblPassword, txtPassword, btnOK, btnCancel });
            // Enter presses OK and Escape presses Cancel.
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
        }
    }
}

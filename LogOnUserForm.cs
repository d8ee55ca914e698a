/*
 * Builds a fixed-size modal logon dialog in code, prefilled with a user name and a masked
 * password, and exposes the edited values through Username and Password. OK and Cancel close the
 * dialog through their DialogResult, and Enter and Escape map to them, so the caller reads the
 * result of ShowDialog before using the values.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TeltaTia
{
    /// <summary>
    /// Asks for the account a service logs on with.
    /// </summary>
    public class LogOnUserForm : Form
    {
        private TextBox txtUsername;
        private TextBox txtPassword;

        /// <summary>
        /// Reads the text box each time it is called, so after the dialog closes it returns what
        /// the user typed, whichever button closed it.
        /// </summary>
        public string Username
        {
            get { return txtUsername.Text; }
        }

        public string Password
        {
            get { return txtPassword.Text; }
        }

        /// <summary>
        /// A null user name or password shows as an empty box.
        /// </summary>
        public LogOnUserForm(string username, string password)
        {
            this.Text = "Service Logon Account";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(320, 110);

            Label lblUsername = new Label { Text = "User name:", Location = new Point(10, 14), AutoSize = true };
            txtUsername = new TextBox { Name = "txtUsername", Location = new Point(90, 10), Width = 220, Text = username ?? string.Empty };
            Label lblPassword = new Label { Text = "Password:", Location = new Point(10, 44), AutoSize = true };
            txtPassword = new TextBox { Name = "txtPassword", Location = new Point(90, 40), Width = 220, UseSystemPasswordChar = true, Text = password ?? string.Empty };
            // A button with a DialogResult closes a modal dialog on click without any handler, and
            // ShowDialog returns that value.
            Button btnOK = new Button { Name = "btnOK", Text = "OK", DialogResult = DialogResult.OK, Location = new Point(154, 75) };
            Button btnCancel = new Button { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(235, 75) };

            this.Controls.AddRange(new Control[] { lblUsername, txtUsername, lblPassword, txtPassword, btnOK, btnCancel });
            // Enter presses OK and Escape presses Cancel.
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
        }
    }
}

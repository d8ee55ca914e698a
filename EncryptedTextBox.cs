using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.ComponentModel;

namespace TeltaTia
{
    /// <summary>
    /// This class encapsulates all the details how encrypt SSPI string inside a 
    /// textBox. It supports the cut, copy and paste features (undo is blocked) and keeps
    /// track of all the encrypted strings.
    /// </summary>
    public class EncryptedTextBox:RichTextBox
    {
        #region private members

        /// <summary>
        /// The pattern, which will be used for finding the password string
        /// in sspi
        /// </summary>
        private const string PasswordPattern = @"((?<=password\=\s*)"".*?""((?=\s*;)|(?=\s*$)))|((?<=password\=(?!\s*""))[^;]*?((?=;)|(?=$)))";

        /// <summary>
        /// The pattern, which will be used for finding the password string
        /// in sspi together with its key.
        /// </summary>
        private const string PasswordWithKeyPattern = @"(password\=\s*"".*?""((?=\s*;)|(?=\s*$)))|(password\=(?!\s*"")[^;]*?((?=;)|(?=$)))";

        /// <summary>
        /// The password character, which will be used to encrypt the password
        /// in the textbox.
        /// </summary>
        private const char PasswordChar = '●';
        
        /// <summary>
        /// There are instance where the textboxes are created but their window
        /// is not created and in such cases it is not possible to process all
        /// the password and sspi handling. So all the text values is stored in
        /// this variable. This variable is initialized to string.Empty.
        /// When the window of the parent form is created then this value is 
        /// updated to the text property of the textbox, and set to null until
        /// text is set again while there is no window.
        /// </summary>
        private string textBeforeHandle;

        /// <summary>
        /// This flag decides whether the SelectionChanged even will be handled or not
        /// </summary>
        private bool skipSelectionChanged = false;
        
        /// <summary>
        /// This flag decides whether the TextBox Text Changed event 
        /// will be processed or not.
        /// </summary>
        private bool skipTextChanged = true;

        /// <summary>
        /// This flag tells whether the text is being set internally.
        /// </summary>
        private bool isPrivateSet;

        /// <summary>
        /// The actual password part of the SSPI string.
        /// </summary>
        private string realPassword;

        /// <summary>
        /// The container in which the design components as well as the
        /// non-visual components are maintained.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #region RealPassword
        /// <summary>
        /// This represents the Actual password part of the original SSPI string.
        /// This property returns the password part, if not found any password
        /// in the SSPI, then it returns string.Empty. Whenever this property
        /// is being set it assures that the value does not have the password
        /// character of the PasswordChar.
        /// </summary>
        private string RealPassword
        {
            get
            {
                // A null value means no password has been captured yet.
                return this.realPassword ?? string.Empty;
            }
            set
            {
                // Values containing the mask character are ignored, so re-masking text that is
                // already masked keeps the real password. value must not be null.
                if (!value.Contains(PasswordChar.ToString()))
                    this.realPassword = value;
            }
        }

        #endregion

        #region OriginalText
        /// <summary>
        /// returns the original text. This is the text that appears to the
        /// users as this control fixes the password in the SSPI. If user wants
        /// to view the original text, then this property must be called.
        /// </summary>
        public string OriginalText
        {
            get
            {
                // Every password value is replaced with the one stored password. With two password
                // entries, both come back as the last one captured.
                return Regex.Replace(this.Text, PasswordPattern, this.RealPassword, RegexOptions.IgnoreCase);
            }
        }

        #endregion

        #region OriginalTextSelected
        /// <summary>
        /// This property is similar to OriginalText property. It returns the
        /// original text of the selected text. Typically used while 
        /// copying, deleting.
        /// </summary>
        private string OriginalTextSelected
        {
            get
            {
                // The lookbehind needs "password=" inside the selection. If the selection holds
                // only the masked value, the mask characters are returned unchanged.
                return Regex.Replace(this.SelectedText, PasswordPattern, this.RealPassword, RegexOptions.IgnoreCase);
            }
        }

        #endregion

        #region Text
        /// <summary>
        /// Whenever something is being set to this property, it updates
        /// the provides the intialized value to the textbox text. If not 
        /// intialized it stores in a persistant variable so that it can 
        /// be used. whenever the Text property of the control is changed
        /// it handles the encryption of the password part of the string if
        /// found any.
        /// </summary>
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // Outside writes are masked; writes through PrivateText go in unchanged.
                if (!this.isPrivateSet)
                {
                    // Before the handle exists, the value is only stored and is applied from
                    // OnHandleCreated. Until then the getter still returns the old text.
                    if (this.IsHandleCreated)
                    {
                        // Cleared so that EncryptPassword captures the password from the new
                        // value. If nothing matches, RealPassword reads as empty.
                        this.realPassword = null;
                        // The mask has the same length as the value: "password=abc;" shows as
                        // "password=●●●;".
                        base.Text = Regex.Replace(value, PasswordPattern, new MatchEvaluator(this.EncryptPassword), RegexOptions.IgnoreCase);
                    }
                    else
                        this.textBeforeHandle = value;
                }
                else
                    base.Text = value;
                
            }
        }

        /// <summary>
        /// Set-only. It writes without masking, and the flag also makes the TextChanged handler
        /// return early.
        /// </summary>
        private string PrivateText
        {
            set
            {
                this.isPrivateSet = true;
                base.Text = value;
                this.isPrivateSet = false;
            }
        }
        #endregion

        #region Contructor

        /// <summary>
        /// Constructor of this textbox control.
        /// </summary>
        public EncryptedTextBox()
        {
            this.textBeforeHandle = string.Empty;
            // TextChanged stays ignored until a caret move in text with no password clears this
            // flag.
            this.skipTextChanged = true;
            this.Multiline = true;
            this.TextChanged += new EventHandler(EncryptedTextBox_TextChanged);
            this.SelectionChanged += new EventHandler(EncryptedTextBox_SelectionChanged);
            
        }

        #endregion

        #endregion

        #region Events for click and text change

        /// <summary>
        /// The Selection Changed event handler of the textbox
        /// controls all the functions related to selection and cursor
        /// movements as far as SSPI containds any password string.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void EncryptedTextBox_SelectionChanged(object sender, EventArgs e)
        {
            // With no password in the text, typed changes are processed again.
            Match match = Regex.Match(this.Text, PasswordPattern, RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                this.skipTextChanged = false;
                return;
            }

            
            match = Regex.Match(this.Text, PasswordWithKeyPattern, RegexOptions.IgnoreCase);
            // The dialog opens only when the caret lies within "password=" and its value. The end
            // position counts as inside.
            if (this.SelectionStart < match.Index || this.SelectionStart > match.Index + match.Length)
            {
                return;
            }

            
            // Set by a paste or cut over a password, so the caret move that follows does not open
            // the dialog.
            if (this.skipSelectionChanged)
                return;

            this.skipTextChanged = true;
            // Detached so the text and caret changes below do not re-enter this handler.
            this.SelectionChanged -= new EventHandler(EncryptedTextBox_SelectionChanged);
            
            // When no password has been captured, a ';' is inserted at the caret before the dialog
            // opens, unless the caret already sits on one.
            bool insertSemicolon = this.realPassword == null;

            if (insertSemicolon && this.Text.Length > this.SelectionStart)
            {
                if (this.Text[this.SelectionStart] == ';')
                    insertSemicolon = false;
            }
            

            QuickPasswordDialog dlg = new QuickPasswordDialog(this.realPassword);

            using (dlg)
            using (new CenterDialog(this.FindForm()))
            {
                if (insertSemicolon)
                {
                    int actSelectionStart = this.SelectionStart;
                    this.PrivateText = this.Text.Insert(this.SelectionStart, ";");
                    // The caret is restored because rewriting the text moves it.
                    this.SelectionStart = actSelectionStart;
                }

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // The field is assigned directly, bypassing the mask-character check in
                    // RealPassword.
                    this.realPassword = dlg.Password;
                    // Every password value in the text is replaced with a mask as long as the
                    // entered password.
                    this.PrivateText = Regex.Replace(this.Text, PasswordPattern, new string(PasswordChar, dlg.Password.Length), RegexOptions.IgnoreCase);
                }

                // The caret is moved while the handler is still detached, so this move cannot
                // reopen the dialog.
                this.SelectionStart = this.Text.Length;
            }            
            
            this.SelectionChanged += new EventHandler(EncryptedTextBox_SelectionChanged);
        }
        
        /// <summary>
        /// The TextChanged event of the SSPI Textbox handles the 
        /// encryption of the SSPI string if any password string
        /// is found in the SSPI.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void EncryptedTextBox_TextChanged(object sender, EventArgs e)
        {
            // Skips internal writes and changes made while processing is switched off.
            if (this.isPrivateSet || this.skipTextChanged)
                return;

            this.skipSelectionChanged = false;
            Match match = Regex.Match(this.Text, PasswordPattern, RegexOptions.IgnoreCase);
            // An empty value such as "password=;" counts as no password.
            if (!match.Success||match.Length==0)
            {
                this.realPassword = null;
                return;
            }
            
            
            this.SelectionChanged -= new EventHandler(EncryptedTextBox_SelectionChanged);
            int actSelected = this.SelectionStart;
            // Already-masked values contain the mask character, so only a newly typed plain value
            // replaces the stored password.
            this.PrivateText = Regex.Replace(this.Text, PasswordPattern, new MatchEvaluator(EncryptPassword), RegexOptions.IgnoreCase);
            this.SelectionStart = actSelected;
            this.SelectionChanged += new EventHandler(EncryptedTextBox_SelectionChanged);
            // Further edits are ignored until a paste or cut over a password, or a caret move in
            // text with no password, clears this flag.
            this.skipTextChanged = true;
        }

        #endregion

        #region Protected Memebrs

        #region OnKeyDown
        /// <summary>
        /// This event is the key event of this text box which controls
        /// all the paste, cut, copy and delete operations, and blocks undo,
        /// for the text box regarding SSPI and its password string.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyData == Keys.Back) 
            {
                Match match = Regex.Match(this.Text, PasswordPattern, RegexOptions.IgnoreCase);

                // When the caret sits one character past the value, Backspace does not delete that
                // character. With a selection, the selection is removed without masking; otherwise
                // the caret just steps left.
                if (match.Success && this.SelectionStart - 1 == match.Index + match.Length)
                {
                    e.SuppressKeyPress = true;
                    if (this.SelectionLength > 0)
                    {
                        int actSelected = this.SelectionStart;
                        this.PrivateText = Text.Remove(this.SelectionStart, this.SelectionLength);
                        this.SelectionStart = actSelected;
                    }
                    else
                        this.SelectionStart = this.SelectionStart - 1;
                }
            }
            else if (e.KeyCode == Keys.Z && (e.Modifiers & Keys.Control) != 0)
            {
                // Undo never reaches the control.
                e.SuppressKeyPress = true;
            }
            else if (e.KeyCode == Keys.V && (e.Modifiers & Keys.Control) != 0)
            {
                // A paste without text is dropped. A paste over a selection containing a password
                // re-enables masking and keeps the dialog closed.
                if (!(Clipboard.ContainsText()))
                    e.SuppressKeyPress = true;
                else
                {
                    if (Regex.IsMatch(this.SelectedText, PasswordPattern, RegexOptions.IgnoreCase))
                    {
                        this.skipTextChanged = false;
                        this.skipSelectionChanged = true;
                    }
                }
            }
            else if (e.KeyCode == Keys.C && (e.Modifiers & Keys.Control) != 0)
            {
                e.SuppressKeyPress = true;
                // Copy puts the unmasked text on the clipboard. An empty result leaves the
                // clipboard unchanged.
                string str = OriginalTextSelected;
                if (!string.IsNullOrEmpty(str))
                    Clipboard.SetText(str);
            }
            else if (e.KeyCode == Keys.X && (e.Modifiers & Keys.Control) != 0)
            {
                // Cut copies the unmasked text and then removes the selection itself instead of
                // letting the control do it.
                e.SuppressKeyPress = true;
                string str = OriginalTextSelected;
                if (!string.IsNullOrEmpty(str))
                    Clipboard.SetText(str);

                if (Regex.IsMatch(this.SelectedText, PasswordPattern, RegexOptions.IgnoreCase))
                {
                    this.skipTextChanged = false;
                    this.skipSelectionChanged = true;
                }

                this.SelectedText = string.Empty;
            }

            // The base handler still runs for every key, including the suppressed ones.
            base.OnKeyDown(e);

        }

        #endregion

        #region OnHandleCreated
        /// <summary>
        /// Whenever the handle is created for this control the textBeforeHanlde
        /// is pushed up as the Text Value of this control.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Goes through the Text setter, so the stored text is masked now that the handle
            // exists. It is applied once: a re-created handle keeps the current text.
            if (this.textBeforeHandle != null)
            {
                this.Text = this.textBeforeHandle;
                this.textBeforeHandle = null;
            }
        }

        #endregion

        #endregion

        #region Private Members

        #region Encrypt Password
        /// <summary>
        /// The call back function to encrypt the passoword
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        private string EncryptPassword(Match m)
        {
            this.RealPassword = m.ToString();
            // The match includes any quotes, so "password=\"ab\"" gets four mask characters.
            return new string(PasswordChar, m.Length);
        }
        #endregion
        #endregion
    }
}

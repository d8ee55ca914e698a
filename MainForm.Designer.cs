namespace TeltaTia
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.grdMenu = new TeltaTia.MenuDataGridView();
            this.pnlContent = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.grdMenu)).BeginInit();
            this.SuspendLayout();
            // 
            // grdMenu
            // 
            this.grdMenu.AllowUserToAddRows = false;
            this.grdMenu.AllowUserToDeleteRows = false;
            this.grdMenu.AllowUserToResizeRows = false;
            this.grdMenu.BackgroundColor = System.Drawing.SystemColors.Window;
            this.grdMenu.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.grdMenu.ColumnHeadersVisible = false;
            this.grdMenu.Dock = System.Windows.Forms.DockStyle.Left;
            this.grdMenu.MultiSelect = false;
            this.grdMenu.Name = "grdMenu";
            this.grdMenu.ReadOnly = true;
            this.grdMenu.RowHeadersVisible = false;
            this.grdMenu.RowTemplate.Height = 40;
            this.grdMenu.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.grdMenu.Size = new System.Drawing.Size(200, 500);
            this.grdMenu.TabIndex = 0;
            this.grdMenu.SelectionChanged += new System.EventHandler(this.grdMenu_SelectionChanged);
            // 
            // pnlContent
            // 
            this.pnlContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlContent.Name = "pnlContent";
            this.pnlContent.TabIndex = 1;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1000, 600);
            this.Controls.Add(this.pnlContent);
            this.Controls.Add(this.grdMenu);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SQL Data Collection Service Admin";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.grdMenu)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private TeltaTia.MenuDataGridView grdMenu;
        private System.Windows.Forms.Panel pnlContent;
    }
}

namespace TeltaTia
{
	partial class AutomaticUpdatesUserControl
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

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutomaticUpdatesUserControl));
			this.splitContainer = new System.Windows.Forms.SplitContainer();
			this.pnlContent = new System.Windows.Forms.Panel();
			this.label6 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.pnlDownload = new System.Windows.Forms.Panel();
			this.pictureBox4 = new System.Windows.Forms.PictureBox();
			this.prbDownloadStatus = new System.Windows.Forms.ProgressBar();
			this.btnCheckForUpdate = new System.Windows.Forms.Button();
			this.btnOpenLogFile = new System.Windows.Forms.Button();
			this.txtUpdateAvailability = new System.Windows.Forms.TextBox();
			this.label11 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.cmbUpdateURL = new System.Windows.Forms.ComboBox();
			this.pnlAutomaticUpdateTime = new System.Windows.Forms.Panel();
			this.cmbAutomaticUpdateTime = new System.Windows.Forms.ComboBox();
			this.chkAutomaticUpdate = new System.Windows.Forms.CheckBox();
			this.btnSaveUpdateSettings = new System.Windows.Forms.Button();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.pnlUpdateSettingsHeader = new System.Windows.Forms.Panel();
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.label14 = new System.Windows.Forms.Label();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.pnlContent.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.pnlDownload.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.pnlAutomaticUpdateTime.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			this.pnlUpdateSettingsHeader.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
			this.SuspendLayout();
			// 
			// splitContainer
			// 
			this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer.IsSplitterFixed = true;
			this.splitContainer.Location = new System.Drawing.Point(0, 0);
			this.splitContainer.Name = "splitContainer";
			this.splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer.Panel1
			// 
			this.splitContainer.Panel1.Controls.Add(this.pnlContent);
			this.splitContainer.Panel2Collapsed = true;
			this.splitContainer.Size = new System.Drawing.Size(700, 350);
			this.splitContainer.SplitterDistance = 325;
			this.splitContainer.TabIndex = 1;
			// 
			// pnlContent
			// 
			this.pnlContent.AutoScroll = true;
			this.pnlContent.BackColor = System.Drawing.Color.White;
			this.pnlContent.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlContent.Controls.Add(this.label6);
			this.pnlContent.Controls.Add(this.groupBox2);
			this.pnlContent.Controls.Add(this.label11);
			this.pnlContent.Controls.Add(this.groupBox1);
			this.pnlContent.Controls.Add(this.pictureBox2);
			this.pnlContent.Controls.Add(this.pnlUpdateSettingsHeader);
			this.pnlContent.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlContent.Location = new System.Drawing.Point(0, 0);
			this.pnlContent.Name = "pnlContent";
			this.pnlContent.Size = new System.Drawing.Size(700, 350);
			this.pnlContent.TabIndex = 0;
			// 
			// label6
			// 
			this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label6.Location = new System.Drawing.Point(70, 40);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(596, 47);
			this.label6.TabIndex = 1;
			this.label6.Text = resources.GetString("label6.Text");
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox2.Controls.Add(this.pnlDownload);
			this.groupBox2.Controls.Add(this.btnCheckForUpdate);
			this.groupBox2.Controls.Add(this.btnOpenLogFile);
			this.groupBox2.Controls.Add(this.txtUpdateAvailability);
			this.groupBox2.Location = new System.Drawing.Point(14, 210);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(670, 102);
			this.groupBox2.TabIndex = 4;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Check for New Update Availability";
			// 
			// pnlDownload
			// 
			this.pnlDownload.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.pnlDownload.Controls.Add(this.pictureBox4);
			this.pnlDownload.Controls.Add(this.prbDownloadStatus);
			this.pnlDownload.Location = new System.Drawing.Point(151, 19);
			this.pnlDownload.Name = "pnlDownload";
			this.pnlDownload.Size = new System.Drawing.Size(501, 25);
			this.pnlDownload.TabIndex = 13;
			this.pnlDownload.Visible = false;
			// 
			// pictureBox4
			// 
			this.pictureBox4.Image = SharedResourcesAdmin.ProgressWait;
			this.pictureBox4.Location = new System.Drawing.Point(4, 4);
			this.pictureBox4.Name = "pictureBox4";
			this.pictureBox4.Size = new System.Drawing.Size(16, 16);
			this.pictureBox4.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox4.TabIndex = 0;
			this.pictureBox4.TabStop = false;
			// 
			// prbDownloadStatus
			// 
			this.prbDownloadStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.prbDownloadStatus.Location = new System.Drawing.Point(25, 1);
			this.prbDownloadStatus.Name = "prbDownloadStatus";
			this.prbDownloadStatus.Size = new System.Drawing.Size(473, 23);
			this.prbDownloadStatus.TabIndex = 12;
			// 
			// btnCheckForUpdate
			// 
			this.btnCheckForUpdate.Location = new System.Drawing.Point(15, 19);
			this.btnCheckForUpdate.Name = "btnCheckForUpdate";
			this.btnCheckForUpdate.Size = new System.Drawing.Size(120, 23);
			this.btnCheckForUpdate.TabIndex = 0;
			this.btnCheckForUpdate.Text = "Check For Update";
			this.btnCheckForUpdate.UseVisualStyleBackColor = true;
			this.btnCheckForUpdate.Click += new System.EventHandler(this.btnCheckForUpdate_Click);
			// 
			// btnOpenLogFile
			// 
			this.btnOpenLogFile.Location = new System.Drawing.Point(15, 48);
			this.btnOpenLogFile.Name = "btnOpenLogFile";
			this.btnOpenLogFile.Size = new System.Drawing.Size(120, 23);
			this.btnOpenLogFile.TabIndex = 1;
			this.btnOpenLogFile.Text = "Open Log File";
			this.btnOpenLogFile.UseVisualStyleBackColor = true;
			this.btnOpenLogFile.Click += new System.EventHandler(this.btnOpenLogFile_Click);
			// 
			// txtUpdateAvailability
			// 
			this.txtUpdateAvailability.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.txtUpdateAvailability.Location = new System.Drawing.Point(151, 19);
			this.txtUpdateAvailability.Multiline = true;
			this.txtUpdateAvailability.Name = "txtUpdateAvailability";
			this.txtUpdateAvailability.ReadOnly = true;
			this.txtUpdateAvailability.Size = new System.Drawing.Size(501, 66);
			this.txtUpdateAvailability.TabIndex = 11;
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(26, 112);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(70, 13);
			this.label11.TabIndex = 3;
			this.label11.Text = "Update URL:";
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.cmbUpdateURL);
			this.groupBox1.Controls.Add(this.pnlAutomaticUpdateTime);
			this.groupBox1.Controls.Add(this.chkAutomaticUpdate);
			this.groupBox1.Controls.Add(this.btnSaveUpdateSettings);
			this.groupBox1.Location = new System.Drawing.Point(14, 90);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(670, 103);
			this.groupBox1.TabIndex = 2;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Automatic Update Settings";
			// 
			// cmbUpdateURL
			// 
			this.cmbUpdateURL.FormattingEnabled = true;
			this.cmbUpdateURL.Location = new System.Drawing.Point(88, 19);
			this.cmbUpdateURL.Name = "cmbUpdateURL";
			this.cmbUpdateURL.Size = new System.Drawing.Size(564, 21);
			this.cmbUpdateURL.TabIndex = 0;
			// 
			// pnlAutomaticUpdateTime
			// 
			this.pnlAutomaticUpdateTime.Controls.Add(this.cmbAutomaticUpdateTime);
			this.pnlAutomaticUpdateTime.Location = new System.Drawing.Point(310, 35);
			this.pnlAutomaticUpdateTime.Name = "pnlAutomaticUpdateTime";
			this.pnlAutomaticUpdateTime.Size = new System.Drawing.Size(117, 39);
			this.pnlAutomaticUpdateTime.TabIndex = 2;
			// 
			// cmbAutomaticUpdateTime
			// 
			this.cmbAutomaticUpdateTime.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbAutomaticUpdateTime.FormattingEnabled = true;
			this.cmbAutomaticUpdateTime.Location = new System.Drawing.Point(3, 8);
			this.cmbAutomaticUpdateTime.Name = "cmbAutomaticUpdateTime";
			this.cmbAutomaticUpdateTime.Size = new System.Drawing.Size(67, 21);
			this.cmbAutomaticUpdateTime.TabIndex = 0;
			// 
			// chkAutomaticUpdate
			// 
			this.chkAutomaticUpdate.AutoSize = true;
			this.chkAutomaticUpdate.Location = new System.Drawing.Point(88, 45);
			this.chkAutomaticUpdate.Name = "chkAutomaticUpdate";
			this.chkAutomaticUpdate.Size = new System.Drawing.Size(226, 17);
			this.chkAutomaticUpdate.TabIndex = 1;
			this.chkAutomaticUpdate.Text = "Check for Update and Automatic Install at ";
			this.chkAutomaticUpdate.UseVisualStyleBackColor = true;
			this.chkAutomaticUpdate.CheckedChanged += new System.EventHandler(this.chkAutomaticUpdate_CheckedChanged);
			// 
			// btnSaveUpdateSettings
			// 
			this.btnSaveUpdateSettings.Location = new System.Drawing.Point(88, 68);
			this.btnSaveUpdateSettings.Name = "btnSaveUpdateSettings";
			this.btnSaveUpdateSettings.Size = new System.Drawing.Size(100, 23);
			this.btnSaveUpdateSettings.TabIndex = 2;
			this.btnSaveUpdateSettings.Text = "Save";
			this.btnSaveUpdateSettings.UseVisualStyleBackColor = true;
			this.btnSaveUpdateSettings.Click += new System.EventHandler(this.btnSaveUpdateSettings_Click);
			// 
			// pictureBox2
			// 
			this.pictureBox2.Image = SharedResourcesAdmin.DownloadArrow32x32;
			this.pictureBox2.Location = new System.Drawing.Point(14, 40);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(32, 32);
			this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox2.TabIndex = 13;
			this.pictureBox2.TabStop = false;
			// 
			// pnlUpdateSettingsHeader
			// 
			this.pnlUpdateSettingsHeader.BackColor = System.Drawing.Color.LightGray;
			this.pnlUpdateSettingsHeader.Controls.Add(this.pictureBox3);
			this.pnlUpdateSettingsHeader.Controls.Add(this.label14);
			this.pnlUpdateSettingsHeader.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlUpdateSettingsHeader.Location = new System.Drawing.Point(0, 0);
			this.pnlUpdateSettingsHeader.Name = "pnlUpdateSettingsHeader";
			this.pnlUpdateSettingsHeader.Size = new System.Drawing.Size(698, 25);
			this.pnlUpdateSettingsHeader.TabIndex = 0;
			// 
			// pictureBox3
			// 
			this.pictureBox3.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox3.Image = SharedResourcesAdmin.DownloadArrow16x16;
			this.pictureBox3.Location = new System.Drawing.Point(6, 5);
			this.pictureBox3.Margin = new System.Windows.Forms.Padding(0);
			this.pictureBox3.Name = "pictureBox3";
			this.pictureBox3.Size = new System.Drawing.Size(16, 16);
			this.pictureBox3.TabIndex = 1;
			this.pictureBox3.TabStop = false;
			// 
			// label14
			// 
			this.label14.AutoSize = true;
			this.label14.BackColor = System.Drawing.Color.Transparent;
			this.label14.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label14.Location = new System.Drawing.Point(26, 5);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(126, 14);
			this.label14.TabIndex = 0;
			this.label14.Text = "Automatic Updates";
			// 
			// AutomaticUpdatesUserControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.splitContainer);
			this.Name = "AutomaticUpdatesUserControl";
			this.Size = new System.Drawing.Size(700, 350);
			this.Load += new System.EventHandler(this.AutomaticUpdatesUserControl_Load);
			this.ParentChanged += new System.EventHandler(this.AutomaticUpdatesUserControl_ParentChanged);
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.ResumeLayout(false);
			this.pnlContent.ResumeLayout(false);
			this.pnlContent.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.pnlDownload.ResumeLayout(false);
			this.pnlDownload.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.pnlAutomaticUpdateTime.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			this.pnlUpdateSettingsHeader.ResumeLayout(false);
			this.pnlUpdateSettingsHeader.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.SplitContainer splitContainer;
		private System.Windows.Forms.Panel pnlContent;
		private System.Windows.Forms.Panel pnlUpdateSettingsHeader;
		private System.Windows.Forms.PictureBox pictureBox3;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Button btnSaveUpdateSettings;
		private System.Windows.Forms.CheckBox chkAutomaticUpdate;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.ProgressBar prbDownloadStatus;
		private System.Windows.Forms.TextBox txtUpdateAvailability;
		private System.Windows.Forms.Button btnCheckForUpdate;
		private System.Windows.Forms.Button btnOpenLogFile;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Panel pnlDownload;
		private System.Windows.Forms.PictureBox pictureBox4;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Panel pnlAutomaticUpdateTime;
		private System.Windows.Forms.ComboBox cmbAutomaticUpdateTime;
		private System.Windows.Forms.ComboBox cmbUpdateURL;
	}
}

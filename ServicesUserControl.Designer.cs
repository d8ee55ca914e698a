namespace TeltaTia
{
    partial class ServicesUserControl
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
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.pnlContent = new System.Windows.Forms.Panel();
            this.pnlCommonButtons = new System.Windows.Forms.Panel();
            this.btnInstallAll = new System.Windows.Forms.Button();
            this.btnUninstallAll = new System.Windows.Forms.Button();
            this.btnRestartAll = new System.Windows.Forms.Button();
            this.btnStartAll = new System.Windows.Forms.Button();
            this.btnStopAll = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.pnlServiceStatusButtons = new System.Windows.Forms.Panel();
            this.btnPauseService = new System.Windows.Forms.Button();
            this.btnStartService = new System.Windows.Forms.Button();
            this.btnRestartService = new System.Windows.Forms.Button();
            this.btnStopService = new System.Windows.Forms.Button();
            this.btnProperties = new System.Windows.Forms.Button();
            this.btnOpenServicesConsole = new System.Windows.Forms.Button();
            this.label11 = new System.Windows.Forms.Label();
            this.btnOpenLogFile = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.txtServicePort = new System.Windows.Forms.Label();
            this.btnOpenRunningFolder = new System.Windows.Forms.Button();
            this.label10 = new System.Windows.Forms.Label();
            this.txtServiceVersion = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.txtServiceStatus = new System.Windows.Forms.Label();
            this.txtServiceName = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.pbxServiceStatus = new System.Windows.Forms.PictureBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.txtServiceLogonUser = new System.Windows.Forms.Label();
            this.btnUninstallService = new System.Windows.Forms.Button();
            this.txtServiceFolder = new System.Windows.Forms.TextBox();
            this.txtServiceStartupType = new System.Windows.Forms.Label();
            this.btnInstallService = new System.Windows.Forms.Button();
            this.lblClusterHostInfo = new System.Windows.Forms.Label();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.grdServices = new System.Windows.Forms.DataGridView();
            this.panel4 = new System.Windows.Forms.Panel();
            this.pbxProgressWait = new System.Windows.Forms.PictureBox();
            this.pictureBox4 = new System.Windows.Forms.PictureBox();
            this.label9 = new System.Windows.Forms.Label();
            this.pnlResults = new System.Windows.Forms.Panel();
            this.ctxGridMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsInstallAll = new System.Windows.Forms.ToolStripMenuItem();
            this.tsUninstallAll = new System.Windows.Forms.ToolStripMenuItem();
            this.tsStartAll = new System.Windows.Forms.ToolStripMenuItem();
            this.tsStopAll = new System.Windows.Forms.ToolStripMenuItem();
            this.tsRestartAll = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator16 = new System.Windows.Forms.ToolStripSeparator();
            this.tsRefresh = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator17 = new System.Windows.Forms.ToolStripSeparator();
            this.tsInstall = new System.Windows.Forms.ToolStripMenuItem();
            this.tsUninstall = new System.Windows.Forms.ToolStripMenuItem();
            this.tsStart = new System.Windows.Forms.ToolStripMenuItem();
            this.tsStop = new System.Windows.Forms.ToolStripMenuItem();
            this.tsPause = new System.Windows.Forms.ToolStripMenuItem();
            this.tsRestart = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator18 = new System.Windows.Forms.ToolStripSeparator();
            this.tsProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlCommonButtons.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.pnlServiceStatusButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbxServiceStatus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdServices)).BeginInit();
            this.panel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbxProgressWait)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
            this.ctxGridMenu.SuspendLayout();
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
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.pnlResults);
            this.splitContainer.Panel2Collapsed = true;
            this.splitContainer.Panel2MinSize = 0;
            this.splitContainer.Size = new System.Drawing.Size(700, 350);
            this.splitContainer.SplitterDistance = 350;
            this.splitContainer.TabIndex = 1;
            // 
            // pnlContent
            // 
            this.pnlContent.AutoScroll = true;
            this.pnlContent.BackColor = System.Drawing.Color.White;
            this.pnlContent.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlContent.Controls.Add(this.pnlCommonButtons);
            this.pnlContent.Controls.Add(this.groupBox1);
            this.pnlContent.Controls.Add(this.btnRefresh);
            this.pnlContent.Controls.Add(this.grdServices);
            this.pnlContent.Controls.Add(this.panel4);
            this.pnlContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlContent.Location = new System.Drawing.Point(0, 0);
            this.pnlContent.Margin = new System.Windows.Forms.Padding(0);
            this.pnlContent.Name = "pnlContent";
            this.pnlContent.Size = new System.Drawing.Size(700, 350);
            this.pnlContent.TabIndex = 0;
            // 
            // pnlCommonButtons
            // 
            this.pnlCommonButtons.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlCommonButtons.Controls.Add(this.btnInstallAll);
            this.pnlCommonButtons.Controls.Add(this.btnUninstallAll);
            this.pnlCommonButtons.Controls.Add(this.btnRestartAll);
            this.pnlCommonButtons.Controls.Add(this.btnStartAll);
            this.pnlCommonButtons.Controls.Add(this.btnStopAll);
            this.pnlCommonButtons.Location = new System.Drawing.Point(581, 28);
            this.pnlCommonButtons.Name = "pnlCommonButtons";
            this.pnlCommonButtons.Size = new System.Drawing.Size(111, 128);
            this.pnlCommonButtons.TabIndex = 20;
            // 
            // btnInstallAll
            // 
            this.btnInstallAll.Location = new System.Drawing.Point(4, 3);
            this.btnInstallAll.Name = "btnInstallAll";
            this.btnInstallAll.Size = new System.Drawing.Size(100, 23);
            this.btnInstallAll.TabIndex = 1;
            this.btnInstallAll.Text = "Install All";
            this.btnInstallAll.UseVisualStyleBackColor = true;
            this.btnInstallAll.Click += new System.EventHandler(this.btnInstallAllServices_Click);
            // 
            // btnUninstallAll
            // 
            this.btnUninstallAll.Location = new System.Drawing.Point(4, 29);
            this.btnUninstallAll.Name = "btnUninstallAll";
            this.btnUninstallAll.Size = new System.Drawing.Size(100, 23);
            this.btnUninstallAll.TabIndex = 2;
            this.btnUninstallAll.Text = "Uninstall All";
            this.btnUninstallAll.UseVisualStyleBackColor = true;
            this.btnUninstallAll.Click += new System.EventHandler(this.btnUninstallAllServices_Click);
            // 
            // btnRestartAll
            // 
            this.btnRestartAll.Location = new System.Drawing.Point(4, 119);
            this.btnRestartAll.Name = "btnRestartAll";
            this.btnRestartAll.Size = new System.Drawing.Size(100, 23);
            this.btnRestartAll.TabIndex = 6;
            this.btnRestartAll.Text = "Restart All";
            this.btnRestartAll.UseVisualStyleBackColor = true;
            this.btnRestartAll.Click += new System.EventHandler(this.btnRestartAll_Click);
            // 
            // btnStartAll
            // 
            this.btnStartAll.Location = new System.Drawing.Point(4, 67);
            this.btnStartAll.Name = "btnStartAll";
            this.btnStartAll.Size = new System.Drawing.Size(100, 23);
            this.btnStartAll.TabIndex = 3;
            this.btnStartAll.Text = "Start All";
            this.btnStartAll.UseVisualStyleBackColor = true;
            this.btnStartAll.Click += new System.EventHandler(this.btnStartAll_Click);
            // 
            // btnStopAll
            // 
            this.btnStopAll.Location = new System.Drawing.Point(4, 93);
            this.btnStopAll.Name = "btnStopAll";
            this.btnStopAll.Size = new System.Drawing.Size(100, 23);
            this.btnStopAll.TabIndex = 4;
            this.btnStopAll.Text = "Stop All";
            this.btnStopAll.UseVisualStyleBackColor = true;
            this.btnStopAll.Click += new System.EventHandler(this.btnStopAll_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.pnlServiceStatusButtons);
            this.groupBox1.Controls.Add(this.btnProperties);
            this.groupBox1.Controls.Add(this.btnOpenServicesConsole);
            this.groupBox1.Controls.Add(this.label11);
            this.groupBox1.Controls.Add(this.btnOpenLogFile);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.txtServicePort);
            this.groupBox1.Controls.Add(this.btnOpenRunningFolder);
            this.groupBox1.Controls.Add(this.label10);
            this.groupBox1.Controls.Add(this.txtServiceVersion);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.txtServiceStatus);
            this.groupBox1.Controls.Add(this.txtServiceName);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.pbxServiceStatus);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.txtServiceLogonUser);
            this.groupBox1.Controls.Add(this.btnUninstallService);
            this.groupBox1.Controls.Add(this.txtServiceFolder);
            this.groupBox1.Controls.Add(this.txtServiceStartupType);
            this.groupBox1.Controls.Add(this.btnInstallService);
            this.groupBox1.Controls.Add(this.lblClusterHostInfo);
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.groupBox1.Location = new System.Drawing.Point(8, 186);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(676, 159);
            this.groupBox1.TabIndex = 19;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Currently Selected Service Information";
            // 
            // pnlServiceStatusButtons
            // 
            this.pnlServiceStatusButtons.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlServiceStatusButtons.Controls.Add(this.btnPauseService);
            this.pnlServiceStatusButtons.Controls.Add(this.btnStartService);
            this.pnlServiceStatusButtons.Controls.Add(this.btnRestartService);
            this.pnlServiceStatusButtons.Controls.Add(this.btnStopService);
            this.pnlServiceStatusButtons.Location = new System.Drawing.Point(580, 59);
            this.pnlServiceStatusButtons.Name = "pnlServiceStatusButtons";
            this.pnlServiceStatusButtons.Size = new System.Drawing.Size(93, 100);
            this.pnlServiceStatusButtons.TabIndex = 36;
            // 
            // btnPauseService
            // 
            this.btnPauseService.Enabled = false;
            this.btnPauseService.Location = new System.Drawing.Point(0, 49);
            this.btnPauseService.Name = "btnPauseService";
            this.btnPauseService.Size = new System.Drawing.Size(90, 21);
            this.btnPauseService.TabIndex = 36;
            this.btnPauseService.Text = "Pause";
            this.btnPauseService.UseVisualStyleBackColor = true;
            this.btnPauseService.Click += new System.EventHandler(this.btnPauseService_Click);
            // 
            // btnStartService
            // 
            this.btnStartService.Enabled = false;
            this.btnStartService.Location = new System.Drawing.Point(0, 3);
            this.btnStartService.Name = "btnStartService";
            this.btnStartService.Size = new System.Drawing.Size(90, 21);
            this.btnStartService.TabIndex = 33;
            this.btnStartService.Text = "Start";
            this.btnStartService.UseVisualStyleBackColor = true;
            this.btnStartService.Click += new System.EventHandler(this.btnStartService_Click);
            // 
            // btnRestartService
            // 
            this.btnRestartService.Enabled = false;
            this.btnRestartService.Location = new System.Drawing.Point(0, 72);
            this.btnRestartService.Name = "btnRestartService";
            this.btnRestartService.Size = new System.Drawing.Size(90, 21);
            this.btnRestartService.TabIndex = 35;
            this.btnRestartService.Text = "Restart";
            this.btnRestartService.UseVisualStyleBackColor = true;
            this.btnRestartService.Click += new System.EventHandler(this.btnRestartService_Click);
            // 
            // btnStopService
            // 
            this.btnStopService.Enabled = false;
            this.btnStopService.Location = new System.Drawing.Point(0, 26);
            this.btnStopService.Name = "btnStopService";
            this.btnStopService.Size = new System.Drawing.Size(90, 21);
            this.btnStopService.TabIndex = 34;
            this.btnStopService.Text = "Stop";
            this.btnStopService.UseVisualStyleBackColor = true;
            this.btnStopService.Click += new System.EventHandler(this.btnStopService_Click);
            // 
            // btnProperties
            // 
            this.btnProperties.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnProperties.Location = new System.Drawing.Point(482, 12);
            this.btnProperties.Name = "btnProperties";
            this.btnProperties.Size = new System.Drawing.Size(90, 21);
            this.btnProperties.TabIndex = 3;
            this.btnProperties.Text = "Properties";
            this.btnProperties.UseVisualStyleBackColor = true;
            this.btnProperties.Click += new System.EventHandler(this.btnProperties_Click);
            // 
            // btnOpenServicesConsole
            // 
            this.btnOpenServicesConsole.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOpenServicesConsole.Image = SharedResourcesAdmin.MsServices16x16;
            this.btnOpenServicesConsole.Location = new System.Drawing.Point(548, 128);
            this.btnOpenServicesConsole.Name = "btnOpenServicesConsole";
            this.btnOpenServicesConsole.Size = new System.Drawing.Size(24, 23);
            this.btnOpenServicesConsole.TabIndex = 32;
            this.btnOpenServicesConsole.UseVisualStyleBackColor = true;
            this.btnOpenServicesConsole.Click += new System.EventHandler(this.btnOpenServicesConsole_Click);
            // 
            // label11
            // 
            this.label11.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(500, 133);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(51, 13);
            this.label11.TabIndex = 31;
            this.label11.Text = "Services:";
            // 
            // btnOpenLogFile
            // 
            this.btnOpenLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOpenLogFile.Image = SharedResourcesAdmin.TextBlock;
            this.btnOpenLogFile.Location = new System.Drawing.Point(476, 128);
            this.btnOpenLogFile.Name = "btnOpenLogFile";
            this.btnOpenLogFile.Size = new System.Drawing.Size(24, 23);
            this.btnOpenLogFile.TabIndex = 29;
            this.btnOpenLogFile.UseVisualStyleBackColor = true;
            this.btnOpenLogFile.Click += new System.EventHandler(this.btnOpenLogFile_Click);
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(431, 133);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(47, 13);
            this.label2.TabIndex = 30;
            this.label2.Text = "Log File:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(48, 76);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(29, 13);
            this.label1.TabIndex = 28;
            this.label1.Text = "Port:";
            // 
            // txtServicePort
            // 
            this.txtServicePort.Location = new System.Drawing.Point(83, 76);
            this.txtServicePort.Name = "txtServicePort";
            this.txtServicePort.Size = new System.Drawing.Size(81, 13);
            this.txtServicePort.TabIndex = 27;
            // 
            // btnOpenRunningFolder
            // 
            this.btnOpenRunningFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOpenRunningFolder.Image = SharedResourcesAdmin.OpenFolderAction;
            this.btnOpenRunningFolder.Location = new System.Drawing.Point(405, 128);
            this.btnOpenRunningFolder.Name = "btnOpenRunningFolder";
            this.btnOpenRunningFolder.Size = new System.Drawing.Size(24, 23);
            this.btnOpenRunningFolder.TabIndex = 26;
            this.btnOpenRunningFolder.UseVisualStyleBackColor = true;
            this.btnOpenRunningFolder.Click += new System.EventHandler(this.btnOpenRunningFolder_Click);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(32, 57);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(45, 13);
            this.label10.TabIndex = 23;
            this.label10.Text = "Version:";
            // 
            // txtServiceVersion
            // 
            this.txtServiceVersion.Location = new System.Drawing.Point(83, 57);
            this.txtServiceVersion.Name = "txtServiceVersion";
            this.txtServiceVersion.Size = new System.Drawing.Size(81, 13);
            this.txtServiceVersion.TabIndex = 3;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(37, 38);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(40, 13);
            this.label6.TabIndex = 0;
            this.label6.Text = "Status:";
            // 
            // txtServiceStatus
            // 
            this.txtServiceStatus.Location = new System.Drawing.Point(103, 38);
            this.txtServiceStatus.Name = "txtServiceStatus";
            this.txtServiceStatus.Size = new System.Drawing.Size(67, 13);
            this.txtServiceStatus.TabIndex = 1;
            this.txtServiceStatus.Text = "Not installed";
            // 
            // txtServiceName
            // 
            this.txtServiceName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtServiceName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtServiceName.Location = new System.Drawing.Point(83, 19);
            this.txtServiceName.Name = "txtServiceName";
            this.txtServiceName.Size = new System.Drawing.Size(418, 13);
            this.txtServiceName.TabIndex = 2;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 95);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(71, 13);
            this.label5.TabIndex = 15;
            this.label5.Text = "Startup Type:";
            // 
            // pbxServiceStatus
            // 
            this.pbxServiceStatus.Location = new System.Drawing.Point(83, 38);
            this.pbxServiceStatus.Name = "pbxServiceStatus";
            this.pbxServiceStatus.Size = new System.Drawing.Size(16, 16);
            this.pbxServiceStatus.TabIndex = 21;
            this.pbxServiceStatus.TabStop = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(39, 19);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(38, 13);
            this.label4.TabIndex = 9;
            this.label4.Text = "Name:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(38, 133);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(39, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "Folder:";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(12, 114);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(65, 13);
            this.label7.TabIndex = 16;
            this.label7.Text = "Logon User:";
            // 
            // txtServiceLogonUser
            // 
            this.txtServiceLogonUser.Location = new System.Drawing.Point(83, 114);
            this.txtServiceLogonUser.Name = "txtServiceLogonUser";
            this.txtServiceLogonUser.Size = new System.Drawing.Size(321, 13);
            this.txtServiceLogonUser.TabIndex = 5;
            // 
            // btnUninstallService
            // 
            this.btnUninstallService.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnUninstallService.Enabled = false;
            this.btnUninstallService.Location = new System.Drawing.Point(580, 34);
            this.btnUninstallService.Name = "btnUninstallService";
            this.btnUninstallService.Size = new System.Drawing.Size(90, 21);
            this.btnUninstallService.TabIndex = 1;
            this.btnUninstallService.Text = "Uninstall";
            this.btnUninstallService.UseVisualStyleBackColor = true;
            this.btnUninstallService.Click += new System.EventHandler(this.btnUninstallService_Click);
            // 
            // txtServiceFolder
            // 
            this.txtServiceFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtServiceFolder.Location = new System.Drawing.Point(83, 130);
            this.txtServiceFolder.Name = "txtServiceFolder";
            this.txtServiceFolder.ReadOnly = true;
            this.txtServiceFolder.Size = new System.Drawing.Size(320, 20);
            this.txtServiceFolder.TabIndex = 6;
            // 
            // txtServiceStartupType
            // 
            this.txtServiceStartupType.Location = new System.Drawing.Point(83, 95);
            this.txtServiceStartupType.Name = "txtServiceStartupType";
            this.txtServiceStartupType.Size = new System.Drawing.Size(116, 13);
            this.txtServiceStartupType.TabIndex = 4;
            // 
            // btnInstallService
            // 
            this.btnInstallService.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnInstallService.Location = new System.Drawing.Point(580, 12);
            this.btnInstallService.Name = "btnInstallService";
            this.btnInstallService.Size = new System.Drawing.Size(90, 21);
            this.btnInstallService.TabIndex = 0;
            this.btnInstallService.Text = "Install";
            this.btnInstallService.UseVisualStyleBackColor = true;
            this.btnInstallService.Click += new System.EventHandler(this.btnInstallService_Click);
            // 
            // lblClusterHostInfo
            // 
            this.lblClusterHostInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblClusterHostInfo.ForeColor = System.Drawing.Color.DarkRed;
            this.lblClusterHostInfo.Location = new System.Drawing.Point(176, 38);
            this.lblClusterHostInfo.Name = "lblClusterHostInfo";
            this.lblClusterHostInfo.Size = new System.Drawing.Size(391, 73);
            this.lblClusterHostInfo.TabIndex = 24;
            this.lblClusterHostInfo.Text = "label2";
            this.lblClusterHostInfo.Visible = false;
            // 
            // btnRefresh
            // 
            this.btnRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRefresh.Location = new System.Drawing.Point(585, 164);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(100, 23);
            this.btnRefresh.TabIndex = 5;
            this.btnRefresh.Text = "Refresh";
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // grdServices
            // 
            this.grdServices.AllowUserToAddRows = false;
            this.grdServices.AllowUserToDeleteRows = false;
            this.grdServices.AllowUserToResizeRows = false;
            this.grdServices.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grdServices.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.grdServices.BackgroundColor = System.Drawing.Color.White;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.grdServices.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.grdServices.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.LightSkyBlue;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.grdServices.DefaultCellStyle = dataGridViewCellStyle2;
            this.grdServices.Location = new System.Drawing.Point(8, 31);
            this.grdServices.MultiSelect = false;
            this.grdServices.Name = "grdServices";
            this.grdServices.ReadOnly = true;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.grdServices.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.grdServices.RowHeadersVisible = false;
            this.grdServices.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.grdServices.ShowEditingIcon = false;
            this.grdServices.Size = new System.Drawing.Size(567, 128);
            this.grdServices.TabIndex = 0;
            this.grdServices.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.grdServices_CellFormatting);
            this.grdServices.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.grdServices_CellMouseClick);
            this.grdServices.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.grdServices_CellMouseDoubleClick);
            this.grdServices.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.grdServices_DataError);
            this.grdServices.SelectionChanged += new System.EventHandler(this.grdServices_SelectionChanged);
            // 
            // panel4
            // 
            this.panel4.BackColor = System.Drawing.Color.LightGray;
            this.panel4.Controls.Add(this.pbxProgressWait);
            this.panel4.Controls.Add(this.pictureBox4);
            this.panel4.Controls.Add(this.label9);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel4.Location = new System.Drawing.Point(0, 0);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(698, 25);
            this.panel4.TabIndex = 0;
            // 
            // pbxProgressWait
            // 
            this.pbxProgressWait.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pbxProgressWait.Image = SharedResourcesAdmin.ProgressWait;
            this.pbxProgressWait.Location = new System.Drawing.Point(671, 5);
            this.pbxProgressWait.Margin = new System.Windows.Forms.Padding(0);
            this.pbxProgressWait.Name = "pbxProgressWait";
            this.pbxProgressWait.Size = new System.Drawing.Size(16, 16);
            this.pbxProgressWait.TabIndex = 2;
            this.pbxProgressWait.TabStop = false;
            // 
            // pictureBox4
            // 
            this.pictureBox4.Image = SharedResourcesAdmin.SqlService16x16;
            this.pictureBox4.Location = new System.Drawing.Point(6, 5);
            this.pictureBox4.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBox4.Name = "pictureBox4";
            this.pictureBox4.Size = new System.Drawing.Size(16, 16);
            this.pictureBox4.TabIndex = 1;
            this.pictureBox4.TabStop = false;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.BackColor = System.Drawing.Color.Transparent;
            this.label9.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label9.Location = new System.Drawing.Point(26, 5);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(187, 14);
            this.label9.TabIndex = 0;
            this.label9.Text = "SQL Data Collection Services";
            // 
            // pnlResults
            // 
            this.pnlResults.BackColor = System.Drawing.Color.White;
            this.pnlResults.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlResults.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlResults.Location = new System.Drawing.Point(0, 0);
            this.pnlResults.Name = "pnlResults";
            this.pnlResults.Padding = new System.Windows.Forms.Padding(1);
            this.pnlResults.Size = new System.Drawing.Size(150, 46);
            this.pnlResults.TabIndex = 0;
            // 
            // ctxGridMenu
            // 
            this.ctxGridMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsInstallAll,
            this.tsUninstallAll,
            this.tsStartAll,
            this.tsStopAll,
            this.tsRestartAll,
            this.toolStripSeparator16,
            this.tsRefresh,
            this.toolStripSeparator17,
            this.tsInstall,
            this.tsUninstall,
            this.tsStart,
            this.tsStop,
            this.tsPause,
            this.tsRestart,
            this.toolStripSeparator18,
            this.tsProperties});
            this.ctxGridMenu.Name = "ctxGridMenu";
            this.ctxGridMenu.Size = new System.Drawing.Size(138, 308);
            this.ctxGridMenu.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.ctxGridMenu_ItemClicked);
            // 
            // tsInstallAll
            // 
            this.tsInstallAll.Name = "tsInstallAll";
            this.tsInstallAll.Size = new System.Drawing.Size(137, 22);
            this.tsInstallAll.Text = "Install All";
            // 
            // tsUninstallAll
            // 
            this.tsUninstallAll.Name = "tsUninstallAll";
            this.tsUninstallAll.Size = new System.Drawing.Size(137, 22);
            this.tsUninstallAll.Text = "Uninstall All";
            // 
            // tsStartAll
            // 
            this.tsStartAll.Name = "tsStartAll";
            this.tsStartAll.Size = new System.Drawing.Size(137, 22);
            this.tsStartAll.Text = "Start All";
            // 
            // tsStopAll
            // 
            this.tsStopAll.Name = "tsStopAll";
            this.tsStopAll.Size = new System.Drawing.Size(137, 22);
            this.tsStopAll.Text = "Stop All";
            // 
            // tsRestartAll
            // 
            this.tsRestartAll.Name = "tsRestartAll";
            this.tsRestartAll.Size = new System.Drawing.Size(137, 22);
            this.tsRestartAll.Text = "Restart All";
            // 
            // toolStripSeparator16
            // 
            this.toolStripSeparator16.Name = "toolStripSeparator16";
            this.toolStripSeparator16.Size = new System.Drawing.Size(134, 6);
            // 
            // tsRefresh
            // 
            this.tsRefresh.Name = "tsRefresh";
            this.tsRefresh.Size = new System.Drawing.Size(137, 22);
            this.tsRefresh.Text = "Refresh";
            // 
            // toolStripSeparator17
            // 
            this.toolStripSeparator17.Name = "toolStripSeparator17";
            this.toolStripSeparator17.Size = new System.Drawing.Size(134, 6);
            // 
            // tsInstall
            // 
            this.tsInstall.Name = "tsInstall";
            this.tsInstall.Size = new System.Drawing.Size(137, 22);
            this.tsInstall.Text = "Install";
            // 
            // tsUninstall
            // 
            this.tsUninstall.Name = "tsUninstall";
            this.tsUninstall.Size = new System.Drawing.Size(137, 22);
            this.tsUninstall.Text = "Uninstall";
            // 
            // tsStart
            // 
            this.tsStart.Name = "tsStart";
            this.tsStart.Size = new System.Drawing.Size(137, 22);
            this.tsStart.Text = "Start";
            // 
            // tsStop
            // 
            this.tsStop.Name = "tsStop";
            this.tsStop.Size = new System.Drawing.Size(137, 22);
            this.tsStop.Text = "Stop";
            // 
            // tsPause
            // 
            this.tsPause.Name = "tsPause";
            this.tsPause.Size = new System.Drawing.Size(137, 22);
            this.tsPause.Text = "Pause";
            // 
            // tsRestart
            // 
            this.tsRestart.Name = "tsRestart";
            this.tsRestart.Size = new System.Drawing.Size(137, 22);
            this.tsRestart.Text = "Restart";
            // 
            // toolStripSeparator18
            // 
            this.toolStripSeparator18.Name = "toolStripSeparator18";
            this.toolStripSeparator18.Size = new System.Drawing.Size(134, 6);
            // 
            // tsProperties
            // 
            this.tsProperties.Name = "tsProperties";
            this.tsProperties.Size = new System.Drawing.Size(137, 22);
            this.tsProperties.Text = "Properties";
            // 
            // ServicesUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer);
            this.Name = "ServicesUserControl";
            this.Size = new System.Drawing.Size(700, 350);
            this.Load += new System.EventHandler(this.ServicesUserControl_Load);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.pnlContent.ResumeLayout(false);
            this.pnlCommonButtons.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.pnlServiceStatusButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbxServiceStatus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdServices)).EndInit();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbxProgressWait)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
            this.ctxGridMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.Panel pnlContent;
        private System.Windows.Forms.Panel pnlResults;
        private System.Windows.Forms.Button btnUninstallAll;
        private System.Windows.Forms.Button btnInstallAll;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.PictureBox pictureBox4;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.DataGridView grdServices;
        private System.Windows.Forms.PictureBox pbxProgressWait;
        private System.Windows.Forms.Button btnStopAll;
        private System.Windows.Forms.Button btnStartAll;
        private System.Windows.Forms.Button btnRefresh;
        private System.Windows.Forms.Button btnRestartAll;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Panel pnlServiceStatusButtons;
        private System.Windows.Forms.Button btnPauseService;
        private System.Windows.Forms.Button btnStartService;
        private System.Windows.Forms.Button btnRestartService;
        private System.Windows.Forms.Button btnStopService;
        private System.Windows.Forms.Button btnProperties;
        private System.Windows.Forms.Button btnOpenServicesConsole;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Button btnOpenLogFile;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label txtServicePort;
        private System.Windows.Forms.Button btnOpenRunningFolder;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label txtServiceVersion;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label txtServiceStatus;
        private System.Windows.Forms.Label txtServiceName;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.PictureBox pbxServiceStatus;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label txtServiceLogonUser;
        private System.Windows.Forms.Button btnUninstallService;
        private System.Windows.Forms.TextBox txtServiceFolder;
        private System.Windows.Forms.Label txtServiceStartupType;
        private System.Windows.Forms.Button btnInstallService;
        private System.Windows.Forms.Label lblClusterHostInfo;
        private System.Windows.Forms.Panel pnlCommonButtons;
        private System.Windows.Forms.ContextMenuStrip ctxGridMenu;
        private System.Windows.Forms.ToolStripMenuItem tsInstallAll;
        private System.Windows.Forms.ToolStripMenuItem tsUninstallAll;
        private System.Windows.Forms.ToolStripMenuItem tsStartAll;
        private System.Windows.Forms.ToolStripMenuItem tsStopAll;
        private System.Windows.Forms.ToolStripMenuItem tsRestartAll;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator16;
        private System.Windows.Forms.ToolStripMenuItem tsRefresh;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator17;
        private System.Windows.Forms.ToolStripMenuItem tsInstall;
        private System.Windows.Forms.ToolStripMenuItem tsUninstall;
        private System.Windows.Forms.ToolStripMenuItem tsStart;
        private System.Windows.Forms.ToolStripMenuItem tsStop;
        private System.Windows.Forms.ToolStripMenuItem tsPause;
        private System.Windows.Forms.ToolStripMenuItem tsRestart;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator18;
        private System.Windows.Forms.ToolStripMenuItem tsProperties;
    }
}

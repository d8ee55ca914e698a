using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TeltaTia
{
    partial class ProgressForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private PictureBox ctrlPictureBox;
        private TableLayoutPanel tableLayoutPanel1;
        private Label ctrlMessageLabelRow1;
        private Label ctrlMessageLabelRow2;
        private ProgressBar ctrlProgressBar;
        private TableLayoutPanel tableLayoutPanel2;
        private Button btnCancel;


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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ctrlMessageLabelRow1 = new System.Windows.Forms.Label();
            this.ctrlProgressBar = new System.Windows.Forms.ProgressBar();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.ctrlMessageLabelRow2 = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.ctrlPictureBox = new System.Windows.Forms.PictureBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ctrlPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // ctrlMessageLabelRow1
            // 
            this.ctrlMessageLabelRow1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.ctrlMessageLabelRow1.AutoEllipsis = true;
            this.ctrlMessageLabelRow1.Location = new System.Drawing.Point(3, 0);
            this.ctrlMessageLabelRow1.Name = "ctrlMessageLabelRow1";
            this.ctrlMessageLabelRow1.Size = new System.Drawing.Size(484, 18);
            this.ctrlMessageLabelRow1.TabIndex = 0;
            this.ctrlMessageLabelRow1.Text = "label1";
            this.ctrlMessageLabelRow1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ctrlProgressBar
            // 
            this.ctrlProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.ctrlProgressBar.Location = new System.Drawing.Point(2, 38);
            this.ctrlProgressBar.Margin = new System.Windows.Forms.Padding(2);
            this.ctrlProgressBar.Name = "ctrlProgressBar";
            this.ctrlProgressBar.Size = new System.Drawing.Size(486, 10);
            this.ctrlProgressBar.TabIndex = 1;
            this.ctrlProgressBar.Visible = false;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.ctrlPictureBox, 0, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(4, 4);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(540, 85);
            this.tableLayoutPanel1.TabIndex = 2;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.ctrlMessageLabelRow1, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.ctrlMessageLabelRow2, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.ctrlProgressBar, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.btnCancel, 0, 3);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(40, 4);
            this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0, 0, 10, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 4;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(490, 76);
            this.tableLayoutPanel2.TabIndex = 3;
            // 
            // ctrlMessageLabelRow2
            // 
            this.ctrlMessageLabelRow2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.ctrlMessageLabelRow2.AutoEllipsis = true;
            this.ctrlMessageLabelRow2.Location = new System.Drawing.Point(3, 18);
            this.ctrlMessageLabelRow2.Name = "ctrlMessageLabelRow2";
            this.ctrlMessageLabelRow2.Size = new System.Drawing.Size(484, 18);
            this.ctrlMessageLabelRow2.TabIndex = 2;
            this.ctrlMessageLabelRow2.Text = "label2";
            this.ctrlMessageLabelRow2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnCancel
            // 
            this.btnCancel.Cursor = System.Windows.Forms.Cursors.Default;
            this.btnCancel.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCancel.Location = new System.Drawing.Point(415, 53);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Visible = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // ctrlPictureBox
            // 
            this.ctrlPictureBox.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.ctrlPictureBox.Location = new System.Drawing.Point(4, 26);
            this.ctrlPictureBox.Name = "ctrlPictureBox";
            this.ctrlPictureBox.Size = new System.Drawing.Size(32, 32);
            this.ctrlPictureBox.TabIndex = 3;
            this.ctrlPictureBox.TabStop = false;
            // 
            // ProgressForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(548, 93);
            this.ControlBox = false;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Cursor = System.Windows.Forms.Cursors.Default;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximumSize = new System.Drawing.Size(550, 95);
            this.Name = "ProgressForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ctrlPictureBox)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}

namespace ProductionTool
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.txtLog = new System.Windows.Forms.TextBox();
            this.btnQuit = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.label8 = new System.Windows.Forms.Label();
            this.txtProxy = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.btnRemove = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.lstIP = new System.Windows.Forms.ListBox();
            this.label6 = new System.Windows.Forms.Label();
            this.txtRemoteUrl = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtSystemUrl = new System.Windows.Forms.TextBox();
            this.chkRemote = new System.Windows.Forms.CheckBox();
            this.lblOptions = new System.Windows.Forms.Label();
            this.btnStart = new System.Windows.Forms.Button();
            this.chkSystem = new System.Windows.Forms.CheckBox();
            this.btnCheck = new System.Windows.Forms.Button();
            this.txtIP = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.lnkMigHint = new System.Windows.Forms.LinkLabel();
            this.btnMigCheckDest = new System.Windows.Forms.Button();
            this.btnMigCheckSource = new System.Windows.Forms.Button();
            this.btnMigStart = new System.Windows.Forms.Button();
            this.txtMigDestIP = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.txtMigSourceIP = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.btnInstallLicense = new System.Windows.Forms.Button();
            this.txtLicensePath = new System.Windows.Forms.TextBox();
            this.btnLicenseCheck = new System.Windows.Forms.Button();
            this.btnLicense = new System.Windows.Forms.Button();
            this.txtLicense = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.dlgOpen = new System.Windows.Forms.OpenFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.Image = global::ProductionTool.Properties.Resources.logo;
            this.pictureBox1.Location = new System.Drawing.Point(417, 44);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(142, 46);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Location = new System.Drawing.Point(15, 71);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(64, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "4.0.24.0219";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(12, 44);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(178, 24);
            this.label2.TabIndex = 4;
            this.label2.Text = "Maintenance Tool";
            // 
            // txtLog
            // 
            this.txtLog.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.txtLog.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtLog.Location = new System.Drawing.Point(0, 517);
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.ReadOnly = true;
            this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtLog.Size = new System.Drawing.Size(573, 103);
            this.txtLog.TabIndex = 8;
            // 
            // btnQuit
            // 
            this.btnQuit.Location = new System.Drawing.Point(484, 485);
            this.btnQuit.Name = "btnQuit";
            this.btnQuit.Size = new System.Drawing.Size(75, 23);
            this.btnQuit.TabIndex = 16;
            this.btnQuit.Text = "Exit";
            this.btnQuit.UseVisualStyleBackColor = true;
            this.btnQuit.Click += new System.EventHandler(this.btnQuit_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Location = new System.Drawing.Point(16, 100);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(543, 379);
            this.tabControl1.TabIndex = 24;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.label8);
            this.tabPage1.Controls.Add(this.txtProxy);
            this.tabPage1.Controls.Add(this.label7);
            this.tabPage1.Controls.Add(this.btnRemove);
            this.tabPage1.Controls.Add(this.btnAdd);
            this.tabPage1.Controls.Add(this.lstIP);
            this.tabPage1.Controls.Add(this.label6);
            this.tabPage1.Controls.Add(this.txtRemoteUrl);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Controls.Add(this.txtSystemUrl);
            this.tabPage1.Controls.Add(this.chkRemote);
            this.tabPage1.Controls.Add(this.lblOptions);
            this.tabPage1.Controls.Add(this.btnStart);
            this.tabPage1.Controls.Add(this.chkSystem);
            this.tabPage1.Controls.Add(this.btnCheck);
            this.tabPage1.Controls.Add(this.txtIP);
            this.tabPage1.Controls.Add(this.label4);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(535, 353);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Software Update";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.BackColor = System.Drawing.Color.Transparent;
            this.label8.Location = new System.Drawing.Point(19, 28);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(52, 13);
            this.label8.TabIndex = 41;
            this.label8.Text = "Proxy Url:";
            // 
            // txtProxy
            // 
            this.txtProxy.Location = new System.Drawing.Point(171, 25);
            this.txtProxy.Name = "txtProxy";
            this.txtProxy.Size = new System.Drawing.Size(260, 20);
            this.txtProxy.TabIndex = 40;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.BackColor = System.Drawing.Color.Transparent;
            this.label7.Location = new System.Drawing.Point(23, 224);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(94, 13);
            this.label7.TabIndex = 39;
            this.label7.Text = "Check IP address:";
            // 
            // btnRemove
            // 
            this.btnRemove.Location = new System.Drawing.Point(437, 166);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(75, 23);
            this.btnRemove.TabIndex = 38;
            this.btnRemove.Text = "Remove";
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(437, 137);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(75, 23);
            this.btnAdd.TabIndex = 37;
            this.btnAdd.Text = "Add";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // lstIP
            // 
            this.lstIP.FormattingEnabled = true;
            this.lstIP.Location = new System.Drawing.Point(171, 139);
            this.lstIP.Name = "lstIP";
            this.lstIP.Size = new System.Drawing.Size(145, 69);
            this.lstIP.TabIndex = 36;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.BackColor = System.Drawing.Color.Transparent;
            this.label6.Location = new System.Drawing.Point(19, 87);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(126, 13);
            this.label6.TabIndex = 35;
            this.label6.Text = "Repository Url \"Remote\":";
            // 
            // txtRemoteUrl
            // 
            this.txtRemoteUrl.Location = new System.Drawing.Point(171, 84);
            this.txtRemoteUrl.Name = "txtRemoteUrl";
            this.txtRemoteUrl.Size = new System.Drawing.Size(260, 20);
            this.txtRemoteUrl.TabIndex = 34;
            this.txtRemoteUrl.Text = "https://download.example/appstore";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Location = new System.Drawing.Point(19, 61);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(123, 13);
            this.label1.TabIndex = 31;
            this.label1.Text = "Repository Url \"System\":";
            // 
            // txtSystemUrl
            // 
            this.txtSystemUrl.Location = new System.Drawing.Point(171, 58);
            this.txtSystemUrl.Name = "txtSystemUrl";
            this.txtSystemUrl.Size = new System.Drawing.Size(260, 20);
            this.txtSystemUrl.TabIndex = 30;
            this.txtSystemUrl.Text = "https://download.example/system";
            // 
            // chkRemote
            // 
            this.chkRemote.AutoSize = true;
            this.chkRemote.Location = new System.Drawing.Point(171, 297);
            this.chkRemote.Name = "chkRemote";
            this.chkRemote.Size = new System.Drawing.Size(111, 17);
            this.chkRemote.TabIndex = 29;
            this.chkRemote.Text = "\"Remote\" Update";
            this.chkRemote.UseVisualStyleBackColor = true;
            // 
            // lblOptions
            // 
            this.lblOptions.AutoSize = true;
            this.lblOptions.BackColor = System.Drawing.Color.Transparent;
            this.lblOptions.Location = new System.Drawing.Point(23, 256);
            this.lblOptions.Name = "lblOptions";
            this.lblOptions.Size = new System.Drawing.Size(53, 13);
            this.lblOptions.TabIndex = 28;
            this.lblOptions.Text = "Optionen:";
            // 
            // btnStart
            // 
            this.btnStart.Enabled = false;
            this.btnStart.Location = new System.Drawing.Point(437, 271);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(75, 23);
            this.btnStart.TabIndex = 27;
            this.btnStart.Text = "Start";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // chkSystem
            // 
            this.chkSystem.AutoSize = true;
            this.chkSystem.Location = new System.Drawing.Point(171, 271);
            this.chkSystem.Name = "chkSystem";
            this.chkSystem.Size = new System.Drawing.Size(108, 17);
            this.chkSystem.TabIndex = 26;
            this.chkSystem.Text = "\"System\" Update";
            this.chkSystem.UseVisualStyleBackColor = true;
            // 
            // btnCheck
            // 
            this.btnCheck.Location = new System.Drawing.Point(437, 224);
            this.btnCheck.Name = "btnCheck";
            this.btnCheck.Size = new System.Drawing.Size(75, 23);
            this.btnCheck.TabIndex = 24;
            this.btnCheck.Text = "Check";
            this.btnCheck.UseVisualStyleBackColor = true;
            this.btnCheck.Click += new System.EventHandler(this.btnCheck_Click);
            // 
            // txtIP
            // 
            this.txtIP.Location = new System.Drawing.Point(322, 139);
            this.txtIP.Name = "txtIP";
            this.txtIP.Size = new System.Drawing.Size(109, 20);
            this.txtIP.TabIndex = 23;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.BackColor = System.Drawing.Color.Transparent;
            this.label4.Location = new System.Drawing.Point(19, 142);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(60, 13);
            this.label4.TabIndex = 22;
            this.label4.Text = "IP address:";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.lnkMigHint);
            this.tabPage2.Controls.Add(this.btnMigCheckDest);
            this.tabPage2.Controls.Add(this.btnMigCheckSource);
            this.tabPage2.Controls.Add(this.btnMigStart);
            this.tabPage2.Controls.Add(this.txtMigDestIP);
            this.tabPage2.Controls.Add(this.label10);
            this.tabPage2.Controls.Add(this.txtMigSourceIP);
            this.tabPage2.Controls.Add(this.label9);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new System.Drawing.Size(535, 353);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Migration";
            this.tabPage2.UseVisualStyleBackColor = true;
            this.tabPage2.Click += new System.EventHandler(this.tabPage2_Click);
            // 
            // lnkMigHint
            // 
            this.lnkMigHint.AutoSize = true;
            this.lnkMigHint.Location = new System.Drawing.Point(17, 18);
            this.lnkMigHint.Name = "lnkMigHint";
            this.lnkMigHint.Size = new System.Drawing.Size(124, 13);
            this.lnkMigHint.TabIndex = 52;
            this.lnkMigHint.TabStop = true;
            this.lnkMigHint.Text = "Migration hints, read first!";
            this.lnkMigHint.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkMigHint_LinkClicked);
            // 
            // btnMigCheckDest
            // 
            this.btnMigCheckDest.Location = new System.Drawing.Point(301, 103);
            this.btnMigCheckDest.Name = "btnMigCheckDest";
            this.btnMigCheckDest.Size = new System.Drawing.Size(75, 22);
            this.btnMigCheckDest.TabIndex = 50;
            this.btnMigCheckDest.Text = "Check";
            this.btnMigCheckDest.UseVisualStyleBackColor = true;
            this.btnMigCheckDest.Click += new System.EventHandler(this.btnMigCheckDest_Click);
            // 
            // btnMigCheckSource
            // 
            this.btnMigCheckSource.Location = new System.Drawing.Point(301, 62);
            this.btnMigCheckSource.Name = "btnMigCheckSource";
            this.btnMigCheckSource.Size = new System.Drawing.Size(75, 23);
            this.btnMigCheckSource.TabIndex = 49;
            this.btnMigCheckSource.Text = "Check";
            this.btnMigCheckSource.UseVisualStyleBackColor = true;
            this.btnMigCheckSource.Click += new System.EventHandler(this.btnMigCheckSource_Click);
            // 
            // btnMigStart
            // 
            this.btnMigStart.Enabled = false;
            this.btnMigStart.Location = new System.Drawing.Point(167, 141);
            this.btnMigStart.Name = "btnMigStart";
            this.btnMigStart.Size = new System.Drawing.Size(99, 23);
            this.btnMigStart.TabIndex = 48;
            this.btnMigStart.Text = "Start Migration";
            this.btnMigStart.UseVisualStyleBackColor = true;
            this.btnMigStart.Click += new System.EventHandler(this.btnMigStart_Click);
            // 
            // txtMigDestIP
            // 
            this.txtMigDestIP.Location = new System.Drawing.Point(167, 104);
            this.txtMigDestIP.Name = "txtMigDestIP";
            this.txtMigDestIP.Size = new System.Drawing.Size(128, 20);
            this.txtMigDestIP.TabIndex = 47;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.BackColor = System.Drawing.Color.Transparent;
            this.label10.Location = new System.Drawing.Point(15, 107);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(76, 13);
            this.label10.TabIndex = 46;
            this.label10.Text = "Destination IP:";
            // 
            // txtMigSourceIP
            // 
            this.txtMigSourceIP.Location = new System.Drawing.Point(167, 64);
            this.txtMigSourceIP.Name = "txtMigSourceIP";
            this.txtMigSourceIP.Size = new System.Drawing.Size(128, 20);
            this.txtMigSourceIP.TabIndex = 45;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.BackColor = System.Drawing.Color.Transparent;
            this.label9.Location = new System.Drawing.Point(15, 67);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(57, 13);
            this.label9.TabIndex = 44;
            this.label9.Text = "Source IP:";
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.btnInstallLicense);
            this.tabPage3.Controls.Add(this.txtLicensePath);
            this.tabPage3.Controls.Add(this.btnLicenseCheck);
            this.tabPage3.Controls.Add(this.btnLicense);
            this.tabPage3.Controls.Add(this.txtLicense);
            this.tabPage3.Controls.Add(this.label5);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(535, 353);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "System License";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // btnInstallLicense
            // 
            this.btnInstallLicense.Enabled = false;
            this.btnInstallLicense.Location = new System.Drawing.Point(116, 104);
            this.btnInstallLicense.Name = "btnInstallLicense";
            this.btnInstallLicense.Size = new System.Drawing.Size(99, 23);
            this.btnInstallLicense.TabIndex = 56;
            this.btnInstallLicense.Text = "Install license";
            this.btnInstallLicense.UseVisualStyleBackColor = true;
            this.btnInstallLicense.Click += new System.EventHandler(this.btnInstallLicense_Click);
            // 
            // txtLicensePath
            // 
            this.txtLicensePath.Location = new System.Drawing.Point(116, 68);
            this.txtLicensePath.Name = "txtLicensePath";
            this.txtLicensePath.Size = new System.Drawing.Size(128, 20);
            this.txtLicensePath.TabIndex = 55;
            // 
            // btnLicenseCheck
            // 
            this.btnLicenseCheck.Location = new System.Drawing.Point(250, 29);
            this.btnLicenseCheck.Name = "btnLicenseCheck";
            this.btnLicenseCheck.Size = new System.Drawing.Size(99, 22);
            this.btnLicenseCheck.TabIndex = 54;
            this.btnLicenseCheck.Text = "Check";
            this.btnLicenseCheck.UseVisualStyleBackColor = true;
            this.btnLicenseCheck.Click += new System.EventHandler(this.btnLicenseCheck_Click);
            // 
            // btnLicense
            // 
            this.btnLicense.Enabled = false;
            this.btnLicense.Location = new System.Drawing.Point(250, 66);
            this.btnLicense.Name = "btnLicense";
            this.btnLicense.Size = new System.Drawing.Size(99, 23);
            this.btnLicense.TabIndex = 53;
            this.btnLicense.Text = "Select license";
            this.btnLicense.UseVisualStyleBackColor = true;
            this.btnLicense.Click += new System.EventHandler(this.btnLicense_Click);
            // 
            // txtLicense
            // 
            this.txtLicense.Location = new System.Drawing.Point(116, 30);
            this.txtLicense.Name = "txtLicense";
            this.txtLicense.Size = new System.Drawing.Size(128, 20);
            this.txtLicense.TabIndex = 52;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.BackColor = System.Drawing.Color.Transparent;
            this.label5.Location = new System.Drawing.Point(20, 33);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(76, 13);
            this.label5.TabIndex = 51;
            this.label5.Text = "Destination IP:";
            // 
            // dlgOpen
            // 
            this.dlgOpen.FileName = "openFileDialog1";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::ProductionTool.Properties.Resources.body_hintergrund2;
            this.ClientSize = new System.Drawing.Size(573, 620);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.btnQuit);
            this.Controls.Add(this.txtLog);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Solberix Workplace Maintenance Tool";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtLog;
        private System.Windows.Forms.Button btnQuit;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.Button btnRemove;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.ListBox lstIP;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox txtRemoteUrl;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtSystemUrl;
        private System.Windows.Forms.CheckBox chkRemote;
        private System.Windows.Forms.Label lblOptions;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.CheckBox chkSystem;
        private System.Windows.Forms.Button btnCheck;
        private System.Windows.Forms.TextBox txtIP;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox txtProxy;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Button btnMigStart;
        private System.Windows.Forms.TextBox txtMigDestIP;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox txtMigSourceIP;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Button btnMigCheckDest;
        private System.Windows.Forms.Button btnMigCheckSource;
        private System.Windows.Forms.LinkLabel lnkMigHint;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.Button btnLicenseCheck;
        private System.Windows.Forms.Button btnLicense;
        private System.Windows.Forms.TextBox txtLicense;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button btnInstallLicense;
        private System.Windows.Forms.TextBox txtLicensePath;
        private System.Windows.Forms.OpenFileDialog dlgOpen;
    }
}

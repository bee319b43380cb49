/*
 * Runs a maintenance scan of a parking site from a Windows Forms window. On load it reads a remote
 * version string and may launch an updater. It then requires an authentication dialog, and a Yes
 * result from that dialog hides the Admin tab. The start button minimizes the window and runs
 * StartScan on a new thread. That thread asks for the parking name and technician, tests SFTP,
 * adds a log row, builds a MySQL connection from the Database fields, fills a Parking from the
 * Admin-tab settings, saves data, downloads logs and opens DataForm. runningScan, keyed by the TCP
 * IP text, blocks a second scan of an address while one is open.
 */
namespace MaintenanceTool
{
    using MaintenanceTool.Classe;
    using MaintenanceTool.Classe.Connection;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows.Forms;

    public class MainForm : Form
    {
        private IContainer components;
        private ImageList imageList1;
        /// <summary>
        /// Replaced by each Start_MySQL call, then handed to GetElement, Save.SavePlanes and
        /// DataForm for that scan.
        /// </summary>
        private MySQL mysql;
        /// <summary>
        /// Compared with the remote version in CheckVersion and shown in the title bar with three
        /// decimals.
        /// </summary>
        private float version = 1.102f;
        /// <summary>
        /// IP texts of scans in progress. An entry is added only after the SFTP test succeeds, and
        /// removed when DataForm closes or the scan throws.
        /// </summary>
        private List<string> runningScan = new List<string>();
        /// <summary>
        /// Holds only the most recently started scan thread; starting another replaces the
        /// reference without touching the earlier thread.
        /// </summary>
        private Thread threadScan;
        private TabControl tabControl_Scan;
        private TabPage tabPage_scanSettings;
        private GroupBox groupBox_scanRange;
        private Label label9;
        private Label label8;
        private Label label7;
        private Label label6;
        private Label label5;
        private NumericUpDown numericUpDown_scanLineMax;
        private NumericUpDown numericUpDown_scanConMax;
        private NumericUpDown numericUpDown_scanConMin;
        private NumericUpDown numericUpDown_scanLineMin;
        private Label label18;
        private PictureBox pictureBox1;
        private Button button_startScan;
        private GroupBox groupBox2;
        private Label label4;
        private ComboBox comboBox_Connection;
        private GroupBox groupBox1;
        private TextBox textBox_scanDatabasePassword;
        private Label label16;
        private TextBox textBox_scanDatabaseUser;
        private TextBox textBox_scanDatabaseDatabase;
        private Label label15;
        private Label label14;
        private TextBox textBox_scanDatabasePort;
        private Label label3;
        private TextBox textBox_scanDatabaseIP;
        private Label label2;
        private GroupBox groupBox_TCP;
        private TextBox textBox_scanSshPort;
        private Label label24;
        private TextBox textBox_scanTcpPassword;
        private Label label23;
        private TextBox textBox_scanTcpIP;
        private Label label1;
        private TabPage tabPage_scanAdmin;
        private GroupBox groupBox3;
        private ComboBox comboBox_Speed;
        private GroupBox groupBox7;
        private NumericUpDown calibrationRetry;
        private Label label13;
        private NumericUpDown numericUpDown_packetTimeout;
        private Label label21;
        private GroupBox groupBox6;
        private CheckBox checkBox_scanCalibrationFc;
        private CheckBox checkBox_scanCalibration;
        private GroupBox groupBox4;
        private Label label22;
        private Label label20;
        private Label label19;
        private Label label17;
        private Label label12;
        private Label label11;
        private Label label10;
        private NumericUpDown fcsensorPacket;
        private NumericUpDown zalnorioPacket;
        private NumericUpDown vmssortiePacket;
        private NumericUpDown vmsPacket;
        private NumericUpDown blePacket;
        private NumericUpDown sensorPacket;
        private NumericUpDown concentratorPacket;
        private TabPage tabPage3;
        public DataGridView dataGridView_Log;
        private DataGridViewTextBoxColumn Column5;
        private DataGridViewTextBoxColumn Column1;
        private DataGridViewTextBoxColumn Column2;
        private DataGridViewTextBoxColumn Column3;
        private DataGridViewTextBoxColumn Column4;
        private DataGridViewTextBoxColumn Column6;

        public MainForm()
        {
            this.InitializeComponent();
        }

        private void button_startScan_Click(object sender, EventArgs e)
        {
            // The check uses the raw TCP IP text, so the same address typed differently would not
            // match.
            if (this.runningScan.Contains(this.textBox_scanTcpIP.Text))
            {
                MessageBox.Show("One scan already running on the parking: " + this.textBox_scanTcpIP.Text);
            }
            else
            {
                // The window is minimized before the worker starts; StartScan restores it through
                // Invoke when it finishes or fails.
                base.WindowState = FormWindowState.Minimized;
                this.threadScan = new Thread(new ThreadStart(this.StartScan));
                this.threadScan.Start();
            }
        }

        private void comboBox_Connection_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The index follows the Items order {"LOCAL", "VPN"}: LOCAL sets the packet timeout to
            // 500 and VPN sets it to 1000, both inside that control's 80–1000 range.
            int[] timeouts = new int[] { 500, 1000 };
            this.numericUpDown_packetTimeout.Value = timeouts[this.comboBox_Connection.SelectedIndex];
        }

        private void comboBox_Speed_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The index follows {"FAST", "NORMAL", "LONG"}. For example, NORMAL (index 1, chosen
            // at load) sets the concentrator to 100 and every device type to 30. LONG's 200 equals
            // the concentrator control's Maximum.
            int[] concentratorPackets = new int[] { 50, 100, 200 };
            int[] devicePackets = new int[] { 10, 30, 50 };
            this.concentratorPacket.Value = concentratorPackets[this.comboBox_Speed.SelectedIndex];
            this.sensorPacket.Value = devicePackets[this.comboBox_Speed.SelectedIndex];
            this.blePacket.Value = devicePackets[this.comboBox_Speed.SelectedIndex];
            this.vmsPacket.Value = devicePackets[this.comboBox_Speed.SelectedIndex];
            this.vmssortiePacket.Value = devicePackets[this.comboBox_Speed.SelectedIndex];
            this.zalnorioPacket.Value = devicePackets[this.comboBox_Speed.SelectedIndex];
            this.fcsensorPacket.Value = devicePackets[this.comboBox_Speed.SelectedIndex];
        }

        private void textBox_IP_Filter(object sender, KeyPressEventArgs e)
        {
            // Control characters such as Backspace still pass. Any other key that is not a digit
            // or '.' is discarded by setting Handled. This handler is attached to both IP text
            // boxes.
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && e.KeyChar != '.')
            {
                e.Handled = true;
            }
        }

        public bool CheckVersion()
        {
            SplashScreen.ShowSplashScreen();
            SplashScreen.UpdateAction("Checking for new version ...");
            string version = this.GetVersion();
            // GetVersion returns null on any download failure; startup then continues after a
            // three-second notice instead of blocking.
            if (version == null)
            {
                SplashScreen.UpdateAction("No internet connectivity...");
                Thread.Sleep(3000);
                SplashScreen.CloseForm();
                return true;
            }
            // Example: a remote "1.200" becomes "1,200", and then "1.200" again for invariant
            // parsing, giving 1.2 > 1.102. That launches AutoUpdater with "1,200" and returns
            // false so Form1_Load closes the window. An unparsable string falls through and
            // returns true.
            version = version.Replace(".", ",");
            float newVersion;
            if (float.TryParse(version.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out newVersion) && newVersion > this.version)
            {
                Process.Start("AutoUpdater.exe", version);
                SplashScreen.CloseForm();
                return false;
            }
            SplashScreen.CloseForm();
            return true;
        }

        private void DeleteFolder(string path)
        {
            Directory.Delete(path, true);
        }

        private void Download()
        {
            string script = string.Empty;
            string path = Assembly.GetExecutingAssembly().CodeBase.Replace("file:///", string.Empty).Replace("/", @"\");
            script = script + "@ECHO OFF" + Environment.NewLine;
            script = script + "ping 127.0.0.1 > nul" + Environment.NewLine;
            script = script + "echo j | del /F ";
            script = script + path + Environment.NewLine;
            script = script + @"SET ""FILENAME=%~dp0\MaintenanceTool.exe""" + Environment.NewLine;
            script = script + "bitsadmin.exe /transfer \"MaintenanceTool\" https://updates.example/MaintenanceTool/MaintenanceTool.exe \"%FILENAME%\"" + Environment.NewLine;
            script = script + "start MaintenanceTool.exe" + Environment.NewLine;
            script = script + "echo j | del deleteMyProgram.bat" + Environment.NewLine;
            File.WriteAllText("deleteMyProgram.bat", script);
            new Process { StartInfo = { CreateNoWindow = true, WindowStyle = ProcessWindowStyle.Hidden, FileName = "deleteMyProgram.bat" } }.Start();
        }

        private bool Ask_Information(Parking parking)
        {
            QuestionForm form = new QuestionForm();
            DialogResult result = form.ShowDialog();
            // Any result other than OK or Abort shows the dialog again. Abort sets this form's
            // DialogResult and returns false so StartScan does nothing. OK copies the two answers
            // into the parking.
            if (result != DialogResult.OK)
            {
                if (result != DialogResult.Abort)
                {
                    return this.Ask_Information(parking);
                }
                base.DialogResult = DialogResult.OK;
                return false;
            }
            parking.name = form.textBox_answer.Text;
            parking.technicien = form.textBox_technicien.Text;
            return true;
        }

        private void DownloadLogFile(string path, SFTP sftpClient)
        {
            sftpClient.Connect();
            // Walks back from today (i = 0) through 59 days earlier. Each date yields two files,
            // "Excepts yyyy-MM-dd.txt" and "Logs yyyy-MM-dd.txt", so up to 120 downloads land
            // under the save path's /Logs folder.
            for (int i = 0; i < 60; i++)
            {
                DateTime time = DateTime.Now.AddDays(-i);
                string dayFile = time.Year.ToString("D4") + "-" + time.Month.ToString("D2") + "-" + time.Day.ToString("D2") + ".txt";
                string fileName = "Excepts " + dayFile;
                string remotePath = "/home/master/master2pc/Logs/" + fileName;
                SplashScreen.UpdateAction("Downloading logs: " + fileName);
                sftpClient.DownloadFile(remotePath, path, "/Logs/" + fileName);
                fileName = "Logs " + dayFile;
                remotePath = "/home/master/master2pc/Logs/" + fileName;
                SplashScreen.UpdateAction("Downloading logs: " + fileName);
                sftpClient.DownloadFile(remotePath, path, "/Logs/" + fileName);
            }
            sftpClient.Close();
        }

        private void Fill_Parking_Object(Parking parking)
        {
            // A fresh MySQL object is built from the current Database text boxes on every scan, so
            // edits between scans take effect.
            this.Start_MySQL();
            // The Zalnorio control's value is stored in the afalinkPacket field. Line and
            // concentrator bounds come from the Range group on the Settings tab.
            ElementData data = new ElementData
            {
                concentratorPacket = (int)this.concentratorPacket.Value,
                sensorPacket = (int)this.sensorPacket.Value,
                blePacket = (int)this.blePacket.Value,
                vmsPacket = (int)this.vmsPacket.Value,
                vmssortiePacket = (int)this.vmssortiePacket.Value,
                afalinkPacket = (int)this.zalnorioPacket.Value,
                fcsensorPacket = (int)this.fcsensorPacket.Value,
                calibrationRetry = (int)this.calibrationRetry.Value,
                minLine = (int)this.numericUpDown_scanLineMin.Value,
                maxLine = (int)this.numericUpDown_scanLineMax.Value,
                minCon = (int)this.numericUpDown_scanConMin.Value,
                maxCon = (int)this.numericUpDown_scanConMax.Value
            };
            new GetElement(this.mysql).GetParking(parking, data);
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // A false result means the updater was started, so the form closes before
            // authentication.
            if (!this.CheckVersion())
            {
                base.Close();
            }
            else
            {
                Authentification authentification = new Authentification();
                DialogResult result = authentification.ShowDialog();
                // OK and Yes both continue; any other dialog result closes the form.
                switch (result)
                {
                    case DialogResult.OK:
                    case DialogResult.Yes:
                        break;

                    default:
                        base.Close();
                        break;
                }
                // Yes is the reduced access level: the Admin tab is removed, leaving its controls
                // at the defaults set below.
                if (result == DialogResult.Yes)
                {
                    this.tabControl_Scan.TabPages.Remove(this.tabPage_scanAdmin);
                }
                // Setting SelectedIndex raises the change handlers, which seed the packet timeout
                // (500) and the packet counts (NORMAL preset).
                this.comboBox_Connection.SelectedIndex = 0;
                this.comboBox_Speed.SelectedIndex = 1;
                if (!Directory.Exists("Logs"))
                {
                    Directory.CreateDirectory("Logs");
                }
                // The replace keeps a dot separator in cultures that format decimals with a comma,
                // so 1.102 always shows as "1.102".
                base.Text = "MaintenanceTool - Version: " + $"{this.version:0.000}".Replace(",", ".");
            }
        }

        private string GetVersion()
        {
            string version;
            try
            {
                // Tabs, line feeds and carriage returns are stripped so trailing newlines in the
                // remote file don't break parsing. Every exception maps to null.
                version = Regex.Replace(new WebClient().DownloadString("https://updates.example/MaintenanceTool/version"), @"\t|\n|\r", "");
            }
            catch (WebException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
            return version;
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer-owned components, such as the image list, before the base form
            // cleans up its controls.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Numeric bounds use new decimal(int[4]), whose first element is the low
        /// 32 bits, so {0xfe,0,0,0} is 254. Line Min allows 0–1 and Line Max up to 254.
        /// Concentrator Min and Max step by 2 within 2–254. Calibration retry allows 1–30,
        /// defaulting to 15. Packet timeout steps by 10 within 80–1000, and each packet count is at
        /// least 1.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
            this.imageList1 = new ImageList(this.components);
            this.tabControl_Scan = new TabControl();
            this.tabPage_scanSettings = new TabPage();
            this.groupBox_scanRange = new GroupBox();
            this.label9 = new Label();
            this.label8 = new Label();
            this.label7 = new Label();
            this.label6 = new Label();
            this.label5 = new Label();
            this.numericUpDown_scanLineMax = new NumericUpDown();
            this.numericUpDown_scanConMax = new NumericUpDown();
            this.numericUpDown_scanConMin = new NumericUpDown();
            this.numericUpDown_scanLineMin = new NumericUpDown();
            this.label18 = new Label();
            this.pictureBox1 = new PictureBox();
            this.button_startScan = new Button();
            this.groupBox2 = new GroupBox();
            this.label4 = new Label();
            this.comboBox_Connection = new ComboBox();
            this.groupBox1 = new GroupBox();
            this.textBox_scanDatabasePassword = new TextBox();
            this.label16 = new Label();
            this.textBox_scanDatabaseUser = new TextBox();
            this.textBox_scanDatabaseDatabase = new TextBox();
            this.label15 = new Label();
            this.label14 = new Label();
            this.textBox_scanDatabasePort = new TextBox();
            this.label3 = new Label();
            this.textBox_scanDatabaseIP = new TextBox();
            this.label2 = new Label();
            this.groupBox_TCP = new GroupBox();
            this.textBox_scanSshPort = new TextBox();
            this.label24 = new Label();
            this.textBox_scanTcpPassword = new TextBox();
            this.label23 = new Label();
            this.textBox_scanTcpIP = new TextBox();
            this.label1 = new Label();
            this.tabPage_scanAdmin = new TabPage();
            this.groupBox3 = new GroupBox();
            this.comboBox_Speed = new ComboBox();
            this.groupBox7 = new GroupBox();
            this.calibrationRetry = new NumericUpDown();
            this.label13 = new Label();
            this.numericUpDown_packetTimeout = new NumericUpDown();
            this.label21 = new Label();
            this.groupBox6 = new GroupBox();
            this.checkBox_scanCalibrationFc = new CheckBox();
            this.checkBox_scanCalibration = new CheckBox();
            this.groupBox4 = new GroupBox();
            this.label22 = new Label();
            this.label20 = new Label();
            this.label19 = new Label();
            this.label17 = new Label();
            this.label12 = new Label();
            this.label11 = new Label();
            this.label10 = new Label();
            this.fcsensorPacket = new NumericUpDown();
            this.zalnorioPacket = new NumericUpDown();
            this.vmssortiePacket = new NumericUpDown();
            this.vmsPacket = new NumericUpDown();
            this.blePacket = new NumericUpDown();
            this.sensorPacket = new NumericUpDown();
            this.concentratorPacket = new NumericUpDown();
            this.tabPage3 = new TabPage();
            this.dataGridView_Log = new DataGridView();
            this.Column5 = new DataGridViewTextBoxColumn();
            this.Column1 = new DataGridViewTextBoxColumn();
            this.Column2 = new DataGridViewTextBoxColumn();
            this.Column3 = new DataGridViewTextBoxColumn();
            this.Column4 = new DataGridViewTextBoxColumn();
            this.Column6 = new DataGridViewTextBoxColumn();
            this.tabControl_Scan.SuspendLayout();
            this.tabPage_scanSettings.SuspendLayout();
            this.groupBox_scanRange.SuspendLayout();
            ((ISupportInitialize) this.numericUpDown_scanLineMax).BeginInit();
            ((ISupportInitialize) this.numericUpDown_scanConMax).BeginInit();
            ((ISupportInitialize) this.numericUpDown_scanConMin).BeginInit();
            ((ISupportInitialize) this.numericUpDown_scanLineMin).BeginInit();
            ((ISupportInitialize) this.pictureBox1).BeginInit();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox_TCP.SuspendLayout();
            this.tabPage_scanAdmin.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox7.SuspendLayout();
            ((ISupportInitialize) this.calibrationRetry).BeginInit();
            ((ISupportInitialize) this.numericUpDown_packetTimeout).BeginInit();
            this.groupBox6.SuspendLayout();
            this.groupBox4.SuspendLayout();
            ((ISupportInitialize) this.fcsensorPacket).BeginInit();
            ((ISupportInitialize) this.zalnorioPacket).BeginInit();
            ((ISupportInitialize) this.vmssortiePacket).BeginInit();
            ((ISupportInitialize) this.vmsPacket).BeginInit();
            ((ISupportInitialize) this.blePacket).BeginInit();
            ((ISupportInitialize) this.sensorPacket).BeginInit();
            ((ISupportInitialize) this.concentratorPacket).BeginInit();
            this.tabPage3.SuspendLayout();
            ((ISupportInitialize) this.dataGridView_Log).BeginInit();
            base.SuspendLayout();
            this.imageList1.ImageStream = (ImageListStreamer) resources.GetObject("imageList1.ImageStream");
            this.imageList1.TransparentColor = Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "settings.png");
            this.imageList1.Images.SetKeyName(1, "key.png");
            this.imageList1.Images.SetKeyName(2, "wishlist.png");
            this.tabControl_Scan.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left) | (AnchorStyles.Top | AnchorStyles.Right);
            this.tabControl_Scan.Controls.Add(this.tabPage_scanSettings);
            this.tabControl_Scan.Controls.Add(this.tabPage_scanAdmin);
            this.tabControl_Scan.Controls.Add(this.tabPage3);
            this.tabControl_Scan.ImageList = this.imageList1;
            this.tabControl_Scan.Location = new Point(13, 13);
            this.tabControl_Scan.Margin = new System.Windows.Forms.Padding(4);
            this.tabControl_Scan.Multiline = true;
            this.tabControl_Scan.Name = "tabControl_Scan";
            this.tabControl_Scan.SelectedIndex = 0;
            this.tabControl_Scan.Size = new Size(0x458, 480);
            this.tabControl_Scan.SizeMode = TabSizeMode.Fixed;
            this.tabControl_Scan.TabIndex = 1;
            this.tabPage_scanSettings.Controls.Add(this.groupBox_scanRange);
            this.tabPage_scanSettings.Controls.Add(this.pictureBox1);
            this.tabPage_scanSettings.Controls.Add(this.button_startScan);
            this.tabPage_scanSettings.Controls.Add(this.groupBox2);
            this.tabPage_scanSettings.Controls.Add(this.groupBox1);
            this.tabPage_scanSettings.Controls.Add(this.groupBox_TCP);
            this.tabPage_scanSettings.ImageIndex = 0;
            this.tabPage_scanSettings.Location = new Point(4, 0x19);
            this.tabPage_scanSettings.Margin = new System.Windows.Forms.Padding(4);
            this.tabPage_scanSettings.Name = "tabPage_scanSettings";
            this.tabPage_scanSettings.Padding = new System.Windows.Forms.Padding(4);
            this.tabPage_scanSettings.Size = new Size(0x450, 0x1c3);
            this.tabPage_scanSettings.TabIndex = 0;
            this.tabPage_scanSettings.Text = "Settings";
            this.tabPage_scanSettings.UseVisualStyleBackColor = true;
            this.groupBox_scanRange.Controls.Add(this.label9);
            this.groupBox_scanRange.Controls.Add(this.label8);
            this.groupBox_scanRange.Controls.Add(this.label7);
            this.groupBox_scanRange.Controls.Add(this.label6);
            this.groupBox_scanRange.Controls.Add(this.label5);
            this.groupBox_scanRange.Controls.Add(this.numericUpDown_scanLineMax);
            this.groupBox_scanRange.Controls.Add(this.numericUpDown_scanConMax);
            this.groupBox_scanRange.Controls.Add(this.numericUpDown_scanConMin);
            this.groupBox_scanRange.Controls.Add(this.numericUpDown_scanLineMin);
            this.groupBox_scanRange.Controls.Add(this.label18);
            this.groupBox_scanRange.Location = new Point(0x2c5, 0x6d);
            this.groupBox_scanRange.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.groupBox_scanRange.Name = "groupBox_scanRange";
            this.groupBox_scanRange.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.groupBox_scanRange.Size = new Size(0x185, 0x60);
            this.groupBox_scanRange.TabIndex = 12;
            this.groupBox_scanRange.TabStop = false;
            this.groupBox_scanRange.Text = "Range";
            this.label9.AutoSize = true;
            this.label9.Location = new Point(0xee, 0x21);
            this.label9.Name = "label9";
            this.label9.Size = new Size(0x25, 0x11);
            this.label9.TabIndex = 12;
            this.label9.Text = "Max:";
            this.label8.AutoSize = true;
            this.label8.Location = new Point(110, 0x1f);
            this.label8.Name = "label8";
            this.label8.Size = new Size(0x22, 0x11);
            this.label8.TabIndex = 11;
            this.label8.Text = "Min:";
            this.label7.AutoSize = true;
            this.label7.Location = new Point(6, 0x20);
            this.label7.Name = "label7";
            this.label7.Size = new Size(0x4a, 0x11);
            this.label7.TabIndex = 10;
            this.label7.Text = "COM Line:";
            this.label6.AutoSize = true;
            this.label6.Location = new Point(0xee, 0x41);
            this.label6.Name = "label6";
            this.label6.Size = new Size(0x25, 0x11);
            this.label6.TabIndex = 9;
            this.label6.Text = "Max:";
            this.label5.AutoSize = true;
            this.label5.Location = new Point(110, 0x41);
            this.label5.Name = "label5";
            this.label5.Size = new Size(0x22, 0x11);
            this.label5.TabIndex = 8;
            this.label5.Text = "Min:";
            int[] bits = new int[4];
            bits[0] = 0xfe;
            this.numericUpDown_scanLineMax.Location = new Point(0x119, 0x1f);
            this.numericUpDown_scanLineMax.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.numericUpDown_scanLineMax.Maximum = new decimal(bits);
            this.numericUpDown_scanLineMax.Name = "numericUpDown_scanLineMax";
            this.numericUpDown_scanLineMax.Size = new Size(0x40, 0x16);
            this.numericUpDown_scanLineMax.TabIndex = 6;
            int[] numArray2 = new int[4];
            numArray2[0] = 0xfe;
            this.numericUpDown_scanLineMax.Value = new decimal(numArray2);
            int[] numArray3 = new int[4];
            numArray3[0] = 2;
            this.numericUpDown_scanConMax.Increment = new decimal(numArray3);
            this.numericUpDown_scanConMax.Location = new Point(0x119, 0x3f);
            this.numericUpDown_scanConMax.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            int[] numArray4 = new int[4];
            numArray4[0] = 0xfe;
            this.numericUpDown_scanConMax.Maximum = new decimal(numArray4);
            int[] numArray5 = new int[4];
            numArray5[0] = 2;
            this.numericUpDown_scanConMax.Minimum = new decimal(numArray5);
            this.numericUpDown_scanConMax.Name = "numericUpDown_scanConMax";
            this.numericUpDown_scanConMax.Size = new Size(0x40, 0x16);
            this.numericUpDown_scanConMax.TabIndex = 7;
            int[] numArray6 = new int[4];
            numArray6[0] = 0xfe;
            this.numericUpDown_scanConMax.Value = new decimal(numArray6);
            int[] numArray7 = new int[4];
            numArray7[0] = 2;
            this.numericUpDown_scanConMin.Increment = new decimal(numArray7);
            this.numericUpDown_scanConMin.Location = new Point(0x99, 0x3f);
            this.numericUpDown_scanConMin.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            int[] numArray8 = new int[4];
            numArray8[0] = 0xfe;
            this.numericUpDown_scanConMin.Maximum = new decimal(numArray8);
            int[] numArray9 = new int[4];
            numArray9[0] = 2;
            this.numericUpDown_scanConMin.Minimum = new decimal(numArray9);
            this.numericUpDown_scanConMin.Name = "numericUpDown_scanConMin";
            this.numericUpDown_scanConMin.Size = new Size(0x40, 0x16);
            this.numericUpDown_scanConMin.TabIndex = 5;
            int[] numArray10 = new int[4];
            numArray10[0] = 2;
            this.numericUpDown_scanConMin.Value = new decimal(numArray10);
            this.numericUpDown_scanLineMin.Location = new Point(0x99, 0x1f);
            this.numericUpDown_scanLineMin.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            int[] numArray11 = new int[4];
            numArray11[0] = 1;
            this.numericUpDown_scanLineMin.Maximum = new decimal(numArray11);
            this.numericUpDown_scanLineMin.Name = "numericUpDown_scanLineMin";
            this.numericUpDown_scanLineMin.Size = new Size(0x40, 0x16);
            this.numericUpDown_scanLineMin.TabIndex = 4;
            this.label18.AutoSize = true;
            this.label18.Location = new Point(6, 0x41);
            this.label18.Name = "label18";
            this.label18.Size = new Size(0x5e, 0x11);
            this.label18.TabIndex = 1;
            this.label18.Text = "Concentrator:";
            this.pictureBox1.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left) | (AnchorStyles.Top | AnchorStyles.Right);
            this.pictureBox1.BackgroundImageLayout = ImageLayout.None;
            this.pictureBox1.Image = (Image) resources.GetObject("pictureBox1.Image");
            this.pictureBox1.Location = new Point(8, 0x115);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(4);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(0x440, 0xa5);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 6;
            this.pictureBox1.TabStop = false;
            this.button_startScan.BackColor = Color.SeaGreen;
            this.button_startScan.FlatStyle = FlatStyle.Flat;
            this.button_startScan.Image = Properties.Resources.power;
            this.button_startScan.Location = new Point(8, 0xd3);
            this.button_startScan.Margin = new System.Windows.Forms.Padding(4);
            this.button_startScan.Name = "button_startScan";
            this.button_startScan.Size = new Size(0x43a, 0x3a);
            this.button_startScan.TabIndex = 4;
            this.button_startScan.TextImageRelation = TextImageRelation.TextBeforeImage;
            this.button_startScan.UseVisualStyleBackColor = false;
            this.button_startScan.Click += new EventHandler(this.button_startScan_Click);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.comboBox_Connection);
            this.groupBox2.Location = new Point(0x2c5, 8);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox2.Size = new Size(0x185, 100);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Connection";
            this.label4.AutoSize = true;
            this.label4.Location = new Point(8, 0x2e);
            this.label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new Size(0x2c, 0x11);
            this.label4.TabIndex = 1;
            this.label4.Text = "Type:";
            this.comboBox_Connection.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox_Connection.FlatStyle = FlatStyle.System;
            this.comboBox_Connection.FormattingEnabled = true;
            this.comboBox_Connection.Items.AddRange(new object[] { "LOCAL", "VPN" });
            this.comboBox_Connection.Location = new Point(0x37, 0x2a);
            this.comboBox_Connection.Margin = new System.Windows.Forms.Padding(4);
            this.comboBox_Connection.Name = "comboBox_Connection";
            this.comboBox_Connection.Size = new Size(0x121, 0x18);
            this.comboBox_Connection.TabIndex = 0;
            this.comboBox_Connection.SelectedIndexChanged += new EventHandler(this.comboBox_Connection_SelectedIndexChanged);
            this.groupBox1.Controls.Add(this.textBox_scanDatabasePassword);
            this.groupBox1.Controls.Add(this.label16);
            this.groupBox1.Controls.Add(this.textBox_scanDatabaseUser);
            this.groupBox1.Controls.Add(this.textBox_scanDatabaseDatabase);
            this.groupBox1.Controls.Add(this.label15);
            this.groupBox1.Controls.Add(this.label14);
            this.groupBox1.Controls.Add(this.textBox_scanDatabasePort);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.textBox_scanDatabaseIP);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Location = new Point(0x11b, 7);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox1.Size = new Size(0x1a3, 0xc6);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Database";
            this.textBox_scanDatabasePassword.Location = new Point(290, 0x4f);
            this.textBox_scanDatabasePassword.Margin = new System.Windows.Forms.Padding(4);
            this.textBox_scanDatabasePassword.Name = "textBox_scanDatabasePassword";
            this.textBox_scanDatabasePassword.Size = new Size(0x71, 0x16);
            this.textBox_scanDatabasePassword.TabIndex = 9;
            this.textBox_scanDatabasePassword.Text = "<db-password>";
            this.textBox_scanDatabasePassword.TextAlign = HorizontalAlignment.Center;
            this.textBox_scanDatabasePassword.UseSystemPasswordChar = true;
            this.label16.AutoSize = true;
            this.label16.Location = new Point(0xd1, 0x52);
            this.label16.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label16.Name = "label16";
            this.label16.Size = new Size(0x49, 0x11);
            this.label16.TabIndex = 8;
            this.label16.Text = "Password:";
            this.textBox_scanDatabaseUser.Location = new Point(0x3a, 0x4f);
            this.textBox_scanDatabaseUser.Margin = new System.Windows.Forms.Padding(4);
            this.textBox_scanDatabaseUser.Name = "textBox_scanDatabaseUser";
            this.textBox_scanDatabaseUser.Size = new Size(0x8f, 0x16);
            this.textBox_scanDatabaseUser.TabIndex = 7;
            this.textBox_scanDatabaseUser.Text = "root";
            this.textBox_scanDatabaseUser.TextAlign = HorizontalAlignment.Center;
            this.textBox_scanDatabaseDatabase.Location = new Point(0x59, 0x80);
            this.textBox_scanDatabaseDatabase.Margin = new System.Windows.Forms.Padding(4);
            this.textBox_scanDatabaseDatabase.Name = "textBox_scanDatabaseDatabase";
            this.textBox_scanDatabaseDatabase.Size = new Size(0x70, 0x16);
            this.textBox_scanDatabaseDatabase.TabIndex = 6;
            this.textBox_scanDatabaseDatabase.Text = "master2pc";
            this.textBox_scanDatabaseDatabase.TextAlign = HorizontalAlignment.Center;
            this.label15.AutoSize = true;
            this.label15.Location = new Point(8, 0x83);
            this.label15.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label15.Name = "label15";
            this.label15.Size = new Size(0x49, 0x11);
            this.label15.TabIndex = 5;
            this.label15.Text = "Database:";
            this.label14.AutoSize = true;
            this.label14.Location = new Point(8, 0x54);
            this.label14.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label14.Name = "label14";
            this.label14.Size = new Size(0x2a, 0x11);
            this.label14.TabIndex = 4;
            this.label14.Text = "User:";
            this.textBox_scanDatabasePort.Location = new Point(290, 0x25);
            this.textBox_scanDatabasePort.Margin = new System.Windows.Forms.Padding(4);
            this.textBox_scanDatabasePort.Name = "textBox_scanDatabasePort";
            this.textBox_scanDatabasePort.Size = new Size(0x71, 0x16);
            this.textBox_scanDatabasePort.TabIndex = 3;
            this.textBox_scanDatabasePort.Text = "3306";
            this.textBox_scanDatabasePort.TextAlign = HorizontalAlignment.Center;
            this.label3.AutoSize = true;
            this.label3.Location = new Point(0xd5, 0x25);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new Size(0x26, 0x11);
            this.label3.TabIndex = 2;
            this.label3.Text = "Port:";
            this.textBox_scanDatabaseIP.Location = new Point(0x3a, 0x22);
            this.textBox_scanDatabaseIP.Margin = new System.Windows.Forms.Padding(4);
            this.textBox_scanDatabaseIP.Name = "textBox_scanDatabaseIP";
            this.textBox_scanDatabaseIP.Size = new Size(0x8f, 0x16);
            this.textBox_scanDatabaseIP.TabIndex = 1;
            this.textBox_scanDatabaseIP.TextAlign = HorizontalAlignment.Center;
            this.textBox_scanDatabaseIP.KeyPress += new KeyPressEventHandler(this.textBox_IP_Filter);
            this.label2.AutoSize = true;
            this.label2.Location = new Point(8, 0x25);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0x18, 0x11);
            this.label2.TabIndex = 0;
            this.label2.Text = "IP:";
            this.groupBox_TCP.Controls.Add(this.textBox_scanSshPort);
            this.groupBox_TCP.Controls.Add(this.label24);
            this.groupBox_TCP.Controls.Add(this.textBox_scanTcpPassword);
            this.groupBox_TCP.Controls.Add(this.label23);
            this.groupBox_TCP.Controls.Add(this.textBox_scanTcpIP);
            this.groupBox_TCP.Controls.Add(this.label1);
            this.groupBox_TCP.Location = new Point(8, 7);
            this.groupBox_TCP.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox_TCP.Name = "groupBox_TCP";
            this.groupBox_TCP.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox_TCP.Size = new Size(267, 0xc4);
            this.groupBox_TCP.TabIndex = 0;
            this.groupBox_TCP.TabStop = false;
            this.groupBox_TCP.Text = "TCP";
            this.textBox_scanSshPort.Location = new Point(0x59, 0x4f);
            this.textBox_scanSshPort.Margin = new System.Windows.Forms.Padding(4);
            this.textBox_scanSshPort.Name = "textBox_scanSshPort";
            this.textBox_scanSshPort.Size = new Size(0x8f, 0x16);
            this.textBox_scanSshPort.TabIndex = 12;
            this.textBox_scanSshPort.Text = "22";
            this.textBox_scanSshPort.TextAlign = HorizontalAlignment.Center;
            this.label24.AutoSize = true;
            this.label24.Location = new Point(8, 0x52);
            this.label24.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label24.Name = "label24";
            this.label24.Size = new Size(0x26, 0x11);
            this.label24.TabIndex = 11;
            this.label24.Text = "Port:";
            this.textBox_scanTcpPassword.Location = new Point(0x59, 0x83);
            this.textBox_scanTcpPassword.Margin = new System.Windows.Forms.Padding(4);
            this.textBox_scanTcpPassword.Name = "textBox_scanTcpPassword";
            this.textBox_scanTcpPassword.Size = new Size(0x8f, 0x16);
            this.textBox_scanTcpPassword.TabIndex = 10;
            this.textBox_scanTcpPassword.Text = "<ssh-password>";
            this.textBox_scanTcpPassword.TextAlign = HorizontalAlignment.Center;
            this.textBox_scanTcpPassword.UseSystemPasswordChar = true;
            this.label23.AutoSize = true;
            this.label23.Location = new Point(8, 0x86);
            this.label23.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label23.Name = "label23";
            this.label23.Size = new Size(0x49, 0x11);
            this.label23.TabIndex = 9;
            this.label23.Text = "Password:";
            this.textBox_scanTcpIP.BackColor = SystemColors.Window;
            this.textBox_scanTcpIP.Location = new Point(0x59, 0x21);
            this.textBox_scanTcpIP.Margin = new System.Windows.Forms.Padding(4);
            this.textBox_scanTcpIP.Name = "textBox_scanTcpIP";
            this.textBox_scanTcpIP.Size = new Size(0x8f, 0x16);
            this.textBox_scanTcpIP.TabIndex = 1;
            this.textBox_scanTcpIP.TextAlign = HorizontalAlignment.Center;
            this.textBox_scanTcpIP.KeyPress += new KeyPressEventHandler(this.textBox_IP_Filter);
            this.label1.AutoSize = true;
            this.label1.Location = new Point(8, 0x25);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x18, 0x11);
            this.label1.TabIndex = 0;
            this.label1.Text = "IP:";
            this.tabPage_scanAdmin.Controls.Add(this.groupBox3);
            this.tabPage_scanAdmin.Controls.Add(this.groupBox7);
            this.tabPage_scanAdmin.Controls.Add(this.groupBox6);
            this.tabPage_scanAdmin.Controls.Add(this.groupBox4);
            this.tabPage_scanAdmin.ImageIndex = 1;
            this.tabPage_scanAdmin.Location = new Point(4, 0x19);
            this.tabPage_scanAdmin.Margin = new System.Windows.Forms.Padding(4);
            this.tabPage_scanAdmin.Name = "tabPage_scanAdmin";
            this.tabPage_scanAdmin.Padding = new System.Windows.Forms.Padding(4);
            this.tabPage_scanAdmin.Size = new Size(0x450, 0x1c3);
            this.tabPage_scanAdmin.TabIndex = 1;
            this.tabPage_scanAdmin.Text = "Admin";
            this.tabPage_scanAdmin.UseVisualStyleBackColor = true;
            this.groupBox3.Controls.Add(this.comboBox_Speed);
            this.groupBox3.Location = new Point(8, 0x166);
            this.groupBox3.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox3.Size = new Size(0xed, 0x69);
            this.groupBox3.TabIndex = 10;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Preset";
            this.comboBox_Speed.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox_Speed.FlatStyle = FlatStyle.System;
            this.comboBox_Speed.FormattingEnabled = true;
            this.comboBox_Speed.IntegralHeight = false;
            this.comboBox_Speed.Items.AddRange(new object[] { "FAST", "NORMAL", "LONG" });
            this.comboBox_Speed.Location = new Point(8, 0x2b);
            this.comboBox_Speed.Margin = new System.Windows.Forms.Padding(4);
            this.comboBox_Speed.Name = "comboBox_Speed";
            this.comboBox_Speed.Size = new Size(0xd3, 0x18);
            this.comboBox_Speed.TabIndex = 1;
            this.comboBox_Speed.SelectedIndexChanged += new EventHandler(this.comboBox_Speed_SelectedIndexChanged);
            this.groupBox7.Controls.Add(this.calibrationRetry);
            this.groupBox7.Controls.Add(this.label13);
            this.groupBox7.Controls.Add(this.numericUpDown_packetTimeout);
            this.groupBox7.Controls.Add(this.label21);
            this.groupBox7.Location = new Point(0xfc, 7);
            this.groupBox7.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.groupBox7.Size = new Size(0xc7, 0x7b);
            this.groupBox7.TabIndex = 3;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = "Timeout";
            this.calibrationRetry.Location = new Point(0x7d, 80);
            this.calibrationRetry.Margin = new System.Windows.Forms.Padding(4);
            int[] numArray13 = new int[4];
            numArray13[0] = 30;
            this.calibrationRetry.Maximum = new decimal(numArray13);
            int[] numArray14 = new int[4];
            numArray14[0] = 1;
            this.calibrationRetry.Minimum = new decimal(numArray14);
            this.calibrationRetry.Name = "calibrationRetry";
            this.calibrationRetry.Size = new Size(0x42, 0x16);
            this.calibrationRetry.TabIndex = 0x10;
            int[] numArray15 = new int[4];
            numArray15[0] = 15;
            this.calibrationRetry.Value = new decimal(numArray15);
            this.label13.AutoSize = true;
            this.label13.Location = new Point(7, 80);
            this.label13.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label13.Name = "label13";
            this.label13.Size = new Size(0x70, 0x11);
            this.label13.TabIndex = 0x11;
            this.label13.Text = "Calibration retry:";
            int[] numArray16 = new int[4];
            numArray16[0] = 10;
            this.numericUpDown_packetTimeout.Increment = new decimal(numArray16);
            this.numericUpDown_packetTimeout.Location = new Point(0x7d, 0x27);
            this.numericUpDown_packetTimeout.Margin = new System.Windows.Forms.Padding(4);
            int[] numArray17 = new int[4];
            numArray17[0] = 0x3e8;
            this.numericUpDown_packetTimeout.Maximum = new decimal(numArray17);
            int[] numArray18 = new int[4];
            numArray18[0] = 80;
            this.numericUpDown_packetTimeout.Minimum = new decimal(numArray18);
            this.numericUpDown_packetTimeout.Name = "numericUpDown_packetTimeout";
            this.numericUpDown_packetTimeout.Size = new Size(0x42, 0x16);
            this.numericUpDown_packetTimeout.TabIndex = 12;
            int[] numArray19 = new int[4];
            numArray19[0] = 500;
            this.numericUpDown_packetTimeout.Value = new decimal(numArray19);
            this.label21.AutoSize = true;
            this.label21.Location = new Point(7, 0x27);
            this.label21.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label21.Name = "label21";
            this.label21.Size = new Size(0x6c, 0x11);
            this.label21.TabIndex = 1;
            this.label21.Text = "Communication:";
            this.groupBox6.Controls.Add(this.checkBox_scanCalibrationFc);
            this.groupBox6.Controls.Add(this.checkBox_scanCalibration);
            this.groupBox6.Location = new Point(0xfd, 0x88);
            this.groupBox6.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox6.Size = new Size(0xc6, 120);
            this.groupBox6.TabIndex = 2;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Calibration";
            this.checkBox_scanCalibrationFc.AutoSize = true;
            this.checkBox_scanCalibrationFc.Checked = true;
            this.checkBox_scanCalibrationFc.CheckState = CheckState.Checked;
            this.checkBox_scanCalibrationFc.Location = new Point(0x17, 0x4c);
            this.checkBox_scanCalibrationFc.Margin = new System.Windows.Forms.Padding(4);
            this.checkBox_scanCalibrationFc.Name = "checkBox_scanCalibrationFc";
            this.checkBox_scanCalibrationFc.Size = new Size(0xa7, 0x15);
            this.checkBox_scanCalibrationFc.TabIndex = 15;
            this.checkBox_scanCalibrationFc.Text = "FC Sensor Calibration";
            this.checkBox_scanCalibrationFc.UseVisualStyleBackColor = true;
            this.checkBox_scanCalibration.AutoSize = true;
            this.checkBox_scanCalibration.Checked = true;
            this.checkBox_scanCalibration.CheckState = CheckState.Checked;
            this.checkBox_scanCalibration.Location = new Point(0x17, 0x2a);
            this.checkBox_scanCalibration.Margin = new System.Windows.Forms.Padding(4);
            this.checkBox_scanCalibration.Name = "checkBox_scanCalibration";
            this.checkBox_scanCalibration.Size = new Size(0x92, 0x15);
            this.checkBox_scanCalibration.TabIndex = 14;
            this.checkBox_scanCalibration.Text = "Sensor Calibration";
            this.checkBox_scanCalibration.UseVisualStyleBackColor = true;
            this.groupBox4.Controls.Add(this.label22);
            this.groupBox4.Controls.Add(this.label20);
            this.groupBox4.Controls.Add(this.label19);
            this.groupBox4.Controls.Add(this.label17);
            this.groupBox4.Controls.Add(this.label12);
            this.groupBox4.Controls.Add(this.label11);
            this.groupBox4.Controls.Add(this.label10);
            this.groupBox4.Controls.Add(this.fcsensorPacket);
            this.groupBox4.Controls.Add(this.zalnorioPacket);
            this.groupBox4.Controls.Add(this.vmssortiePacket);
            this.groupBox4.Controls.Add(this.vmsPacket);
            this.groupBox4.Controls.Add(this.blePacket);
            this.groupBox4.Controls.Add(this.sensorPacket);
            this.groupBox4.Controls.Add(this.concentratorPacket);
            this.groupBox4.Location = new Point(8, 7);
            this.groupBox4.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox4.Size = new Size(0xed, 0x157);
            this.groupBox4.TabIndex = 0;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Packet Number";
            this.label22.AutoSize = true;
            this.label22.Location = new Point(7, 0x113);
            this.label22.Name = "label22";
            this.label22.Size = new Size(0x52, 0x11);
            this.label22.TabIndex = 20;
            this.label22.Text = "FC Sensor: ";
            this.label20.AutoSize = true;
            this.label20.Location = new Point(7, 0xea);
            this.label20.Name = "label20";
            this.label20.Size = new Size(58, 0x11);
            this.label20.TabIndex = 0x13;
            this.label20.Text = "Zalnorio: ";
            this.label19.AutoSize = true;
            this.label19.Location = new Point(7, 0xc3);
            this.label19.Name = "label19";
            this.label19.Size = new Size(0x50, 0x11);
            this.label19.TabIndex = 0x12;
            this.label19.Text = "Vms Sortie:";
            this.label17.AutoSize = true;
            this.label17.Location = new Point(7, 0x9c);
            this.label17.Name = "label17";
            this.label17.Size = new Size(39, 0x11);
            this.label17.TabIndex = 0x11;
            this.label17.Text = "Vms:";
            this.label12.AutoSize = true;
            this.label12.Location = new Point(7, 0x74);
            this.label12.Name = "label12";
            this.label12.Size = new Size(0x20, 0x11);
            this.label12.TabIndex = 0x10;
            this.label12.Text = "Ble:";
            this.label11.AutoSize = true;
            this.label11.Location = new Point(7, 0x4d);
            this.label11.Name = "label11";
            this.label11.Size = new Size(0x3d, 0x11);
            this.label11.TabIndex = 15;
            this.label11.Text = "Sensor: ";
            this.label10.AutoSize = true;
            this.label10.Location = new Point(7, 0x26);
            this.label10.Name = "label10";
            this.label10.Size = new Size(0x62, 0x11);
            this.label10.TabIndex = 14;
            this.label10.Text = "Concentrator: ";
            this.fcsensorPacket.Location = new Point(0x8e, 0x111);
            this.fcsensorPacket.Margin = new System.Windows.Forms.Padding(4);
            int[] numArray21 = new int[4];
            numArray21[0] = 1;
            this.fcsensorPacket.Minimum = new decimal(numArray21);
            this.fcsensorPacket.Name = "fcsensorPacket";
            this.fcsensorPacket.Size = new Size(0x4d, 0x16);
            this.fcsensorPacket.TabIndex = 13;
            int[] numArray22 = new int[4];
            numArray22[0] = 30;
            this.fcsensorPacket.Value = new decimal(numArray22);
            this.zalnorioPacket.Location = new Point(0x8e, 0xe8);
            this.zalnorioPacket.Margin = new System.Windows.Forms.Padding(4);
            int[] numArray24 = new int[4];
            numArray24[0] = 1;
            this.zalnorioPacket.Minimum = new decimal(numArray24);
            this.zalnorioPacket.Name = "zalnorioPacket";
            this.zalnorioPacket.Size = new Size(0x4d, 0x16);
            this.zalnorioPacket.TabIndex = 12;
            int[] numArray25 = new int[4];
            numArray25[0] = 30;
            this.zalnorioPacket.Value = new decimal(numArray25);
            this.vmssortiePacket.Location = new Point(0x8e, 0xc1);
            this.vmssortiePacket.Margin = new System.Windows.Forms.Padding(4);
            int[] numArray27 = new int[4];
            numArray27[0] = 1;
            this.vmssortiePacket.Minimum = new decimal(numArray27);
            this.vmssortiePacket.Name = "vmssortiePacket";
            this.vmssortiePacket.Size = new Size(0x4d, 0x16);
            this.vmssortiePacket.TabIndex = 11;
            int[] numArray28 = new int[4];
            numArray28[0] = 30;
            this.vmssortiePacket.Value = new decimal(numArray28);
            this.vmsPacket.Location = new Point(0x8e, 0x9a);
            this.vmsPacket.Margin = new System.Windows.Forms.Padding(4);
            int[] numArray30 = new int[4];
            numArray30[0] = 1;
            this.vmsPacket.Minimum = new decimal(numArray30);
            this.vmsPacket.Name = "vmsPacket";
            this.vmsPacket.Size = new Size(0x4d, 0x16);
            this.vmsPacket.TabIndex = 10;
            int[] numArray31 = new int[4];
            numArray31[0] = 30;
            this.vmsPacket.Value = new decimal(numArray31);
            this.blePacket.Location = new Point(0x8e, 0x72);
            this.blePacket.Margin = new System.Windows.Forms.Padding(4);
            int[] numArray33 = new int[4];
            numArray33[0] = 1;
            this.blePacket.Minimum = new decimal(numArray33);
            this.blePacket.Name = "blePacket";
            this.blePacket.Size = new Size(0x4d, 0x16);
            this.blePacket.TabIndex = 9;
            int[] numArray34 = new int[4];
            numArray34[0] = 30;
            this.blePacket.Value = new decimal(numArray34);
            this.sensorPacket.Location = new Point(0x8e, 0x4b);
            this.sensorPacket.Margin = new System.Windows.Forms.Padding(4);
            int[] numArray36 = new int[4];
            numArray36[0] = 1;
            this.sensorPacket.Minimum = new decimal(numArray36);
            this.sensorPacket.Name = "sensorPacket";
            this.sensorPacket.Size = new Size(0x4d, 0x16);
            this.sensorPacket.TabIndex = 8;
            int[] numArray37 = new int[4];
            numArray37[0] = 30;
            this.sensorPacket.Value = new decimal(numArray37);
            this.concentratorPacket.Location = new Point(0x8e, 0x24);
            this.concentratorPacket.Margin = new System.Windows.Forms.Padding(4);
            int[] numArray39 = new int[4];
            numArray39[0] = 200;
            this.concentratorPacket.Maximum = new decimal(numArray39);
            int[] numArray40 = new int[4];
            numArray40[0] = 1;
            this.concentratorPacket.Minimum = new decimal(numArray40);
            this.concentratorPacket.Name = "concentratorPacket";
            this.concentratorPacket.Size = new Size(0x4d, 0x16);
            this.concentratorPacket.TabIndex = 7;
            int[] numArray41 = new int[4];
            numArray41[0] = 100;
            this.concentratorPacket.Value = new decimal(numArray41);
            this.tabPage3.Controls.Add(this.dataGridView_Log);
            this.tabPage3.ImageIndex = 2;
            this.tabPage3.Location = new Point(4, 0x19);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new Size(0x450, 0x1c3);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Logs";
            this.tabPage3.UseVisualStyleBackColor = true;
            this.dataGridView_Log.AllowUserToAddRows = false;
            this.dataGridView_Log.AllowUserToDeleteRows = false;
            this.dataGridView_Log.AllowUserToResizeColumns = false;
            this.dataGridView_Log.AllowUserToResizeRows = false;
            this.dataGridView_Log.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left) | (AnchorStyles.Top | AnchorStyles.Right);
            this.dataGridView_Log.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView_Log.BorderStyle = BorderStyle.None;
            this.dataGridView_Log.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView_Log.Columns.AddRange(new DataGridViewColumn[] { this.Column5, this.Column1, this.Column2, this.Column3, this.Column4, this.Column6 });
            this.dataGridView_Log.Location = new Point(0, 0);
            this.dataGridView_Log.Margin = new System.Windows.Forms.Padding(4);
            this.dataGridView_Log.MultiSelect = false;
            this.dataGridView_Log.Name = "dataGridView_Log";
            this.dataGridView_Log.ReadOnly = true;
            this.dataGridView_Log.RowHeadersVisible = false;
            this.dataGridView_Log.ScrollBars = ScrollBars.Vertical;
            this.dataGridView_Log.Size = new Size(0x439, 0x1b7);
            this.dataGridView_Log.TabIndex = 1;
            this.Column5.HeaderText = "Parking";
            this.Column5.Name = "Column5";
            this.Column5.ReadOnly = true;
            this.Column1.FillWeight = 112.3096f;
            this.Column1.HeaderText = "IP";
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column2.FillWeight = 112.3096f;
            this.Column2.HeaderText = "Date";
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            this.Column3.FillWeight = 112.3096f;
            this.Column3.HeaderText = "Hour";
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            this.Column4.FillWeight = 112.3096f;
            this.Column4.HeaderText = "State";
            this.Column4.Name = "Column4";
            this.Column4.ReadOnly = true;
            this.Column6.HeaderText = "Scan delay";
            this.Column6.Name = "Column6";
            this.Column6.ReadOnly = true;
            base.AutoScaleDimensions = new SizeF(8f, 16f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.BackColor = SystemColors.Control;
            base.ClientSize = new Size(0x472, 0x1fa);
            base.Controls.Add(this.tabControl_Scan);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.Icon = (Icon) resources.GetObject("$this.Icon");
            base.Margin = new System.Windows.Forms.Padding(4);
            base.MaximizeBox = false;
            base.Name = "MainForm";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Maintenance Tool";
            base.Load += new EventHandler(this.Form1_Load);
            this.tabControl_Scan.ResumeLayout(false);
            this.tabPage_scanSettings.ResumeLayout(false);
            this.groupBox_scanRange.ResumeLayout(false);
            this.groupBox_scanRange.PerformLayout();
            ((ISupportInitialize) this.numericUpDown_scanLineMax).EndInit();
            ((ISupportInitialize) this.numericUpDown_scanConMax).EndInit();
            ((ISupportInitialize) this.numericUpDown_scanConMin).EndInit();
            ((ISupportInitialize) this.numericUpDown_scanLineMin).EndInit();
            ((ISupportInitialize) this.pictureBox1).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox_TCP.ResumeLayout(false);
            this.groupBox_TCP.PerformLayout();
            this.tabPage_scanAdmin.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            ((ISupportInitialize) this.calibrationRetry).EndInit();
            ((ISupportInitialize) this.numericUpDown_packetTimeout).EndInit();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            ((ISupportInitialize) this.fcsensorPacket).EndInit();
            ((ISupportInitialize) this.zalnorioPacket).EndInit();
            ((ISupportInitialize) this.vmssortiePacket).EndInit();
            ((ISupportInitialize) this.vmsPacket).EndInit();
            ((ISupportInitialize) this.blePacket).EndInit();
            ((ISupportInitialize) this.sensorPacket).EndInit();
            ((ISupportInitialize) this.concentratorPacket).EndInit();
            this.tabPage3.ResumeLayout(false);
            ((ISupportInitialize) this.dataGridView_Log).EndInit();
            base.ResumeLayout(false);
        }

        private void StartScan()
        {
            // Stays null until the IP is registered. If an exception occurs earlier, Remove(null)
            // in the catch just returns false.
            string item = null;
            try
            {
                Parking parking = new Parking();
                if (this.Ask_Information(parking))
                {
                    SplashScreen.ShowSplashScreen();
                    SplashScreen.UpdateAction("SFTP Connection");
                    // The SSH user is fixed. int.Parse throws on a non-numeric port, and the catch
                    // below reports that.
                    SFTP client = new SFTP(this.textBox_scanTcpIP.Text, int.Parse(this.textBox_scanSshPort.Text), "master", this.textBox_scanTcpPassword.Text);
                    // This connection only tests reachability and is closed at once;
                    // DownloadLogFile opens it again later.
                    if (!client.Connect())
                    {
                        SplashScreen.CloseForm();
                        base.Invoke(new Action(() =>
                        {
                            this.WindowState = FormWindowState.Normal;
                        }));
                    }
                    else
                    {
                        client.Close();
                        item = this.textBox_scanTcpIP.Text;
                        this.runningScan.Add(item);
                        // The row is reassigned inside Invoke. Invoke blocks until the UI thread
                        // runs the lambda, so row refers to the added grid row before it is passed
                        // to DataForm.
                        DataGridViewRow row = new DataGridViewRow();
                        this.dataGridView_Log.Invoke(new Action(() =>
                        {
                            row = this.dataGridView_Log.Rows[this.dataGridView_Log.Rows.Add()];
                            row.Cells[0].Value = parking.name;
                            row.Cells[1].Value = this.textBox_scanTcpIP.Text;
                            row.Cells[2].Value = DateTime.Now.Date.Year.ToString("D4") + "-" + DateTime.Now.Date.Month.ToString("D2") + "-" + DateTime.Now.Date.Day.ToString("D2");
                            row.Cells[3].Value = DateTime.Now.Hour.ToString("D2") + ":" + DateTime.Now.Minute.ToString("D2") + ":" + DateTime.Now.Second.ToString("D2");
                            row.Cells[4].Value = "Starting";
                            // The State cell starts red with "Starting". DataForm receives the
                            // same row and can update it.
                            row.Cells[4].Style.BackColor = Color.Red;
                        }));
                        this.Fill_Parking_Object(parking);
                        if (parking != null)
                        {
                            parking.sensorCalibration = this.checkBox_scanCalibration.Checked;
                            parking.fcsensorCalibration = this.checkBox_scanCalibrationFc.Checked;
                            // Calibration flags are set before the save directory is chosen and
                            // the data is saved, so both see the checkbox choices.
                            string savePath = Save.GetSaveDirectory(parking);
                            Save.SavePlanes(parking, this.mysql, savePath);
                            this.DownloadLogFile(savePath, client);
                            SplashScreen.UpdateAction("Starting ...");
                            Thread.Sleep(2000);
                            SplashScreen.CloseForm();
                            // ShowDialog blocks this worker thread until DataForm closes. Only
                            // then is the IP released and the main window restored.
                            new DataForm(this.mysql, parking, this.textBox_scanTcpIP.Text, (int) this.numericUpDown_packetTimeout.Value, savePath, row).ShowDialog();
                            this.runningScan.Remove(item);
                            base.Invoke(new Action(() =>
                            {
                                this.WindowState = FormWindowState.Normal;
                            }));
                        }
                        else
                        {
                            SplashScreen.CloseForm();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The catch closes any splash screen, frees the IP and restores the window, then
                // shows the message in a ShowException dialog on this worker thread.
                SplashScreen.CloseForm();
                this.runningScan.Remove(item);
                base.Invoke(new Action(() =>
                {
                    this.WindowState = FormWindowState.Normal;
                }));
                ShowException showException = new ShowException();
                showException.AppendLine("Scan exception: " + ex.Message, Color.Red);
                showException.ShowDialog();
            }
        }

        private void Start_MySQL()
        {
            // Values go to MySQL as typed; the port is passed as text, not parsed.
            string strServer = this.textBox_scanDatabaseIP.Text;
            string strPort = this.textBox_scanDatabasePort.Text;
            string strDatabase = this.textBox_scanDatabaseDatabase.Text;
            string strUid = this.textBox_scanDatabaseUser.Text;
            string strPassword = this.textBox_scanDatabasePassword.Text;
            this.mysql = new MySQL(strServer, strPort, strDatabase, strUid, strPassword);
        }
    }
}

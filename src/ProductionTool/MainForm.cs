/*
 * Drives maintenance of remote devices over SSH and SFTP through CommUtils: pushing downloaded
 * update packages to a list of IP addresses, copying a database file from one device to another,
 * and uploading a license file. Each tab works in a check-then-act order, where a Check button
 * runs "ls" over SSH and only a non-empty reply enables the next button. For updates,
 * btnStart_Click runs RunDownload once on a pool thread and then RunRescue once per listed
 * address. Those methods read controls through onUi and write the log through addTextLog, which
 * posts to the UI scheduler captured in the constructor. Settings are loaded on Load and saved on
 * FormClosing, with the IP list stored as one comma-joined string.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Renci.SshNet.Sftp;

namespace ProductionTool
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// UI-thread scheduler that addTextLog and clearTextLog queue their control updates onto,
        /// so both can be called from pool threads; it is static, so the most recently constructed
        /// form sets it.
        /// </summary>
        private static TaskScheduler context;
        /// <summary>
        /// Set to true by the Exit button just before the application exits.
        /// </summary>
        private static bool cancelBuild = false;
        /// <summary>
        /// Result of the Docker directory probe in btnCheck_Click for the address being checked;
        /// false makes that address count as not found.
        /// </summary>
        private bool isPinBoxV2 = false;
        /// <summary>
        /// Set after the migration source answered the "ls" probe; Start Migration is enabled only
        /// once this and isDestEnabled are both true.
        /// </summary>
        private bool isSourceEnabled = false;
        private bool isDestEnabled = false;
        private bool isLicenseEnabled = false;

        public MainForm()
        {
            InitializeComponent();
            // Must follow InitializeComponent: creating the first control installs the WinForms
            // synchronization context, and FromCurrentSynchronizationContext throws
            // InvalidOperationException when the thread has none.
            context = TaskScheduler.FromCurrentSynchronizationContext();
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // Settings are loaded first so the fields show stored values; then the Temp folder
            // under the base directory, which the download, update and migration code all use, is
            // created if absent.
            loadConfig();
            try
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory + "Temp";

                if (!Directory.Exists(dir)){ Directory.CreateDirectory(dir);}
            }
            catch (Exception e2)
            {

            }
        }

        /// <summary>
        /// Checks each listed address in order; the first one that gives no "ls" output or lacks
        /// the Docker directory stops the loop and leaves Start disabled. With an empty list the
        /// loop does nothing and Start is enabled at once.
        /// </summary>
        private void btnCheck_Click(object sender, EventArgs e)
        {
            txtLog.Clear();
            btnCheck.Enabled = false;

            try
            {
                var ip = "";
                foreach (var item in lstIP.Items)
                {
                    ip = item.ToString();
                    // An empty reply to "ls" is taken to mean the address cannot be reached.
                    if (CommUtils.RunSshCommand(ip, CommUtils.sshPass, "ls") == "")
                    {
                        btnStart.Enabled = false;
                        MessageBox.Show("A VM/Device with this ip address has not been found: " + ip);
                        btnCheck.Enabled = true;
                        return;
                    }
                    isPinBoxV2 = CommUtils.SftpPathExists(ip, "/usr/local/pinOS/Docker/");
                    if (isPinBoxV2 == false)
                    {
                        btnStart.Enabled = false;
                        MessageBox.Show("VM/Device not found: " + ip);
                        btnCheck.Enabled = true;
                        return;
                    }

                }
                MessageBox.Show("All VM/Device have been found!");
                btnStart.Enabled = true;

            }
            catch (Exception e2)
            {

            }

            btnCheck.Enabled = true;
        }

        /// <summary>
        /// Downloads the selected packages into Temp and judges success only by whether the target
        /// files exist afterwards. The work is synchronous and the returned Task is already
        /// completed, which is why btnStart_Click wraps the call in Task.Run. If the System
        /// download fails, the Remote download is not attempted.
        /// </summary>
        public Task<bool> RunDownload()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory + "Temp";
            string systemDir = "";
            // Control values are read through onUi because this method runs on a pool thread.
            if (onUi(() => chkSystem.Checked))
            {
                systemDir = dir + @"/system";
                if (!Directory.Exists(systemDir)) { Directory.CreateDirectory(systemDir); };

                addTextLog("Download latest System update ...");
                string tmpUrl = onUi(() => txtSystemUrl.Text);
                if (!tmpUrl.EndsWith("/")) { tmpUrl += "/"; };
                tmpUrl = tmpUrl + "update.zip";
                string tmpPath = systemDir + @"/update.zip";
                CommUtils.DownloadFile(tmpUrl, tmpPath, onUi(() => txtProxy.Text));

                if (File.Exists(tmpPath))
                {
                    addTextLog("System update downloaded...");
                }
                else
                {
                    addTextLog("Error while downloading System update!");
                    return Task.FromResult(false);
                }

            }

            if (onUi(() => chkRemote.Checked))
            {
                // Creates Temp again in case it is absent at this point.
                if (!Directory.Exists(dir)) { Directory.CreateDirectory(dir); };

                addTextLog("Download latest Remote update...");
                string baseUrl = onUi(() => txtRemoteUrl.Text);
                if (!baseUrl.EndsWith("/")) { baseUrl += "/"; };
                string tmpUrl = baseUrl + "appstore.xml";
                string tmpPath = dir + @"/appstore.xml";

                CommUtils.DownloadFile(tmpUrl, tmpPath, onUi(() => txtProxy.Text));

                string tarUrl = baseUrl + "Remote.tar";
                string tarPath = dir + @"/Remote.tar";

                CommUtils.DownloadFile(tarUrl, tarPath, onUi(() => txtProxy.Text));


                // Both the XML index and the tar must exist; if either is missing, the whole
                // download counts as failed.
                if (File.Exists(tmpPath) && File.Exists(tarPath))
                {
                    addTextLog("Remote update downloaded...");
                }
                else
                {
                    addTextLog("Error while downloading Remote update!");
                    return Task.FromResult(false);
                }

            }
            return Task.FromResult(true);
        }

        /// <summary>
        /// Pushes the packages that RunDownload left in Temp to one address. A selected package
        /// whose local file is missing is skipped, and the method still returns true. Any exception
        /// shows a message box and returns false, which btnStart_Click records as an overall
        /// failure.
        /// </summary>
        public Task<bool> RunRescue(string ipAddress)
        {
            try
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory + "Temp";
                string systemDir = "";
                if (onUi(() => chkSystem.Checked))
                {
                    systemDir = dir + @"/system";
                    string tmpPath = systemDir + @"/update.zip";

                    if (File.Exists(tmpPath))
                    {

                        addTextLog("Upload System update " + ipAddress + "...");
                        // The old package on the device is removed before the new one is uploaded
                        // to the same path.
                        CommUtils.RunSshCommand(ipAddress, CommUtils.sshPass, "sudo rm /usr/local/pinOS/Update/update.zip");
                        CommUtils.SftpUploadFile(ipAddress, tmpPath, "/usr/local/pinOS/Update/update.zip");

                        addTextLog("Update System " + ipAddress + "...");
                        // Supervisor is stopped first, so the unzip replaces the program's files
                        // while the programs it manages are not running.
                        CommUtils.RunSshCommand(ipAddress, CommUtils.sshPass, "sudo service supervisor stop");
                        CommUtils.RunSshCommand(ipAddress, CommUtils.sshPass, "sudo apt install unzip -y");
                        // The archive is unpacked relative to "/" with -o, so its stored paths
                        // overwrite files in place without prompting.
                        CommUtils.RunSshCommand(ipAddress, CommUtils.sshPass, "sudo unzip -o /usr/local/pinOS/Update/update.zip -d /");
                        CommUtils.RunSshCommand(ipAddress, CommUtils.sshPass, "sudo chmod +x /usr/local/pinApps/system/Solberix.Application.Web.pinApps.System");

                        // Builds the supervisor program section line by line; Environment.NewLine
                        // gives the file the line endings of the machine running this tool.
                        string supervConfig = "[program:pinNetSystem]" + Environment.NewLine;
                        supervConfig = supervConfig + "command=/usr/local/pinApps/system/Solberix.Application.Web.pinApps.System" + Environment.NewLine;
                        supervConfig = supervConfig + "directory=/usr/local/pinApps/system/" + Environment.NewLine;
                        supervConfig = supervConfig + "autostart=true" + Environment.NewLine;
                        supervConfig = supervConfig + "autorestart=true" + Environment.NewLine;
                        supervConfig = supervConfig + "stderr_logfile=/var/log/pinapps-system.err.log" + Environment.NewLine;
                        supervConfig = supervConfig + "stdout_logfile=/var/log/pinapps-system.out.log" + Environment.NewLine;
                        supervConfig = supervConfig + "stdout_logfile_maxbytes=1MB" + Environment.NewLine;
                        supervConfig = supervConfig + "stderr_logfile_maxbytes=1MB" + Environment.NewLine;
                        supervConfig = supervConfig + "environment=ASPNETCORE__ENVIRONMENT=Production" + Environment.NewLine;
                        supervConfig = supervConfig + "stopsignal=INT" + Environment.NewLine;

                        File.WriteAllText(systemDir + @"/pinApps-System.conf", supervConfig);
                        // The config is uploaded to /var/tmp and then copied into conf.d with
                        // sudo, since the SFTP upload has no sudo step.
                        CommUtils.SftpUploadFile(ipAddress, systemDir + @"/pinApps-System.conf", "/var/tmp/pinApps-System.conf");
                        CommUtils.RunSshCommand(ipAddress, CommUtils.sshPass, "sudo cp /var/tmp/pinApps-System.conf /etc/supervisor/conf.d/pinApps-System.conf");
                        CommUtils.RunSshCommand(ipAddress, CommUtils.sshPass, "sudo chmod +x /usr/local/pinApps/system/Solberix.Application.Web.pinApps.System");

                        addTextLog("Restart System " + ipAddress + "...");
                        // Supervisor is started again only after the new files and config are in
                        // place, so it starts the program with the new settings.
                        CommUtils.RunSshCommand(ipAddress, CommUtils.sshPass, "sudo service supervisor start");

                        addTextLog("System Update successful!");
                    }
                }
                if (onUi(() => chkRemote.Checked))
                {
                    string tmpPath = dir + @"/appstore.xml";
                    string tarPath = dir + @"/Remote.tar";
                    // Only the tar file's presence is checked here, although the XML index is
                    // uploaded as well.
                    if (File.Exists(tarPath))
                    {
                        addTextLog("Upload Remote update " + ipAddress + "...");
                        var response = CommUtils.RunSshCommand(ipAddress, CommUtils.sshPass, "docker inspect pinnetremote");
                        CommUtils.SftpUploadFile(ipAddress, tmpPath, "/usr/local/pinOS/Boot/appstore.xml");
                        CommUtils.SftpUploadFile(ipAddress, tarPath, "/usr/local/pinOS/Boot/Remote.tar");

                        addTextLog("Remote can now be installed in SYSTEM with store url <ip> or <domain> !");
                    }

                }

            }
            catch (Exception e)
            {
                MessageBox.Show("An unknown error happened: " + e.Message);
                return Task.FromResult(false);
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Fills the fields from user settings and splits the stored IP list on commas. An empty
        /// stored list still yields one empty entry, because splitting "" gives a single empty
        /// string.
        /// </summary>
        private void loadConfig()
        {
            try
            {
                // Tells CommUtils which key file to use for SSH authentication; this is set on
                // Load, before any button can open a session.
                CommUtils.sshAuthKeyFilePath = AppDomain.CurrentDomain.BaseDirectory + "Solberix.Secure.dll";

                var iplist = Properties.Settings.Default.IpAddress;
                txtSystemUrl.Text = Properties.Settings.Default.SystemUrl;
                txtRemoteUrl.Text = Properties.Settings.Default.RemoteUrl;
                txtProxy.Text = Properties.Settings.Default.Proxy;
                txtMigSourceIP.Text = Properties.Settings.Default.MigSourceIP;
                txtMigDestIP.Text = Properties.Settings.Default.MigDestIP;

                lstIP.Items.Clear();
                string[] words = iplist.Split(',');
                foreach (string word in words)
                {
                    lstIP.Items.Add(word);
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Can be called from any thread: the append is queued to the UI thread and runs after the
        /// caller has moved on. Messages appear in the order they were posted.
        /// </summary>
        private void addTextLog(string msg)
        {
            CancellationToken tkn = Task.Factory.CancellationToken;
            Task.Factory.StartNew(() =>
            {
                txtLog.Text += msg + Environment.NewLine;
                txtLog.SelectionStart = txtLog.Text.Length;
                txtLog.ScrollToCaret();

            }, tkn, TaskCreationOptions.None, context);
        }

        /// <summary>
        /// Reads a control value on the UI thread: btnStart_Click runs RunDownload and RunRescue
        /// on a pool thread.
        /// </summary>
        private T onUi<T>(Func<T> read)
        {
            // InvokeRequired is true off the UI thread; Invoke then blocks until read has run on
            // the UI thread, and its object result is cast back to T.
            return InvokeRequired ? (T)Invoke(read) : read();
        }

        /// <summary>
        /// Replaces the whole log rather than appending, and DoEvents pumps pending messages so the
        /// box repaints during long work on the UI thread; it must be called on the UI thread.
        /// </summary>
        private void addTextLog2(string msg)
        {
            txtLog.Text = msg + Environment.NewLine;
            txtLog.SelectionStart = txtLog.Text.Length;
            txtLog.ScrollToCaret();
            Application.DoEvents();
        }

        /// <summary>
        /// Queued counterpart of clearing txtLog, for use from threads other than the UI thread.
        /// </summary>
        private void clearTextLog()
        {
            CancellationToken tkn = Task.Factory.CancellationToken;
            Task.Factory.StartNew(() => { txtLog.Text = ""; }, tkn, TaskCreationOptions.None, context);
        }

        /// <summary>
        /// Deletes the *.sqlite files directly inside the folder; the Where keeps only files whose
        /// extension is exactly ".sqlite". Attributes are reset to Normal first because File.Delete
        /// fails on read-only files, and a file that still fails is skipped so the rest are
        /// deleted.
        /// </summary>
        private void preRunCleanup(String folder)
        {
            DirectoryInfo di = new DirectoryInfo(folder);
            if (!di.Exists) return;
            foreach (var sqlite in di.GetFiles("*.sqlite")
                .Where(p => p.Extension == ".sqlite").ToArray())
            {
                try
                {
                    sqlite.Attributes = FileAttributes.Normal;
                    File.Delete(sqlite.FullName);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Deletes the folder and everything under it; a missing folder returns at once, and errors
        /// are ignored.
        /// </summary>
        private void postRunCleanup(string folder)
        {
            try
            {
                DirectoryInfo di = new DirectoryInfo(folder);
                if (!di.Exists) return;
                Directory.Delete(folder, true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Application.Exit still raises FormClosing, so the settings are saved on this path too.
        /// </summary>
        private void btnQuit_Click(object sender, EventArgs e)
        {
            cancelBuild = true;
            Application.Exit();
        }

        /// <summary>
        /// Matches the System.Timers.Timer Elapsed signature; it writes the update status of one
        /// fixed address to the console.
        /// </summary>
        private static void OnTimedEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            Console.WriteLine(CommUtils.CheckUpdateStatus("192.168.0.8"));
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                string iplist = "";
                int i = 0;
                foreach (var item in lstIP.Items)
                {
                    if (i > 0) { iplist += ","; };
                    iplist += item.ToString();
                    i++;
                }

                Properties.Settings.Default.IpAddress = iplist;
                Properties.Settings.Default.SystemUrl = txtSystemUrl.Text;
                Properties.Settings.Default.RemoteUrl = txtRemoteUrl.Text;
                Properties.Settings.Default.Proxy = txtProxy.Text;
                Properties.Settings.Default.MigDestIP = txtMigDestIP.Text;
                Properties.Settings.Default.MigSourceIP = txtMigSourceIP.Text;
                Properties.Settings.Default.Save();
            }
            catch (Exception e2)
            {

            }
        }

        /// <summary>
        /// Being async keeps the UI responsive while the pool work runs. It downloads once and
        /// stops if that fails, then updates the addresses one after another, awaiting each. A
        /// failed address sets result to false, but the loop goes on to the rest, and the success
        /// message appears only if every address returned true.
        /// </summary>
        private async void btnStart_Click(object sender, EventArgs e)
        {
            if (chkSystem.Checked == false && chkRemote.Checked == false)
            {
                MessageBox.Show("Please select an option!");
                return;
            }

            txtLog.Text = "";
            // The queued clear is posted before any log messages from RunDownload, so it cannot
            // erase them.
            clearTextLog();

            bool result = true;
            // result is captured by the lambda, set on the pool thread and read here after the
            // await.
            await Task.Run(async () => { result = await RunDownload(); });
            if (result == false)
            {
                return;
            }
            var ip = "";
            foreach (var item in lstIP.Items)
            {
                // ip is reused across iterations, but each Task.Run is awaited before the next
                // assignment, so every lambda sees its own address.
                ip = item.ToString();
                await Task.Run(async () => { if (!await RunRescue(ip)) { result = false; } });
            }

            if (result)
            {
                MessageBox.Show("All updates successful!");
            }
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            if (txtIP.Text != "")
            {
                string item = txtIP.Text;
                if (!lstIP.Items.Contains(item))
                {
                    lstIP.Items.Add(item);
                }
                else
                {
                    MessageBox.Show("IP already exists!");
                }
            }
            else
            {
                MessageBox.Show("Please enter valid IP address!");
            }
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            if (lstIP.SelectedItem != null)
            {
                // A non-null SelectedItem guarantees that SelectedIndex is a valid position.
                lstIP.Items.RemoveAt(lstIP.SelectedIndex);
            }
            else
            {
                MessageBox.Show("Please select item!");
            }
        }

        private void tabPage2_Click(object sender, EventArgs e)
        {

        }

        private void lnkMigHint_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens migration.txt from the startup folder in Notepad.
            System.Diagnostics.Process.Start("notepad.exe", Application.StartupPath + @"/migration.txt");
        }

        /// <summary>
        /// Runs the same "ls" probe on the UI thread, so the form does not respond until SSH
        /// returns; a success enables Start Migration only if the destination has also passed.
        /// </summary>
        private void btnMigCheckSource_Click(object sender, EventArgs e)
        {
            if (CommUtils.RunSshCommand(txtMigSourceIP.Text, CommUtils.sshPass, "ls") == "")
            {
                btnMigStart.Enabled = false;
                MessageBox.Show("A VM/Device with this ip address has not been found: " + txtMigSourceIP.Text);
                return;
            }

            MessageBox.Show("All VM/Device have been found!");
            isSourceEnabled = true;
            if (isSourceEnabled == true && isDestEnabled == true)
            {
                btnMigStart.Enabled = true;
            }
        }

        private void btnMigCheckDest_Click(object sender, EventArgs e)
        {
            if (CommUtils.RunSshCommand(txtMigDestIP.Text, CommUtils.sshPass, "ls") == "")
            {
                btnMigStart.Enabled = false;
                MessageBox.Show("A VM/Device with this ip address has not been found: " + txtMigDestIP.Text);
                return;
            }

            MessageBox.Show("All VM/Device have been found!");
            isDestEnabled = true;
            if (isSourceEnabled == true && isDestEnabled == true)
            {
                btnMigStart.Enabled = true;
            }
        }


        /// <summary>
        /// Copies the remote database file from the source to the destination through Temp, all on
        /// the UI thread. The log lines are queued to that same thread, so they show only after the
        /// handler returns.
        /// </summary>
        private void btnMigStart_Click(object sender, EventArgs e)
        {
            addTextLog("Start migration...");
            string dir = AppDomain.CurrentDomain.BaseDirectory + "Temp";
            addTextLog("Migrate REMOTE...");
            string tmpFile = dir + @"/remote.sqlite";
            // A failed download (shown by SftpDownloadFile) stops here, so an empty or earlier
            // remote.sqlite is not moved over the destination's database.
            if (!CommUtils.SftpDownloadFile(txtMigSourceIP.Text, "/usr/local/pinOS/Docker/mount/remote/remote.sqlite", tmpFile))
            {
                return;
            }
            CommUtils.SftpUploadFile(txtMigDestIP.Text, tmpFile, "/tmp/remote.sqlite");
            // The file is staged in /tmp and then moved into the Docker mount with sudo.
            CommUtils.RunSshCommand(txtMigDestIP.Text, CommUtils.sshPass, "sudo mv /tmp/remote.sqlite /usr/local/pinOS/Docker/mount/remote/remote.sqlite");
            addTextLog("Migration successfully finished!");
            addTextLog("Please restart REMOTE in SYSTEM at " + txtMigDestIP.Text + "!");
        }

        /// <summary>
        /// A successful probe of the license address enables license file selection.
        /// </summary>
        private void btnLicenseCheck_Click(object sender, EventArgs e)
        {
            if (CommUtils.RunSshCommand(txtLicense.Text, CommUtils.sshPass, "ls") == "")
            {
                btnLicense.Enabled = false;
                MessageBox.Show("A VM/Device with this ip address has not been found: " + txtLicense.Text);
                return;
            }

            MessageBox.Show("A VM/Device has been found!");
            isLicenseEnabled = true;
            if (isLicenseEnabled == true)
            {
                btnLicense.Enabled = true;
            }
        }

        /// <summary>
        /// Install is enabled only while a file has been chosen; cancelling the dialog disables it
        /// again.
        /// </summary>
        private void btnLicense_Click(object sender, EventArgs e)
        {
            DialogResult result = dlgOpen.ShowDialog();

            if (result == DialogResult.OK)
            {
                btnInstallLicense.Enabled = true;
                txtLicensePath.Text = dlgOpen.FileName;
            }
            else
            {
                btnInstallLicense.Enabled = false;
            }

        }

        /// <summary>
        /// Removes the old license, uploads the new one to the user's home and copies it into place
        /// with sudo. An exception ends the steps silently, so the log then shows only the upload
        /// message.
        /// </summary>
        private void btnInstallLicense_Click(object sender, EventArgs e)
        {
            var ip = txtLicense.Text;
            try
            {

                addTextLog("Upload System license " + ip + "...");
                CommUtils.RunSshCommand(ip, CommUtils.sshPass, "sudo rm /usr/local/pinRemote/license/system.lic");
                CommUtils.SftpUploadFile(ip, txtLicensePath.Text, "/home/solberix/system.lic");
                CommUtils.RunSshCommand(ip, CommUtils.sshPass, "sudo cp /home/solberix/system.lic /usr/local/pinRemote/license/system.lic");
                addTextLog("System license uploaded!");
            }
            catch
            {
            }
        }

    }
}

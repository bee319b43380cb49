/*
 * Exercises MainForm's button, link and closing handlers end to end by calling them through
 * reflection on a form opened by Ui.Open, while Ui.Boxes closes every message box and returns its
 * texts so a test can assert exactly what a handler reported. Effects on a device are checked in
 * the local folder that Ui.Device maps a device IP and absolute path onto, under the repository's
 * .run directory, and downloads come from the HTTP server at Url. Several tests change shared
 * state (device files, static CommUtils fields, PATH, saved settings) and put it back in finally
 * blocks so later tests start from it.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ProductionTool.Tests
{
    /// <summary>Runs MainForm's handlers against the stand-in devices 127.0.0.1/127.0.0.2 and the
    /// download server 127.0.0.1:8000 (stubs/standins.sh start).</summary>
    public class MainFormTests
    {
        /// <summary>
        /// A path appended to this base that the server lacks, such as "/missing", answers 404,
        /// which the download failure tests rely on.
        /// </summary>
        const string Url = "http://127.0.0.1:8000";

        [Fact]
        public void DeviceListRefusesEmptyAndDuplicateEntriesAndRemovalWithoutSelection()
        {
            using (var form = Ui.Open())
            {
                var list = form.Get<ListBox>("lstIP");
                // The list is reset to one known entry so the duplicate check has something to
                // collide with.
                list.Items.Clear();
                list.Items.Add("127.0.0.1");
                var ip = form.Get<TextBox>("txtIP");

                // An empty address and then one already listed must each be refused with exactly
                // one message; the final Items check proves neither press added anything.
                ip.Text = "";
                Assert.Equal(new[] { "Please enter valid IP address!" }, form.Press("btnAdd_Click"));
                ip.Text = "127.0.0.1";
                Assert.Equal(new[] { "IP already exists!" }, form.Press("btnAdd_Click"));
                // SelectedIndex -1 clears the selection, so btnRemove_Click has nothing to remove.
                list.SelectedIndex = -1;
                Assert.Equal(new[] { "Please select item!" }, form.Press("btnRemove_Click"));
                Assert.Equal(new object[] { "127.0.0.1" }, list.Items.Cast<object>());
            }
        }

        [Fact]
        public void CheckFindsListedDevicesAndNamesOneThatDoesNotAnswer()
        {
            using (var form = Ui.Open())
            {
                var list = form.Get<ListBox>("lstIP");
                var start = form.Get<Button>("btnStart");
                list.Items.Clear();
                list.Items.Add("127.0.0.1");
                Assert.Equal(new[] { "All VM/Device have been found!" }, form.Press("btnCheck_Click"));
                Assert.True(start.Enabled);

                list.Items.Add("127.0.0.9");
                // Assert.Contains over the returned list matches one whole message text, so other
                // boxes may be shown alongside it.
                Assert.Contains("A VM/Device with this ip address has not been found: 127.0.0.9", form.Press("btnCheck_Click"));
                Assert.False(start.Enabled);
            }
        }

        [Fact]
        public void StartInstallsSystemAndRemoteUpdatesOnDevice()
        {
            // Device paths that a System plus Remote install writes; they are deleted first so the
            // later existence checks prove this run created them.
            var installed = new[] { "usr/local/pinApps/system/version.txt", "etc/supervisor/conf.d/pinApps-System.conf",
                "usr/local/pinOS/Boot/appstore.xml", "usr/local/pinOS/Boot/Remote.tar" };
            foreach (var path in installed) File.Delete(Ui.Device("127.0.0.1", path));
            using (var form = Ui.Open())
            {
                // An empty proxy makes the downloads go straight to Url.
                form.Get<TextBox>("txtProxy").Text = "";
                form.Get<TextBox>("txtSystemUrl").Text = form.Get<TextBox>("txtRemoteUrl").Text = Url;
                form.Get<CheckBox>("chkSystem").Checked = form.Get<CheckBox>("chkRemote").Checked = true;

                // Result waits for each task to finish; && skips RunRescue when the download
                // reports false.
                var boxes = Ui.Boxes(() => Assert.True(form.RunDownload().Result && form.RunRescue("127.0.0.1").Result));

                // The collected messages are the failure text, so a failing run shows what the
                // program reported.
                Assert.True(boxes.Count == 0, string.Join(" | ", boxes));
                foreach (var path in installed) Assert.True(File.Exists(Ui.Device("127.0.0.1", path)), path);
                Assert.StartsWith("system update", File.ReadAllText(Ui.Device("127.0.0.1", installed[0])));
                Assert.Contains("[program:pinNetSystem]", File.ReadAllText(Ui.Device("127.0.0.1", installed[1])));
                // Remote.tar must reach the device byte for byte as the server holds it in
                // .run/download.
                Assert.Equal(File.ReadAllBytes(Path.Combine(Ui.Root, ".run/download/Remote.tar")),
                    File.ReadAllBytes(Ui.Device("127.0.0.1", installed[3])));
            }
        }

        [Fact]
        public void StartRefusesWithoutOptionAndStopsWhenDownloadFails()
        {
            using (var form = Ui.Open())
            {
                // With both options cleared btnStart_Click must refuse with a single message.
                form.Get<CheckBox>("chkSystem").Checked = form.Get<CheckBox>("chkRemote").Checked = false;
                Assert.Equal(new[] { "Please select an option!" }, form.Press("btnStart_Click"));

                form.Get<TextBox>("txtProxy").Text = "";
                // result starts true so that Assert.False below also proves the lambda ran and
                // assigned it.
                form.Get<TextBox>("txtSystemUrl").Text = Url + "/missing";
                form.Get<CheckBox>("chkSystem").Checked = true;
                var result = true;
                var boxes = Ui.Boxes(() => result = form.RunDownload().Result);

                Assert.False(result);
                Assert.StartsWith("AN error occured while downloading update: ", Assert.Single(boxes));
                Assert.Contains("(404)", boxes[0]);
            }
        }

        [Fact]
        public void RepositoryTextIsReadFromAnHttpRepository()
        {
            // repoConfigPath is static, so it is saved and restored in finally; pointing it at Url
            // makes DownloadFtpText read appstore.xml over HTTP.
            var saved = CommUtils.repoConfigPath;
            CommUtils.repoConfigPath = Url;
            try { Assert.Equal(File.ReadAllText(Path.Combine(Ui.Root, ".run/download/appstore.xml")), CommUtils.DownloadFtpText("", "", "", "appstore.xml")); }
            finally { CommUtils.repoConfigPath = saved; }
        }

        [Fact]
        public void UpdateStatusOfAnUnreachableDeviceIsNotTheEarlierOne()
        {
            var status = Ui.Device("127.0.0.1", "/usr/local/pinUpdate/status.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(status));
            File.WriteAllText(status, "3\n");
            try
            {
                // The form is unused, but Ui.Open sets the synchronization context and the key
                // file path that CommUtils uses.
                using (Ui.Open())
                {
                    Assert.Equal(3, CommUtils.CheckUpdateStatus("127.0.0.1"));
                    var result = 0;
                    Assert.Single(Ui.Boxes(() => result = CommUtils.CheckUpdateStatus("127.0.0.9")));
                    Assert.Equal(-1, result);
                }
            }
            finally { File.Delete(status); }
        }

        [Fact]
        public void AsyncDownloadReportsAFailedDownload()
        {
            // GetTempFileName creates an empty file, removed in finally whatever happens.
            var file = Path.GetTempFileName();
            try
            {
                using (Ui.Open())
                {
                    var boxes = Ui.Boxes(() =>
                    {
                        CommUtils.DownloadFileAsync(Url + "/missing", file);
                        // DownloadFileAsync returns at once; messages are pumped while
                        // CommUtils.sw runs, for at most 10 s, so work posted back to this thread
                        // runs and the box it shows is caught by Boxes.
                        for (var clock = Stopwatch.StartNew(); CommUtils.sw.IsRunning && clock.ElapsedMilliseconds < 10000; Thread.Sleep(20))
                            Application.DoEvents();
                    });
                    Assert.StartsWith("Download failed: ", Assert.Single(boxes));
                }
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void MigrationCopiesRemoteDatabaseOnceBothDevicesAreFound()
        {
            const string db = "/usr/local/pinOS/Docker/mount/remote/remote.sqlite";
            // The destination copy is removed so that equal bytes afterwards prove the copy
            // happened.
            File.Delete(Ui.Device("127.0.0.2", db));
            using (var form = Ui.Open())
            {
                var start = form.Get<Button>("btnMigStart");
                form.Get<TextBox>("txtMigSourceIP").Text = "127.0.0.1";
                form.Get<TextBox>("txtMigDestIP").Text = "127.0.0.2";

                // btnMigStart stays disabled after only the source check and is enabled once the
                // destination is found too.
                Assert.Equal(new[] { "All VM/Device have been found!" }, form.Press("btnMigCheckSource_Click"));
                Assert.False(start.Enabled);
                Assert.Equal(new[] { "All VM/Device have been found!" }, form.Press("btnMigCheckDest_Click"));
                Assert.True(start.Enabled);

                // A successful migration shows no box; its completion shows only in txtLog, which
                // LogAfter pumps until the line appears or 10 s pass.
                Assert.Empty(form.Press("btnMigStart_Click"));
                Assert.Equal(File.ReadAllBytes(Ui.Device("127.0.0.1", db)), File.ReadAllBytes(Ui.Device("127.0.0.2", db)));
                Assert.Contains("Migration successfully finished!", Ui.LogAfter(form, "Migration successfully finished!"));
            }
        }

        [Fact]
        public void MigrationWithoutSourceDatabaseKeepsTheDestinationOne()
        {
            const string db = "/usr/local/pinOS/Docker/mount/remote/remote.sqlite";
            var source = Ui.Device("127.0.0.1", db);
            // The source database is moved aside (moved back in finally) and the destination given
            // known content, which must survive the migration.
            File.Move(source, source + ".away");
            File.WriteAllText(Ui.Device("127.0.0.2", db), "destination");
            try
            {
                using (var form = Ui.Open())
                {
                    form.Get<TextBox>("txtMigSourceIP").Text = "127.0.0.1";
                    form.Get<TextBox>("txtMigDestIP").Text = "127.0.0.2";
                    // Pressed without the check buttons; the messages are ignored and only the
                    // destination file content is asserted.
                    form.Press("btnMigStart_Click");
                    Assert.Equal("destination", File.ReadAllText(Ui.Device("127.0.0.2", db)));
                }
            }
            finally { File.Move(source + ".away", source); }
        }

        [Fact]
        public void MigrationHintOpensMigrationTxtInNotepad()
        {
            // A unique temp folder holds a shell script named notepad.exe that writes its
            // arguments one per line to args.txt; putting the folder first on PATH makes the
            // handler's notepad start run this script.
            var bin = Path.Combine(Path.GetTempPath(), "notepad-" + Guid.NewGuid().ToString("N"));
            var args = Path.Combine(bin, "args.txt");
            Directory.CreateDirectory(bin);
            // Writing to $0.tmp and then moving it means args.txt appears only when complete, so
            // the polling below never reads a partial file.
            File.WriteAllText(Path.Combine(bin, "notepad.exe"), "#!/bin/sh\nprintf '%s\\n' \"$@\" > \"$0.tmp\" && mv \"$0.tmp\" \"" + args + "\"\n");
            Process.Start("chmod", "+x " + Path.Combine(bin, "notepad.exe")).WaitForExit();
            var path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            try
            {
                using (var form = Ui.Open())
                    Assert.Empty(Ui.Boxes(() => form.Call("lnkMigHint_LinkClicked", null, new LinkLabelLinkClickedEventArgs(null))));
                // The script runs in its own process, so args.txt is polled for up to 200 × 50 ms
                // = 10 s.
                for (int i = 0; i < 200 && !File.Exists(args); i++) Thread.Sleep(50);

                // Application.StartupPath is the folder of the process's exe: the program's own
                // folder when it runs, xunit.console's under this runner; so the shipped copy next
                // to ProductionTool.exe is the one read.
                Assert.Equal(Application.StartupPath + "/migration.txt", File.ReadAllText(args).Trim());
                var shipped = Path.Combine(Path.GetDirectoryName(typeof(MainForm).Assembly.Location), "migration.txt");
                Assert.Contains("The Migration tab copies the REMOTE database", File.ReadAllText(shipped));
            }
            finally
            {
                // PATH is restored and the script folder deleted even when an assertion failed.
                Environment.SetEnvironmentVariable("PATH", path);
                Directory.Delete(bin, true);
            }
        }

        [Fact]
        public void LicenseIsInstalledOnCheckedDevice()
        {
            const string lic = "/usr/local/pinRemote/license/system.lic";
            // Content unique to this run, so a matching device file proves this run's upload.
            var source = Path.GetTempFileName();
            File.WriteAllText(source, "license " + Guid.NewGuid());
            File.Delete(Ui.Device("127.0.0.1", lic));
            try
            {
                using (var form = Ui.Open())
                {
                    form.Get<TextBox>("txtLicense").Text = "127.0.0.1";
                    Assert.Equal(new[] { "A VM/Device has been found!" }, form.Press("btnLicenseCheck_Click"));
                    Assert.True(form.Get<Button>("btnLicense").Enabled);

                    form.Get<TextBox>("txtLicensePath").Text = source;
                    // Installing shows no box; success is reported only in txtLog.
                    Assert.Empty(form.Press("btnInstallLicense_Click"));
                    Assert.Equal(File.ReadAllText(source), File.ReadAllText(Ui.Device("127.0.0.1", lic)));
                    Assert.Contains("System license uploaded!", Ui.LogAfter(form, "System license uploaded!"));
                }
            }
            finally { File.Delete(source); }
        }

        [Fact]
        public void ClosingSavesFieldsThatTheNextStartShows()
        {
            // The six settings' values are saved first and written back with Save in finally,
            // since closing the form persists them beyond this test.
            var settings = (ApplicationSettingsBase)typeof(MainForm).Assembly.GetType("ProductionTool.Properties.Settings")
                .GetProperty("Default").GetValue(null);
            // names has one entry more than fields; the lstIP items are checked on their own
            // instead of through a text box.
            var names = new[] { "IpAddress", "SystemUrl", "RemoteUrl", "Proxy", "MigSourceIP", "MigDestIP" };
            var saved = names.Select(n => settings[n]).ToArray();
            var fields = new[] { "txtSystemUrl", "txtRemoteUrl", "txtProxy", "txtMigSourceIP", "txtMigDestIP" };
            var values = new[] { "http://s.test/system", "http://r.test/remote", "proxy.test:3128", "10.0.0.1", "10.0.0.2" };
            try
            {
                using (var form = Ui.Open())
                {
                    var list = form.Get<ListBox>("lstIP");
                    list.Items.Clear();
                    list.Items.AddRange(new object[] { "10.1.1.1", "10.1.1.2" });
                    for (int i = 0; i < fields.Length; i++) form.Get<TextBox>(fields[i]).Text = values[i];
                    // Calling the closing handler directly saves the fields; the second Ui.Open
                    // runs MainForm_Load, which must show them again.
                    form.Call("MainForm_FormClosing", null, new FormClosingEventArgs(CloseReason.UserClosing, false));
                }
                using (var form = Ui.Open())
                {
                    Assert.Equal(new object[] { "10.1.1.1", "10.1.1.2" }, form.Get<ListBox>("lstIP").Items.Cast<object>());
                    Assert.Equal(values, fields.Select(f => form.Get<TextBox>(f).Text));
                }
            }
            finally
            {
                for (int i = 0; i < names.Length; i++) settings[names[i]] = saved[i];
                settings.Save();
            }
        }

        [Fact]
        public void ProxyParsesHostAndPort()
        {
            // Surrounding spaces are trimmed and host:port becomes an http address; without a port
            // the address keeps the host with port 0, and null, empty or blank text gives no
            // proxy.
            Assert.Equal(new Uri("http://proxy.test:3128/"), Proxy.Get(" proxy.test:3128 ").Address);
            Assert.Equal(0, Proxy.Get("proxy.test").Address.Port);
            Assert.Equal("proxy.test", Proxy.Get("proxy.test").Address.Host);
            foreach (var blank in new[] { null, "", "  " }) Assert.Null(Proxy.Get(blank));
        }
    }
}

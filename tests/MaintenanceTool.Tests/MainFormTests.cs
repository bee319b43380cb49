/*
 * Drives MainForm through its handlers as a user would. The cases are Form1_Load with each sign-in
 * answer, the connection and speed presets with the key filter of the address boxes, and a whole
 * scan from button_startScan_Click against the database and controller on 127.0.0.1. Windows Forms
 * timers answer the dialogs these handlers open. They tick on the test thread, and only while that
 * thread processes messages.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace MaintenanceTool.Tests
{
    public class MainFormTests
    {
        [Fact]
        public void LoadShowsSplashThenSignInRoleChoosesTabsOrClosesForm()
        {
            Ui.Prepare();
            // Each sign-in answer with the tab count expected after it: OK keeps all three tabs
            // including the admin tab, Yes leaves two without it, and Cancel closes the form, so
            // its count is not checked.
            foreach (var (answer, tabs) in new[] { (DialogResult.OK, 3), (DialogResult.Yes, 2), (DialogResult.Cancel, 0) })
            {
                var form = new MainForm();
                var closing = false;
                form.FormClosing += (s, e) => closing = true;
                var splashTexts = new ConcurrentQueue<string>();
                var loaded = false;
                // The splash runs on its own thread and CheckVersion blocks this one, so watch it from a third.
                var watch = new Thread(() =>
                {
                    // Samples the label every 50 ms until Form1_Load returns; a text shown and
                    // replaced between two samples would be missed.
                    while (!loaded)
                    {
                        var splash = typeof(SplashScreen).Get<SplashScreen>("splash");
                        if (splash != null) splashTexts.Enqueue(splash.Get<Label>("label_action").Text);
                        Thread.Sleep(50);
                    }
                }) { IsBackground = true };
                watch.Start();
                using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
                {
                    // Runs while Form1_Load waits in the sign-in dialog; setting DialogResult ends
                    // that dialog with the answer, and Close ends it as Cancel.
                    timer.Tick += (s, e) =>
                    {
                        foreach (var signIn in Application.OpenForms.OfType<Authentification>().ToList())
                            if (answer == DialogResult.Cancel) signIn.Close(); else signIn.DialogResult = answer;
                    };
                    timer.Start();
                    form.Call("Form1_Load", form, EventArgs.Empty);
                }
                // Lets the watcher leave its loop; Join makes sure no sample is added after the
                // asserts read the queue.
                loaded = true;
                watch.Join();

                Assert.Contains("No internet connectivity...", splashTexts);
                // CloseForm sets splash to null, so null here means the load closed the splash it
                // opened.
                Assert.Null(typeof(SplashScreen).Get<SplashScreen>("splash"));
                var pages = form.Get<TabControl>("tabControl_Scan").TabPages;
                if (answer == DialogResult.Cancel)
                    Assert.True(form.IsDisposed || closing, "a cancelled sign-in closes the form");
                else
                {
                    Assert.False(form.IsDisposed || closing);
                    Assert.Equal(tabs, pages.Count);
                    Assert.Equal(answer == DialogResult.OK, pages.Contains(form.Get<TabPage>("tabPage_scanAdmin")));
                }
                form.Dispose();
            }
        }

        [Fact]
        public void ConnectionAndSpeedChoicesSetNumbersAndIpBoxesRefuseLetters()
        {
            using (var form = new MainForm())
            {
                NumericUpDown Number(string name) => form.Get<NumericUpDown>(name);
                var connection = form.Get<ComboBox>("comboBox_Connection");
                // Selecting 1 and then 0 means the second step always changes the selection and so
                // reaches the handler: index 1 must give a 1000 timeout, index 0 500.
                foreach (var (index, timeout) in new[] { (1, 1000), (0, 500) })
                {
                    connection.SelectedIndex = index;
                    Assert.Equal(timeout, Number("numericUpDown_packetTimeout").Value);
                }

                var speed = form.Get<ComboBox>("comboBox_Speed");
                var others = new[] { "sensorPacket", "blePacket", "vmsPacket", "vmssortiePacket", "zalnorioPacket", "fcsensorPacket" };
                // Each preset sets the concentrator box and the six other packet boxes together:
                // FAST 50 and 10, LONG 200 and 50, NORMAL 100 and 30.
                foreach (var (preset, concentrator, other) in new[] { ("FAST", 50, 10), ("LONG", 200, 50), ("NORMAL", 100, 30) })
                {
                    speed.SelectedItem = preset;
                    Assert.Equal(concentrator, Number("concentratorPacket").Value);
                    Assert.All(others, name => Assert.Equal(other, Number(name).Value));
                }

                // Raised the way a key press reaches the box, so only the attached handler can refuse it.
                foreach (var box in new[] { "textBox_scanTcpIP", "textBox_scanDatabaseIP" })
                {
                    // Where is lazy, so the presses happen when string.Concat reads it; a press
                    // counts as refused when the handler sets Handled.
                    var refused = "a1.\bZ-9".Where(c =>
                    {
                        var press = new KeyPressEventArgs(c);
                        form.Get<TextBox>(box).Call("OnKeyPress", press);
                        return press.Handled;
                    });
                    // Of a, 1, '.', backspace, Z, '-' and 9, only the letters and the minus are
                    // refused.
                    Assert.Equal("aZ-", string.Concat(refused));
                }
            }
        }

        [Fact]
        public void StartScanFillsItsLogRowOrShowsWhyItFailed()
        {
            Ui.Prepare();
            // Port "x" must end in the scan's error dialog; 2222 must give a finished scan with a
            // log row and saved files.
            foreach (var port in new[] { "x", "2222" })
                using (var form = new MainForm())
                {
                    var fields = new[] { ("TcpIP", "127.0.0.1"), ("SshPort", port), ("TcpPassword", "master"), ("DatabaseIP", "127.0.0.1"),
                        ("DatabasePort", "3306"), ("DatabaseDatabase", "master2pc"), ("DatabaseUser", "scan"), ("DatabasePassword", "scan") };
                    foreach (var (name, text) in fields) form.Get<TextBox>("textBox_scan" + name).Text = text;
                    // Line 0 has no devices, so the scan window ends at once.
                    form.Get<NumericUpDown>("numericUpDown_scanLineMax").Value = 0;
                    // Creating the handles binds the form and the grid to this thread; without a
                    // handle, InvokeRequired is false on every thread and off-thread updates
                    // cannot be marshalled back.
                    _ = form.Handle;
                    var log = form.Get<DataGridView>("dataGridView_Log");
                    _ = log.Handle;
                    var ui = Thread.CurrentThread;
                    var offThread = 0;
                    // Counts cell changes made off this thread, since the scan must route every
                    // update through the grid's own thread.
                    log.CellValueChanged += (s, e) => { if (Thread.CurrentThread != ui) offThread++; };
                    string error = null, savePath = null;
                    using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
                    {
                        // The dialogs run on the scan's thread, so they are answered through Invoke.
                        timer.Tick += (s, e) =>
                        {
                            foreach (var open in Application.OpenForms.Cast<Form>().ToList())
                                open.BeginInvoke(new Action(() =>
                                {
                                    // Answered only while still open, because a later tick can
                                    // queue this again before the first answer closes it; "Start"
                                    // is what shows later in log cell 0.
                                    if (open is QuestionForm question && question.DialogResult == DialogResult.None)
                                    {
                                        (question.textBox_answer.Text, question.textBox_technicien.Text) = ("Start", "Tech");
                                        question.DialogResult = DialogResult.OK;
                                    }
                                    if (open is ShowException shown)
                                    {
                                        error = shown.Get<RichTextBox>("richTextBox_message").Text;
                                        shown.Close();
                                    }
                                    // Closed only after its scan thread has finished and savePath
                                    // is read, which the log file count below needs.
                                    if (open is DataForm scan && scan.threadScan != null && !scan.threadScan.IsAlive)
                                    {
                                        savePath = scan.Get<string>("savePath");
                                        scan.Close();
                                    }
                                }));
                        };
                        timer.Start();
                        form.Call("button_startScan_Click", form, EventArgs.Empty);
                        // The scan thread must end within the limit given; until then the timer
                        // keeps answering its dialogs.
                        Assert.True(Ui.PumpUntil(() => !form.Get<Thread>("threadScan").IsAlive, 60));
                    }

                    // Whether the scan failed or finished, it must close its splash, restore the
                    // main window and empty runningScan.
                    Assert.Null(typeof(SplashScreen).Get<SplashScreen>("splash"));
                    Assert.Equal(FormWindowState.Normal, form.WindowState);
                    Assert.Empty(form.Get<System.Collections.Generic.List<string>>("runningScan"));
                    if (port == "x")
                    {
                        Assert.Contains("Scan exception", error);
                        continue;
                    }
                    Assert.Null(error);
                    var row = log.Rows[0];
                    // Cells 0, 1 and 4 hold the answer typed in the question box, the controller
                    // address and the error and warning totals.
                    Assert.Equal(new object[] { "Start", "127.0.0.1", "Done: 0 error(s), 0 warning(s)" }, new[] { row.Cells[0].Value, row.Cells[1].Value, row.Cells[4].Value });
                    Assert.Equal(0, offThread);
                    // Only the master's four days of log files are kept; missing days leave no file.
                    Assert.Equal(8, System.IO.Directory.GetFiles(savePath + "/Logs").Length);
                    System.IO.Directory.Delete(savePath, true);
                }
        }
    }
}

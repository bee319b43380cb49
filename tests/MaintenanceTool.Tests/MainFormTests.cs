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
                    timer.Tick += (s, e) =>
                    {
                        foreach (var signIn in Application.OpenForms.OfType<Authentification>().ToList())
                            if (answer == DialogResult.Cancel) signIn.Close(); else signIn.DialogResult = answer;
                    };
                    timer.Start();
                    form.Call("Form1_Load", form, EventArgs.Empty);
                }
                loaded = true;
                watch.Join();

                Assert.Contains("No internet connectivity...", splashTexts);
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
                foreach (var (index, timeout) in new[] { (1, 1000), (0, 500) })
                {
                    connection.SelectedIndex = index;
                    Assert.Equal(timeout, Number("numericUpDown_packetTimeout").Value);
                }

                var speed = form.Get<ComboBox>("comboBox_Speed");
                var others = new[] { "sensorPacket", "blePacket", "vmsPacket", "vmssortiePacket", "zalnorioPacket", "fcsensorPacket" };
                foreach (var (preset, concentrator, other) in new[] { ("FAST", 50, 10), ("LONG", 200, 50), ("NORMAL", 100, 30) })
                {
                    speed.SelectedItem = preset;
                    Assert.Equal(concentrator, Number("concentratorPacket").Value);
                    Assert.All(others, name => Assert.Equal(other, Number(name).Value));
                }

                // Raised the way a key press reaches the box, so only the attached handler can refuse it.
                foreach (var box in new[] { "textBox_scanTcpIP", "textBox_scanDatabaseIP" })
                {
                    var refused = "a1.\bZ-9".Where(c =>
                    {
                        var press = new KeyPressEventArgs(c);
                        form.Get<TextBox>(box).Call("OnKeyPress", press);
                        return press.Handled;
                    });
                    Assert.Equal("aZ-", string.Concat(refused));
                }
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace ProductionTool.Tests
{
    /// <summary>Drives MainForm the way its event wiring does, through its private members.</summary>
    static class Ui
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        static readonly Type BoxForm = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic);
        static readonly FieldInfo BoxText = BoxForm.GetField("msgbox_text", Any);

        public static readonly string Root = FindRoot(AppDomain.CurrentDomain.BaseDirectory);

        static string FindRoot(string dir) =>
            File.Exists(Path.Combine(dir, "ParkingTools.sln")) ? dir : FindRoot(Path.GetDirectoryName(dir.TrimEnd('/')));

        /// <summary>The stand-in device's file system path for an absolute device path.</summary>
        public static string Device(string ip, string path) => Path.Combine(Root, ".run", "device-" + ip, path.TrimStart('/'));

        public static MainForm Open()
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var form = new MainForm();
            Call(form, "MainForm_Load", null, EventArgs.Empty);
            // loadConfig appends the key file name to BaseDirectory, which ends in '/' when the program
            // runs, but not in the AppDomain xunit.console creates; point it at the same file.
            CommUtils.sshAuthKeyFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Solberix.Secure.dll");
            return form;
        }

        public static T Get<T>(this MainForm form, string field) => (T)typeof(MainForm).GetField(field, Any).GetValue(form);

        public static object Call(this MainForm form, string method, params object[] args) =>
            typeof(MainForm).GetMethod(method, Any).Invoke(form, args);

        public static List<string> Press(this MainForm form, string handler) =>
            Boxes(() => form.Call(handler, null, EventArgs.Empty));

        /// <summary>Runs action on this thread, closing and recording every message box it shows;
        /// after the timeout any other modal window is closed too, so a run cannot hang.</summary>
        public static List<string> Boxes(Action action, int timeoutSeconds = 120)
        {
            var texts = new List<string>();
            var clock = Stopwatch.StartNew();
            using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (var f in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (BoxForm.IsInstanceOfType(f)) texts.Add((string)BoxText.GetValue(f));
                        else if (!(f.Modal && clock.Elapsed.TotalSeconds > timeoutSeconds)) continue;
                        f.Close();
                    }
                };
                timer.Start();
                action();
            }
            return texts;
        }

        /// <summary>Pumps posted work (addTextLog) until the log contains text or 10 s pass.</summary>
        public static string LogAfter(MainForm form, string text)
        {
            var log = form.Get<TextBox>("txtLog");
            for (var clock = Stopwatch.StartNew(); !log.Text.Contains(text) && clock.ElapsedMilliseconds < 10000; Thread.Sleep(20))
                Application.DoEvents();
            return log.Text;
        }
    }
}

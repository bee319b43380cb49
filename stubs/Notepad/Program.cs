// Stand-in for Windows Notepad: shows the named file read-only in a window.
using System;
using System.IO;
using System.Windows.Forms;

namespace Notepad
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // Like Notepad, the whole command line is the file name, spaces included.
            string file = string.Join(" ", args);
            Application.EnableVisualStyles();
            var text = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
            var form = new Form { Text = Path.GetFileName(file), Width = 640, Height = 480 };
            if (file != "")
            {
                text.Lines = File.ReadAllLines(file);
                text.SelectionStart = 0;
            }
            form.Controls.Add(text);
            Application.Run(form);
        }
    }
}

using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MaintenanceTool.Classe.Connection;

namespace MaintenanceTool.Tests
{
    /// <summary>Reaches the forms' private members and pumps the message loop as the program's does.</summary>
    static class Ui
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        /// <summary>What MainForm.Form1_Load leaves in place: a UI context and the Logs folder SynchroneSocket writes to.</summary>
        public static void Prepare()
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Directory.CreateDirectory("Logs");
        }

        /// <summary>The stand-in database; checked first, since MySQL.Open shows a modal dialog when it fails.</summary>
        public static MySQL Database()
        {
            try { using (new TcpClient("127.0.0.1", 3306)) { } }
            catch (SocketException) { throw new InvalidOperationException("no database on 127.0.0.1:3306: run stubs/standins.sh start"); }
            return new MySQL("127.0.0.1", "3306", "master2pc", "scan", "scan");
        }

        public static T Get<T>(this object owner, string field) =>
            (T)(owner as Type ?? owner.GetType()).GetField(field, Any).GetValue(owner is Type ? null : owner);

        public static object Call(this object owner, string method, params object[] args) =>
            owner.GetType().GetMethod(method, Any).Invoke(owner, args);

        /// <summary>Pumps posted work until done or the timeout; false on timeout.</summary>
        public static bool PumpUntil(Func<bool> done, int seconds)
        {
            for (var clock = Stopwatch.StartNew(); !done(); Thread.Sleep(20))
            {
                if (clock.Elapsed.TotalSeconds > seconds) return false;
                Application.DoEvents();
            }
            return true;
        }

        /// <summary>A grid with the given number of columns, its handle created so the program's Invoke calls run.</summary>
        public static DataGridView Grid(int columns)
        {
            var grid = new DataGridView { AllowUserToAddRows = false };
            for (var i = 0; i < columns; i++) grid.Columns.Add("c" + i, "c" + i);
            grid.CreateControl();
            _ = grid.Handle;
            return grid;
        }

        public static DataGridViewRow Row(this DataGridView grid, string address) =>
            grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == address);

        /// <summary>"value/colour" of each cell from first on, e.g. "CU03.07/White 0/White".</summary>
        public static string Cells(this DataGridViewRow row, int first, int count = 1) =>
            string.Join(" ", row.Cells.Cast<DataGridViewCell>().Skip(first).Take(count)
                .Select(c => c.Value + "/" + (c.Style.BackColor.IsEmpty ? "-" : c.Style.BackColor.Name)));
    }
}

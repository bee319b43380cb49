/*
 * Checks single rules of the tool on small hand-built input. The rules are how a device row is
 * coloured from its version and losses, and how a version string is cleaned. Others cover how bus
 * frames are unescaped and CRC-checked, and how a silent controller ends a calibration. The rest
 * cover how the occupation and free-sensor grids are filled from the database, how the JSON files
 * are written, and which rows reach the HTML log tables.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using MaintenanceTool.Classe;
using MaintenanceTool.Classe.Connection;
using MaintenanceTool.Classe.Utility;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MaintenanceTool.Tests
{
    public class RuleTests
    {
        [Fact]
        public void UpdateRowMarksMissingVersionAndLossThresholds()
        {
            var grid = Ui.Grid(4);
            // With 100 packets the thresholds lie at 10 and 50 lost. 50 turns both loss cells red
            // and sets error. 49 and 10 turn them orange with a warning, and 9 stays white. A NULL
            // version is red and an error even with no loss.
            foreach (var (version, lost, cells, error, warning) in new[]
            {
                ("NULL", 0, "NULL/Red 0/White 0/100/White", true, false),
                ("CU03.07", 50, "CU03.07/White 50/Red 50/100/Red", true, false),
                ("CU03.07", 49, "CU03.07/White 49/Orange 49/100/Orange", false, true),
                ("CU03.07", 10, "CU03.07/White 10/Orange 10/100/Orange", false, true),
                ("CU03.07", 9, "CU03.07/White 9/White 9/100/White", false, false),
            })
            {
                var device = new Template { version = version, packet = 100, packetLose = lost, row = grid.Rows[grid.Rows.Add()] };
                device.UpdateRow();
                Assert.Equal(cells, device.row.Cells(1, 3));
                Assert.Equal((error, warning), (device.error, device.warning));
            }
        }

        [Fact]
        public void RemoveBadCharsKeepsSevenCharactersFromTheKey()
        {
            // Stray control bytes and '!' are dropped before the key is looked for, and seven
            // characters are kept from it, so the trailing 9 of the second case is cut. No key, or
            // fewer than seven characters after it as in the last case, gives NULL.
            Assert.Equal("CU03.07", Frame.Remove_Bad_Chars("\u00ab\u0002\u0001C!tCU03.07\u00ac", "CU"));
            Assert.Equal("CU03.07", Frame.Remove_Bad_Chars("xC!U0\u00013.079", "CU"));
            Assert.Equal("NULL", Frame.Remove_Bad_Chars("tTC04.01", "CU"));
            Assert.Equal("NULL", Frame.Remove_Bad_Chars("tCU03.0\u00ac", "CU"));
        }

        [Fact]
        public void ReceivedFramesAreUnescapedCutAndCrcChecked()
        {
            Ui.Prepare();
            var socket = new SynchroneSocket("127.0.0.1", 1, 100, new Stopwatch());
            // 0xAA escapes the next byte, which is inverted: 0x54 becomes ~0x54 = 0xAB. Bytes
            // after the 0xAC end mark are cut, and so is the leading 0x00 of the second case.
            Assert.Equal(new byte[] { 0xAB, 0x01, 0xAB, 0x02, 0xAC }, socket.Get_Correct_Frame(new byte[] { 0xAB, 0x01, 0xAA, 0x54, 0x02, 0xAC, 0x03 }, 7));
            Assert.Equal(new byte[] { 0x01, 0xAC }, socket.Get_Correct_Frame(new byte[] { 0x00, 0x01, 0xAC }, 3));

            // A frame as the bus sends it: start, payload and CRC with 0xAA..0xAC escaped, end.
            var frame = Frame.Open_Concentrator(0xAB).Item1;
            // Escapes every byte between the first and last of the built frame in the same way;
            // the trailing 0x99 added next must be cut off.
            var sent = frame.Skip(1).Take(frame.Length - 2).SelectMany(b => b >= 0xAA && b <= 0xAC ? new[] { (byte)0xAA, (byte)~b } : new[] { b });
            var wire = new byte[] { 0xAB }.Concat(sent).Concat(new byte[] { 0xAC, 0x99 }).ToArray();
            var received = socket.Get_Correct_Frame(wire, wire.Length);
            Assert.Equal(frame, received);
            Assert.True(socket.Check_CRC(received));
            received[3] ^= 1;
            Assert.False(socket.Check_CRC(received));
            Assert.True(socket.Check_CRC(Frame.Sensor_Version(3).Item1));
        }

        [Fact]
        public void SilentControllerEndsBaudSwitchAndGivesNullCalibration()
        {
            Ui.Prepare();
            // Port 0 lets the system choose a free port; the connection completes through the
            // listener's backlog, but nothing ever reads or answers on it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var socket = new SynchroneSocket("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, 100, new Stopwatch());
            Assert.True(socket.StartClient());
            // An earlier reading succeeded; this one gets no answer.
            var grid = Ui.Grid(7);
            var sensor = new Sensor { packetOk = 1, calibrationRetry = 1, calibrationLength = 250, calibrationPower = 400, row = grid.Rows[grid.Rows.Add()] };
            var run = Task.Run(() => sensor.Calibration(socket));
            // Twenty seconds bounds the whole calibration with one retry; afterwards columns 4 to
            // 6 must all be red NULL.
            Assert.True(run.Wait(20000), "the baud rate switch gives up on a silent controller");
            Assert.Equal("NULL/Red NULL/Red NULL/Red", sensor.row.Cells(4, 3));
            socket.StopClient();
            listener.Stop();
        }

        [Fact]
        public void DatabaseOccupationAndLastDetectionPerSensor()
        {
            var find = new FindErrorFromDatabase(Ui.Database(), ".");
            var occupation = Ui.Grid(10);
            // Filled from a worker thread, as the scan does; every cell is set on the grid's thread.
            var ui = Thread.CurrentThread;
            var offThread = 0;
            occupation.CellValueChanged += (s, e) => { if (Thread.CurrentThread != ui) offThread++; };
            var fill = Task.Run(() => find.Fill_Sensor_Occupation(occupation, 7));
            Assert.True(Ui.PumpUntil(() => fill.IsCompleted, 30));
            // Wait rethrows any exception the fill threw, which IsCompleted alone would hide.
            fill.Wait();
            Assert.Equal(0, offThread);
            // A row reads as seven counts, their total and their mean over 7 to two decimals in
            // the current culture: 12 on one day gives a total of 12 and 12/7, shown as 1.71.
            string Week(string address) => string.Join(" ", occupation.Row(address).Cells.Cast<DataGridViewCell>().Skip(1).Select(c => c.Value));
            Assert.Equal(new[] { "M1:C2:S1", "M1:C2:S2", "M2:C2:S1" }, occupation.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value));
            Assert.Equal("1 1 1 1 1 1 1 7 " + string.Format("{0:0.00}", 1f), Week("M1:C2:S1"));
            Assert.Equal("0 0 0 0 0 12 0 12 " + string.Format("{0:0.00}", 12f / 7), Week("M1:C2:S2"));
            Assert.Equal("0 0 0 0 3 3 3 9 " + string.Format("{0:0.00}", 9f / 7), Week("M2:C2:S1"));
            // Only one cell is red, column 6 of M1:C2:S2, which holds the 12; the 1s and 3s are
            // not red.
            Assert.Equal(new[] { 6 }, occupation.Rows.Cast<DataGridViewRow>().SelectMany(r => r.Cells.Cast<DataGridViewCell>())
                .Where(c => c.Style.BackColor == Color.Red).Select(c => c.ColumnIndex));

            var free = Ui.Grid(2);
            find.Fill_Sensor_Free(free);
            // Ten free sensors are expected; the order is not part of the rule, so they are sorted
            // first.
            Assert.Equal(new[] { "M1:C2:S1", "M1:C2:S2", "M1:C2:S3", "M1:C2:S4", "M1:C4:S1", "M1:C4:S2", "M2:C2:S1", "M2:C2:S2", "M2:C2:S3", "M2:C6:S1" },
                free.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value).OrderBy(a => a));
            string Day(int ago) => DateTime.Today.AddDays(-ago).ToString("yyyy-MM-dd");
            // A last detection six days ago is red; one from yesterday is not.
            Assert.Equal(Day(6) + "/Red", free.Row("M1:C2:S3").Cells(1));
            Assert.Equal(Day(1) + "/-", free.Row("M1:C2:S1").Cells(1));
        }

        [Fact]
        public void SavedJsonIsStrictAndAnUnreachableDatabaseEndsTheExport()
        {
            Ui.Prepare();
            // A fresh folder under the temp path, with the planes subfolder the JSON files are
            // written into.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "planes")).Parent.FullName;
            // Devices that were never polled have a packet count of 0.
            var concentrator = new Concentrator();
            concentrator.sensor.Add(new Sensor { id = 1 });
            concentrator.vms.Add(new Vms { id = 1 });
            var parking = new Parking();
            parking.comLine.Add(new ComLine { concentrator = { concentrator } });
            Save.SaveSensorJson(parking, dir);
            Save.SaveVmsJson(parking, dir);
            foreach (var name in new[] { "sensors", "vms" })
            {
                var text = File.ReadAllText(dir + "/planes/" + name + ".json");
                // No comma may stand before a closing bracket, and a packet count of 0 must give
                // Percentage 0 instead of failing.
                Assert.DoesNotMatch(@",\s*\]", text);
                Assert.Equal(0, (int)JArray.Parse(text)[0]["Percentage"]);
            }

            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                // The error dialogs run on the export's thread; Cancel answers the address box.
                timer.Tick += (s, e) =>
                {
                    // Each open form is answered through BeginInvoke, so the change runs on that
                    // form's own thread.
                    foreach (var open in Application.OpenForms.Cast<Form>().ToList())
                        open.BeginInvoke(new Action(() => open.DialogResult = DialogResult.Cancel));
                };
                timer.Start();
                var export = Task.Run(() => Save.SaveVmsAssignationJson(new MySQL("127.0.0.1", "1", "none", "none", "none"), dir));
                // Once its dialogs are cancelled, the export must end within the limit and leave
                // no vmsassignation.json behind.
                Assert.True(Ui.PumpUntil(() => export.IsCompleted, 20), "the export ends when the user cancels");
            }
            Assert.False(File.Exists(dir + "/planes/vmsassignation.json"));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void LogTablesHaveACellPerColumnAndErrorLogOnlyColouredRows()
        {
            // AllowUserToAddRows adds the empty new row at the end; the table must not turn it
            // into a third row.
            var full = Ui.Grid(4);
            full.AllowUserToAddRows = true;
            full.Rows.Add("M1:C2", null, "0", "0/30");
            var table = new Html(new Parking { name = "p" }, full, full, full, full, full, full, full);
            table.Build_Full_Log_Table(true, "concentrator", full, false);
            var rows = table.Get<System.Text.StringBuilder>("stringBuilder").ToString().Split(new[] { "<tr>" }, StringSplitOptions.None).Skip(1);
            // Two rows, header and data, each with five th or td cells, even though one data cell
            // is null.
            Assert.Equal(new[] { 5, 5 }, rows.Select(r => Regex.Matches(r, "<t[hd]").Count));

            var grids = Enumerable.Range(0, 7).Select(_ => Ui.Grid(4)).ToArray();
            // Adds a row whose column 2 carries the colour the error log reads.
            void Add(int grid, string address, Color colour) =>
                grids[grid].Rows[grids[grid].Rows.Add(address, "V", "0", "0/30")].Cells[2].Style.BackColor = colour;
            Add(0, "M1:C2", Color.Red);
            Add(0, "M1:C4", Color.White);
            Add(1, "M1:C2:S2", Color.Orange);
            Add(1, "M1:C2:S1", Color.Empty);
            var html = new Html(new Parking { name = "p" }, grids[0], grids[1], grids[2], grids[3], grids[4], grids[5], grids[6]);
            html.Build_Error_Log();
            var pane = html.Get<System.Text.StringBuilder>("stringBuilder").ToString();
            var n = Environment.NewLine;
            // Red gives bg-danger on that cell and an empty class elsewhere, and orange gives
            // bg-warning; white and Color.Empty rows are left out.
            Assert.Contains($"<td class=\"\">M1:C2</td>{n}<td class=\"\">V</td>{n}<td class=\"bg-danger\">0</td>", pane);
            Assert.Contains("<td class=\"bg-warning\">0</td>", pane);
            Assert.Contains(">M1:C2:S2<", pane);
            Assert.DoesNotContain(">M1:C4<", pane);
            Assert.DoesNotContain(">M1:C2:S1<", pane);
        }
    }
}

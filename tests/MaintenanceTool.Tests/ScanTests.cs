/*
 * Runs one complete scan for the whole class through xUnit's class fixture, then checks the result
 * from two sides. One side is the values and colours left in the DataForm grids, the other the
 * files written to the save folder. ScanFixture loads the site from the database, saves the plans,
 * shows the DataForm and waits up to 120 s for its scan thread to end. Both tests first check that
 * it ended, since a scan that timed out leaves the grids unfinished.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MaintenanceTool.Classe;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MaintenanceTool.Tests
{
    /// <summary>One scan of the stand-in site (database 127.0.0.1:3306, bus 127.0.0.1:4045/4046),
    /// run as MainForm.StartScan runs it with the NORMAL preset.</summary>
    public class ScanFixture : IDisposable
    {
        public readonly Parking Parking = new Parking { name = "Testpark", technicien = "Tester", sensorCalibration = true, fcsensorCalibration = true };
        public readonly string SavePath;
        public readonly DataForm Form;
        public readonly DataGridViewRow Log;
        public readonly bool Ended;

        public ScanFixture()
        {
            Ui.Prepare();
            var mysql = Ui.Database();
            // The packet counts match MainForm's NORMAL preset: 100 for concentrators and 30 for
            // every other device.
            new GetElement(mysql).GetParking(Parking, new ElementData
            {
                concentratorPacket = 100, sensorPacket = 30, blePacket = 30, vmsPacket = 30, vmssortiePacket = 30, afalinkPacket = 30,
                fcsensorPacket = 30, calibrationRetry = 15, minLine = 0, maxLine = 254, minCon = 2, maxCon = 254,
            });
            SavePath = Save.GetSaveDirectory(Parking);
            Save.SavePlanes(Parking, mysql, SavePath);
            var logGrid = Ui.Grid(6);
            Log = logGrid.Rows[logGrid.Rows.Add()];
            // The scan fills this log row with its result, which is checked in cells 4 and 5.
            Form = new DataForm(mysql, Parking, "127.0.0.1", 200, SavePath, Log);
            Form.Show();
            // Ended records whether the scan finished within 120 s, so each test fails with a
            // message instead of the fixture throwing.
            Ended = Ui.PumpUntil(() => Form.threadScan != null && !Form.threadScan.IsAlive, 120);
        }

        public void Dispose()
        {
            // A form whose scan never ended is not disposed; the save folder is removed either
            // way.
            if (Ended) Form.Dispose();
            if (SavePath != null && Directory.Exists(SavePath)) Directory.Delete(SavePath, true);
        }
    }

    public class ScanTests : IClassFixture<ScanFixture>
    {
        readonly ScanFixture scan;
        public ScanTests(ScanFixture scan) { this.scan = scan; }

        [Fact]
        public void ScanColoursEveryDeviceByItsAnswers()
        {
            Assert.True(scan.Ended, "the scan thread ended within 120 s");
            var form = scan.Form;
            var sensor = form.dataGridView_sensor;
            // Columns follow sensor.csv's header: 1 version, 2 error %, 3 packet loss, 4
            // calibration, 5 power, 6 small; each value is given with its colour.
            Assert.Equal(10, sensor.Rows.Count);
            Assert.Equal("CU03.07/White 0/White 0/30/White 250/White 400/White 0/White", sensor.Row("M1:C2:S1").Cells(1, 6));
            var s2 = sensor.Row("M1:C2:S2");
            Assert.Equal("CU03.07/White", s2.Cells(1));
            // M1:C2:S2 answered its version, but its error and loss cells are orange, a warning.
            Assert.All(new[] { 2, 3 }, i => Assert.Equal(Color.Orange, s2.Cells[i].Style.BackColor));
            // A sensor that never answers leaves every column red, with NULL where no value came
            // back.
            Assert.Equal("NULL/Red 100/Red 10/10/Red NULL/Red NULL/Red NULL/Red", sensor.Row("M1:C2:S3").Cells(1, 6));
            // A calibration of 150 and a small of 6 are red while power 400 stays white; the small
            // of 3 on M1:C4:S1 is only orange.
            Assert.Equal("150/Red 400/White 6/Red", sensor.Row("M1:C2:S4").Cells(4, 3));
            Assert.Equal("3/Orange", sensor.Row("M1:C4:S1").Cells(6));
            Assert.Equal("NULL/Red", sensor.Row("M2:C6:S1").Cells(1));
            Assert.Equal("NULL/Red NULL/Red NULL/Red", sensor.Row("M2:C6:S1").Cells(4, 3));

            Assert.Equal("KA02.10/White 0/White", form.dataGridView_concentrator.Row("M1:C2").Cells(1, 2));
            Assert.Equal("NULL/Red 100/Red", form.dataGridView_concentrator.Row("M2:C6").Cells(1, 2));
            Assert.Equal("AL01.03/White", form.dataGridView_zalnorio.Row("M1:C4:Z1").Cells(1));
            Assert.Equal("FC01.02/White", form.dataGridView_fcSensor.Row("M1:C4:Z1:S1").Cells(1));
            Assert.Equal("NULL/Red", form.dataGridView_fcSensor.Row("M1:C4:Z1:S3").Cells(1));
            Assert.Equal("BL02.00/White", form.dataGridView_ble.Row("M1:C2:B5").Cells(1));
            Assert.Equal("TC04.01/White", form.dataGridView_vms.Row("M1:C2:V1").Cells(1));
            Assert.Equal("TC05.00/White", form.dataGridView_vmsSortie.Row("M1:C2:VS1").Cells(1));

            Assert.Equal("Done: 5 error(s), 2 warning(s)", scan.Log.Cells[4].Value);
            Assert.Matches(@"^\d\d:\d\d:\d\d$", (string)scan.Log.Cells[5].Value);
            Assert.True(scan.Parking.scanDelay > TimeSpan.Zero);
        }

        [Fact]
        public void ScanSavesCsvJsonAndReportInItsFolder()
        {
            Assert.True(scan.Ended, "the scan thread ended within 120 s");
            string In(string name) => Path.Combine(scan.SavePath, name);
            // Thirteen CSV files, among them database reports such as sensor_occupation and
            // gate_open; their lines are separated by ';' and end with one.
            var csv = new[] { "concentrator", "sensor", "vms", "vms_sortie", "ble", "zalnorio", "fc_sensor", "sensor_occupation",
                "sensor_free", "sensor_occupied", "sensor_without_assignation", "gate_open", "gate_close" };
            Assert.All(csv, name => Assert.True(File.Exists(In(name + ".csv")), name));
            var sensors = File.ReadAllLines(In("sensor.csv"));
            Assert.Equal("Address;Version;Error (%);Packet Lose;Calibration (cm);Calibration Power;Small;", sensors[0]);
            // The S4 line repeats the grid values that were red, 150 and 6, without colour.
            Assert.Contains("M1:C2:S4;CU03.07;0;0/30;150;400;6;", sensors);
            Assert.Equal(2, File.ReadAllLines(In("gate_open.csv")).Count(l => l.StartsWith("M1:C4;")));

            var sensorJson = JArray.Parse(File.ReadAllText(In("planes/sensors.json")));
            Assert.Equal(10, sensorJson.Count);
            // Sensors are keyed in the JSON by master, concentrator and sensor numbers; S4 is
            // flagged as an error with its calibration of 150.
            var s4 = sensorJson.Single(s => (int)s["Master"] == 1 && (int)s["Concentrator"] == 2 && (int)s["Sensor"] == 4);
            Assert.Equal((150, true), ((int)s4["Calibration"], (bool)s4["Error"]));
            Assert.Equal(new[] { "TC04.01", "TC04.01" }, JArray.Parse(File.ReadAllText(In("planes/vms.json"))).Select(v => (string)v["Version"]));
            Assert.Equal(7, JArray.Parse(File.ReadAllText(In("planes/vmsassignation.json"))).Count);
            Assert.True(File.Exists(In("planes/planes_0.png")));

            var html = File.ReadAllText(In("output.html"));
            // The report colours the same cells as the grids: the 150 of S4 as bg-danger and the 3
            // of M1:C4:S1 as bg-warning.
            Assert.Contains("<td class=\"bg-danger\">150</td>", html);
            Assert.Contains("<td class=\"bg-warning\">3</td>", html);
            // The heading carries today's date and a time of day.
            Assert.Matches("<h3 class=\"text-secondary\">" + DateTime.Now.ToString("yyyy-MM-dd") + " \\d{2}:\\d{2}:\\d{2}</h3>", html);
            // Resources are copied next to the report: popper must match the copy in the test's
            // working folder, and bootstrap is only checked for size.
            Assert.Equal(File.ReadAllText("ressources/script/popper.min.js").Trim(), File.ReadAllText(In("ressources/script/popper.min.js")).Trim());
            Assert.True(new FileInfo(In("ressources/css/bootstrap.min.css")).Length > 1000);
        }
    }
}

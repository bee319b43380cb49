namespace MaintenanceTool
{
    using MaintenanceTool.Classe;
    using MaintenanceTool.Classe.Connection;
    using MaintenanceTool.Classe.Utility;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// The scan window: one grid per device kind and per database error list. When it opens, the
    /// tree of the parking is polled line by line on a worker thread, then every grid, the JSON
    /// files and the HTML report are saved in the scan folder.
    /// </summary>
    public class DataForm : Form
    {
        private MySQL mysql;
        private Parking parking;
        private string ip;
        private int timeout;
        private string savePath;
        private DataGridViewRow logRow;
        private Stopwatch stopwatch = new Stopwatch();
        public Thread threadScan;

        private Label label_polling;
        private TabControl tabControl_Dgv;
        private RichTextBox richTextBox_log;
        public DataGridView dataGridView_concentrator;
        public DataGridView dataGridView_sensor;
        public DataGridView dataGridView_vms;
        public DataGridView dataGridView_vmsSortie;
        public DataGridView dataGridView_ble;
        public DataGridView dataGridView_zalnorio;
        public DataGridView dataGridView_fcSensor;
        public DataGridView dataGridView_occupation;
        public DataGridView dataGridView_free;
        public DataGridView dataGridView_occupy;
        public DataGridView dataGridView_withoutAssignation;
        public DataGridView dataGridView_gateOpen;
        public DataGridView dataGridView_gateClose;
        private Dictionary<DataGridView, string> csvNames = new Dictionary<DataGridView, string>();

        /// <summary>
        /// The parking is set before InitializeComponent, which reads its name for the title, and
        /// the grids must exist before Fill_Rows puts devices in them.
        /// </summary>
        public DataForm(MySQL mysql, Parking parking, string ip, int timeout, string savePath, DataGridViewRow row)
        {
            this.mysql = mysql;
            this.parking = parking;
            this.ip = ip;
            this.timeout = timeout;
            this.savePath = savePath;
            this.logRow = row;
            this.InitializeComponent();
            this.Fill_Rows();
        }

        private void InitializeComponent()
        {
            string[] device = new string[] { "Address", "Version", "Error (%)", "Packet Lose" };
            string[] sensor = device.Concat(new string[] { "Calibration (cm)", "Calibration Power", "Small" }).ToArray();
            string[] week = new string[10];
            week[0] = "Address";
            for (int i = 0; i < 7; i++)
            {
                // Slot 0 is seven days ago and slot 6 yesterday, as FindErrorFromDatabase fills them.
                week[i + 1] = DateTime.Now.AddDays(-(7 - i)).ToString("yyyy-MM-dd");
            }
            week[8] = "Total";
            week[9] = "Average";

            this.label_polling = new Label();
            this.tabControl_Dgv = new TabControl();
            this.richTextBox_log = new RichTextBox();
            this.SuspendLayout();
            this.label_polling.Dock = DockStyle.Top;
            this.label_polling.Height = 28;
            this.label_polling.Font = new Font(this.Font.FontFamily, 11f, FontStyle.Bold);
            this.label_polling.Text = "Polling: -";
            this.tabControl_Dgv.Dock = DockStyle.Fill;
            this.richTextBox_log.Dock = DockStyle.Bottom;
            this.richTextBox_log.Height = 170;
            this.richTextBox_log.ReadOnly = true;
            this.dataGridView_concentrator = this.Add_Grid("Concentrator", "concentrator", device);
            this.dataGridView_sensor = this.Add_Grid("Sensor", "sensor", sensor);
            this.dataGridView_vms = this.Add_Grid("Vms", "vms", device);
            this.dataGridView_vmsSortie = this.Add_Grid("Vms sortie", "vms_sortie", device);
            this.dataGridView_ble = this.Add_Grid("Ble", "ble", device);
            this.dataGridView_zalnorio = this.Add_Grid("Zalnorio", "zalnorio", device);
            this.dataGridView_fcSensor = this.Add_Grid("FC Sensor", "fc_sensor", sensor);
            this.dataGridView_occupation = this.Add_Grid("Occupation (7 days)", "sensor_occupation", week);
            this.dataGridView_free = this.Add_Grid("Free sensors", "sensor_free", "Address", "Date");
            this.dataGridView_occupy = this.Add_Grid("Occupied sensors", "sensor_occupied", "Address", "Date");
            this.dataGridView_withoutAssignation = this.Add_Grid("Without assignation", "sensor_without_assignation", "Address");
            this.dataGridView_gateOpen = this.Add_Grid("Gate open", "gate_open", "Address", "Date", "Hour");
            this.dataGridView_gateClose = this.Add_Grid("Gate close", "gate_close", "Address", "Date", "Hour");
            this.Controls.Add(this.tabControl_Dgv);
            this.Controls.Add(this.richTextBox_log);
            this.Controls.Add(this.label_polling);
            this.ClientSize = new Size(1000, 640);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Scan: " + this.parking.name + " - " + this.ip;
            this.Shown += new EventHandler(this.DataForm_Shown);
            this.FormClosing += new FormClosingEventHandler(this.DataForm_FormClosing);
            this.ResumeLayout(false);
        }

        private DataGridView Add_Grid(string title, string csvName, params string[] columns)
        {
            DataGridView dgv = new DataGridView();
            dgv.Dock = DockStyle.Fill;
            dgv.ReadOnly = true;
            dgv.AllowUserToAddRows = false;
            dgv.AllowUserToDeleteRows = false;
            dgv.RowHeadersVisible = false;
            dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            foreach (string column in columns)
            {
                dgv.Columns.Add(column.Replace(" ", ""), column);
            }
            TabPage tabPage = new TabPage(title);
            tabPage.Controls.Add(dgv);
            this.tabControl_Dgv.TabPages.Add(tabPage);
            // Every grid made here is written as CSV by Save_Results under this name, e.g.
            // "/gate_open.csv".
            this.csvNames.Add(dgv, "/" + csvName + ".csv");
            return dgv;
        }

        /// <summary>
        /// One row per device, kept in its Template.row, with the address as FindErrorFromDatabase
        /// writes it (M1:C2:S3).
        /// </summary>
        private void Fill_Rows()
        {
            foreach (ComLine comLine in this.parking.comLine)
            {
                foreach (Concentrator concentrator in comLine.concentrator)
                {
                    string address = "M" + comLine.id + ":C" + concentrator.id;
                    Add_Row(this.dataGridView_concentrator, concentrator, address);
                    concentrator.sensor.ForEach(x => Add_Row(this.dataGridView_sensor, x, address + ":S" + x.id));
                    concentrator.vms.ForEach(x => Add_Row(this.dataGridView_vms, x, address + ":V" + x.id));
                    concentrator.vmsSortie.ForEach(x => Add_Row(this.dataGridView_vmsSortie, x, address + ":VS" + x.id));
                    concentrator.ble.ForEach(x => Add_Row(this.dataGridView_ble, x, address + ":B" + x.id));
                    foreach (Afalink afalink in concentrator.afalink)
                    {
                        Add_Row(this.dataGridView_zalnorio, afalink, address + ":Z" + afalink.id);
                        afalink.sensor.ForEach(x => Add_Row(this.dataGridView_fcSensor, x, address + ":Z" + afalink.id + ":S" + x.id));
                    }
                }
            }
        }

        private static void Add_Row(DataGridView dgv, Template device, string address)
        {
            // Rows.Add returns the new row's index. Check reads the address back from cell 0, so
            // every polled device needs this row.
            device.row = dgv.Rows[dgv.Rows.Add(address)];
        }

        private void DataForm_Shown(object sender, EventArgs e)
        {
            // The scan starts only once the form is shown, because Log and Set_Polling call
            // Invoke, which needs the window handle to exist.
            this.threadScan = new Thread(new ThreadStart(this.Scan));
            this.threadScan.IsBackground = true;
            this.threadScan.Start();
        }

        private void DataForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // While the scan runs it still writes to this form's controls through Invoke, so
            // closing is refused until the thread ends.
            if (this.threadScan != null && this.threadScan.IsAlive)
            {
                e.Cancel = true;
                this.Log("The scan is still running, please wait for its end.", Color.Orange);
            }
        }

        /// <summary>
        /// Each line is reached through its own PacketTransport port, 4044 + line. Devices of a line
        /// or concentrator that cannot be reached are not polled and end as errors.
        /// </summary>
        public void Scan()
        {
            try
            {
                // Log times and scanDelay both count from here; the same stopwatch goes to each
                // socket.
                this.stopwatch.Restart();
                foreach (ComLine comLine in this.parking.comLine)
                {
                    SynchroneSocket socket = new SynchroneSocket(this.ip, 4044 + comLine.id, this.timeout, this.stopwatch);
                    // Send_Connection is tried only after StartClient succeeds. Concentrators are
                    // still walked when not connected, so their devices get rows.
                    bool connected = socket.StartClient() && socket.Send_Connection();
                    this.Log("Line " + comLine.id + " (" + this.ip + ":" + (4044 + comLine.id) + "): " + (connected ? "connected" : "no PacketTransport"), connected ? Color.Black : Color.Red);
                    foreach (Concentrator concentrator in comLine.concentrator)
                    {
                        this.Scan_Concentrator(socket, concentrator, connected);
                    }
                    if (connected)
                    {
                        socket.Send_Disconnect();
                    }
                    socket.StopClient();
                }
                // Stopped before saving, so scanDelay covers polling only and later Log times stay
                // at the total.
                this.stopwatch.Stop();
                this.parking.scanDelay = this.stopwatch.Elapsed;

                this.Save_Results();

                // A device with an error is not also counted as a warning.
                int errors = this.Devices().Count(x => x.error);
                int warnings = this.Devices().Count(x => !x.error && x.warning);
                // The log row belongs to MainForm's grid, so it is changed on that grid's thread.
                this.logRow.DataGridView.Invoke(new Action(() =>
                {
                    this.logRow.Cells[4].Value = "Done: " + errors + " error(s), " + warnings + " warning(s)";
                    this.logRow.Cells[4].Style.BackColor = errors > 0 ? Color.Red : (warnings > 0 ? Color.Orange : Color.LightGreen);
                    this.logRow.Cells[5].Value = this.parking.scanDelay.ToString(@"hh\:mm\:ss");
                }));
                this.Log("Scan finished in " + this.logRow.Cells[5].Value + ", saved in " + this.savePath, Color.Green);
            }
            catch (Exception ex)
            {
                // A failure while polling skips Save_Results; either way the polling label is
                // reset below.
                this.logRow.DataGridView.Invoke(new Action(() => this.logRow.Cells[4].Value = "Failed"));
                this.Log("Scan failed: " + ex.Message, Color.Red);
            }
            this.Set_Polling("-");
        }

        private void Scan_Concentrator(SynchroneSocket socket, Concentrator concentrator, bool connected)
        {
            // The concentrator needs only the line; devices under it need the concentrator opened,
            // and afalink sensors need their afalink opened too.
            this.Check(concentrator, connected, () => concentrator.Communication(socket));
            bool open = connected && concentrator.Open(socket);
            this.Log("  concentrator " + concentrator.row.Cells[0].Value + (open ? " opened" : " did not open"), open ? Color.Black : Color.Red);

            foreach (Sensor sensor in concentrator.sensor)
            {
                this.Sensor_Check(socket, sensor, open, this.parking.sensorCalibration);
            }
            foreach (Vms vms in concentrator.vms)
            {
                this.Check(vms, open, () => vms.Communication(socket));
            }
            foreach (VmsSortie vmsSortie in concentrator.vmsSortie)
            {
                this.Check(vmsSortie, open, () => vmsSortie.Communication(socket));
            }
            foreach (Afalink afalink in concentrator.afalink)
            {
                this.Check(afalink, open, () => afalink.Communication(socket));
                bool afalinkOpen = open && afalink.Open(socket);
                foreach (Sensor sensor in afalink.sensor)
                {
                    this.Sensor_Check(socket, sensor, afalinkOpen, this.parking.fcsensorCalibration);
                }
                // Only what opened is closed; the concentrator stays open for the BLE devices
                // polled after its afalinks.
                if (afalinkOpen)
                {
                    afalink.Close(socket);
                }
            }
            foreach (Ble ble in concentrator.ble)
            {
                this.Check(ble, open, () => ble.Communication(socket));
            }
            if (open)
            {
                concentrator.Close(socket);
            }
        }

        private void Check(Template device, bool reachable, Action communication)
        {
            string address = device.row.Cells[0].Value.ToString();
            this.Set_Polling(address);
            if (reachable)
            {
                // An unreachable device is asked nothing; UpdateRow alone writes its row.
                communication();
            }
            else
            {
                device.UpdateRow();
            }
            Color color = device.error ? Color.Red : (device.warning ? Color.Orange : Color.Green);
            this.Log(address + ": version " + device.version + ", lost " + device.row.Cells[3].Value, color);
        }

        /// <summary>
        /// A sensor whose calibration reads as an error gets a new calibration and is read again.
        /// One that never answered only gets NULL in its calibration cells.
        /// </summary>
        private void Sensor_Check(SynchroneSocket socket, Sensor sensor, bool reachable, bool calibration)
        {
            this.Check(sensor, reachable, () => sensor.Communication(socket));
            // Calibration is read only when the parking asks for it for this kind of sensor.
            if (!calibration)
            {
                return;
            }
            // Kept so that flags raised by the bad first reading do not survive the second one.
            bool error = sensor.error;
            bool warning = sensor.warning;
            sensor.Calibration(socket);
            // packetOk > 0 means the sensor answered; cells from index 4 on are the calibration
            // columns. A new calibration is sent once only.
            if (sensor.packetOk > 0 && sensor.row.Cells.Cast<DataGridViewCell>().Skip(4).Any(x => x.Style.BackColor == Color.Red))
            {
                this.Log(sensor.row.Cells[0].Value + ": bad calibration, sending a new one", Color.Orange);
                sensor.SendCalibration(socket);
                sensor.error = error;
                sensor.warning = warning;
                sensor.Calibration(socket);
            }
        }

        private IEnumerable<Template> Devices()
        {
            // Each device once: concentrator, its sensors, VMS, VMS sortie and BLE, then each
            // afalink followed by its sensors.
            foreach (Concentrator concentrator in this.parking.comLine.SelectMany(x => x.concentrator))
            {
                yield return concentrator;
                foreach (Template device in concentrator.sensor.Cast<Template>().Concat(concentrator.vms).Concat(concentrator.vmsSortie).Concat(concentrator.ble))
                {
                    yield return device;
                }
                foreach (Afalink afalink in concentrator.afalink)
                {
                    yield return afalink;
                    foreach (Sensor sensor in afalink.sensor)
                    {
                        yield return sensor;
                    }
                }
            }
        }

        /// <summary>
        /// Grids as CSV, the plan JSON files, the database error lists and the HTML report.
        /// </summary>
        private void Save_Results()
        {
            this.Set_Polling("saving results");
            Save.SaveSensorJson(this.parking, this.savePath);
            Save.SaveVmsJson(this.parking, this.savePath);
            Save.SaveVmsAssignationJson(this.mysql, this.savePath);

            // The database lists are filled before the CSV loop, so their grids are saved too; the
            // HTML report uses only the device grids.
            FindErrorFromDatabase findError = new FindErrorFromDatabase(this.mysql, this.savePath);
            findError.Fill_Sensor_Occupation(this.dataGridView_occupation, 7);
            findError.Fill_Sensor_Free(this.dataGridView_free);
            findError.Fill_Sensor_Occupy(this.dataGridView_occupy);
            findError.Fill_Sensor_WithoutAssignation(this.dataGridView_withoutAssignation);
            findError.Fill_Gate_Open(this.dataGridView_gateOpen);
            findError.Fill_Gate_Close(this.dataGridView_gateClose);

            foreach (KeyValuePair<DataGridView, string> csv in this.csvNames)
            {
                Save.SaveCsv(csv.Key, csv.Value, this.savePath);
            }
            new Html(this.parking, this.dataGridView_concentrator, this.dataGridView_sensor, this.dataGridView_vms, this.dataGridView_vmsSortie, this.dataGridView_ble, this.dataGridView_zalnorio, this.dataGridView_fcSensor).Save(this.savePath);
        }

        private void Set_Polling(string text)
        {
            this.label_polling.Invoke(new Action(() => this.label_polling.Text = "Polling: " + text));
        }

        private void Log(string text, Color color)
        {
            // Time is taken on the calling thread, so it is when the event happened, not when the
            // UI thread draws it.
            string time = this.stopwatch.Elapsed.ToString(@"hh\:mm\:ss");
            // Newest line first: under Mono, scrolling a text box from this second UI thread can
            // wait forever for an X expose event that the main UI thread has taken.
            this.richTextBox_log.Invoke(new Action(() =>
            {
                this.richTextBox_log.SelectionStart = 0;
                this.richTextBox_log.SelectionLength = 0;
                this.richTextBox_log.SelectionColor = color;
                this.richTextBox_log.SelectedText = time + " - " + text + Environment.NewLine;
                this.richTextBox_log.Invalidate();
            }));
        }
    }
}

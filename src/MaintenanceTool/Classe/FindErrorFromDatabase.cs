/*
 * Reads sensor and error data from a MySQL database and writes it into WinForms DataGridViews as
 * one row per sensor or error. The constructor loads every sensor in sensorsstate into
 * presentSensor, and the history-based fill methods keep only objects found in that list. Each
 * fill method runs its query, adds a grey row per result through Invoke, and stores that row in a
 * struct. For the occupation, free and occupied views, a second Invoke pass then fills the date or
 * count cells of those rows. A sensor's object number packs master, concentrator and sensor as
 * master*65536 + concentrator*256 + sensor, and the code decodes it back into an "M:C:S" address.
 */
using MaintenanceTool.Classe.Connection;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace MaintenanceTool.Classe
{
    class FindErrorFromDatabase
    {
        /// <summary>
        /// Collects one sensor's daily detection totals across the queried days, plus the grid row
        /// that shows them.
        /// </summary>
        struct UnstableSensor
        {
            public int HsOBJECT;
            public int master;
            public int concentrator;
            public int sensor;

            /// <summary>
            /// Holds a reference to the row already added to the grid, so later writes through a
            /// copy of this struct still reach the displayed row.
            /// </summary>
            public DataGridViewRow row;

            /// <summary>
            /// A reference-type list, so entries added through a copy of the struct, as with
            /// List.Find, land in the same list.
            /// </summary>
            public List<Detection> detection;
        }
        struct Detection
        {
            /// <summary>
            /// Kept as a zero-padded yyyy-MM-dd string, so an ordinal string sort also sorts the
            /// dates chronologically.
            /// </summary>
            public string date;
            public int count;
            /// <summary>
            /// Sum of HsLONG for that object and day.
            /// </summary>
            public int time;
        }

        /// <summary>
        /// One sensor with the latest date on which it had an HsCODE 0 history entry.
        /// </summary>
        struct FreeSensor
        {
            public int hsobject;
            public int master;
            public int concentrator;
            public int sensor;
            public string date;

            public DataGridViewRow row;
        }
        /// <summary>
        /// Sensor listed in sensorsstate; hsobject is its packed object number, used to filter
        /// history rows.
        /// </summary>
        struct PresentSensor
        {
            public int hsobject;
            public int master;
            public int concentrator;
            public int sensor;
        }
        struct SensorAssignation
        {
            public int master;
            public int concentrator;
            public int sensor;

            public DataGridViewRow row;
        }
        /// <summary>
        /// Sensor flagged occupy = 1, with the time it has been occupied since.
        /// </summary>
        struct OccupySensor
        {
            public int master;
            public int concentrator;
            public int sensor;
            public string date;

            public DataGridViewRow row;
        }

        private MySQL mysql;
        private string savePath;

        private DataGridView dgv;

        /// <summary>
        /// Filled by the constructor and read by the occupation and free filters through Exists.
        /// </summary>
        private List<PresentSensor> presentSensor = new List<PresentSensor>();
        /// <summary>
        /// Loads the present-sensor list straight away, because the history fill methods depend on
        /// it.
        /// </summary>
        public FindErrorFromDatabase(MySQL mysql, string savePath)
        {
            this.mysql = mysql;
            this.savePath = savePath;
            Fill_Present_Sensor();
        }

        /// <summary>
        /// Appends one entry per sensorsstate row without clearing the list first; a second call
        /// duplicates entries, which does not change the Exists checks.
        /// </summary>
        public void Fill_Present_Sensor()
        {
            mysql.Open();
            string query = "SELECT master, concentrator, sensor from sensorsstate";
            MySqlDataReader read = mysql.Query(query);
            while (read.Read())
            {
                PresentSensor oneSensor = new PresentSensor();
                oneSensor.master = Int32.Parse(read["master"].ToString());
                oneSensor.concentrator = Int32.Parse(read["concentrator"].ToString());
                oneSensor.sensor = Int32.Parse(read["sensor"].ToString());
                // Packs the address the same way the history tables store HsOBJECT, e.g. M2 C3 S5
                // gives 2*65536 + 3*256 + 5 = 131845.
                oneSensor.hsobject = oneSensor.master * 256 * 256 + oneSensor.concentrator * 256 + oneSensor.sensor;
                presentSensor.Add(oneSensor);
            }
            // The reader is closed before the connection so the connection is released cleanly.
            read.Close();
            mysql.Close();
        }
        /// <summary>
        /// Builds per-day HsCODE 0 counts for present sensors over the last consecutiveDay days,
        /// adding one grid row per sensor, then fills the day, total and average cells on the UI
        /// thread.
        /// </summary>
        public void Fill_Sensor_Occupation(DataGridView dgv, int consecutiveDay)
        {
            List<UnstableSensor> sensorList = new List<UnstableSensor>();
            mysql.Open();
            // The window runs from consecutiveDay days ago up to, but not including, today, with
            // one result row per object and day.
            string query = "SELECT HsDATE, HsOBJECT, COUNT(*) as count, SUM(HsLONG) as sumTime FROM historyold WHERE HsCODE = 0 AND HsDATE<DATE(NOW()) AND HsDATE >= DATE(NOW() - INTERVAL " + consecutiveDay + " DAY) GROUP BY HsOBJECT, HsDATE";
            MySqlDataReader read = mysql.Query(query);

            while (read.Read())
            {
                int HsOBJECT = Int32.Parse(read["HsOBJECT"].ToString());

                // Objects missing from sensorsstate are skipped entirely.
                if (presentSensor.Exists(x => x.hsobject == HsOBJECT))
                {
                    // Decodes the packed number; for 131845, 131845/256/256 = 2,
                    // (131845-131072)/256 = 3 and 131845-131072-768 = 5.
                    int master = HsOBJECT / 256 / 256;
                    int concentrator = (HsOBJECT - master * 65536) / 256;
                    int sensor = HsOBJECT - master * 65536 - concentrator * 256;

                    DateTime day = DateTime.Parse(read["HsDATE"].ToString()).Date;
                    // Zero padding gives a fixed-width date, which the ordinal sort in
                    // Update_Dgv_Sensor_Occupation relies on.
                    string date = day.Date.Year.ToString("D4") + "-" + day.Date.Month.ToString("D2") + "-" + day.Date.Day.ToString("D2");
                    int count = Int32.Parse(read["count"].ToString());
                    int time = Int32.Parse(read["sumTime"].ToString());

                    // The first result row for an object creates its entry and grid row; later
                    // days for the same object only add detections.
                    if (!sensorList.Exists(x => x.HsOBJECT == HsOBJECT))
                    {
                        UnstableSensor oneSensor = new UnstableSensor();
                        oneSensor.HsOBJECT = HsOBJECT;
                        oneSensor.master = master;
                        oneSensor.concentrator = concentrator;
                        oneSensor.sensor = sensor;
                        oneSensor.detection = new List<Detection>();

                        string address = "M" + oneSensor.master + ":C" + oneSensor.concentrator + ":S" + oneSensor.sensor;
                        DataGridViewRow row = new DataGridViewRow();
                        // Rows are added and styled through Invoke so the grid is changed on its own
                        // UI thread.
                        dgv.Invoke(new Action(() =>
                        {
                            // Invoke blocks until the delegate has run, so once it returns the
                            // local row refers to the row that was actually added to the grid.
                            row = dgv.Rows[dgv.Rows.Add(address)];
                            row.DefaultCellStyle.BackColor = Color.LightGray;
                            row.Cells[0].Style.BackColor = Color.White;
                        }));

                        oneSensor.row = row;

                        sensorList.Add(oneSensor);
                    }

                    Detection oneDate = new Detection();
                    oneDate.date = date;
                    oneDate.count = count;
                    oneDate.time = time;
                    // Find returns a copy of the struct, but detection is a shared list reference,
                    // so the Add reaches the stored entry.
                    sensorList.Find(x => x.HsOBJECT == HsOBJECT).detection.Add(oneDate);
                }
            }
            read.Close();
            mysql.Close();

            // Cell values are written only after the reader and connection are closed, in one
            // marshalled pass.
            dgv.Invoke(new Action(() => Update_Dgv_Sensor_Occupation(sensorList)));
        }
        /// <summary>
        /// Expects a grid with the address in column 0, seven day columns in 1 to 7, the total in 8
        /// and the average in 9.
        /// </summary>
        private void Update_Dgv_Sensor_Occupation(List<UnstableSensor> sensorList)
        {
            DateTime[] week = new DateTime[7];
            for (int i = 0; i < 7; i++)
            {
                // week[0] is seven days ago and week[6] is yesterday, matching a query window of
                // seven days that excludes today.
                week[i] = DateTime.Now.AddDays(-(7 - i));
            }

            foreach (UnstableSensor sensor in sensorList)
            {
                string address = "M" + sensor.master + ":C" + sensor.concentrator + ":S" + sensor.sensor;
                int counter = 0; int sum = 0;
                // Detections arrive grouped by the query, not necessarily in date order, so they
                // are sorted before the merge below.
                sensor.detection.Sort((a, b) => string.CompareOrdinal(a.date, b.date));

                // Example: detections on week[1] and week[4] only; i=0 misses (counter 1), i=1
                // matches detection 0, i=2 and i=3 miss (counter 3), i=4 matches detection 1, and
                // i=5 and i=6 find the list exhausted and write 0.
                for (int i = 0; i < 7; i++)
                {
                    // counter holds how many week days had no matching detection, so i - counter
                    // is the next unread detection. This relies on the detections being sorted
                    // by date above and never earlier than week[0].
                    if (sensor.detection.Count <= i - counter)
                    {
                        sensor.row.Cells[i + 1].Value = 0; continue;
                    }
                    if (DateTime.Parse(sensor.detection[i - counter].date).Date != week[i].Date)
                    {
                        sensor.row.Cells[i + 1].Value = 0;
                        counter++;
                    }
                    else
                    {
                        int count = sensor.detection[i - counter].count;
                        sum += count;
                        sensor.row.Cells[i + 1].Value = count;

                        // A day with ten or more detections is highlighted red.
                        if (count >= 10)
                        {
                            sensor.row.Cells[i + 1].Style.BackColor = Color.Red;
                        }
                    }
                }
                // Always divides by seven, so days with no detections count as zero in the
                // average.
                float average = (float)sum / 7;

                sensor.row.Cells[8].Value = sum;
                sensor.row.Cells[9].Value = String.Format("{0:0.00}", average);
            }
        }

        /// <summary>
        /// Finds, per present sensor, the latest HsCODE 0 date, first in history and then in
        /// historyold, and shows it with rows older than five days marked red.
        /// </summary>
        public void Fill_Sensor_Free(DataGridView dgv)
        {
            List<FreeSensor> sensorList = new List<FreeSensor>();

            mysql.Open();
            // history is read first, so its date takes precedence over historyold for the same
            // object.
            string query = "SELECT HsOBJECT, MAX(HsDATE) as HsDATE FROM history WHERE HsCODE = 0 group by HsOBJECT";
            MySqlDataReader read = mysql.Query(query);

            while (read.Read())
            {
                string address;
                int HsOBJECT = Int32.Parse(read["HsOBJECT"].ToString());

                if (presentSensor.Exists(x => x.hsobject == HsOBJECT))
                {
                    int master = HsOBJECT / 256 / 256;
                    int concentrator = (HsOBJECT - master * 65536) / 256;
                    int sensor = HsOBJECT - master * 65536 - concentrator * 256;
                    string date = read["HsDATE"].ToString();

                    address = "M" + master + ":C" + concentrator + ":S" + sensor;

                    FreeSensor oneSensor = new FreeSensor();
                    oneSensor.hsobject = HsOBJECT;
                    oneSensor.master = master;
                    oneSensor.concentrator = concentrator;
                    oneSensor.sensor = sensor;
                    oneSensor.date = date;

                    DataGridViewRow row = new DataGridViewRow();
                    dgv.Invoke(new Action(() =>
                    {
                        row = dgv.Rows[dgv.Rows.Add(address)];
                        row.DefaultCellStyle.BackColor = Color.LightGray;
                        row.Cells[0].Style.BackColor = Color.White;
                    }));

                    oneSensor.row = row;

                    sensorList.Add(oneSensor);
                }
            }
            // The first reader must be closed before the second query runs on the same open
            // connection.
            read.Close();

            query = "SELECT HsOBJECT, MAX(HsDATE) as HsDATE FROM historyold WHERE HsCODE = 0 group by HsOBJECT";
            read = mysql.Query(query);

            while (read.Read())
            {
                string address;
                int HsOBJECT = Int32.Parse(read["HsOBJECT"].ToString());

                // Objects already taken from history are skipped, so each sensor gets exactly one
                // row.
                if (!sensorList.Exists(x => x.hsobject == HsOBJECT))
                {
                    if (presentSensor.Exists(x => x.hsobject == HsOBJECT))
                    {
                        int master = HsOBJECT / 256 / 256;
                        int concentrator = (HsOBJECT - master * 65536) / 256;
                        int sensor = HsOBJECT - master * 65536 - concentrator * 256;
                        string date = read["HsDATE"].ToString();

                        address = "M" + master + ":C" + concentrator + ":S" + sensor;

                        FreeSensor oneSensor = new FreeSensor();
                        oneSensor.master = master;
                        oneSensor.concentrator = concentrator;
                        oneSensor.sensor = sensor;
                        oneSensor.date = date;

                        DataGridViewRow row = new DataGridViewRow();
                        dgv.Invoke(new Action(() =>
                        {
                            row = dgv.Rows[dgv.Rows.Add(address)];
                            row.DefaultCellStyle.BackColor = Color.LightGray;
                            row.Cells[0].Style.BackColor = Color.White;
                        }));

                        oneSensor.row = row;

                        sensorList.Add(oneSensor);
                    }
                }
            }
            read.Close();
            mysql.Close();

            dgv.Invoke(new Action(() => Update_Dgv_Sensor_Free(sensorList)));
        }
        /// <summary>
        /// The date cell shows only the calendar day, but the age check uses the full timestamp.
        /// </summary>
        private void Update_Dgv_Sensor_Free(List<FreeSensor> sensorList)
        {
            foreach (FreeSensor sensor in sensorList)
            {
                DateTime day = DateTime.Parse(sensor.date).Date;
                sensor.row.Cells[1].Value = day.Date.Year.ToString("D4") + "-" + day.Date.Month.ToString("D2") + "-" + day.Date.Day.ToString("D2");

                DateTime hsDate = DateTime.Parse(sensor.date);
                // Strictly more than five days; an entry exactly five days old is not highlighted.
                if ((DateTime.Now - hsDate).TotalDays > 5)
                {
                    sensor.row.Cells[1].Style.BackColor = Color.Red;
                }
            }
        }

        /// <summary>
        /// Lists sensors that sensorsstate marks as occupied and not forced, and shows since when,
        /// marking those occupied for more than five days.
        /// </summary>
        public void Fill_Sensor_Occupy(DataGridView dgv)
        {
            List<OccupySensor> sensorList = new List<OccupySensor>();
            mysql.Open();

            // The IS NOT NULL filter guarantees a value for the DateTime.Parse in
            // Update_Dgv_Sensor_Occupy.
            string query = "SELECT master, concentrator, sensor, tOccupyFrom as date from sensorsstate t1 WHERE occupy = 1 and t1.`force` = 0 and tOccupyFrom IS NOT NULL";
            MySqlDataReader read = mysql.Query(query);

            while (read.Read())
            {
                string address;

                // Uses the separate address columns directly, so there is no decoding and no
                // presentSensor filter here.
                int master = Int32.Parse(read["master"].ToString());
                int concentrator = Int32.Parse(read["concentrator"].ToString());
                int sensor = Int32.Parse(read["sensor"].ToString());
                string date = read["date"].ToString();

                address = "M" + master + ":C" + concentrator + ":S" + sensor;

                OccupySensor oneSensor = new OccupySensor();
                oneSensor.master = master;
                oneSensor.concentrator = concentrator;
                oneSensor.sensor = sensor;
                oneSensor.date = date;

                DataGridViewRow row = new DataGridViewRow();
                dgv.Invoke(new Action(() =>
                {
                    row = dgv.Rows[dgv.Rows.Add(address)];
                    row.DefaultCellStyle.BackColor = Color.LightGray;
                    row.Cells[0].Style.BackColor = Color.White;
                }));

                oneSensor.row = row;

                sensorList.Add(oneSensor);

            }
            read.Close();
            mysql.Close();
            dgv.Invoke(new Action(() => Update_Dgv_Sensor_Occupy(sensorList)));
        }
        /// <summary>
        /// Same date formatting and five-day red rule as Update_Dgv_Sensor_Free, measured from
        /// tOccupyFrom.
        /// </summary>
        private void Update_Dgv_Sensor_Occupy(List<OccupySensor> sensorList)
        {
            foreach (OccupySensor sensor in sensorList)
            {
                DateTime day = DateTime.Parse(sensor.date).Date;
                sensor.row.Cells[1].Value = day.Date.Year.ToString("D4") + "-" + day.Date.Month.ToString("D2") + "-" + day.Date.Day.ToString("D2");

                DateTime hsDate = DateTime.Parse(sensor.date);
                if ((DateTime.Now - hsDate).TotalDays > 5)
                {
                    sensor.row.Cells[1].Style.BackColor = Color.Red;
                }
            }
        }

        /// <summary>
        /// Adds a row for each SensorType 0 sensor in cfgsensors whose packed address is not an
        /// element of any zone numbered above the count of cfgplanes; only the address cell is
        /// filled.
        /// </summary>
        public void Fill_Sensor_WithoutAssignation(DataGridView dgv)
        {
            List<SensorAssignation> sensorList = new List<SensorAssignation>();
            mysql.Open();

            // Both sides pack the address as master*65536 + concentrator*256 + sensor/element, so
            // the NOT IN compares like for like.
            string query = "SELECT master, concentrator, sensor from cfgsensors WHERE (master * 256 * 256) + (concentrator * 256) + sensor NOT IN(SELECT (master* 256 * 256) + (concentrator* 256) + element from zones WHERE zone > (SELECT COUNT(*) from cfgplanes)) and SensorType = 0";
            MySqlDataReader read = mysql.Query(query);

            while (read.Read())
            {
                int master = Int32.Parse(read["master"].ToString());
                int concentrator = Int32.Parse(read["concentrator"].ToString());
                int sensor = Int32.Parse(read["sensor"].ToString());

                string address = "M" + master + ":C" + concentrator + ":S" + sensor;

                SensorAssignation oneSensor = new SensorAssignation();
                oneSensor.master = master;
                oneSensor.concentrator = concentrator;
                oneSensor.sensor = sensor;

                DataGridViewRow row = new DataGridViewRow();
                dgv.Invoke(new Action(() =>
                {
                    row = dgv.Rows[dgv.Rows.Add(address)];
                    row.DefaultCellStyle.BackColor = Color.LightGray;
                    row.Cells[0].Style.BackColor = Color.White;
                }));

                oneSensor.row = row;

                sensorList.Add(oneSensor);
            }
            read.Close();
            mysql.Close();
        }

        /// <summary>
        /// Adds one white row per errors entry with errCode 51, showing the master and concentrator
        /// address, the date and the time.
        /// </summary>
        public void Fill_Gate_Open(DataGridView dgv)
        {
            mysql.Open();
            string query = "SELECT errDATE, errTIME, errOBJECT from errors WHERE errCode = 51";
            MySqlDataReader read = mysql.Query(query);

            while (read.Read())
            {
                string address;

                int OBJECT = Int32.Parse(read["errOBJECT"].ToString());
                // Only master and concentrator are decoded; the low byte of errOBJECT is dropped,
                // so several errors on one concentrator appear as separate rows with the same
                // address.
                int master = OBJECT / 256 / 256;
                int concentrator = (OBJECT - master * 65536) / 256;

                DateTime date = DateTime.Parse(read["errDATE"].ToString());
                string hour = read["errTIME"].ToString();

                address = "M" + master + ":C" + concentrator;

                DataGridViewRow row = new DataGridViewRow();
                // All cells are written inside the same Invoke, so there is no separate update
                // pass for this view.
                dgv.Invoke(new Action(() =>
                {
                    row = dgv.Rows[dgv.Rows.Add(address)];
                    row.DefaultCellStyle.BackColor = Color.White;

                    row.Cells[1].Value = date.Date.Year.ToString("D4") + "-" + date.Date.Month.ToString("D2") + "-" + date.Date.Day.ToString("D2");
                    row.Cells[2].Value = hour;
                }));

            }
            read.Close();
            mysql.Close();
        }
        /// <summary>
        /// Does the same as Fill_Gate_Open for errCode 50 entries.
        /// </summary>
        public void Fill_Gate_Close(DataGridView dgv)
        {
            mysql.Open();
            string query = "SELECT errDATE, errTIME, errOBJECT from errors WHERE errCode = 50";
            MySqlDataReader read = mysql.Query(query);

            while (read.Read())
            {
                string address;

                int OBJECT = Int32.Parse(read["errOBJECT"].ToString());
                int master = OBJECT / 256 / 256;
                int concentrator = (OBJECT - master * 65536) / 256;

                DateTime date = DateTime.Parse(read["errDATE"].ToString());
                string hour = read["errTIME"].ToString();

                address = "M" + master + ":C" + concentrator;

                DataGridViewRow row = new DataGridViewRow();
                dgv.Invoke(new Action(() =>
                {
                    row = dgv.Rows[dgv.Rows.Add(address)];
                    row.DefaultCellStyle.BackColor = Color.White;

                    // The date is formatted as yyyy-MM-dd, and errTIME is shown as the database
                    // returns it.
                    row.Cells[1].Value = date.Date.Year.ToString("D4") + "-" + date.Date.Month.ToString("D2") + "-" + date.Date.Day.ToString("D2");
                    row.Cells[2].Value = hour;
                }));

            }
            read.Close();
            mysql.Close();
        }
    }
}

/*
 * Writes scan results to disk. GetSaveDirectory creates the output folder with planes and Logs
 * subfolders, and the JSON writers and SavePlanes then write into its planes folder, so it must
 * exist first. The sensor and vms JSON files are built by hand from the Parking tree, while the
 * vms assignation file and plane images come straight from MySQL. SaveCsv dumps a DataGridView as
 * semicolon-separated text, and SavePlanes also adds one Planes entry per image to parking.planes.
 */
using MaintenanceTool.Classe.Connection;
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace MaintenanceTool.Classe
{
    public class Save
    {
        /// <summary>
        /// Writes the header texts, then each non-new row's cell values, with every field followed
        /// by ';' so each line ends with a separator. An empty grid writes no file. path and name
        /// are joined with no separator, so path must end with one. The file is overwritten, and
        /// WriteLine adds one more line break at the end.
        /// </summary>
        public static void SaveCsv(DataGridView dgv, string name, string path)
        {
            if (dgv.Rows.Count == 0)
                return;


            StringBuilder stringBuilder = new StringBuilder();
            string columns = "";

            //Columns

            for (int j = 0; j < dgv.Columns.Count; j++)
            {
                columns += dgv.Columns[j].HeaderText + ";";
            }
            stringBuilder.Append(columns + Environment.NewLine);

            //Rows
            foreach (DataGridViewRow dataRowView in dgv.Rows)
            {
                if (!dataRowView.IsNewRow)
                {
                    for (int j = 0; j < dataRowView.Cells.Count; j++)
                    {
                        // A null cell value concatenates as an empty field.
                        stringBuilder.Append(dataRowView.Cells[j].Value + ";");

                    }
                    stringBuilder.Append(Environment.NewLine);
                }
            }
            using (StreamWriter writer = new StreamWriter(path + name, false))
            {
                writer.WriteLine(stringBuilder.ToString());
            }
        }

        /// <summary>
        /// Writes planes/sensors.json by hand. Every object but the last ends with "},".
        /// </summary>
        public static void SaveSensorJson(Parking parking, string path)
        {
            // Expects the planes folder created by GetSaveDirectory; FileStream throws if it is
            // missing.
            string planesPath = path + "/planes";
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("[");
            foreach (ComLine comLine in parking.comLine)
            {
                foreach (Concentrator concentrator in comLine.concentrator)
                {
                    // Only concentrator.sensor is written; the afalink sensors built in
                    // GetElement.FillAfalink are not in this list.
                    foreach (Sensor sensor in concentrator.sensor)
                    {
                        sb.Append("{");
                        sb.Append("\"Master\": " + comLine.id + ",");
                        sb.Append("\"Concentrator\": " + concentrator.id + ",");
                        sb.Append("\"Sensor\": " + sensor.id + ",");
                        sb.Append("\"Level\": " + sensor.level + ",");
                        // float.ToString follows the current culture, so replacing ',' with '.'
                        // keeps the number valid JSON where the separator is a comma: 12,5 becomes
                        // 12.5.
                        sb.Append("\"PosX\": " + sensor.posX.ToString().Replace(",", ".") + ",");
                        sb.Append("\"PosY\": " + sensor.posY.ToString().Replace(",", ".") + ",");
                        sb.Append("\"SizeX\": " + sensor.sizeX.ToString().Replace(",", ".") + ",");
                        sb.Append("\"SizeY\": " + sensor.sizeY.ToString().Replace(",", ".") + ",");
                        sb.Append("\"Rotation\": " + sensor.rotation + ",");
                        sb.Append("\"isAfapark\": " + comLine.isAfapark.ToString().ToLower() + ",");
                        // Version is the only quoted value. The others are written as bare numbers
                        // or as lowercase true and false.
                        sb.Append("\"Version\": \"" + sensor.version.ToString() + "\",");
                        // Integer loss percentage. For example, 3 lost out of 50 gives 3*100/50 =
                        // 6. A packet count of 0 gives 0.
                        sb.Append("\"Percentage\": " + (sensor.packet > 0 ? sensor.packetLose * 100 / sensor.packet : 0).ToString() + ",");
                        // 99999 is the value Sensor keeps while no calibration reading has been
                        // accepted, so it is written as the string NULL.
                        if (sensor.calibrationLength == 99999)
                            sb.Append("\"Calibration\": \"NULL\",");
                        else
                            sb.Append("\"Calibration\": " + sensor.calibrationLength.ToString().ToLower() + ",");
                        sb.Append("\"Error\": " + sensor.error.ToString().ToLower() + ",");
                        sb.Append("\"Warning\": " + sensor.warning.ToString().ToLower());
                        sb.AppendLine("},");
                    }
                }
            }
            // The last object takes no comma, so the file is valid JSON.
            int last = sb.ToString().LastIndexOf("},");
            // For a buffer ending in "}," plus a line break, last + 1 is the comma, so only that
            // comma is removed. With no sensors nothing matches, and the file holds just [ and ].
            if (last >= 0) sb.Remove(last + 1, 1);
            sb.AppendLine("]");

            using (FileStream fs = new FileStream(planesPath + "/sensors.json", FileMode.Create))
            {
                using (StreamWriter w = new StreamWriter(fs, Encoding.UTF8))
                {
                    w.WriteLine(sb.ToString());
                }
            }
        }
        /// <summary>
        /// Same layout as SaveSensorJson, but for the vms lists and without a Calibration field.
        /// The loss percentage uses the same integer formula and the same zero-packet guard.
        /// </summary>
        public static void SaveVmsJson(Parking parking, string path)
        {
            string planesPath = path + "/planes";
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("[");
            foreach (ComLine comLine in parking.comLine)
            {
                foreach (Concentrator concentrator in comLine.concentrator)
                {
                    foreach (Vms vms in concentrator.vms)
                    {
                        sb.Append("{");
                        sb.Append("\"Master\": " + comLine.id + ",");
                        sb.Append("\"Concentrator\": " + concentrator.id + ",");
                        sb.Append("\"Vms\": " + vms.id + ",");
                        sb.Append("\"Level\": " + vms.level + ",");
                        sb.Append("\"PosX\": " + vms.posX.ToString().Replace(",", ".") + ",");
                        sb.Append("\"PosY\": " + vms.posY.ToString().Replace(",", ".") + ",");
                        sb.Append("\"SizeX\": " + vms.sizeX.ToString().Replace(",", ".") + ",");
                        sb.Append("\"SizeY\": " + vms.sizeY.ToString().Replace(",", ".") + ",");
                        sb.Append("\"Rotation\": " + vms.rotation + ",");
                        sb.Append("\"isAfapark\": " + comLine.isAfapark.ToString().ToLower() + ",");
                        sb.Append("\"Version\": \"" + vms.version.ToString() + "\",");
                        sb.Append("\"Percentage\": " + (vms.packet > 0 ? vms.packetLose * 100 / vms.packet : 0).ToString() + ",");
                        sb.Append("\"Error\": " + vms.error.ToString().ToLower() + ",");
                        sb.Append("\"Warning\": " + vms.warning.ToString().ToLower());
                        sb.AppendLine("},");
                    }
                }
            }
            // The last object takes no comma, so the file is valid JSON.
            int last = sb.ToString().LastIndexOf("},");
            if (last >= 0) sb.Remove(last + 1, 1);
            sb.AppendLine("]");

            using (FileStream fs = new FileStream(planesPath + "/vms.json", FileMode.Create))
            {
                using (StreamWriter w = new StreamWriter(fs, Encoding.UTF8))
                {
                    w.WriteLine(sb.ToString());
                }
            }
        }

        /// <summary>
        /// If Open fails, this shows the address and calls itself again while the user chooses
        /// Retry.
        /// </summary>
        public static void SaveVmsAssignationJson(MySQL mysql, string path)
        {
            string planesPath = path + "/planes";
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("[");
            if (mysql.Open() == false)
            {
                // Retries only while the user asks to, so an unreachable server ends the export.
                if (MessageBox.Show(mysql.ip + ":" + mysql.port, "MySQL", MessageBoxButtons.RetryCancel) == DialogResult.Retry)
                    SaveVmsAssignationJson(mysql, path);
                return;
            }
            // Each row pairs a vms from zonesstate with a sensor element of the same zone in
            // zones, so a zone with n sensors gives n objects for its vms.
            string query = "SELECT t1.master AS vmsmaster, t1.concentrator AS vmsconcentrator, t1.element AS vms, t2.master AS master, t2.concentrator AS concentrator, t2.element as sensor FROM zonesstate t1, zones t2 WHERE t1.zone = t2.zone";

            MySql.Data.MySqlClient.MySqlDataReader reader = mysql.Query(query);
            while (reader.Read())
            {
                sb.Append("{");
                sb.Append("\"vmsMaster\": " + reader["vmsmaster"].ToString() + ",");
                sb.Append("\"vmsConcentrator\": " + reader["vmsconcentrator"].ToString() + ",");
                sb.Append("\"vms\": " + reader["vms"].ToString() + ",");
                sb.Append("\"sensorMaster\": " + reader["master"].ToString() + ",");
                sb.Append("\"sensorConcentrator\": " + reader["concentrator"].ToString() + ",");
                sb.Append("\"sensor\": " + reader["sensor"].ToString());
                sb.AppendLine("},");
            }
            reader.Close();
            // The connection is closed before the file is opened, so a file error does not leave
            // it open.
            mysql.Close();
            // The last object takes no comma, so the file is valid JSON.
            int last = sb.ToString().LastIndexOf("},");
            if (last >= 0) sb.Remove(last + 1, 1);
            sb.AppendLine("]");

            using (FileStream fs = new FileStream(planesPath + "/vmsassignation.json", FileMode.Create))
            {
                using (StreamWriter w = new StreamWriter(fs, Encoding.UTF8))
                {
                    w.WriteLine(sb.ToString());
                }
            }

        }

        /// <summary>
        /// Downloads each plane drawing stored as a WMF blob, writes it as planes_&lt;id&gt;.wmf
        /// and renders it to planes_&lt;id&gt;.png. It then records a Planes entry with the id, the
        /// zone Name and the scale, where the id is cfgplanes.zoneid joined to zonesstate.zone.
        /// </summary>
        public static void SavePlanes(Parking parking, MySQL mysql, string path)
        {
            // path arrives as the save directory; from here on it points at its planes subfolder.
            path += "/planes";
            mysql.Open();
            MySql.Data.MySqlClient.MySqlDataReader reader = mysql.Query("SELECT t1.zoneid as id, t1.DataWmf AS plane, t2.Name as Name from cfgplanes t1, zonesstate t2 WHERE t1.zoneid = t2.zone");
            // A null reader ends the export with the connection closed and no plane added.
            if (reader == null)
            {
                mysql.Close();
                return;
            }
            long byteReaded = 0;
            while (reader.Read())
            {
                long nexByte;

                string imgName = "/planes_" + reader["id"];
                SplashScreen.UpdateAction("Downloading plane level: " + reader["id"]);
                //Sauvegarde de fichier dans une variable 
                FileStream fs = new FileStream(path + imgName + ".wmf", FileMode.Create, FileAccess.ReadWrite);
                BinaryWriter bw = new BinaryWriter(fs);
                byteReaded = 0;

                // The blob is copied in 1,000,000-byte chunks, and GetBytes returns how many bytes
                // it copied, so a full chunk means more may follow. A 2,500,000-byte blob gives
                // two full chunks, then 500,000 bytes. Exactly 1,000,000 bytes makes the second
                // call return 0, and nothing more is written.
                long bufferSize = 1000000;
                byte[] buffer = new byte[bufferSize];
                int ColumnIndex = reader.GetOrdinal("plane");
                nexByte = reader.GetBytes(ColumnIndex, byteReaded, buffer, 0, (int)bufferSize);
                while (nexByte == bufferSize)
                {
                    bw.Write(buffer);
                    bw.Flush();
                    byteReaded += bufferSize;
                    nexByte = reader.GetBytes(ColumnIndex, byteReaded, buffer, 0, (int)bufferSize);
                }

                // Writes only the valid part of the last, partial chunk; the rest of the buffer
                // still holds bytes from the previous chunk.
                bw.Write(buffer, 0, (int)nexByte);
                bw.Flush();
                bw.Close();
                fs.Close();


                //Swith WMF tp PNG
                using (Metafile metafile = new Metafile(path + imgName + ".wmf"))
                {
                    // The bitmap is scaled to 1200 pixels wide, with height kept in proportion,
                    // and scale is divided by the same zoom to match the PNG's pixels. For a
                    // metafile 600 wide and 400 high, zoom is 2, the PNG is 1200 by 800, and scale
                    // becomes 0.06615 / 2 = 0.033075.
                    float scale = 0.06615f;
                    float oldWidth = metafile.Width;
                    float zoom = (1200 / oldWidth);
                    scale = scale / zoom;

                    float widthImg = metafile.Width * zoom;
                    float heightImg = metafile.Height * zoom;

                    // Casting to int truncates, so a height of 333.7 gives 333 rows.
                    using (Bitmap bitmap = new Bitmap((int)widthImg, (int)heightImg))
                    {
                        using (Graphics g = Graphics.FromImage(bitmap))
                        {
                            g.DrawImage(metafile, 0, 0, (int)widthImg, (int)heightImg);
                            for (int i = 0; i < bitmap.Width; i++)
                            {
                                for (int j = 0; j < bitmap.Height; j++)
                                {
                                    Color clr = bitmap.GetPixel(i, j);
                                    // Only white and near-white pixels, with every channel above
                                    // 200, are turned gray, so coloured plan lines stay.
                                    if (clr.R > 200 && clr.G > 200 && clr.B > 200)
                                    {
                                        bitmap.SetPixel(i, j, Color.Gray);
                                    }
                                }
                            }
                            g.Dispose();
                        }
                        bitmap.Save(path + imgName + ".png", ImageFormat.Png);
                    }

                    // The entry is added only after the PNG is saved, so a failed conversion
                    // throws before the plane is listed.
                    Planes plane = new Planes();
                    plane.id = int.Parse(reader["id"].ToString());
                    plane.name = reader["Name"].ToString();
                    plane.scale = scale;
                    parking.planes.Add(plane);
                }
            }
            reader.Close();
            mysql.Close();
        }

        /// <summary>
        /// Builds a folder name from the date (four-digit year, then two-digit month and day),
        /// _SCAN, the technician, the parking name and the time. It then creates that folder with
        /// planes and Logs subfolders. The name is relative, so the folder lands in the process's
        /// current directory. Any exception, such as invalid path characters in the names, returns
        /// null, so callers must check for it.
        /// </summary>
        public static string GetSaveDirectory(Parking parking)
        {
            try
            {
                string directory_name = DateTime.Now.Year.ToString("D4") + DateTime.Now.Month.ToString("D2") + DateTime.Now.Day.ToString("D2");
                string name = string.Empty;
                for (int i = 0; i < int.MaxValue; i++)
                {
                    name = directory_name + "_SCAN";
                    if (Directory.Exists(name) == false)
                        break;
                }
                // Hour and minute are zero-padded, so 9:05 gives _09H05.
                name += "_" + parking.technicien + "_" + parking.name + "_" + DateTime.Now.Hour.ToString("D2") + "H" + DateTime.Now.Minute.ToString("D2");
                Directory.CreateDirectory(name);
                Directory.CreateDirectory(name + "/planes");
                Directory.CreateDirectory(name + "/Logs");
                return name;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

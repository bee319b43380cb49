/*
 * Writes a scan's results to disk: curve images, grid contents as CSV, sensor and VMS data and
 * VMS-to-sensor assignments as JSON, and plane drawings as WMF and PNG. CreateSaveDirectory makes
 * the scan folder with its planes, Logs and courbes subfolders. The other methods take that folder
 * as path and append their own subfolder, so CreateSaveDirectory has to run first. The JSON
 * writers build the text by hand, end every object with "}," and strip the comma from the last
 * object before closing the array. SavePlanes and SaveVmsAssignationJson open and close their own
 * MySQL connection, while the equipment-based writers use only what is already in
 * ParkingInformation.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Windows.Forms;
using MaintenanceTool.Classe.Connection;
using MaintenanceTool.Classe.Parking;
using MySql.Data.MySqlClient;

namespace MaintenanceTool.Classe.Utility
{
	public class Save
	{
		/// <summary>
		/// The folder and the file names are chosen from the first equipment's type and applied to
		/// every entry, so the list should hold a single kind. A Sensor on M1C2 with id 5 becomes
		/// courbes\sensors\M1C2S5.png. Any other type writes
		/// M&lt;master&gt;C&lt;concentrator&gt;.png straight into courbes.
		/// </summary>
		public static void SaveCourbe(List<Equipment> equipments, string path)
		{
			path += "\\courbes";

			// An empty list writes nothing and creates no folder.
			if(equipments.Count == 0)
				return;

			if (equipments[0].type == Equipment.Type.Sensor)
			{
				path += "\\sensors";

				// CreateDirectory also builds a missing courbes parent and does nothing when the
				// folder already exists.
				Directory.CreateDirectory(path);
			}
			else if (equipments[0].type == Equipment.Type.fcSensor)
			{
				path += "\\fcsensors";

				Directory.CreateDirectory(path);
			}

			foreach (Equipment e in equipments)
			{
				string name = "\\M" + e.address.master + "C" + e.address.concentrator;

				if(equipments[0].type == Equipment.Type.Sensor)
					name += "S" + e.address.id;
				else if(equipments[0].type == Equipment.Type.fcSensor)
					name += "A" + e.address.zalnorio + "S" + e.address.id;

				name += ".png";

				Courbe courbe = new Courbe(e);
				// A new Courbe is built for each equipment, and its chart is saved as a PNG that
				// replaces any file of the same name.
				courbe.chart.SaveImage(path + name, ImageFormat.Png);
			}
		}

		/// <summary>
		/// offSet drops that many trailing columns: with 5 columns and offSet 2, only the first 3
		/// are written. Every value, the last included, is followed by ";". name is appended to
		/// path directly, so it must start with a separator.
		/// </summary>
		public static void SaveCsv(DataGridView dgv, string name, string path, int offSet = 0)
		{
			// An empty grid writes no file, not even the header.
			if (dgv.Rows.Count == 0)
				return;

			StringBuilder sb = new StringBuilder();

			string toInsert = "";

			for (int i = 0; i < (dgv.Columns.Count - offSet); i++)
			{
				toInsert += dgv.Columns[i].HeaderText + ";"; 
			}

			sb.Append(toInsert + Environment.NewLine);

			foreach (DataGridViewRow dr in dgv.Rows)
			{
				// Skips the grid's blank row for new entries.
				if (!dr.IsNewRow)
				{
					for (int i = 0; i < (dr.Cells.Count - offSet); i++)
						sb.Append(dr.Cells[i].Value + ";");

					sb.Append(Environment.NewLine);
				}
			}

			// false overwrites any existing file.
			using (StreamWriter sw = new StreamWriter(path + name, false))
			{
				sw.WriteLine(sb.ToString());
			}
		}

		/// <summary>
		/// Writes planes\sensors.json from Sensor equipment only. Every object but the last is
		/// followed by a comma, and the planes folder must already exist.
		/// </summary>
		public static void SaveSensorJson(ParkingInformation parkingInformation, string path)
		{
			path = path + "\\planes";
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("[");

			foreach (Equipment equipment in parkingInformation.equipment)
			{
				if (equipment.type == Equipment.Type.Sensor)
				{
					sb.Append("{");
					sb.Append("\"Master\": " + equipment.address.master + ",");
					sb.Append("\"Concentrator\": " + equipment.address.concentrator + ",");
					sb.Append("\"Sensor\": " + equipment.address.id + ",");
					sb.Append("\"Level\": " + equipment.position.level + ",");
					// ToString follows the current culture, so a comma decimal such as "12,5" is
					// turned into "12.5" for JSON.
					sb.Append("\"PosX\": " + equipment.position.posX.ToString().Replace(",", ".") + ",");
					sb.Append("\"PosY\": " + equipment.position.posY.ToString().Replace(",", ".") + ",");
					sb.Append("\"SizeX\": " + equipment.position.sizeX.ToString().Replace(",", ".") + ",");
					sb.Append("\"SizeY\": " + equipment.position.sizeY.ToString().Replace(",", ".") + ",");
					sb.Append("\"Rotation\": " + equipment.position.rotation + ",");
					sb.Append("\"isValrotor\": " + equipment.information.isValrotor.ToString().ToLower() + ",");
					sb.Append("\"Version\": \"" + equipment.information.version.ToString() + "\",");
					// Integer packet-loss percentage, truncated. Example: 7 lost of 30 gives
					// 700/30 = 23. A packet count of 0 gives 0.
					sb.Append("\"Percentage\": " + (equipment.communication.packet > 0 ? (equipment.communication.packetLose * 100) / equipment.communication.packet : 0).ToString() + ",");
					// Only the lenght calibration is exported; power and small are not.
					sb.Append("\"Calibration\": \"" + equipment.calibration.lenght + "\",");
					sb.Append("\"Error\": " + equipment.report.error.ToString().ToLower() + ",");
					sb.Append("\"Warning\": " + equipment.report.warning.ToString().ToLower() );

					sb.AppendLine("},");
				}
			}

			// The last object takes no comma, so the file is valid JSON.
			int last = sb.ToString().LastIndexOf("},");
			// Removes the comma at last + 1. With no Sensor entries, no "}," is found and the file
			// holds just an empty array.
			if (last >= 0) sb.Remove(last + 1, 1);
			sb.AppendLine("]");

			using(FileStream fs = new FileStream(path + "\\sensors.json", FileMode.Create))
			{
				using(StreamWriter sw = new StreamWriter(fs, Encoding.UTF8))
				{
					sw.WriteLine(sb.ToString());
				}
			}
		}

		/// <summary>
		/// Same layout as SaveSensorJson, but for Vms entries into planes\vms.json, with the id
		/// under "Vms" and no Calibration field.
		/// </summary>
		public static void SaveVmsJson(ParkingInformation parkingInformation, string path)
		{
			path = path + "\\planes";
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("[");

			foreach (Equipment equipment in parkingInformation.equipment)
			{
				if (equipment.type == Equipment.Type.Vms)
				{
					sb.Append("{");
					sb.Append("\"Master\": " + equipment.address.master + ",");
					sb.Append("\"Concentrator\": " + equipment.address.concentrator + ",");
					sb.Append("\"Vms\": " + equipment.address.id + ",");
					sb.Append("\"Level\": " + equipment.position.level + ",");
					sb.Append("\"PosX\": " + equipment.position.posX.ToString().Replace(",", ".") + ",");
					sb.Append("\"PosY\": " + equipment.position.posY.ToString().Replace(",", ".") + ",");
					sb.Append("\"SizeX\": " + equipment.position.sizeX.ToString().Replace(",", ".") + ",");
					sb.Append("\"SizeY\": " + equipment.position.sizeY.ToString().Replace(",", ".") + ",");
					sb.Append("\"Rotation\": " + equipment.position.rotation + ",");
					sb.Append("\"isValrotor\": " + equipment.information.isValrotor.ToString().ToLower() + ",");
					sb.Append("\"Version\": \"" + equipment.information.version.ToString() + "\",");
					sb.Append("\"Percentage\": " + (equipment.communication.packet > 0 ? (equipment.communication.packetLose * 100) / equipment.communication.packet : 0).ToString() + ",");
					sb.Append("\"Error\": " + equipment.report.error.ToString().ToLower()+ ",");
					sb.Append("\"Warning\": " + equipment.report.warning.ToString().ToLower());

					sb.AppendLine("},");
				}
			}

			// The last object takes no comma, so the file is valid JSON.
			int last = sb.ToString().LastIndexOf("},");
			if (last >= 0) sb.Remove(last + 1, 1);
			sb.AppendLine("]");

			using(FileStream fs = new FileStream(path + "\\vms.json", FileMode.Create))
			{
				using(StreamWriter sw = new StreamWriter(fs, Encoding.UTF8))
				{
					sw.WriteLine(sb.ToString());
				}
			}
		}

		/// <summary>
		/// Writes one JSON object per pairing of a VMS and a sensor in the same zone, to
		/// planes\vmsassignation.json. Values are written unquoted, exactly as the database text
		/// gives them.
		/// </summary>
		public static void SaveVmsAssignationJson(MySQL mysql, string path)
		{
			string planesPath = path + "\\planes";
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("[");

			// When the connection fails, the address is shown and the method calls itself again
			// if the user chooses Retry.
			if (!mysql.Open())
			{
				// Retries only while the user asks to, so an unreachable server ends the export.
				if (MessageBox.Show(mysql.ip + ":" + mysql.port, "MySQL", MessageBoxButtons.RetryCancel) == DialogResult.Retry)
					SaveVmsAssignationJson(mysql, path);
				return;
			}

			// The join on zone pairs every zonesstate row with every zones row of the same zone.
			string query = "SELECT t1.master AS vmsmaster, t1.concentrator AS vmsconcentrator, t1.element AS vms, t2.master AS master, t2.concentrator AS concentrator, t2.element as sensor FROM zonesstate t1, zones t2 WHERE t1.zone = t2.zone";

			MySqlDataReader reader = mysql.Query(query);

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
			mysql.Close();

			// The last object takes no comma, so the file is valid JSON.
			int last = sb.ToString().LastIndexOf("},");
			if (last >= 0) sb.Remove(last + 1, 1);
			sb.AppendLine("]");

			using(FileStream fs = new FileStream(planesPath + "\\vmsassignation.json", FileMode.Create))
			{
				using(StreamWriter sw = new StreamWriter(fs, Encoding.UTF8))
				{
					sw.WriteLine(sb.ToString());
				}
			}
		}

		/// <summary>
		/// Saves each plane drawing as planes_&lt;id&gt;.wmf and as a recoloured
		/// planes_&lt;id&gt;.png that is 1200 pixels wide. Each plane also gets a Planes entry with
		/// its id, name and scale in parkingInformation.planes.
		/// </summary>
		public static void SavePlanes(ParkingInformation parkingInformation, MySQL mysql, string path)
		{
			path += "\\planes";
			mysql.Open();

			MySqlDataReader reader = mysql.Query("SELECT t1.zoneid as id, t1.DataWmf AS plane, t2.Name as Name from cfgplanes t1, zonesstate t2 WHERE t1.zoneid = t2.zone");

			// The connection opened above is closed on this early return.
			if(reader == null)
			{
				mysql.Close();
				return;
			}

			long offSet = 0;

			while (reader.Read())
			{
				string name = "\\planes_" + reader["id"];

				SplashScreen.UpdateAction("Downloading plane level: " + reader["id"]);

				// Create truncates a longer file left from an earlier run, so none of its tail
				// bytes stay beyond the newly written data.
				FileStream fs = new FileStream(path + name + ".wmf", FileMode.Create, FileAccess.ReadWrite);
				BinaryWriter bw = new BinaryWriter(fs);
				offSet = 0;

				// The blob is copied in 1,000,000-byte chunks. For example, 2,500,000 bytes give
				// two full chunks inside the loop and a 500,000-byte tail after it. A length that
				// is an exact multiple ends with an empty tail.
				long bufferSize = 1000000;
				byte[] buffer = new byte[bufferSize];
				int planeIndex = reader.GetOrdinal("plane");

				long dataPacketSize = reader.GetBytes(planeIndex, offSet, buffer, 0, (int)bufferSize);

				while (dataPacketSize == bufferSize)
				{
					bw.Write(buffer);
					bw.Flush();
					offSet += (int)bufferSize;
					dataPacketSize = reader.GetBytes(planeIndex, offSet, buffer, 0, (int)bufferSize);
				}

				bw.Write(buffer, 0, (int)dataPacketSize);
				bw.Flush();

				bw.Close();
				fs.Close();

				using (Metafile mtf = new Metafile(path + name + ".wmf"))
				{
					// newRatio = 1200 / mtf.Width, and scale is divided by it, so scale grows with
					// the drawing width. A 2400-wide metafile gives newRatio 0.5, a bitmap 1200
					// wide and half the original height, and scale 0.1323.
					float scale = .06615f;

					float ratio = (float)mtf.Width;
					float newWidth = (float)1200;
					float newRatio = newWidth / ratio;

					scale /= newRatio;

					int width = (int)((float)mtf.Width * newRatio);
					int height = (int)((float)mtf.Height * newRatio);

					using (Bitmap b = new Bitmap(width, height))
					{
						using (Graphics g = Graphics.FromImage(b))
						{
							g.DrawImage(mtf, 0, 0, width, height);

							for (int i = 0; i < b.Width; i++)
							{
								for(int j = 0; j < b.Height; j++)
								{
									Color c = b.GetPixel(i, j);
									// Any pixel with one channel above 200, white included, is
									// painted gray; darker pixels keep their color.
									if (c.R > 200 || c.G > 200 || c.B > 200)
									{
										b.SetPixel(i, j, Color.Gray);
									}
								 }
							}
							g.Dispose();
						}
						b.Save(path + name + ".png", ImageFormat.Png);
					}


					Planes p = new Planes();

					// id is parsed from the zoneid text, and name comes from the joined zonesstate
					// row.
					p.id = int.Parse(reader["id"].ToString());
					p.name = reader["Name"].ToString();
					p.scale = scale;

					parkingInformation.planes.Add(p);
				}
			}

			reader.Close();
			mysql.Close();
		}

		/// <summary>
		/// Builds a relative folder name from the date as year, month and day digits, then "_SCAN",
		/// the technician, the parking name and the time as hours "H" minutes, e.g.
		/// ..._SCAN_&lt;technicien&gt;_&lt;name&gt;_14H05. It creates that folder with its planes,
		/// Logs and courbes subfolders. Any exception returns null, so callers must check the
		/// result before passing it on.
		/// </summary>
		public static string CreateSaveDirectory(ParkingInformation parkingInformation)
		{
			try
			{
				string dateDirectory = DateTime.Now.Year.ToString("D4") + DateTime.Now.Month.ToString("D2") + DateTime.Now.Day.ToString("D2");
				string directory = String.Empty;

				for(int i = 0; i < int.MaxValue; i++)
				{
					directory = dateDirectory + "_SCAN";
					if(!Directory.Exists(directory))
						break;
				}

				directory += "_" + parkingInformation.technicien + "_" + parkingInformation.name;
				directory += "_" + DateTime.Now.Hour.ToString("D2") + "H" + DateTime.Now.Minute.ToString("D2");

				Directory.CreateDirectory(directory);
				Directory.CreateDirectory(directory + "\\planes");
				Directory.CreateDirectory(directory + "\\Logs");
				Directory.CreateDirectory(directory + "\\courbes");

				return directory;
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}

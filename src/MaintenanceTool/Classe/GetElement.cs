/*
 * Loads a parking's equipment layout from the MySQL database into a Parking object, as a tree of
 * com lines, concentrators and the devices under each concentrator. GetParking opens the
 * connection once, runs the loaders in a fixed order and closes the connection in a finally block.
 * The order matters: FillLine fills parking.comLine, FillConcentrator walks those lines to add
 * concentrators, and every later loader walks the concentrators to attach sensors, vms, afalink
 * units, ble devices and exit signs. Packet counts and the calibration retry count come from the
 * ElementData settings, and each step reports progress through SplashScreen.UpdateAction.
 */
using MaintenanceTool.Classe.Connection;
using MySql.Data.MySqlClient;
using System;
using System.Linq;

namespace MaintenanceTool.Classe
{
    class GetElement
    {
        /// <summary>
        /// Shared connection: GetParking opens and closes it, and every Fill method assumes it is
        /// already open, so calling one on its own needs an Open first.
        /// </summary>
        private MySQL mysql;


        /// <summary>
        /// Contructeur
        /// </summary>
        public GetElement(MySQL mysql)//Constructeur permettant d'ajuster la connexion
        {
            this.mysql = mysql;
        }

        /// <summary>
        /// If Open fails, nothing is loaded and nothing is closed here. A Fill method that gets a
        /// null reader returns early, but the later steps still run on whatever was loaded so far.
        /// </summary>
        public void GetParking(Parking parking, ElementData elementData)//Fonction de retour sur les paramètres du système
        {
            SplashScreen.UpdateAction("Connecting to MySQL: " + mysql.ip + ":" + mysql.port);
            if (mysql.Open() == false) return;

            try
            {
                SplashScreen.UpdateAction("Retrieving master version");
                GetVersion(parking);

                SplashScreen.UpdateAction("Retrieving com line");
                // Lines must come first, because FillConcentrator only iterates parking.comLine.
                FillLine(parking, elementData);

                SplashScreen.UpdateAction("Retrieving concentrators");
                FillConcentrator(parking, elementData);

                SplashScreen.UpdateAction("Retrieving sensors");
                // Sensors, vms, afalink, ble and exit signs all iterate the concentrators added by
                // FillConcentrator, so they must run after it.
                FillSensor(parking, elementData);

                SplashScreen.UpdateAction("Retrieving vms");
                FillVms(parking, elementData);

                SplashScreen.UpdateAction("Retrieving afalink");
                FillAfalink(parking, elementData);

                SplashScreen.UpdateAction("Retrieving ble");
                FillBle(parking, elementData);

                SplashScreen.UpdateAction("Retrieving vms sortie");
                FillVmsSortie(parking, elementData);
            }
            finally
            {
                // Also runs when a Parse in a loader throws, so the connection is released before
                // the exception leaves GetParking.
                mysql.Close();
            }
        }

        /// <summary>
        /// Takes the DataBaseVersion value from system_variables. If several rows match, the last
        /// one read wins; with none, parking.version is left as it was.
        /// </summary>
        public void GetVersion(Parking parking)
        {
            MySqlDataReader reader = mysql.Query("SELECT value AS version from system_variables WHERE name = \"DataBaseVersion\"");
            if (reader == null) return;

            while (reader.Read()) parking.version = reader["version"].ToString();
            reader.Close();
        }

        /// <summary>
        /// Builds the com lines in two passes, both limited to minLine..maxLine inclusive. Masters
        /// from cfgconcentrators keep ComLine's default isAfapark, while masters from sensorsstate
        /// with ExternalAddress &gt;= 0 are set to isAfapark = false. Nothing merges the two result
        /// sets, so a master found in both tables yields two ComLine entries.
        /// </summary>
        public void FillLine(Parking parking, ElementData data)
        {

            MySqlDataReader reader = mysql.Query("SELECT DISTINCT master AS master from cfgconcentrators WHERE master >= " + data.minLine + " and master <=" + data.maxLine);
            if (reader == null) return;

            while (reader.Read())
            {
                ComLine comLine = new ComLine();
                // short.Parse throws on non-numeric text or a value outside -32768..32767, which
                // aborts the whole load.
                comLine.id = short.Parse(reader["master"].ToString());
                parking.comLine.Add(comLine);
            }
            reader.Close();

            reader = mysql.Query("SELECT DISTINCT master from sensorsstate WHERE ExternalAddress >= 0 and master >=" + data.minLine + " and master <=" + data.maxLine);
            // A null reader here returns after the first pass, so only the cfgconcentrators lines
            // are kept.
            if (reader == null) return;

            while (reader.Read())
            {
                ComLine comLine = new ComLine();
                comLine.id = short.Parse(reader["master"].ToString());
                comLine.isAfapark = false;
                parking.comLine.Add(comLine);
            }
            reader.Close();

        }
        /// <summary>
        /// For isAfapark lines, concentrators come from cfgconcentrators with position, size,
        /// rotation, level and packet counts. For other lines, only ids are read from sensorsstate,
        /// so their packet, geometry and level keep Concentrator's defaults. Both queries keep ids
        /// in minCon..maxCon inclusive, sorted ascending.
        /// </summary>
        public void FillConcentrator(Parking parking, ElementData data)
        {
            foreach (ComLine comLine in parking.comLine)
            {
                if (comLine.isAfapark)
                {
                    // The counter shows comLine.id + 1 over the number of lines, so line id 0 with
                    // three lines reads 1/3.
                    SplashScreen.UpdateAction("Retrieving concentrator - Line: " + (comLine.id + 1) + "/" + parking.comLine.Count);
                    MySqlDataReader reader = mysql.Query("SELECT concentrator, PosX, PosY, SizeX, SizeY, Rotation, Level from cfgconcentrators WHERE master = " + comLine.id + " and concentrator >= " + data.minCon + " and concentrator <= " + data.maxCon + " ORDER BY concentrator ASC");
                    // A null reader returns from the whole method, so the remaining lines get no
                    // concentrators.
                    if (reader == null) return;

                    while (reader.Read())
                    {
                        Concentrator concentrator = new Concentrator();
                        concentrator.id = short.Parse(reader["concentrator"].ToString());
                        concentrator.comLine = comLine;
                        concentrator.packet = data.concentratorPacket;
                        concentrator.savePacket = data.concentratorPacket;
                        // Each value goes through ToString and back through Parse, so a NULL
                        // column becomes an empty string and Parse throws.
                        concentrator.posX = float.Parse(reader["PosX"].ToString());
                        concentrator.posY = float.Parse(reader["PosY"].ToString());
                        concentrator.sizeX = float.Parse(reader["SizeX"].ToString());
                        concentrator.sizeY = float.Parse(reader["SizeY"].ToString());
                        concentrator.rotation = int.Parse(reader["Rotation"].ToString());
                        concentrator.level = int.Parse(reader["Level"].ToString());
                        comLine.concentrator.Add(concentrator);
                    }
                    reader.Close();
                } else
                {
                    MySqlDataReader reader = mysql.Query("SELECT DISTINCT concentrator from sensorsstate WHERE master = " + comLine.id + " and concentrator >= " + data.minCon + " and concentrator <= " + data.maxCon + " ORDER BY concentrator ASC");
                    if (reader == null) return;

                    while (reader.Read())
                    {
                        Concentrator concentrator = new Concentrator();
                        concentrator.id = short.Parse(reader["concentrator"].ToString());
                        concentrator.comLine = comLine;
                        comLine.concentrator.Add(concentrator);
                    }
                    reader.Close();
                }
            }
        }
        /// <summary>
        /// Reads every sensor of each concentrator from sensorsstate by master and concentrator id,
        /// with no id range filter. Each sensor is added to concentrator.sensor with both back
        /// references set.
        /// </summary>
        public void FillSensor(Parking parking, ElementData data)
        {
            foreach (ComLine comLine in parking.comLine)
            {
                int concentratorIndex = 0;
                foreach (Concentrator concentrator in comLine.concentrator)
                {
                    concentratorIndex++;
                    // concentratorIndex is a 1-based position in the list, while the line number
                    // shown comes from the line id.
                    SplashScreen.UpdateAction("Retrieving sensors - Line: " + (comLine.id + 1) + "/" + parking.comLine.Count + " - Concentrator: " + concentratorIndex + "/" + comLine.concentrator.Count);

                    MySqlDataReader reader = mysql.Query("SELECT sensor, PosX, PosY, SizeX, SizeY, Rotation, Level from sensorsstate WHERE master = " + comLine.id + " and concentrator = " + concentrator.id);
                    if (reader == null) return;

                    while (reader.Read())
                    {
                        Sensor sensor = new Sensor();
                        sensor.id = short.Parse(reader["sensor"].ToString());
                        sensor.comLine = comLine;
                        sensor.concentrator = concentrator;
                        sensor.packet = data.sensorPacket;
                        // savePacket keeps the configured count, because Sensor.Communication
                        // restores packet from it on each run after an early stop may have lowered
                        // it.
                        sensor.savePacket = data.sensorPacket;
                        // calibrationRetry bounds the attempts in Sensor.Calibration. With 0, no
                        // calibration frame is sent and the result stays NULL.
                        sensor.calibrationRetry = data.calibrationRetry;
                        sensor.posX = float.Parse(reader["PosX"].ToString());
                        sensor.posY = float.Parse(reader["PosY"].ToString());
                        sensor.sizeX = float.Parse(reader["SizeX"].ToString());
                        sensor.sizeY = float.Parse(reader["SizeY"].ToString());
                        sensor.rotation = int.Parse(reader["Rotation"].ToString());
                        sensor.level = int.Parse(reader["Level"].ToString());
                        concentrator.sensor.Add(sensor);
                    }
                    reader.Close();
                }
            }
        }
        /// <summary>
        /// Vms rows come from zonesstate, matched by master and concentrator, with the element
        /// column giving the vms id.
        /// </summary>
        public void FillVms(Parking parking, ElementData data)
        {
            foreach (ComLine comLine in parking.comLine)
            {
                int concentratorIndex = 0;
                foreach (Concentrator concentrator in comLine.concentrator)
                {
                    concentratorIndex++;
                    SplashScreen.UpdateAction("Retrieving vms - Line: " + (comLine.id + 1) + "/" + parking.comLine.Count + " - Concentrator: " + concentratorIndex + "/" + comLine.concentrator.Count);

                    MySqlDataReader reader = mysql.Query("SELECT element, PosX, PosY, SizeX, SizeY, Rotation, Level from zonesstate WHERE master = " + comLine.id + " and concentrator = " + concentrator.id);
                    if (reader == null) return;

                    while (reader.Read())
                    {
                        Vms vms = new Vms();
                        vms.id = short.Parse(reader["element"].ToString());
                        vms.comLine = comLine;
                        vms.concentrator = concentrator;
                        vms.packet = data.vmsPacket;
                        vms.savePacket = data.vmsPacket;
                        vms.posX = float.Parse(reader["PosX"].ToString());
                        vms.posY = float.Parse(reader["PosY"].ToString());
                        vms.sizeX = float.Parse(reader["SizeX"].ToString());
                        vms.sizeY = float.Parse(reader["SizeY"].ToString());
                        vms.rotation = int.Parse(reader["Rotation"].ToString());
                        vms.level = int.Parse(reader["Level"].ToString());
                        concentrator.vms.Add(vms);
                    }
                    reader.Close();
                }
            }
        }
        /// <summary>
        /// Each cfgfullcontrols row becomes one Afalink plus three Sensors with ids 1, 2 and 3 in
        /// afalink.sensor. The sensors copy the afalink's position, size, rotation and level, and
        /// use fcsensorPacket instead of sensorPacket.
        /// </summary>
        public void FillAfalink(Parking parking, ElementData data)
        {
            foreach (ComLine comLine in parking.comLine)
            {
                int concentratorIndex = 0;
                foreach (Concentrator concentrator in comLine.concentrator)
                {
                    concentratorIndex++;
                    SplashScreen.UpdateAction("Retrieving afalink - Line: " + (comLine.id + 1) + "/" + parking.comLine.Count + " - Concentrator: " + concentratorIndex + "/" + comLine.concentrator.Count);

                    MySqlDataReader reader = mysql.Query("SELECT fullcontrol, PosX, PosY, SizeX, SizeY, Rotation, Level from cfgfullcontrols WHERE master = " + comLine.id + " and concentrator = " + concentrator.id);
                    if (reader == null) return;

                    while (reader.Read())
                    {
                        Afalink afalink = new Afalink();
                        afalink.id = short.Parse(reader["fullcontrol"].ToString());
                        afalink.comLine = comLine;
                        afalink.concentrator = concentrator;
                        afalink.packet = data.afalinkPacket;
                        afalink.savePacket = data.afalinkPacket;
                        afalink.posX = float.Parse(reader["PosX"].ToString());
                        afalink.posY = float.Parse(reader["PosY"].ToString());
                        afalink.sizeX = float.Parse(reader["SizeX"].ToString());
                        afalink.sizeY = float.Parse(reader["SizeY"].ToString());
                        afalink.rotation = int.Parse(reader["Rotation"].ToString());
                        afalink.level = int.Parse(reader["Level"].ToString());

                        // These sensors live only under the afalink, not in concentrator.sensor,
                        // so SaveSensorJson, which walks concentrator.sensor, does not write them.
                        for (int i = 1; i <= 3; i++)
                        {
                            Sensor sensor = new Sensor();
                            sensor.id = i;
                            sensor.comLine = comLine;
                            sensor.concentrator = concentrator;
                            sensor.afalink = afalink;
                            sensor.savePacket = data.fcsensorPacket;
                            sensor.packet = data.fcsensorPacket;
                            sensor.calibrationRetry =data.calibrationRetry;
                            sensor.posX = float.Parse(reader["PosX"].ToString());
                            sensor.posY = float.Parse(reader["PosY"].ToString());
                            sensor.sizeX = float.Parse(reader["SizeX"].ToString());
                            sensor.sizeY = float.Parse(reader["SizeY"].ToString());
                            sensor.rotation = int.Parse(reader["Rotation"].ToString());
                            sensor.level = int.Parse(reader["Level"].ToString());
                            afalink.sensor.Add(sensor);
                        }

                        concentrator.afalink.Add(afalink);
                    }
                    reader.Close();
                }
            }
        }
        /// <summary>
        /// BLE devices are cfgsensors rows flagged BLE = 1. Only their ids are read, with no
        /// position or calibration data.
        /// </summary>
        public void FillBle(Parking parking, ElementData data)
        {
            foreach (ComLine comLine in parking.comLine)
            {
                int concentratorIndex = 0;
                foreach (Concentrator concentrator in comLine.concentrator)
                {
                    concentratorIndex++;
                    SplashScreen.UpdateAction("Retrieving ble - Line: " + (comLine.id + 1) + "/" + parking.comLine.Count + " - Concentrator: " + concentratorIndex + "/" + comLine.concentrator.Count);

                    // concentrator.comLine was set to this same comLine in FillConcentrator, so
                    // the master filter matches comLine.id.
                    MySqlDataReader reader = mysql.Query("SELECT sensor AS ble from cfgsensors WHERE master = " + concentrator.comLine.id + " and concentrator = " + concentrator.id +  " and BLE = 1");
                    if (reader == null) return;

                    while (reader.Read())
                    {
                        Ble ble = new Ble();
                        ble.id = short.Parse(reader["ble"].ToString());
                        ble.comLine = comLine;
                        ble.concentrator = concentrator;
                        ble.savePacket = data.blePacket;
                        ble.packet = data.blePacket;
                        concentrator.ble.Add(ble);
                    }
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Exit signs come from cfgvmssorties, the table GetEquipmentFromDatabase.GetSortie reads.
        /// </summary>
        public void FillVmsSortie(Parking parking, ElementData data)
        {
            foreach (ComLine comLine in parking.comLine)
            {
                foreach (Concentrator concentrator in comLine.concentrator)
                {
                    // Unlike the other loaders, master and concentrator are passed as query
                    // parameters, and this step shows no per-concentrator progress message.
                    MySqlDataReader reader = mysql.Query("SELECT VmsSortie, PosX, PosY, SizeX, SizeY, Rotation, Level from cfgvmssorties WHERE Master = @master and Concentrator = @concentrator",
                        new MySqlParameter("@master", comLine.id), new MySqlParameter("@concentrator", concentrator.id));
                    if (reader == null) return;

                    while (reader.Read())
                    {
                        VmsSortie vmsSortie = new VmsSortie();
                        vmsSortie.id = short.Parse(reader["VmsSortie"].ToString());
                        vmsSortie.comLine = comLine;
                        vmsSortie.concentrator = concentrator;
                        vmsSortie.packet = data.vmssortiePacket;
                        vmsSortie.savePacket = data.vmssortiePacket;
                        vmsSortie.posX = float.Parse(reader["PosX"].ToString());
                        vmsSortie.posY = float.Parse(reader["PosY"].ToString());
                        vmsSortie.sizeX = float.Parse(reader["SizeX"].ToString());
                        vmsSortie.sizeY = float.Parse(reader["SizeY"].ToString());
                        vmsSortie.rotation = int.Parse(reader["Rotation"].ToString());
                        vmsSortie.level = int.Parse(reader["Level"].ToString());
                        concentrator.vmsSortie.Add(vmsSortie);
                    }
                    reader.Close();
                }
            }
        }

        



    }
}

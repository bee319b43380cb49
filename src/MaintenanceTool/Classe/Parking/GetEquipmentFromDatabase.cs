/*
 * Loads a parking's equipment from MySQL into a shared ParkingInformation. Start opens the
 * connection once, runs the readers in a fixed order and closes the connection in a finally block,
 * even when a step throws. Each reader method sends one SELECT limited to inclusive master and
 * concentrator ranges, parses every column from its text form and appends an Equipment to
 * parkingInformation.equipment. The list therefore ends up grouped as concentrators, sensors, VMS,
 * each Zalnorio followed by its three fcSensor slots, BLE and then sorties, each group in its
 * query's sort order. The reader methods expect an already open connection and return quietly when
 * a query gives no reader.
 */
using System;
using MaintenanceTool.Classe.Connection;
using MySql.Data.MySqlClient;

namespace MaintenanceTool.Classe
{
    class GetEquipmentFromDatabase
    {
        /// <summary>
        /// Shared by all the Get methods, but only Start opens and closes it.
        /// </summary>
        private MySQL mySQL;
        /// <summary>
        /// Receives the database version and all equipment. Entries are only appended here and
        /// never cleared, so calling Start twice adds every entry again.
        /// </summary>
        public ParkingInformation parkingInformation;

        public GetEquipmentFromDatabase(MySQL mySQL, ParkingInformation parkingInformation)
        {
            this.mySQL = mySQL;
            this.parkingInformation = parkingInformation;
        }

        /// <summary>
        /// Bounds are inclusive: the defaults take masters 1 to 64 and concentrators 0 to 64. If
        /// Open fails, nothing is read and the list is left as it was.
        /// </summary>
        public void Start(int minLine = 1, int maxLine = 64, int minConcentrator = 0, int maxConcentrator = 64)
        {
            SplashScreen.UpdateAction("Connecting to MySQL: " + mySQL.ip + ":" + mySQL.port);

            // This returns before the try, so Close is only called on a connection that opened.
            if (!mySQL.Open())
            {
                return;
            }

            // If a parse in any step throws, the remaining steps are skipped but the finally still
            // closes the connection.
            try
            {
                SplashScreen.UpdateAction("Retrieving master version");
                GetMasterVersion();

                SplashScreen.UpdateAction("Retrieving CONCENTRTOR");
                GetConcentrators(minLine, maxLine, minConcentrator, maxConcentrator);

                SplashScreen.UpdateAction("Retrieving SENSOR");
                GetSensors(minLine, maxLine, minConcentrator, maxConcentrator);

                SplashScreen.UpdateAction("Retrieving VMS");
                GetVms(minLine, maxLine, minConcentrator, maxConcentrator);

                SplashScreen.UpdateAction("Retrieving ZALNORIO");
                GetZalnorio(minLine, maxLine, minConcentrator, maxConcentrator);

                SplashScreen.UpdateAction("Retrieving BLE");
                GetBle(minLine, maxLine, minConcentrator, maxConcentrator);

                SplashScreen.UpdateAction("Retrieving Sorties VMS");
                GetSortie(minLine, maxLine, minConcentrator, maxConcentrator);
            }
            finally
            {
                mySQL.Close();
            }
        }

        public void GetMasterVersion()
        {
            string query = "SELECT value AS version from system_variables WHERE name = \"DataBaseVersion\"";
            MySqlDataReader reader = mySQL.Query(query);

            if (reader == null)
                return;

            // With several matching rows the last one wins. With none, version keeps its previous
            // value.
            while (reader.Read())
                parkingInformation.version = reader["version"].ToString();

            reader.Close();
        }

        public void GetConcentrators(int minLine, int maxLine, int minConcentrator, int maxConcentrator)
        {
            // The int bounds are concatenated into the SQL text. ORDER BY fixes the order within
            // this group: by master first, then by concentrator.
            string query = "SELECT master, concentrator, PosX, PosY, SizeX, SizeY, Rotation, Level from cfgconcentrators WHERE master >= " + minLine + " and master <= " + maxLine + " AND concentrator >= " + minConcentrator + " and concentrator <= " + maxConcentrator + " ORDER BY master, concentrator ASC";
            MySqlDataReader reader = mySQL.Query(query);

            if (reader == null)
                return;

            while (reader.Read())
            {
                // Each column is read through ToString and then parsed. A NULL column becomes an
                // empty string, which int.Parse rejects by throwing. float.Parse expects the
                // decimal separator of the current culture.
                int master = int.Parse(reader["master"].ToString());
                int concentrator = int.Parse(reader["concentrator"].ToString());
                float posX = float.Parse(reader["PosX"].ToString());
                float posY = float.Parse(reader["PosY"].ToString());
                float sizeX = float.Parse(reader["SizeX"].ToString());
                float sizeY = float.Parse(reader["SizeY"].ToString());
                int rotation = int.Parse(reader["Rotation"].ToString());
                int level = int.Parse(reader["Level"].ToString());
                // Built from the concentrator number alone.
                Tuple<byte[], byte[]> frameVersion = Frame.Concentrator_Version(concentrator);

                // These 13 arguments match the constructor that has no concentrator parameter. The
                // concentrator number becomes address.id, address.concentrator stays 0, packet is
                // 100 and isValrotor is always true.
                Equipment equipment = new Equipment(Equipment.Type.Concentrator,
                    posX,
                    posY,
                    sizeX,
                    sizeY,
                    rotation,
                    level,
                    master,
                    concentrator,
                    100,
                    true,
                    frameVersion,
                    "KA"
                );

                parkingInformation.equipment.Add(equipment);
            }

            reader.Close();
        }

        public void GetSensors(int minLine, int maxLine, int minConcentrator, int maxConcentrator)
        {
            // Positions and names come from sensorsstate, whereas GetBle reads cfgsensors.
            string query = "SELECT master, concentrator, sensor, PosX, PosY, SizeX, SizeY, Rotation, Level, Name from sensorsstate WHERE master >= " + minLine + " and master <= " + maxLine + " AND concentrator >= " + minConcentrator + " and concentrator <= " + maxConcentrator + " ORDER BY master, concentrator, sensor ASC";
            MySqlDataReader reader = mySQL.Query(query);

            if (reader == null)
                return;

            while (reader.Read())
            {
                int master = int.Parse(reader["master"].ToString());
                int concentrator = int.Parse(reader["concentrator"].ToString());
                int sensor = int.Parse(reader["sensor"].ToString());
                float posX = float.Parse(reader["PosX"].ToString());
                float posY = float.Parse(reader["PosY"].ToString());
                float sizeX = float.Parse(reader["SizeX"].ToString());
                float sizeY = float.Parse(reader["SizeY"].ToString());
                int rotation = int.Parse(reader["Rotation"].ToString());
                int level = int.Parse(reader["Level"].ToString());
                // Any name containing "[ext" is flagged as not Valrotor.
                bool isValroTor = !reader["Name"].ToString().Contains("[ext");
                // Keyed by the sensor number only; master and concentrator are not passed.
                Tuple<byte[], byte[]> frameVersion = Frame.Sensor_Version(sensor);

                // 14 arguments select the constructor with a concentrator, so the address holds
                // master, concentrator and the sensor as id, with packet set to 30.
                Equipment equipment = new Equipment(Equipment.Type.Sensor,
                    posX,
                    posY,
                    sizeX,
                    sizeY,
                    rotation,
                    level,
                    master,
                    concentrator,
                    sensor,
                    30,
                    isValroTor,
                    frameVersion,
                    "CU"
                );

                parkingInformation.equipment.Add(equipment);
            }

            reader.Close();
        }

        public void GetVms(int minLine, int maxLine, int minConcentrator, int maxConcentrator)
        {
            string query = "SELECT master, concentrator, element, PosX, PosY, SizeX, SizeY, Rotation, Level, Name from zonesstate ";
            // type != 0 drops zonesstate rows whose type is 0. The range filters are the same as
            // in the other readers.
            query += " WHERE master >= " + minLine + " and master <= " + maxLine + " AND concentrator >= " + minConcentrator + " and concentrator <= " + maxConcentrator + " AND type != 0";
            query += " ORDER BY master, concentrator, element ASC";

            MySqlDataReader reader = mySQL.Query(query);

            if (reader == null)
                return;

            while (reader.Read())
            {
                int master = int.Parse(reader["master"].ToString());
                int concentrator = int.Parse(reader["concentrator"].ToString());
                int element = int.Parse(reader["element"].ToString());
                float posX = float.Parse(reader["PosX"].ToString());
                float posY = float.Parse(reader["PosY"].ToString());
                float sizeX = float.Parse(reader["SizeX"].ToString());
                float sizeY = float.Parse(reader["SizeY"].ToString());
                int rotation = int.Parse(reader["Rotation"].ToString());
                int level = int.Parse(reader["Level"].ToString());
                // Same "[ext" rule as for sensors: a name such as "Exit [ext]" gives false.
                bool isValroTor = !reader["Name"].ToString().Contains("[ext");
                Tuple<byte[], byte[]> frameVersion = Frame.Vms_Version(element);

                // The element number becomes the id. VMS entries share the "TC" tag with sorties.
                Equipment equipment = new Equipment(Equipment.Type.Vms,
                    posX,
                    posY,
                    sizeX,
                    sizeY,
                    rotation,
                    level,
                    master,
                    concentrator,
                    element,
                    30,
                    isValroTor,
                    frameVersion,
                    "TC"
                );

                parkingInformation.equipment.Add(equipment);
            }

            reader.Close();
        }

        public void GetZalnorio(int minLine, int maxLine, int minConcentrator, int maxConcentrator)
        {
            // One row per fullcontrol unit, read from cfgfullcontrols.
            string query = "SELECT master, concentrator, fullcontrol, PosX, PosY, SizeX, SizeY, Rotation, Level from cfgfullcontrols ";
            query += " WHERE master >= " + minLine + " and master <= " + maxLine + " AND concentrator >= " + minConcentrator + " and concentrator <= " + maxConcentrator;
            query += " ORDER BY master, concentrator, fullcontrol ASC";

            MySqlDataReader reader = mySQL.Query(query);

            if (reader == null)
                return;

            while (reader.Read())
            {
                int master = int.Parse(reader["master"].ToString());
                int concentrator = int.Parse(reader["concentrator"].ToString());
                int fullcontrol = int.Parse(reader["fullcontrol"].ToString());
                float posX = float.Parse(reader["PosX"].ToString());
                float posY = float.Parse(reader["PosY"].ToString());
                float sizeX = float.Parse(reader["SizeX"].ToString());
                float sizeY = float.Parse(reader["SizeY"].ToString());
                int rotation = int.Parse(reader["Rotation"].ToString());
                int level = int.Parse(reader["Level"].ToString());
                // A Zalnorio and its three slots are always flagged as Valrotor.
                bool isValroTor = true;
                // The parent's frames come from Afalink_Version, keyed by the fullcontrol number.
                Tuple<byte[], byte[]> frameVersion = Frame.Afalink_Version(fullcontrol);

                Equipment equipment = new Equipment(Equipment.Type.Zalnorio,
                    posX,
                    posY,
                    sizeX,
                    sizeY,
                    rotation,
                    level,
                    master,
                    concentrator,
                    fullcontrol,
                    30,
                    isValroTor,
                    frameVersion,
                    "AL"
                );

                // The parent is added before its slots, so each Zalnorio is directly followed by
                // its three fcSensors in the list.
                parkingInformation.equipment.Add(equipment);


                // Adds three fcSensor entries, slots 1 to 3, for each Zalnorio. They reuse its
                // position and carry its fullcontrol number as zalnorio.
                for(int i = 1; i <= 3; i++)
                {
                    // frameVersion is reused here. Each slot gets Sensor_Version of its own slot
                    // number, 1 to 3, not of the fullcontrol number.
                    frameVersion = Frame.Sensor_Version(i);

                    // 15 arguments pick the constructor that sets zalnorio. Example: fullcontrol 4
                    // on master 1, concentrator 2 yields slots with address 1/2, zalnorio 4 and
                    // ids 1, 2 and 3. SaveCourbe then names their files M1C2A4S1.png to
                    // M1C2A4S3.png.
                    Equipment subEquipment = new Equipment(Equipment.Type.fcSensor,
                        posX,
                        posY,
                        sizeX,
                        sizeY,
                        rotation,
                        level,
                        master,
                        concentrator,
                        fullcontrol,
                        i,
                        30,
                        isValroTor,
                        frameVersion,
                        "FC"
                    );

                    parkingInformation.equipment.Add(subEquipment);
                }
            }

            reader.Close();
        }

        public void GetBle(int minLine, int maxLine, int minConcentrator, int maxConcentrator)
        {
            // Only cfgsensors rows with BLE = 1 are read, and no position or name columns are
            // fetched.
            string query = "SELECT master, concentrator, sensor from cfgsensors WHERE master >= " + minLine + " and master <= " + maxLine + " AND concentrator >= " + minConcentrator + " and concentrator <= " + maxConcentrator;
            query += " AND BLE = 1 ORDER BY master, concentrator, sensor ASC";

            MySqlDataReader reader = mySQL.Query(query);

            if (reader == null)
                return;

            while (reader.Read())
            {
                int master = int.Parse(reader["master"].ToString());
                int concentrator = int.Parse(reader["concentrator"].ToString());
                int sensor = int.Parse(reader["sensor"].ToString());
                bool isValroTor = true;
                Tuple<byte[], byte[]> frameVersion = Frame.Ble_Version(sensor);

                // Position, size, rotation and level are all 0, and the sensor number is the id. A
                // Ble entry can share its address with a Sensor entry, and only the type tells
                // them apart.
                Equipment equipment = new Equipment(Equipment.Type.Ble,
                    0,
                    0,
                    0,
                    0,
                    0,
                    0,
                    master,
                    concentrator,
                    sensor,
                    30,
                    isValroTor,
                    frameVersion,
                    "BL"
                );

                parkingInformation.equipment.Add(equipment);
            }

            reader.Close();
        }

        public void GetSortie(int minLine, int maxLine, int minConcentrator, int maxConcentrator)
        {
            // Sorties come from cfgvmssorties, one entry per VmsSortie number.
            string query = "SELECT Master, Concentrator, VmsSortie, PosX, PosY, SizeX, SizeY, Rotation, Level from cfgvmssorties WHERE Master >= " + minLine + " and Master <= " + maxLine + " AND Concentrator >= " + minConcentrator + " and Concentrator <= " + maxConcentrator + " ORDER BY Master, Concentrator, VmsSortie ASC";
            MySqlDataReader reader = mySQL.Query(query);

            if (reader == null)
                return;

            while (reader.Read())
            {
                int master = int.Parse(reader["Master"].ToString());
                int concentrator = int.Parse(reader["Concentrator"].ToString());
                int sortie = int.Parse(reader["VmsSortie"].ToString());
                float posX = float.Parse(reader["PosX"].ToString());
                float posY = float.Parse(reader["PosY"].ToString());
                float sizeX = float.Parse(reader["SizeX"].ToString());
                float sizeY = float.Parse(reader["SizeY"].ToString());
                int rotation = int.Parse(reader["Rotation"].ToString());
                int level = int.Parse(reader["Level"].ToString());
                bool isValroTor = true;
                // Keyed by the sortie number.
                Tuple<byte[], byte[]> frameVersion = Frame.VmsSortie_Version(sortie);

                // Stored with the Sortie type but the same "TC" tag as VMS entries. Packet is 30
                // and the entry is always flagged as Valrotor.
                Equipment equipment = new Equipment(Equipment.Type.Sortie,
                    posX,
                    posY,
                    sizeX,
                    sizeY,
                    rotation,
                    level,
                    master,
                    concentrator,
                    sortie,
                    30,
                    isValroTor,
                    frameVersion,
                    "TC"
                );

                parkingInformation.equipment.Add(equipment);
            }

            reader.Close();
        }
    }
}

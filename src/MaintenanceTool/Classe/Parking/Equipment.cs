/*
 * Holds one piece of parking equipment as the scan sees it: its kind, place on a plane level, bus
 * address, packet counters, calibration, version text and warning/error flags, plus a grid row and
 * a list of int pairs. GetEquipmentFromDatabase builds one object per database row through one of
 * three constructors that differ only in how much of the address they fill. Save later reads these
 * fields to write JSON files and curve images. Every constructor zeroes the packet counters,
 * clears both flags and sets the version and calibration strings to the text "NULL", so those read
 * as unknown until something else overwrites them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MaintenanceTool.Classe
{
    public class Equipment
    {
        /// <summary>
        /// The kind records which table an entry came from. The JSON writers in Save take only
        /// Sensor and Vms entries, and SaveCourbe names files differently for Sensor and fcSensor.
        /// </summary>
        public enum Type
        {
            Concentrator,
            Sensor,
            Ble,
            Vms,
            Sortie,
            Zalnorio,
            /// <summary>
            /// One of the three sensor slots created under each Zalnorio.
            /// </summary>
            fcSensor
        }

        /// <summary>
        /// Placement on a plane: level selects the plane, and posX/posY and sizeX/sizeY are floats
        /// read from the database. Ble entries keep every value at zero.
        /// </summary>
        public struct Position
        {
            public int level;

            public float posX;
            public float posY;

            public float sizeX;
            public float sizeY;

            public int rotation;
        }

        /// <summary>
        /// GetEquipmentFromDatabase sets packet to 100 for concentrators and to 30 for every other
        /// kind. Save derives the loss percentage from packetLose and packet, and no constructor
        /// sets the percentage field here.
        /// </summary>
        public struct Communication
        {
            public int packet;
            public int packetLose;
            public int packetOk;

            public int percentage;
        }

        /// <summary>
        /// Each value starts as the text "NULL". Only lenght is exported, as the Calibration field
        /// of sensors.json.
        /// </summary>
        public struct Calibration
        {
            public string lenght;
            public string power;
            public string small;
        }

        /// <summary>
        /// Concentrators go through the constructor without a concentrator argument, so their
        /// number lands in id and concentrator stays 0.
        /// </summary>
        public struct Address
        {
            public int master;
            public int concentrator;
            /// <summary>
            /// Only set by the constructor that takes a zalnorio value, and used in fcSensor file
            /// names.
            /// </summary>
            public int zalnorio;

            public int id;
        }

        public struct Information
        {
            public string version;
            public bool isValrotor;
        }

        public struct Report
        {
            public bool warning;
            public bool error;
        }

        /// <summary>
        /// Each equipment gets a fresh row that is not yet attached to any grid.
        /// </summary>
        public DataGridViewRow row = new DataGridViewRow();
        public Type type;
        public Position position;
        public Communication communication;
        public Calibration calibration;
        public Address address;
        public Information information;
        public Report report;
        /// <summary>
        /// Pair of byte arrays built by Frame from this equipment's number and stored as given.
        /// </summary>
        public Tuple<byte[], byte[]> frameVersion;
        /// <summary>
        /// Two-letter tag chosen per kind by GetEquipmentFromDatabase and stored as given.
        /// </summary>
        public string toFind;
        public List<Tuple<int, int>> courbeList = new List<Tuple<int, int>>();


        /// <summary>
        /// Fills the address with master and id only, leaving concentrator and zalnorio at 0.
        /// GetConcentrators calls this form, passing the concentrator number as id and 100 as
        /// packet.
        /// </summary>
        public Equipment(Type type, float posX, float posY, float sizeX, float sizeY, int rotation, int level, int master, int id, int packet, bool isValrotor, Tuple<byte[], byte[]> frameVersion, string toFind)
        {
            this.type = type;
            position.posX = posX;
            position.posY = posY;
            position.sizeX = sizeX;
            position.sizeY = sizeY;
            position.level = level;
            position.rotation = rotation;
            address.master = master;
            address.id = id;
            communication.packet = packet;
            communication.packetLose = 0;
            communication.packetOk = 0;
            // The literal text "NULL" marks an unknown version. sensors.json and vms.json write it
            // inside quotes as it stands.
            information.version = "NULL";
            information.isValrotor = isValrotor;
            report.warning = false;
            report.error = false;
            this.frameVersion = frameVersion;
            this.toFind = toFind;
            calibration.lenght = "NULL";
            calibration.power = "NULL";
            calibration.small = "NULL";
        }

        /// <summary>
        /// Same as the first form but also sets address.concentrator, with zalnorio left at 0.
        /// Sensor, Vms, Zalnorio, Ble and Sortie entries are built with it.
        /// </summary>
        public Equipment(Type type, float posX, float posY, float sizeX, float sizeY, int rotation, int level, int master, int concentrator, int id, int packet, bool isValrotor, Tuple<byte[], byte[]> frameVersion, string toFind)
        {
            this.type = type;
            position.posX = posX;
            position.posY = posY;
            position.sizeX = sizeX;
            position.sizeY = sizeY;
            position.level = level;
            position.rotation = rotation;
            address.master = master;
            address.concentrator = concentrator;
            address.id = id;
            communication.packet = packet;
            communication.packetLose = 0;
            communication.packetOk = 0;
            information.version = "NULL";
            information.isValrotor = isValrotor;
            report.warning = false;
            report.error = false;
            this.frameVersion = frameVersion;
            this.toFind = toFind;
            calibration.lenght = "NULL";
            calibration.power = "NULL";
            calibration.small = "NULL";
        }

        /// <summary>
        /// Constructor used for fcSensor slots: id holds the slot from 1 to 3 and zalnorio holds the
        /// parent's fullcontrol number.
        /// </summary>
        public Equipment(Type type, float posX, float posY, float sizeX, float sizeY, int rotation, int level, int master, int concentrator, int zalnorio, int id, int packet, bool isValrotor, Tuple<byte[], byte[]> frameVersion, string toFind)
        {
            this.type = type;
            position.posX = posX;
            position.posY = posY;
            position.sizeX = sizeX;
            position.sizeY = sizeY;
            position.level = level;
            position.rotation = rotation;
            address.master = master;
            address.concentrator = concentrator;
            address.id = id;
            address.zalnorio = zalnorio;
            communication.packet = packet;
            communication.packetLose = 0;
            communication.packetOk = 0;
            information.version = "NULL";
            information.isValrotor = isValrotor;
            report.warning = false;
            report.error = false;
            this.frameVersion = frameVersion;
            this.toFind = toFind;
            calibration.lenght = "NULL";
            calibration.power = "NULL";
            calibration.small = "NULL";
        }
    }
}

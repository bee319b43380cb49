/*
 * Gathers what a scan collects for one parking: plane entries, the equipment list, site name,
 * database version, technician, two curve flags and a scan delay.
 */
using System;
using System.Collections.Generic;

namespace MaintenanceTool.Classe
{
    public class ParkingInformation
    {
        public List<Planes> planes = new List<Planes>();
        public List<Equipment> equipment = new List<Equipment>();

        public string name;
        public string version;
        public string technicien;

        public bool sensorCourbe;
        public bool fcsensorCourbe;
        public TimeSpan scanDelay;
    }
}

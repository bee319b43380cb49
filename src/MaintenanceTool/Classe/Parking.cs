/*
 * Root of the data for one site: the com line tree filled by GetElement, the plane list filled by
 * Save.SavePlanes, and the name and technicien values used to name the save directory.
 */
using System;
using System.Collections.Generic;
using MaintenanceTool.Classe.Connection;
using System.Windows.Forms;
using MySql.Data.MySqlClient;

namespace MaintenanceTool.Classe
{
    public class Parking
    {
        public List<ComLine> comLine = new List<ComLine>();
        public List<Planes> planes = new List<Planes>();

        public bool sensorCalibration;
        public bool fcsensorCalibration;
        public string name;
        public string version;
        public string technicien;
        public TimeSpan scanDelay;
    }
}

using System.Collections.Generic;

namespace MaintenanceTool.Classe
{
    /// <summary>
    /// One bus line of the master, reached on TCP port 4044 + id.
    /// </summary>
    public class ComLine
    {
        public int id;
        public bool isAfapark = true;
        public List<Concentrator> concentrator = new List<Concentrator>();
    }
}

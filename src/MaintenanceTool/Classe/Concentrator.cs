using MaintenanceTool.Classe.Connection;
using System.Collections.Generic;

namespace MaintenanceTool.Classe
{
    /// <summary>
    /// A concentrator answers at 115200 while closed. Once opened it answers at 57600, and so do
    /// the devices behind it, until it is closed again.
    /// </summary>
    public class Concentrator : Template
    {
        public ComLine comLine = new ComLine();
        public List<Sensor> sensor = new List<Sensor>();
        public List<Vms> vms = new List<Vms>();
        public List<VmsSortie> vmsSortie = new List<VmsSortie>();
        public List<Afalink> afalink = new List<Afalink>();
        public List<Ble> ble = new List<Ble>();

        public void Communication(SynchroneSocket socket)
        {
            Poll(socket, Frame.Concentrator_Version(id), 115200, "KA");
        }

        /// <summary>
        /// Tries 10 times; true once the concentrator acknowledges.
        /// </summary>
        public bool Open(SynchroneSocket socket)
        {
            return Acknowledge(socket, Frame.Open_Concentrator(id), 115200, "OK");
        }

        public bool Close(SynchroneSocket socket)
        {
            return Acknowledge(socket, Frame.Close_Concentrator(id), 57600, "OK");
        }
    }
}

using MaintenanceTool.Classe.Connection;
using System.Collections.Generic;

namespace MaintenanceTool.Classe
{
    /// <summary>
    /// A zalnorio control unit with its three fc sensors (ids 1 to 3), which answer only while it
    /// is open. The report and the Admin tab call it Zalnorio.
    /// </summary>
    public class Afalink : Template
    {
        public ComLine comLine = new ComLine();
        public Concentrator concentrator = new Concentrator();
        public List<Sensor> sensor = new List<Sensor>();

        public void Communication(SynchroneSocket socket)
        {
            Poll(socket, Frame.Afalink_Version(id), 57600, "AL");
        }

        public bool Open(SynchroneSocket socket)
        {
            return Acknowledge(socket, Frame.Open_Afalink(id), 57600, "+OK");
        }

        public bool Close(SynchroneSocket socket)
        {
            return Acknowledge(socket, Frame.Close_Afalink(id), 57600, "+OK");
        }
    }
}

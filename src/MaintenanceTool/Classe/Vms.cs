using MaintenanceTool.Classe.Connection;

namespace MaintenanceTool.Classe
{
    /// <summary>
    /// A display sign, polled the same way as a Sensor. It gives up after 10 losses with no
    /// success, and only the first good reply sets the version.
    /// </summary>
    public class Vms : Template
    {
        public ComLine comLine = new ComLine();
        public Concentrator concentrator = new Concentrator();

        public void Communication(SynchroneSocket socket)
        {
            Poll(socket, Frame.Vms_Version(id), 57600, "TC");
        }
    }
}

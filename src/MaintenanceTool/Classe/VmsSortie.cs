using MaintenanceTool.Classe.Connection;

namespace MaintenanceTool.Classe
{
    /// <summary>
    /// An exit sign, polled like a Vms but addressed by its own id.
    /// </summary>
    public class VmsSortie : Template
    {
        public ComLine comLine = new ComLine();
        public Concentrator concentrator = new Concentrator();

        public void Communication(SynchroneSocket socket)
        {
            Poll(socket, Frame.VmsSortie_Version(id), 57600, "TC");
        }
    }
}

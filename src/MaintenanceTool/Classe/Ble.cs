using MaintenanceTool.Classe.Connection;

namespace MaintenanceTool.Classe
{
    /// <summary>
    /// A BLE device; it answers its version only after it has been put into transparent mode.
    /// </summary>
    public class Ble : Template
    {
        public ComLine comLine = new ComLine();
        public Concentrator concentrator = new Concentrator();

        public void Communication(SynchroneSocket socket)
        {
            Acknowledge(socket, Frame.Transparent(id), 57600, "");
            Poll(socket, Frame.Ble_Version(id), 57600, "BL");
        }
    }
}

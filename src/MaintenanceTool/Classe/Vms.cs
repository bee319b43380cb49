/*
 * Checks communication with one vms the same way as Sensor.Communication, but with the Vms_Version
 * frame and only the TC tag for reading the version.
 */
using MaintenanceTool.Classe.Connection;

namespace MaintenanceTool.Classe
{
    public class Vms : Template
    {
        public ComLine comLine = new ComLine();
        public Concentrator concentrator = new Concentrator();

        public void Communication(SynchroneSocket socket)
        {
            packetLose = 0;
            // Restores the configured count. After ten losses with no reply, packet becomes 10, so
            // the loss shows as 100%.
            packet = savePacket;
            for (int i = 0; i < packet; i++)
            {
                if ((packetLose == 10) && (packetOk == 0))
                {
                    packet = packetLose;
                    break;
                }
                var rcv = Packet.SendPacket(socket, Frame.Vms_Version(id).Item1, Frame.Vms_Version(id).Item2, 57600);
                if (rcv != null && rcv.Item1)
                {
                    packetOk++;
                    if (version == "NULL") version = Frame.Remove_Bad_Chars(rcv.Item2, "TC");
                }
                else
                {
                    packetLose++;
                }
            }
            UpdateRow();
        }
    }
}

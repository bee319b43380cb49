/*
 * Sends a frame through a SynchroneSocket and returns the reply, as text or as raw bytes. Callers
 * test Item1 of the tuple before using the reply in Item2.
 */
using MaintenanceTool.Classe.Connection;
using System;

namespace MaintenanceTool.Classe
{
    static class Packet
    {



        public static Tuple<bool, string> SendPacket(SynchroneSocket client, byte[] data, byte[] toReceive, int baudrate)
        {
            client.Send(data, toReceive, baudrate);
            return client.ReceiveString();
        }
        public static Tuple<bool, byte[]> SendPacketByte(SynchroneSocket client, byte[] data, byte[] toReceive, int baudrate)
        {
            client.Send(data, toReceive, baudrate);
            return client.ReceiveFrame();
        }
    }
}

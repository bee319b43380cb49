using MaintenanceTool.Classe.Connection;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MaintenanceTool.Classe
{
    /// <summary>
    /// What every polled device of the tree shares: its address id, the packet counters of the
    /// last poll, its place on the plan and the scan grid row that shows it.
    /// </summary>
    public class Template
    {
        public int id;
        public int packet;
        public int savePacket;
        public int packetLose;
        public int packetOk;
        public string version = "NULL";

        public float posX;
        public float posY;
        public float sizeX;
        public float sizeY;
        public int rotation;
        public int level;

        public DataGridViewRow row = new DataGridViewRow();
        public bool error;
        public bool warning;

        /// <summary>
        /// Polls the version frame packet times, as Sensor and Vms do: it gives up after 10 losses
        /// with no success, and only the first good reply sets the version.
        /// </summary>
        protected void Poll(SynchroneSocket socket, Tuple<byte[], byte[]> frame, int baudrate, string toFind)
        {
            packetLose = 0;
            packet = savePacket;
            for (int i = 0; i < packet; i++)
            {
                if ((packetLose == 10) && (packetOk == 0))
                {
                    packet = packetLose;
                    break;
                }
                var rcv = Packet.SendPacket(socket, frame.Item1, frame.Item2, baudrate);
                if (rcv != null && rcv.Item1)
                {
                    packetOk++;
                    if (version == "NULL") version = Frame.Remove_Bad_Chars(rcv.Item2, toFind);
                }
                else
                {
                    packetLose++;
                }
            }
            UpdateRow();
        }

        /// <summary>
        /// Sends an open, close or mode frame up to 10 times; true once a valid reply holds answer.
        /// </summary>
        protected static bool Acknowledge(SynchroneSocket socket, Tuple<byte[], byte[]> frame, int baudrate, string answer)
        {
            for (int i = 0; i < 10; i++)
            {
                var rcv = Packet.SendPacket(socket, frame.Item1, frame.Item2, baudrate);
                if (rcv != null && rcv.Item1 && rcv.Item2.Contains(answer)) return true;
            }
            return false;
        }

        /// <summary>
        /// Cells 1 to 3 get the version, the loss percentage and lost/sent. No version, or 50 % or
        /// more lost, is an error (red); 10 % or more lost is a warning (orange).
        /// </summary>
        public void UpdateRow()
        {
            int percentage = packet > 0 ? packetLose * 100 / packet : 0;
            Color color = Color.White;
            if (percentage >= 50)
            {
                color = Color.Red;
                error = true;
            }
            else if (percentage >= 10)
            {
                color = Color.Orange;
                warning = true;
            }

            row.Cells[1].Value = version;
            row.Cells[2].Value = percentage;
            row.Cells[3].Value = packetLose + "/" + packet;
            row.Cells[1].Style.BackColor = Color.White;
            row.Cells[2].Style.BackColor = color;
            row.Cells[3].Style.BackColor = color;
            if (version == "NULL")
            {
                row.Cells[1].Style.BackColor = Color.Red;
                error = true;
            }
        }
    }
}

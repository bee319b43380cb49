/*
 * Tests one parking sensor over a SynchroneSocket and shows the results in its grid row.
 * Communication sends version requests to measure packet loss and read the version text.
 * Calibration then asks for calibration values once the sensor has answered, and
 * UpdateRowCalibration colours the three calibration cells and sets error or warning.
 * SendCalibration sends a calibration command, trying the AIO frame before the DUO one, and all
 * frames go through Packet at 57600 baud.
 */
using MaintenanceTool.Classe.Connection;
using System;
using System.Linq;

namespace MaintenanceTool.Classe
{
    public class Sensor : Template
    {
        /// <summary>
        /// Placeholders that GetElement replaces with the sensor's actual line and concentrator,
        /// and with its afalink for afalink sensors.
        /// </summary>
        public ComLine comLine = new ComLine();
        public Concentrator concentrator = new Concentrator();
        public Afalink afalink = new Afalink();

        /// <summary>
        /// 99999 marks that no reading was accepted: UpdateRowCalibration shows NULL for it, and
        /// SaveSensorJson writes "NULL".
        /// </summary>
        public int calibrationLength = 99999;
        public int calibrationRetry;
        public int calibrationPower;
        public int calibrationSmall;
  


        /// <summary>
        /// Sends up to packet version requests, counting replies in packetOk and failures in
        /// packetLose. After ten losses with no reply counted, packet is cut to 10 and the loop
        /// stops, so the loss rate reads 10*100/10 = 100% without waiting out the full count. While
        /// version still reads NULL, a good reply sets it, tried with the CU tag and then the FC
        /// tag.
        /// </summary>
        public void Communication(SynchroneSocket socket)
        {
            packetLose = 0;
            // Restores the configured count, since an earlier early stop may have lowered packet.
            packet = savePacket;
            for (int i = 0; i < packet; i++)
            {
                if ((packetLose == 10) && (packetOk == 0))
                {
                    packet = packetLose;
                    break;
                }

                var rcv = Packet.SendPacket(socket, Frame.Sensor_Version(id).Item1, Frame.Sensor_Version(id).Item2, 57600);
                if (rcv != null && rcv.Item1)
                {
                    packetOk++;
                    if (version == "NULL")
                    {
                        version = Frame.Remove_Bad_Chars(rcv.Item2, "CU");
                        if (version == "NULL")
                        {
                            version = Frame.Remove_Bad_Chars(rcv.Item2, "FC");
                        }
                    }
                } else
                {
                    packetLose++;
                }
            }
            UpdateRow();
        }
        /// <summary>
        /// Needs a prior Communication. With no good reply counted, the three calibration cells
        /// show a red NULL, and neither the stored values nor error change.
        /// </summary>
        public void Calibration(SynchroneSocket socket)
        {
            if(packetOk==0)
            {
                row.Cells[4].Value = "NULL";
                row.Cells[5].Value = "NULL";
                row.Cells[6].Value = "NULL";
                row.Cells[4].Style.BackColor = System.Drawing.Color.Red;
                row.Cells[5].Style.BackColor = System.Drawing.Color.Red;
                row.Cells[6].Style.BackColor = System.Drawing.Color.Red;
                return;
            }
            // A new reading replaces any earlier one, so a failed one shows NULL and not old values.
            calibrationLength = 99999;
            // Tries up to calibrationRetry times, and decodes a reply of at least 11 bytes
            // little-endian: length from bytes 6-7, power from bytes 8-9, small from byte 10. For
            // example, bytes 6 = 0xBE and 7 = 0x00 give length 190. A length of 21827 is rejected
            // and the next attempt follows; the first accepted reading is shown and the method
            // returns.
            for (int i = 0; i < calibrationRetry; i++)
            {
                var rcv = Packet.SendPacketByte(socket, Frame.Sensor_Calibration(id).Item1, Frame.Sensor_Calibration(id).Item2, 57600);
                if(rcv!=null && rcv.Item1 && rcv.Item2.Length >= 11)//longueur
                {
                    int tempLength = ((rcv.Item2[7] << 8) | (rcv.Item2[6]));
                    int tempPower = ((rcv.Item2[9] << 8) | (rcv.Item2[8]));
                    int tempSmall = rcv.Item2[10];
                    if(tempLength != 21827)
                    {
                        calibrationLength = tempLength;
                        calibrationPower = tempPower;
                        calibrationSmall = tempSmall;
                        UpdateRowCalibration();
                        return;
                    }
                }
            }
            // Reached when no attempt gave an accepted reading, so the row shows NULL and error is
            // set.
            UpdateRowCalibration();
        }


        /// <summary>
        /// Tries the AIO calibration frame up to ten times. A reply containing OK ends the method,
        /// while a reply containing ER, or ten tries without either, moves on to the DUO frame,
        /// which is tried the same way. The caller is not told the outcome.
        /// </summary>
        public void SendCalibration(SynchroneSocket socket)
        {
            for (int i = 0; i < 10; i++)
            {
                var rcv = Packet.SendPacket(socket, Frame.Sensor_SendCalibration_AIO(id).Item1, Frame.Sensor_SendCalibration_AIO(id).Item2, 57600);
                if (rcv != null && rcv.Item1)
                {
                    if(rcv.Item2.Contains("OK"))
                    {
                        return;
                    }
                    if(rcv.Item2.Contains("ER"))
                    {
                        break;
                    }
                }
            }

            for (int i = 0; i < 10; i++)
            {
                var rcv = Packet.SendPacket(socket, Frame.Sensor_SendCalibration_DUO(id).Item1, Frame.Sensor_SendCalibration_DUO(id).Item2, 57600);
                if (rcv != null && rcv.Item1)
                {
                    if(rcv.Item2.Contains("OK"))
                    {
                        return;
                    }
                    if(rcv.Item2.Contains("ER"))
                    {
                        break;
                    }
                }
            }
        }





        /// <summary>
        /// Colours cells 4, 5 and 6 for length, power and small. Length below 190 or power below
        /// 100 sets error; small of 5 or more is red with error, and small of 3 or 4 is orange with
        /// warning. The flags are only set here, never cleared. For example, length 250, power 80
        /// and small 3 give a red power cell, an orange small cell and both flags.
        /// </summary>
        public void UpdateRowCalibration()
        {
            if(calibrationLength == 99999)
            {
                row.Cells[4].Value = "NULL";
                row.Cells[5].Value = "NULL";
                row.Cells[6].Value = "NULL";

                row.Cells[4].Style.BackColor = System.Drawing.Color.Red;
                row.Cells[5].Style.BackColor = System.Drawing.Color.Red;
                row.Cells[6].Style.BackColor = System.Drawing.Color.Red;
                error = true;
                return;
            }
            row.Cells[4].Value = calibrationLength;
            row.Cells[5].Value = calibrationPower;
            row.Cells[6].Value = calibrationSmall;

            // Reset to white first, so red left over from an earlier NULL or failed reading does
            // not stay.
            row.Cells[4].Style.BackColor = System.Drawing.Color.White;
            row.Cells[5].Style.BackColor = System.Drawing.Color.White;
            row.Cells[6].Style.BackColor = System.Drawing.Color.White;

            if (calibrationLength < 190)
            {
                row.Cells[4].Style.BackColor = System.Drawing.Color.Red;
                error = true;
            } 
            if(calibrationPower < 100)
            {
                row.Cells[5].Style.BackColor = System.Drawing.Color.Red;
                error = true;
            }
            if(calibrationSmall >= 5)
            {
                row.Cells[6].Style.BackColor = System.Drawing.Color.Red;
                error = true;
                return;
            }
            if (calibrationSmall >= 3)
            {
                row.Cells[6].Style.BackColor = System.Drawing.Color.Orange;
                warning = true;
            }
        }
    }
}

/*
 * Blocking TCP client for a framed protocol. StartClient connects, and Send stores the expected
 * reply prefix and transmits. ReceiveString or ReceiveFrame then read one reply, strip its
 * escaping with Get_Correct_Frame and verify it with Check_CRC. Frames start with 0xAB and end
 * with 0xAC, and 0xAA marks the next byte as bit-inverted. The rate-taking Send overload first
 * switches the far end's rate with a handshake. Every connection, send and receive is appended to
 * a per-day log file under a lock shared by all instances.
 */
namespace MaintenanceTool.Classe.Connection
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;

    public class SynchroneSocket
    {
        #region PRIVATE PROPERTIES
        private int port;
        private IPAddress ip;
        private Socket socket;
        private int receiveTimeout;
        private Stopwatch stopwatch;
        /// <summary>
        /// Prefix that a received frame must start with for ReceiveString to accept it; each Send
        /// sets it and IgnoreFrame reads it.
        /// </summary>
        private byte[] expectedReply;
        /// <summary>
        /// Rate last confirmed on the far end: set to 115200 on connect and changed only when a
        /// switch handshake succeeds.
        /// </summary>
        private int baudrate;
        /// <summary>
        /// Started at construction and restarted after each received frame, so it measures the time
        /// since the last reply.
        /// </summary>
        private Stopwatch limitFrame = new Stopwatch();
        /// <summary>
        /// Static, so writers from every instance take turns appending to the shared log file.
        /// </summary>
        private static ReaderWriterLock locker = new ReaderWriterLock();
        #endregion
        #region PUBLIC PROPERTIES
        public int Port
        {
            get { return port; }
            set { port = value; }
        }

        public int ReceiveTimeout
        {
            get { return receiveTimeout; }
            set { receiveTimeout = value; }
        }

        public IPAddress Ip { get => ip; set => ip = value; }
        #endregion

        public SynchroneSocket(string ip, int port, int receiveTimeout, Stopwatch stopwatch)
        {
            // Logged before the address is parsed; an unparsable address leaves ip null, so
            // StartClient later returns false.
            WritePacket("NEW CONNECTION: " + ip + ":" + port, "");

            IPAddress.TryParse(ip, out this.ip);
            this.port = port;
            this.receiveTimeout = receiveTimeout;
            this.limitFrame.Start();
            this.stopwatch = stopwatch;
        }

        /// <summary>
        /// Writes the first count bytes as unpadded hex, then the ASCII text of the whole array.
        /// For {0xAB, 0x0A} with count 2 it gives "AB A  - " followed by those two characters. A
        /// count beyond the array shows a message box and returns null.
        /// </summary>
        public string BytesToString(byte[] bytes, int count)
        {
            try
            {
                string result = string.Empty;

                for (int i = 0; i < count; i++)
                {
                    result += bytes[i].ToString("X").ToUpper() + " ";
                }

                result += " - " + Encoding.ASCII.GetString(bytes);

                return result;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return null;
            }
        }

        public void WritePacket(string message, string direction)
        {
            try
            {
                locker.AcquireWriterLock(int.MaxValue);

                // The file is named Packets_ plus today's year, month and day, so entries move to
                // a new file each day. The relative Logs folder must already exist under the
                // working directory, or the append throws.
                string fileName = "Packets_" + DateTime.Now.Date.Year.ToString("D4") + DateTime.Now.Date.Month.ToString("D2") + DateTime.Now.Date.Day.ToString("D2") + ".txt";
                string pathFile = "Logs/" + fileName;

                File.AppendAllText(pathFile, DateTime.Now.ToString() + " - " + direction + message + Environment.NewLine);
            }
            finally
            {
                locker.ReleaseWriterLock();
            }
        }

        public bool StartClient()
        {
            try
            {
                IPEndPoint remoteEP = new IPEndPoint(ip, port);

                this.socket = new Socket(ip.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                // Receive calls block at most receiveTimeout milliseconds and then throw, which
                // the receive methods turn into null.
                this.socket.ReceiveTimeout = receiveTimeout;

                try
                {
                    this.socket.Connect(remoteEP);
                    // Assumes the far end starts at 115200 on a fresh connection, so the first
                    // Send at that rate skips the handshake.
                    this.baudrate = 115200;
                    return true;
                }
                catch (ArgumentNullException)
                { }
                catch (SocketException)
                { }
                catch (Exception)
                { }
            }
            catch (Exception)
            {
            }

            // Every failure, including a null ip, reaches this line and closes any socket already
            // created.
            this.socket?.Close();
            return false;
        }

        public void StopClient()
        {
            try
            {
                socket.Shutdown(SocketShutdown.Both);
                // Close waits up to 250 ms for queued data. Errors are ignored, including a call
                // made before StartClient.
                socket.Close(250);
            }
            catch (SocketException) { }
            catch (Exception) { }
        }

        public bool IsConnected()
        {
            // Connected only reflects the last socket operation.
            return this.socket != null && this.socket.Connected;
        }

        /// <summary>
        /// Envia o frame ao DLC
        /// </summary>
        /// <param name="msg">Frame a ser enviado</param>
        /// <returns></returns>
        public bool Send(byte[] msg, byte[] toReceive, int baudrate)
        {
            try
            {
                // Any rate other than 115200 selects 57600. The switch sends its handshake through
                // the two-argument Send, so it does not recurse into this overload, and it
                // overwrites expectedReply before the line below sets it again.
                if (baudrate == 115200)
                {
                    Set_115200_Baudrate();
                }
                else
                {
                    Set_57600_Baudrate();
                }

                int bytesSend = socket.Send(msg);

                // Set after sending, so the next receive filters against this frame's reply
                // prefix.
                expectedReply = toReceive;

                WritePacket(BytesToString(msg, bytesSend), "SEND: ");

                return true;
            }
            catch (SocketException) { return false; }
            catch (Exception) { return false; }
        }

        public bool Send(byte[] msg, byte[] toReceive)
        {
            try
            {
                int bytesSend = socket.Send(msg);

                expectedReply = toReceive;

                WritePacket(BytesToString(msg, bytesSend), "SEND: ");

                return true;
            }
            catch (SocketException) { return false; }
            catch (Exception) { return false; }
        }

        public Tuple<bool, string> ReceiveString()
        {
            byte[] bytes = new byte[2048];

            try
            {
                // One Receive may hold part of a frame or several frames; only the first frame, up
                // to 0xAC, is kept.
                int bytesRec = socket.Receive(bytes);

                bytes = Get_Correct_Frame(bytes, bytesRec);
                
                WritePacket(BytesToString(bytes, bytes.Length), "RECEIVE: ");

                // Frames that don't match expectedReply are logged and then skipped by reading
                // again. Each retry can wait a full receiveTimeout, and a timeout ends the chain
                // with null.
                if (IgnoreFrame(bytes))
                {
                    return ReceiveString();
                }

                bool CRC_OK = Check_CRC(bytes);
                // The text includes the start, CRC and end bytes. The CRC result goes back to the
                // caller and does not block the reply.
                string result = Encoding.ASCII.GetString(bytes);

                this.limitFrame.Restart();

                return Tuple.Create(CRC_OK, result);
            }
            catch (SocketException) { return null; }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// Returns true to skip the frame when any of its leading bytes differs from expectedReply.
        /// An empty expectedReply accepts every frame, and a null one throws, which ReceiveString
        /// turns into null.
        /// </summary>
        public bool IgnoreFrame(byte[] frame)
        {
            // A frame shorter than expectedReply throws here, and ReceiveString then returns null.
            for (int i = 0; i < expectedReply.Length; i++)
            {
                if (frame[i] != expectedReply[i])
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same read, unescape, log and CRC steps as ReceiveString, but without the expectedReply
        /// filter; it returns the unescaped bytes.
        /// </summary>
        public Tuple<bool, byte[]> ReceiveFrame()
        {
            byte[] bytes = new byte[2048];

            try
            {
                int bytesRec = socket.Receive(bytes);

                bytes = Get_Correct_Frame(bytes, bytesRec);

                WritePacket(BytesToString(bytes, bytes.Length), "RECEIVE: ");

                bool CRC_OK = Check_CRC(bytes);

                this.limitFrame.Restart();

                return Tuple.Create(CRC_OK, bytes);
            }
            catch (SocketException) { return null; }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// Unescapes the first frame in the buffer. A first byte other than 0xAB is dropped, every
        /// 0xAA is dropped and the byte after it is inverted, and a raw 0xAC ends the frame and is
        /// kept. For AB 01 AA 53 AC, AB and 01 are kept, AA is dropped, 0x53 becomes 0xAC and the
        /// raw AC ends the frame, giving AB 01 AC AC. Without a raw 0xAC, every received byte is
        /// processed.
        /// </summary>
        public byte[] Get_Correct_Frame(byte[] bytes, int bytesRec)
        {
            List<byte> result = new List<byte>();

            for (int i = 0; i < bytesRec; i++)
            {
                if (i != 0 || bytes[i] == 0xAB)
                {
                    // Tested on the raw byte, so an escaped 0xAC inside the data does not end the
                    // frame.
                    if (bytes[i] == 0xAC)
                    {
                        result.Add(bytes[i]);

                        return result.ToArray();
                    }

                    // This hex-text comparison is the same as testing the byte against 0xAA.
                    if (bytes[i].ToString("X") != "AA")
                    {
                        if ((i - 1) >= 0 && bytes[i - 1].ToString("X") == "AA")
                        {
                            result.Add((byte)~bytes[i]);
                        }
                        else
                        {
                            result.Add(bytes[i]);
                        }
                    }
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Expects a start byte, the payload, two CRC bytes and an end byte; the CRC covers indexes
        /// 1 through Length-4. A 7-byte frame has its indexes 1 to 3 checked against indexes 4 and
        /// 5. Frames of under 4 bytes fail.
        /// </summary>
        public bool Check_CRC(byte[] bytes)
        {
            if (bytes.Length - 3 <= 0)
            {
                return false;
            }

            List<byte> frameCrc = new List<byte>();

            for (int i = 1; i < (bytes.Length - 3); i++)
            {
                frameCrc.Add(bytes[i]);
            }

            byte[] checkCrc = Crc16.ComputeChecksum(frameCrc.ToArray());

            if (checkCrc[0] == bytes[bytes.Length - 3] && checkCrc[1] == bytes[bytes.Length - 2])
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns at once when the rate is already 115200. Otherwise the new rate is recorded only
        /// after a reply containing okp, in any letter case.
        /// </summary>
        public bool Set_115200_Baudrate()
        {
            if (this.baudrate == 115200)
            {
                return true;
            }

            Tuple<bool, string> result;
            Stopwatch stopwatch = Stopwatch.StartNew();

            // Retries for two seconds, as Send_Connection does, until the reply contains "okp";
            // a silent controller gives false.
            do
            {
                this.Send(Frame.BaudRate_115200().Item1, Frame.BaudRate_115200().Item2);
                // Each ReceiveString may block for receiveTimeout, so the loop can run past two
                // seconds.
                result = this.ReceiveString();
            }
            while ((result == null || !result.Item2.ToLower().Contains("okp")) && stopwatch.ElapsedMilliseconds < 2000);
            if (result == null || !result.Item2.ToLower().Contains("okp")) return false;

            this.baudrate = 115200;

            return true;
        }

        /// <summary>
        /// Mirror of Set_115200_Baudrate for 57600, with the same retry and okp check.
        /// </summary>
        public bool Set_57600_Baudrate()
        {
            if(this.baudrate == 57600)
            {
                return true;
            }

            Tuple<bool, string> result;
            Stopwatch stopwatch = Stopwatch.StartNew();

            do
            {
                this.Send(Frame.BaudRate_57600().Item1, Frame.BaudRate_57600().Item2);
                result = this.ReceiveString();
            }
            while ((result == null || !result.Item2.ToLower().Contains("okp")) && stopwatch.ElapsedMilliseconds < 2000);
            if (result == null || !result.Item2.ToLower().Contains("okp")) return false;

            this.baudrate = 57600;

            return true;
        }

        /// <summary>
        /// Repeats the connection frame at 115200 through Packet.SendPacket, with no pause, until a
        /// reply contains OK or two seconds pass. The OK check is case-sensitive, unlike the okp
        /// check.
        /// </summary>
        public bool Send_Connection()
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            while (stopwatch.ElapsedMilliseconds < 2000)
            {
                Tuple<bool, string> result = Packet.SendPacket(this, Frame.Connection().Item1, Frame.Connection().Item2, 115200);

                if(result != null && result.Item2.Contains("OK"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same retry loop as Send_Connection, using the close-connection frame.
        /// </summary>
        public bool Send_Disconnect()
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            while (stopwatch.ElapsedMilliseconds < 2000)
            {
                Tuple<bool, string> result = Packet.SendPacket(this, Frame.Close_Connection().Item1, Frame.Close_Connection().Item2, 115200);

                if (result != null && result.Item2.Contains("OK"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sends the reset frame ten times at 57600 and ten times at 115200 with no expected reply,
        /// ignores the results, then blocks the calling thread for 30 seconds.
        /// </summary>
        public void Reset_Slaves()
        {
            for (int i = 0; i < 10; i++)
            {
                Packet.SendPacket(this, Frame.Reset_Slaves(), null, 57600);
            }

            for (int i = 0; i < 10; i++)
            {
                Packet.SendPacket(this, Frame.Reset_Slaves(), null, 115200);
            }

            System.Threading.Thread.Sleep(30000);
        }
    }
}

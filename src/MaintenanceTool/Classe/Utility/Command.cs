/*
 * Runs maintenance scans of field equipment over a SynchroneSocket. It switches the link's baud
 * rate, selects a master line, opens and closes concentrators and afalinks, measures packet loss,
 * and reads version, calibration and curve data. Each step is mirrored into the DataForm's log,
 * labels and grid rows. Every exchange goes through SendPacket or SendPacketBytes; their baud-rate
 * overloads first call Set_Baudrate, which caches the active rate on the socket so a repeated rate
 * sends nothing extra. Most operations are Stopwatch-bounded retry loops with no pause between
 * attempts beyond the socket's own wait, and results land on the Equipment object and in fixed
 * cells of its row. UI updates go through Control.Invoke, but the methods block with Thread.Sleep,
 * so running them on the UI thread would freeze it.
 */
using MaintenanceTool.Classe.Connection;
using MaintenanceTool.Classe.Parking;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace MaintenanceTool.Classe.Utility
{
    public class Command
    {
        /// <summary>
        /// Rates the link can be switched to. Each name is the numeric rate behind an underscore,
        /// which Set_Baudrate strips for its log line.
        /// </summary>
        public enum Baudrate
        {
            _115200,
            _57600
        }

        public int concentratorOpen = 0;

        /// <summary>
        /// Switches the link to the requested rate, then sends the frame and reads the reply as
        /// text. The Set_Baudrate result is not checked, so the frame is still sent if the switch
        /// timed out. Item1 of the returned tuple is the socket's success flag and Item2 the text;
        /// callers treat a null tuple as no reply.
        /// </summary>
        public static Tuple<bool,string> SendPacket(SynchroneSocket socket, byte[] data, byte[] toReceive, Baudrate baudrate,DataForm from)
        {
            Command.Set_Baudrate(socket, baudrate, from);
            socket.Send(data, toReceive);
            return socket.ReceiveString();
        }

        /// <summary>
        /// Sends at whatever rate the socket currently uses, with no switch. Set_Baudrate relies on
        /// this overload so its own command frames do not recurse back into it.
        /// </summary>
        public static Tuple<bool, string> SendPacket(SynchroneSocket socket, byte[] data, byte[] toReceive)
        {
            socket.Send(data, toReceive);
            return socket.ReceiveString();
        }

        /// <summary>
        /// Byte variant of the switching overload. CheckCalibration and CheckCourbe use it because
        /// they decode the reply field by field instead of matching it as text.
        /// </summary>
        public static Tuple<bool, byte[]> SendPacketBytes(SynchroneSocket socket, byte[] data, byte[] toReceive, Baudrate baudrate,DataForm from)
        {
            Command.Set_Baudrate(socket, baudrate, from);
            socket.Send(data, toReceive);
            return socket.ReceiveFrame();
        }

        /// <summary>
        /// Byte variant that sends at the current rate without switching.
        /// </summary>
        public static Tuple<bool, byte[]> SendPacketBytes(SynchroneSocket socket, byte[] data, byte[] toReceive)
        {
            socket.Send(data, toReceive);
            return socket.ReceiveFrame();
        }

        /// <summary>
        /// Puts a Ble device into transparent mode by resending the transparent frame at 57600 for
        /// up to 30 seconds. It stops as soon as the socket reports success; the reply text itself
        /// is not inspected.
        /// </summary>
        public static bool TransparentMode(SynchroneSocket socket, Equipment equipment, DataForm from)
        {
            Stopwatch timeOut = new Stopwatch();
            timeOut.Start();
            // The frame pair is built once outside the loop, since the address does not change
            // between attempts.
            Tuple<byte[], byte[]> transparentTuple = Frame.Transparent(equipment.address.id);
            while (timeOut.Elapsed.TotalSeconds < 30)
            {
                Tuple<bool, string> packetReceived = Command.SendPacket(socket, transparentTuple.Item1,transparentTuple.Item2, Baudrate._57600, from);
                if (packetReceived != null && packetReceived.Item1)
                {
                    AppendText(from, "  -> Transparent mode enbabled", Color.Green);
                    return true;
                }
            }
            AppendText(from, "  -> Failed to enabled transparent mode", Color.Red);
            return false;
        }

        /// <summary>
        /// Opens a PacketTransport session on the current master port. The connection frame is
        /// resent at 115200 for up to 10 seconds until the reply text contains OK.
        /// </summary>
        public static bool Send_Connection(SynchroneSocket socket,DataForm from)
        {
            Stopwatch timeOut = new Stopwatch();
            timeOut.Start();
            while (timeOut.ElapsedMilliseconds < 10000)
            {
                Tuple<bool, string> packetReceived = Command.SendPacket(socket, Frame.Connection().Item1, Frame.Connection().Item2, Baudrate._115200, from);
                if (packetReceived != null && packetReceived.Item2.Contains("OK"))
                {
                    AppendText(from, "Connected to PacketTransport",Color.Black);
                    return true;
                }

            }
            AppendText(from, "Failed to connect to PacketTransport", Color.Red);
            return false;

        }

        /// <summary>
        /// Same pattern as Send_Connection, using the close frame and a 2-second budget.
        /// </summary>
        public static bool Send_Disconnect(SynchroneSocket socket, DataForm from)
        {
            Stopwatch timeOut = new Stopwatch();
            timeOut.Start();
            while (timeOut.ElapsedMilliseconds < 2000)
            {
                Tuple<bool, string> packetReceived = Command.SendPacket(socket, Frame.Close_Connection().Item1, Frame.Close_Connection().Item2, Baudrate._115200, from);
                if (packetReceived != null && packetReceived.Item2.Contains("OK"))
                {
                    AppendText(from, "Disconnected to PacketTransport",Color.Black);
                    return true;
                }

            }
            AppendText(from, "Failed to disconnect to PacketTransport", Color.Red);
            return false;
        }

        public static bool ConnectionToMaster(SynchroneSocket socket, int line, DataForm from)
        {
            if(socket.port-4044 == line && socket.IsConnected())
            {
                
                return true;
            }
            // When switching lines, the current PacketTransport session is closed and the client
            // stopped before the port changes. The client is stopped even if the disconnect frame
            // was not acknowledged.
            if(socket.IsConnected())
            {
                if(Send_Disconnect(socket,from))
                {
                    AppendText(from, "Disconnected to PackeTransport",Color.Black);
                }
                else
                {
                    AppendText(from, "Failed to disconnect to PacketTransport",Color.Red);
                }
                socket.StopClient();
                AppendText(from, "Disconnected to Master port: " + socket.port,Color.Black);
            }
            // The port is stored even if the connection below fails. A later call for the same
            // line then sees a matching port, and IsConnected alone decides whether to reconnect.
            socket.port = 4044 + line;

            // Returns true only when the client starts and the PacketTransport handshake succeeds.
            // A started client whose handshake fails is left connected, and false is returned.
            if(socket.StartClient())
            {
                AppendText(from, "Connected to Master port:" + socket.port,Color.Black);
                if(Send_Connection(socket, from))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Changes the device link rate. The current rate is cached in socket.baudrate, so a
        /// matching request returns at once without traffic. The cache is updated only after a
        /// reply containing okp in any letter case, so a failed switch leaves the old rate recorded
        /// and the next request tries again.
        /// </summary>
        public static bool Set_Baudrate(SynchroneSocket socket, Baudrate baudrate, DataForm from)
        {

            if(socket.baudrate == baudrate)
            {
                return true;
            }
            
            Stopwatch timeOut = new Stopwatch();
            timeOut.Start();
            while(timeOut.Elapsed.TotalSeconds < 5)
            {
                // The command frame is chosen on each attempt; any value other than _115200 gets
                // the 57600 frame.
                Tuple<byte[], byte[]> baudrateCommand;
                if (baudrate == Baudrate._115200)
                {
                    baudrateCommand = Frame.BaudRate_115200();
                }
                else
                {
                    baudrateCommand = Frame.BaudRate_57600();
                }

                byte[] baudrateSend = baudrateCommand.Item1;
                byte[] baudrateReceive = baudrateCommand.Item2;

                // Uses the non-switching overload, since the switching one calls this method.
                Tuple<bool,string> reader = SendPacket(socket, baudrateSend, baudrateReceive);
                if(reader != null && reader.Item2.ToLower().Contains("okp"))
                {
                    // Substring(1) drops the leading underscore of the enum name, so _57600 is
                    // logged as 57600.
                    AppendText(from, "Baudrate: "+ baudrate.ToString().Substring(1),Color.Black);
                    socket.baudrate = baudrate;
                    return true;
                }

            }
            // After 5 seconds without an okp reply, false is returned. The switching SendPacket
            // overloads ignore this result and send anyway.
            return false;
        }

        /// <summary>
        /// Closes each concentrator in list order. For each one, its master line is first selected
        /// through ConnectionToMaster, then the single-equipment overload runs with scrolling on.
        /// Other equipment types are skipped, and individual results are discarded.
        /// </summary>
        public static void Close_Concentrator(SynchroneSocket socket,List<Equipment> equipment, DataForm from)
        {
            AppendText(from, "Closing all concentrators",Color.Black);
            foreach (Equipment e in equipment)
            {
                if (e.type == Equipment.Type.Concentrator)
                {
                    Command.ConnectionToMaster(socket, e.address.master, from);
                    Command.Close_Concentrator(socket, e, from, true);
                }
            }
        }
        /// <summary>
        /// Closes one concentrator while showing progress. The concentrator labels are set, the
        /// afalink and equipment labels are reset, and cell 4 of its row shows Closing ...
        /// Proceed_Close_Concentrator is then retried for up to 20 seconds; on timeout the state
        /// label reads UNKNOW and cell 4 reads NULL on red.
        /// </summary>
        public static bool Close_Concentrator(SynchroneSocket socket, Equipment equipment, DataForm from,bool scrollTab)
        {
            AppendText(from, "Closing concentrator M" + equipment.address.master + ":C" + equipment.address.id, Color.Black);
            Change_Label_Text(from.concentratorAddress, "M" + equipment.address.master + ":C" + equipment.address.id, Color.Black);
            Change_Label_Text(from.concentratorState, "Closing", Color.Red);
            Change_Label_Text(from.afalinkAddress, "None", Color.Black);
            Change_Label_Text(from.afalinkState, "Unknow", Color.Black);
            Change_Label_Text(from.equipmentAddress, "None", Color.Black);
            Change_Label_Text(from.equipmentPacket, "None", Color.Black);
            Change_Label_Text(from.equipmentType, "None", Color.Black);
            Change_Label_Text(from.equipmentVersion, "None", Color.Black);

            if (scrollTab)
            {
                Change_Tab(equipment, from);
                Scroll_Tab(equipment, from);
            }
            equipment.row.Cells[4].Value = "Closing ...";
            equipment.row.Cells[4].Style.BackColor = Color.LightGreen;
            // Blocks for half a second after the row change; the same pause follows each outcome.
            Thread.Sleep(500);

            

            Stopwatch timeOut = new Stopwatch();
            timeOut.Start();
            while (timeOut.Elapsed.TotalSeconds < 20)
            {
                if (Proceed_Close_Concentrator(socket, equipment, from))
                {
                    Command.AppendText(from, "  -> Sucessfuly closed", Color.Green);
                    Command.Change_Label_Text(from.concentratorState, "Close", Color.Red);
                    return true;
                }
            }
            Change_Label_Text(from.concentratorState, "UNKNOW", Color.Red);
            Command.AppendText(from, "  -> Failed", Color.Red);
            equipment.row.Cells[4].Value = "NULL";
            equipment.row.Cells[4].Style.BackColor = Color.Red;
            Thread.Sleep(500);

            return false;
        }
        /// <summary>
        /// Mirrors the single-concentrator close, but updates only the concentrator labels before
        /// retrying Proceed_Open_Concentrator for up to 20 seconds.
        /// </summary>
        public static bool Open_Concentrator(SynchroneSocket socket, Equipment equipment, DataForm from, bool scrollTab)
        {


            AppendText(from, "Opening concentrator M" + equipment.address.master + ":C" + equipment.address.id, Color.Black);
            Change_Label_Text(from.concentratorAddress, "M" + equipment.address.master + ":C" + equipment.address.id, Color.Black);
            Change_Label_Text(from.concentratorState, "Opening", Color.Green);

            if (scrollTab)
            {
                Change_Tab(equipment, from);
                Scroll_Tab(equipment, from);
            }
            equipment.row.Cells[4].Value = "Opening ...";
            equipment.row.Cells[4].Style.BackColor = Color.LightGreen;
            Thread.Sleep(500);
           

            Stopwatch timeOut = new Stopwatch();
            timeOut.Start();
            while (timeOut.Elapsed.TotalSeconds < 20)
            {
                if (Proceed_Open_Concentrator(socket, equipment, from))
                {
                    Command.AppendText(from, "  -> Sucessfuly opened", Color.Green);
                    Command.Change_Label_Text(from.concentratorState, "Open", Color.Green);
                    return true;
                }
            }
            Change_Label_Text(from.concentratorState, "UNKNOW", Color.Red);
            Command.AppendText(from, "  -> Failed", Color.Red);
            equipment.row.Cells[4].Value = "NULL";
            equipment.row.Cells[4].Style.BackColor = Color.Red;
            Thread.Sleep(500);
            return false;

        }
        /// <summary>
        /// Makes one attempt to open a concentrator. If the version probe says it is closed, the
        /// open frame is sent at 115200 and success depends only on the socket flag. Otherwise the
        /// concentrator counts as already open and the row is marked Open with no frame sent; a
        /// probe that got no answer at either rate also lands in this second branch.
        /// </summary>
        public static bool Proceed_Open_Concentrator(SynchroneSocket socket, Equipment equipment, DataForm from)
        {
            if (Command.isConcentratorClose(socket, equipment, from))
            {
                Tuple<byte[], byte[]> concOpenTuple = Frame.Open_Concentrator(equipment.address.id);
                Tuple<bool, string> reader;
                reader = SendPacket(socket, concOpenTuple.Item1, concOpenTuple.Item2, Baudrate._115200, from);
                if (reader != null && reader.Item1)
                {
                    equipment.row.Cells[4].Value = "Open";
                    equipment.row.Cells[4].Style.BackColor = Color.White;
                    Thread.Sleep(500);
                    return true;
                }
            }
            else
            {
                equipment.row.Cells[4].Value = "Open";
                equipment.row.Cells[4].Style.BackColor = Color.White;
                Thread.Sleep(500);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Makes one attempt to close a concentrator, the reverse of Proceed_Open_Concentrator. If
        /// the probe reports closed, the row is just marked Close. Otherwise the close frame is
        /// sent at 57600, the rate at which the probe reads a concentrator as open.
        /// </summary>
        public static bool Proceed_Close_Concentrator(SynchroneSocket socket, Equipment equipment, DataForm from)
        {
            
            if (Command.isConcentratorClose(socket, equipment, from))
            {
                equipment.row.Cells[4].Value = "Close";
                equipment.row.Cells[4].Style.BackColor = Color.White;

                Thread.Sleep(500);
                return true;
            }
            else
            {
                Tuple<byte[], byte[]> concCloseTuple = Frame.Close_Concentrator(equipment.address.id);
                Tuple<bool, string> reader;
                reader = SendPacket(socket, concCloseTuple.Item1, concCloseTuple.Item2, Baudrate._57600, from);
                if (reader != null && reader.Item1)
                {
                    equipment.row.Cells[4].Value = "Close";
                    equipment.row.Cells[4].Style.BackColor = Color.White;
                    Thread.Sleep(500);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Sends the reset frame ten times at 115200 and ten times at 57600 without expecting or
        /// checking replies (toReceive is null). It then blocks the calling thread for 30 seconds.
        /// </summary>
        public static void Reset_Slaves(SynchroneSocket socket, DataForm from)
        {
            Command.AppendText(from, "  -> Reseting concentrator", Color.Red);
            int i = 0;
            for (i = 0; i < 10; i++)
            {
                SendPacket(socket, Frame.Reset_Slaves(), null, Baudrate._115200, from);
            }
            for (i = 0; i < 10; i++)
            {
                SendPacket(socket, Frame.Reset_Slaves(), null, Baudrate._57600, from);
            }
            Command.AppendText(from, "  -> Waiting 30sec", Color.Red);
            Thread.Sleep(30000);
        }

        /// <summary>
        /// Classifies a concentrator by the rate it answers at. Each round sends the version frame
        /// at 115200 and then at 57600, switching the link each time. A reply whose cleaned text is
        /// exactly 7 characters returns true at 115200 (closed) or false at 57600 (open). Rounds
        /// repeat for up to 10 seconds; if neither rate yields such a reply, false is returned.
        /// </summary>
        public static bool isConcentratorClose(SynchroneSocket socket, Equipment equipment, DataForm from)
        {
            Stopwatch timeOut = new Stopwatch();
            timeOut.Start();
            Tuple<byte[], byte[]> concverTuple = Frame.Concentrator_Version(equipment.address.id);
            while (timeOut.Elapsed.TotalSeconds < 10)
            {

                Tuple<bool, string> reader;
                reader = SendPacket(socket, concverTuple.Item1, concverTuple.Item2, Baudrate._115200, from);
                if(reader != null && reader.Item1)
                {
                    // Remove_Bad_Chars is given KA here; only the length of its result is checked,
                    // not its content.
                    string version = Frame.Remove_Bad_Chars(reader.Item2, "KA");
                    if(version != null && version.Length == 7)
                    {
                        return true;
                    }
                }
                reader = SendPacket(socket, concverTuple.Item1, concverTuple.Item2, Baudrate._57600, from);
                if (reader != null && reader.Item1)
                {
                    string version = Frame.Remove_Bad_Chars(reader.Item2, "KA");
                    if (version != null && version.Length == 7)
                    {
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Opens an afalink addressed by master, concentrator and id. The open frame is retried at
        /// 57600 for up to 5 seconds and succeeds only when the socket flag is set and the reply
        /// contains +OK. The outcome goes to the afalink labels and row cell 4, followed by a
        /// one-second pause.
        /// </summary>
        public static bool Open_Afalink(SynchroneSocket socket, Equipment equipment, DataForm from)
        {
            Command.AppendText(from, "Open afalink M" + equipment.address.master + ":C" + equipment.address.concentrator + ":A" + equipment.address.id, Color.Black);
            Command.Change_Label_Text(from.afalinkAddress, "M" + equipment.address.master + ":C" + equipment.address.concentrator + ":A" + equipment.address.id, Color.Black);
            Command.Change_Label_Text(from.afalinkState, "Opening", Color.Green);

            equipment.row.Cells[4].Value = "Opening ...";
            equipment.row.Cells[4].Style.BackColor = Color.LightGreen;
            Stopwatch timeOut = new Stopwatch();
            timeOut.Start();
            Tuple<byte[], byte[]> afaOpenTuple = Frame.Open_Afalink(equipment.address.id);
            while (timeOut.Elapsed.TotalSeconds < 5)
            {

                Tuple<bool, string> reader;
                reader = SendPacket(socket, afaOpenTuple.Item1, afaOpenTuple.Item2, Baudrate._57600, from);
                if (reader != null && reader.Item1)
                {
                    if (reader.Item2.Contains("+OK"))
                    {
                        Command.AppendText(from, "  -> Sucessfuly opened", Color.Green);
                        Command.Change_Label_Text(from.afalinkState, "Open", Color.Green);

                        equipment.row.Cells[4].Value = "Open";
                        equipment.row.Cells[4].Style.BackColor = Color.White;
                        Thread.Sleep(1000);
                        return true;
                    }
                }
            }
            Command.Change_Label_Text(from.afalinkState, "UNKNOW", Color.Red);
            Command.AppendText(from, "  -> Failed", Color.Red);

            equipment.row.Cells[4].Value = "NULL";
            equipment.row.Cells[4].Style.BackColor = Color.Red;
            Thread.Sleep(1000);
            return false;

        }
        /// <summary>
        /// Follows the same flow as Open_Afalink, but with the close frame and Closing/Close
        /// labels.
        /// </summary>
        public static bool Close_Afalink(SynchroneSocket socket, Equipment equipment, DataForm from)
        {
            Command.AppendText(from, "Closing afalink M" + equipment.address.master + ":C" + equipment.address.concentrator + ":A" + equipment.address.id, Color.Black);
            Command.Change_Label_Text(from.afalinkAddress, "M" + equipment.address.master + ":C" + equipment.address.concentrator + ":A" + equipment.address.id, Color.Black);
            Command.Change_Label_Text(from.afalinkState, "Closing", Color.Red);

            equipment.row.Cells[4].Value = "Closing ...";
            equipment.row.Cells[4].Style.BackColor = Color.LightGreen;
            Stopwatch timeOut = new Stopwatch();
            timeOut.Start();
            Tuple<byte[], byte[]> afaOpenTuple = Frame.Close_Afalink(equipment.address.id);
            while (timeOut.Elapsed.TotalSeconds < 5)
            {
                Tuple<bool, string> reader;
                reader = SendPacket(socket, afaOpenTuple.Item1, afaOpenTuple.Item2, Baudrate._57600, from);
                if (reader != null && reader.Item1)
                {
                    if (reader.Item2.Contains("+OK"))
                    {
                        Command.AppendText(from, "  -> Sucessfuly closed", Color.Green);
                        Command.Change_Label_Text(from.afalinkState, "Close", Color.Red);

                        equipment.row.Cells[4].Value = "Close";
                        equipment.row.Cells[4].Style.BackColor = Color.White;
                        Thread.Sleep(1000);
                        return true;
                    }
                }
            }
            Command.Change_Label_Text(from.afalinkState, "UNKNOW", Color.Red);
            Command.AppendText(from, "  -> Failed", Color.Red);

            equipment.row.Cells[4].Value = "NULL";
            equipment.row.Cells[4].Style.BackColor = Color.Red;
            Thread.Sleep(1000);
            return false;
        }

        /// <summary>
        /// Performs a full scan of one equipment, in order: mark its row as scanning, bring its tab
        /// and row into view, then measure communication.
        /// </summary>
        public static void Scan_Equipment(SynchroneSocket socket, Equipment equipment, DataForm from)
        {
            Format_Line(equipment);
            Change_Tab(equipment, from);
            Scroll_Tab(equipment, from);
            Check_Communication(socket, equipment, from);
        }

        /// <summary>
        /// Measures link quality by sending the equipment's version frame
        /// equipment.communication.packet times and counting failures. Ble devices are first put in
        /// transparent mode; concentrators are queried at 115200 and everything else at 57600. The
        /// first valid version reply is stored, and the loss ratio sets the row colours and the
        /// report's warning or error flag.
        /// </summary>
        public static void Check_Communication(SynchroneSocket socket, Equipment equipment, DataForm from)
        {

            AppendText(from, "Check " + equipment.type + ": " + equipment.row.Cells[0].Value, Color.Black);

            Change_Label_Text(from.equipmentType, equipment.type.ToString(), Color.Black);
            Change_Label_Text(from.equipmentAddress, equipment.row.Cells[0].Value.ToString(), Color.Black);
            Change_Label_Text(from.afalinkAddress, "None", Color.Black);
            Change_Label_Text(from.equipmentPacket, "0/0", Color.Black);
            Change_Label_Text(from.equipmentVersion, "None", Color.Black);

            // Ble transparent mode
            if (equipment.type == Equipment.Type.Ble)
            {
                TransparentMode(socket, equipment, from);
            }

            // Set baudrate

            Baudrate baudrate = Baudrate._57600;
            int nbPacket = equipment.communication.packet;
            // Only the loss counter is reset here. packetOk keeps its previous count, and the
            // early exit below requires it to be zero.
            equipment.communication.packetLose = 0;
            if (equipment.type == Equipment.Type.Concentrator)
            {
                baudrate = Baudrate._115200;
            }

            // Send version packet
            for (int j = 0; j < nbPacket; j++)
            {
                Tuple<bool, string> reader = SendPacket(socket, equipment.frameVersion.Item1, equipment.frameVersion.Item2, baudrate, from);
                
                if (reader != null && reader.Item1)
                {
                    equipment.communication.packetOk++;
                    // Parsing runs only while the version is still the placeholder NULL. The first
                    // 7-character result is kept, and later replies only count as received.
                    if (equipment.information.version == "NULL")
                    {
                        string version = Frame.Remove_Bad_Chars(reader.Item2, equipment.toFind);
                        if (version != null && version.Length == 7)
                        {
                            AppendText(from, "  -> Version found: " + version, Color.Green);
                            Change_Label_Text(from.equipmentVersion, version, Color.Black);
                            equipment.information.version = version;
                        }
                    }
                }
                else
                {
                    // No response
                    equipment.communication.packetLose++;
                    
                    // Gives up once half the planned packets (integer division) are lost with none
                    // received; with packet at 20, this happens at the 10th loss. nbPacket is then
                    // set to that loss count, so the ratio below becomes 100 percent.
                    if (equipment.communication.packetOk == 0 && equipment.communication.packetLose == equipment.communication.packet /2 )
                    {
                        

                        // Not response at all  -> quit scan packet
                        nbPacket = equipment.communication.packetLose;

                        Change_Label_Text(from.equipmentPacket, equipment.communication.packetLose + "/" + (j+1).ToString(), Color.Red);
                        break;
                    }
                }

                Color color = Color.Green;
                // The live label colour follows the absolute loss count so far: 3 or 4 losses show
                // orange, 5 or more red. The label reads losses over packets sent, so 2/7 means
                // two lost out of seven.
                if (equipment.communication.packetLose >= 5) color = Color.Red;
                else if (equipment.communication.packetLose >= 3) color = Color.Orange;

                Change_Label_Text(from.equipmentPacket, equipment.communication.packetLose + "/" + (j + 1).ToString(), color);
                
            }

            // Loss percentage is taken over the planned packets or, after an early exit, over the
            // losses counted. For example, 3 lost of 20 gives 15, stored as 15 and shown orange
            // with a warning; 10 of 20 gives 50, shown red with an error.
            float percent = ((float)equipment.communication.packetLose * 100f) / ((float)nbPacket);
            equipment.communication.percentage = (int)percent;

            Color percentColor = Color.White;
            if (percent >= 50)
            {
                percentColor = Color.Red;
                equipment.report.error = true;
            }
            else if (percent >= 10)
            {
                percentColor = Color.Orange;
                equipment.report.warning = true;
            }

            // Changing datagridview
            equipment.row.Cells[1].Value = equipment.information.version;
            equipment.row.Cells[2].Value = equipment.communication.packetLose + "/" + nbPacket;
            equipment.row.Cells[3].Value = equipment.communication.percentage + "%";
            equipment.row.Cells[1].Style.BackColor = Color.White;
            equipment.row.Cells[2].Style.BackColor = percentColor;
            equipment.row.Cells[3].Style.BackColor = percentColor;
            // A version still at NULL after all packets turns the version cell red and flags an
            // error, even if the loss ratio was low.
            if (equipment.information.version == "NULL")
            {
                equipment.row.Cells[1].Style.BackColor = Color.Red;
                equipment.report.error = true;
            }
            // An afalink that answered nothing also gets its state cell set to NULL on red.
            if(equipment.type == Equipment.Type.Afalink && equipment.communication.percentage == 100)
            {
                equipment.row.Cells[4].Value = "NULL";
                equipment.row.Cells[4].Style.BackColor = Color.Red;
                Thread.Sleep(1000);
            }


            // White means under 10 percent loss. It is swapped for green only for the log line,
            // after the grid cells were already painted white.
            if (percentColor == Color.White) percentColor = Color.Green;
            AppendText(from, "  -> Packet lose: " + (int)percent + "%", percentColor);
        }
        /// <summary>
        /// When the form's tab-following checkbox is checked, selects the tab page that hosts the
        /// equipment's grid. The selection runs on the UI thread through Invoke, which waits for it
        /// to finish.
        /// </summary>
        public static void Change_Tab(Equipment equipment,DataForm from)
        {
            if(!from.checkBox_changeDgv.Checked)
            {
                return;
            }
            DataGridView dgv = equipment.row.DataGridView;
            TabPage tabPage = dgv.Parent as TabPage;
            from.tabControl_Dgv.Invoke((MethodInvoker)delegate {

                from.tabControl_Dgv.SelectedIndex = from.tabControl_Dgv.TabPages.IndexOf(tabPage);
            });
            
        }

        /// <summary>
        /// When the scroll checkbox is checked, scrolls the grid so the equipment's row appears
        /// with up to eight rows above it. The loop picks the largest offset from 8 down that keeps
        /// the index at or above 0, so the first displayed row is the index minus 8, clamped at 0;
        /// row 20 gives 12 and row 3 gives 0.
        /// </summary>
        public static void Scroll_Tab(Equipment equipment, DataForm from)
        {
            if (!from.checkBox_scrollDgv.Checked)
            {
                return;
            }
            DataGridView dgv = equipment.row.DataGridView;
            int position = equipment.row.Index;
            for (int i=8;i>=0;i--)
            {
                if(equipment.row.Index-i >= 0)
                {
                    position = position - i;
                    break;
                }
            }
            dgv.Invoke((MethodInvoker)delegate
            {

                dgv.FirstDisplayedScrollingRowIndex = position;
            });
        }

        /// <summary>
        /// Resets a row before scanning. Cells 1 up to but not including the last cell show
        /// Scanning ... on light green, leaving cell 0 and the last cell untouched; with eight
        /// cells, that is cells 1 to 6.
        /// </summary>
        public static void Format_Line(Equipment equipment)
        {
            for (int i = 1; i < equipment.row.Cells.Count - 1; i++)
            {
                if (i == equipment.row.Cells.Count - 1 && (equipment.type == Equipment.Type.Concentrator || equipment.type == Equipment.Type.Afalink)) break;
                equipment.row.Cells[i].Value = "Scanning ...";
                equipment.row.Cells[i].Style.BackColor = Color.LightGreen;
            }
        }

        /// <summary>
        /// Reads a sensor's calibration into cells 4 to 6. Equipment that lost every packet in
        /// Check_Communication is skipped, with the calibration values it already holds shown on
        /// red. A version containing DEM is marked DEMO. Otherwise the calibration frame is retried
        /// at 57600 for up to 5 seconds.
        /// </summary>
        public static void CheckCalibration(SynchroneSocket socket, Equipment equipment, DataForm from)
        {
            Change_Tab(equipment, from);
            Scroll_Tab(equipment, from);

            if (equipment.communication.percentage == 100)
            {
                AppendText(from, "  -> Skip calibration - No communication ", Color.Red);
                equipment.report.error = true;
                equipment.row.Cells[4].Value = equipment.calibration.lenght;
                equipment.row.Cells[5].Value = equipment.calibration.power;
                equipment.row.Cells[6].Value = equipment.calibration.small;

                equipment.row.Cells[4].Style.BackColor = Color.Red;
                equipment.row.Cells[5].Style.BackColor = Color.Red;
                equipment.row.Cells[6].Style.BackColor = Color.Red;

                return;
            }

            if(equipment.information.version.Contains("DEM"))
            {
                AppendText(from, "  -> Skip calibration - Demo sensor", Color.Orange);
                equipment.row.Cells[4].Value = "DEMO";
                equipment.row.Cells[5].Value = "DEMO";
                equipment.row.Cells[6].Value = "DEMO";

                equipment.row.Cells[4].Style.BackColor = Color.White;
                equipment.row.Cells[5].Style.BackColor = Color.White;
                equipment.row.Cells[6].Style.BackColor = Color.White;

                return;
            }

            Stopwatch timeOut = new Stopwatch();
            timeOut.Start();
            Tuple<byte[], byte[]> calibrationTuple = Frame.Sensor_Calibration(equipment.address.id);
            while (timeOut.Elapsed.TotalSeconds < 5)
            {
                Tuple<bool, byte[]> reader = SendPacketBytes(socket, calibrationTuple.Item1, calibrationTuple.Item2, Baudrate._57600, from);
                // A reply needs at least 11 bytes, since the highest index read is 10.
                if (reader != null && reader.Item1 && reader.Item2.Length >= 11)
                {
                    // LOW BYTE // HIGH BYTE


                    equipment.calibration.lenght = ((reader.Item2[7] << 8) | reader.Item2[6]).ToString();
                    // Fields are little-endian 16-bit pairs: length from bytes 6 and 7 just above,
                    // power from bytes 8 and 9. For example, bytes 0x2C then 0x01 give 0x012C,
                    // which is 300. small is the single byte 10.
                    equipment.calibration.power = ((reader.Item2[9] << 8) | reader.Item2[8]).ToString();
                    equipment.calibration.small = reader.Item2[10].ToString();
                    // A length of exactly 21827 does not end the loop, so the frame is requested
                    // again until another value arrives or time runs out. On timeout, the last
                    // decoded values, including 21827, are still shown.
                    if(Int32.Parse(equipment.calibration.lenght) != 21827)
                    {
                        AppendText(from, "  -> Calibration found", Color.Green);
                        break;
                    }
                    

                }
            }
            equipment.row.Cells[4].Value = equipment.calibration.lenght;
            equipment.row.Cells[5].Value = equipment.calibration.power;
            equipment.row.Cells[6].Value = equipment.calibration.small;

            equipment.row.Cells[4].Style.BackColor = Color.White;
            equipment.row.Cells[5].Style.BackColor = Color.White;
            equipment.row.Cells[6].Style.BackColor = Color.White;


            

            // Color handling
            if (equipment.calibration.power == "NULL")
            {
                // A power still equal to NULL means no reply was decoded into it, so all three
                // cells turn red and an error is flagged.
                AppendText(from, "  -> Calibration not found", Color.Red);

                equipment.row.Cells[4].Style.BackColor = Color.Red;
                equipment.row.Cells[5].Style.BackColor = Color.Red;
                equipment.row.Cells[6].Style.BackColor = Color.Red;

                equipment.report.error = true;
                return;
            }
            

            // A power below 100 turns only the power cell red and flags an error.
            if (Int32.Parse(equipment.calibration.power) < 100)
            {
                equipment.row.Cells[5].Style.BackColor = Color.Red;
                equipment.report.error = true;
            }
            


            // A small value of 5 or more is an error, and 3 or 4 a warning; both Parse calls read
            // the same string.
            if(Int32.Parse(equipment.calibration.small) >= 5)
            {
                equipment.row.Cells[6].Style.BackColor = Color.Red;
                equipment.report.error = true;
            }
            else if(Int32.Parse(equipment.calibration.small) >= 3)
            {
                equipment.row.Cells[6].Style.BackColor = Color.Orange;
                equipment.report.warning = true;
            }

        }

        /// <summary>
        /// Pushes a new calibration to a sensor, skipping sensors with 100 percent loss or a DEM
        /// version. Each round, for up to 10 seconds, tries the AIO frame and then the DUO frame at
        /// 57600. The first reply flagged successful and containing OK returns true after a
        /// one-second pause.
        /// </summary>
        public static bool AutomaticCalibration(SynchroneSocket socket, Equipment equipment, DataForm from)
        {
            AppendText(from, "Send calibration : " + equipment.row.Cells[0].Value, Color.Black);


            if (equipment.communication.percentage == 100)
            {
                AppendText(from, "  -> Skip sending calibration - No communication ", Color.Red);
                return false;
            }

            if (equipment.information.version.Contains("DEM"))
            {
                AppendText(from, "  -> Skip sending calibration - Demo sensor ", Color.Red);
                return false;
            }

            Stopwatch timeOut = new Stopwatch();
            timeOut.Start();
            while (timeOut.Elapsed.TotalSeconds < 10)
            {
                Tuple<byte[], byte[]> aioTuple = Frame.Sensor_SendCalibration_AIO(equipment.address.id);
                Tuple<bool, string> reader = SendPacket(socket, aioTuple.Item1, aioTuple.Item2, Baudrate._57600, from);
                if (reader != null && reader.Item1 && reader.Item2.Contains("OK"))
                {
                   
                    AppendText(from, "  -> New Calibration send - AIO Detected", Color.Green);
                    Thread.Sleep(1000);
                    return true;
                }


                Tuple<byte[], byte[]> duoTuple = Frame.Sensor_SendCalibration_DUO(equipment.address.id);
                Tuple<bool, string> reader2 = SendPacket(socket, duoTuple.Item1, duoTuple.Item2, Baudrate._57600, from);
                if (reader2 != null && reader2.Item1 && reader2.Item2.Contains("OK"))
                {
                    AppendText(from, "  -> New Calibration send - AIO Detected", Color.Green);
                    Thread.Sleep(1000);
                    return true;
                }
            }

            AppendText(from, "  -> Failed to send new Calibration", Color.Red);
            
            return false;
        }

        /// <summary>
        /// Requests 20 curve segments, indexes 0 to 19, and appends the decoded pairs to
        /// equipment.courbeList without clearing it first. Equipment with 100 percent loss or a DEM
        /// version is skipped.
        /// </summary>
        public static void CheckCourbe(SynchroneSocket socket, Equipment equipment, DataForm from)
        {
            Change_Tab(equipment, from);
            Scroll_Tab(equipment, from);

            if(equipment.communication.percentage == 100)
            {
                AppendText(from, "  -> Skip check courbe - No communication ", Color.Red);
                return;
            }

            if (equipment.information.version.Contains("DEM"))
            {
                AppendText(from, "  -> Skip check courbe - Demo sensor", Color.Orange);
                return;
            }

            // One stopwatch covers all 20 requests and is never restarted, so the 5-second budget
            // is shared. Once it expires, the remaining indexes skip their loop and add nothing.
            Stopwatch timeout = new Stopwatch();
            timeout.Start();

            for (int i = 0; i < 20; i++)
            {
                Tuple<byte[], byte[]> courvbeTuple = Frame.Sensor_Courbe(equipment.address.id, i);
                while (timeout.Elapsed.TotalSeconds < 5)
                {
                    Tuple<bool, byte[]> reader = SendPacketBytes(socket, courvbeTuple.Item1, courvbeTuple.Item2, Baudrate._57600, from);
                    // Frames longer than 70 bytes are decoded. Each 4-byte record from offset 6
                    // holds two little-endian 16-bit values, count then length; bytes 0x10, 0x02,
                    // 0x2C, 0x01 give the pair 528, 300.
                    if (reader != null && reader.Item1 && reader.Item2.Length > 70)
                    {
                        // At most 19 records are read (offsets 6 to 78), and the guard stops at
                        // the first record that would run past the end of the frame.
                        for (int j = 6; j < 80; j += 4)
                        {
                            if (j + 3 >= reader.Item2.Length)  break;


                            int lowCounts = reader.Item2[j + 1];
                            int highCounts = reader.Item2[j];

                            int lowLenghtCounts = reader.Item2[j + 3];
                            int highLenghtCounts = reader.Item2[j + 2];

                            Tuple<int, int> courbeTuple = Tuple.Create(((lowCounts << 8) | highCounts), ((lowLenghtCounts << 8) | highLenghtCounts));
                            equipment.courbeList.Add(Tuple.Create(((lowCounts << 8) | highCounts), ((lowLenghtCounts << 8) | highLenghtCounts)));
                        }
                        // One decoded frame ends the retries for this index, and the outer loop
                        // moves to the next.
                        break;
                    }
                }
            }

            // Any stored pair counts as OK, including pairs left from an earlier call.
            if (equipment.courbeList.Count > 0 && equipment.courbeList[0] != null)
            {
                equipment.row.Cells[7].Value = "OK";
                equipment.row.Cells[7].Style.BackColor = Color.White;

            }
            else
            {
                equipment.row.Cells[7].Value = "BAD";
                equipment.row.Cells[7].Style.BackColor = Color.Red;
            }
        }

        /// <summary>
        /// Flags calibration lengths that disagree with their neighbours in list order. For each
        /// equipment with a length other than NULL, up to three entries on each side are compared,
        /// counting comparisons where both lengths parse and how many of those differ by more than
        /// 10. Cell 4 turns red when bugValue is at least total minus 1, that is, when at most one
        /// neighbour agrees; with six neighbours, five or six outliers mark it red. An entry with
        /// no comparable neighbour has a total of 0 and is also marked red.
        /// </summary>
        public static void Check_Calibration_Value(List<Equipment> equipments)
        {
            if(equipments.Count == 0)
            {
                return;
            }
            for (int i = 0; i < equipments.Count; i++)
            {

                // Entries whose length is the NULL placeholder are left untouched, including their
                // cell colour.
                if (equipments[i].calibration.lenght == "NULL") continue;
                int total = 0, bugValue = 0;
                for (int j = 1; j <= 3; j++)
                {
                    int myVal, otherVal;
                    if (i + j >= 0 && i + j < equipments.Count)
                    {
                        if (int.TryParse(equipments[i].calibration.lenght, out myVal) && int.TryParse(equipments[i + j].calibration.lenght, out otherVal))
                        {
                            if (Math.Abs(myVal - otherVal) > 10)
                            {
                                bugValue++;
                            }
                            total++;
                        }
                    }
                    if (i - j >= 0 && i - j < equipments.Count)
                    {
                        if (int.TryParse(equipments[i].calibration.lenght, out myVal) && int.TryParse(equipments[i - j].calibration.lenght, out otherVal))
                        {
                            if (Math.Abs(myVal - otherVal) > 10)
                            {
                                bugValue++;
                            }
                            total++;
                        }
                    }
                }
                if( bugValue >= total-1)
                {
                    equipments[i].row.Cells[4].Style.BackColor = Color.Red;
                }
                else
                {
                    equipments[i].row.Cells[4].Style.BackColor = Color.White;
                }

            }
        }

        /// <summary>
        /// Sets a label's text and colour on its UI thread. Invoke waits until the change is
        /// applied before returning.
        /// </summary>
        public static void Change_Label_Text(Label label, string text, Color color)
        {
            label.Invoke((MethodInvoker)delegate {
                // Running on the UI thread
                label.Text = text;
                label.ForeColor = color;
            });
        }

        /// <summary>
        /// Appends a timestamped, coloured line to the scan log. The timestamp comes from the
        /// form's stopwatch as hours, minutes and seconds with two digits each, so 1 h 5 min 9 s
        /// reads 01:05:09.
        /// </summary>
        public static void AppendText(DataForm from ,string text, Color color)
        {
            string time = from.stopwatch.Elapsed.Hours.ToString("D2") + ":" +
                from.stopwatch.Elapsed.Minutes.ToString("D2") + ":" +
                from.stopwatch.Elapsed.Seconds.ToString("D2");
            from.richTextBoxScan.Invoke((MethodInvoker)delegate {
                // Running on the UI thread
                from.richTextBoxScan.AppendText(time + " - ");
                // The caret moves to the end with an empty selection so SelectionColor applies to
                // the text appended next, not to existing text. The timestamp was appended before
                // this and keeps the current colour.
                from.richTextBoxScan.SelectionStart = from.richTextBoxScan.TextLength;
                from.richTextBoxScan.SelectionLength = 0;

                from.richTextBoxScan.SelectionColor = color;
                from.richTextBoxScan.AppendText(text + Environment.NewLine);
                // Restoring the default colour keeps the next timestamp from inheriting this
                // line's colour.
                from.richTextBoxScan.SelectionColor = from.richTextBoxScan.ForeColor;
            });
        }
    }
}

/*
 * Builds fixed-layout command frames as byte arrays, plus one text filter that cuts a
 * seven-character piece out of a string. Every command is 0xab, then a payload, then the two bytes
 * that Crc16.ComputeChecksum returns for that payload alone, then 0xac. Most builders also return
 * a short second array that starts with 171 (0xab) and repeats chosen payload bytes in a new
 * order. Five builders return only the command. The class holds no state, so the methods are
 * independent and can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MaintenanceTool.Classe
{
    internal class Frame
    {
        /// <summary>
        /// Returns null for null input. Otherwise it returns either a seven-character slice that
        /// starts at the first match of toFind, or the literal "NULL".
        /// </summary>
        public static String Remove_Bad_Chars(String str, String toFind)
        {
            if (str == null)
                return str;
            // Keeps only letters, digits, whitespace and '.', and the search runs on this filtered
            // text. A toFind that contains any other character, such as '-' or ':', can therefore
            // never match.
            str = new string(str.Where(c => Char.IsLetterOrDigit(c) || Char.IsWhiteSpace(c) || c == '.').ToArray());
            // Example: "v: 1.2.3-4x" filters to "v 1.2.34x". Searching for "1" finds index 2, the
            // cut gives "1.2.34x", and its length of 7 passes the check.
            int indexFound = str.IndexOf(toFind);
            if (indexFound >= 0)
            {
                str = str.Substring(indexFound);
                // A match with fewer than seven characters after it falls through to "NULL", the
                // same result as no match at all.
                if (str.Length >= 7)
                {
                    str = str.Substring(0, 7);
                    return str;
                }
            }
            return "NULL";
        }
        /// <summary>
        /// The second array holds only 0xab, 0x01 and the id byte, which are the first three bytes
        /// of the command.
        /// </summary>
        public static Tuple<byte[], byte[]> Concentrator_Version (int id)
        {
            // The id goes to hex text and is parsed back at base 16, so ids 0 to 255 come out as
            // the same byte value, for example 26 becomes "1A" and then 0x1A. An id above 255
            // makes Convert.ToByte throw OverflowException. Every id-taking builder below uses
            // this same step.
            var idstr = id.ToString("X");
            // The checksum covers only the bytes between the leading 0xab and the checksum itself.
            // Any change to the payload must be made in both this array and the command list, or
            // the two checksum bytes will no longer match.
            var crc_16 = Crc16.ComputeChecksum(new byte[] { 0x01, Convert.ToByte(idstr, 16), 0x76, 0x73, 0x00});
            var command = new List<byte> { 0xab, 0x01, Convert.ToByte(idstr, 16), 0x76, 0x73, 0x00, crc_16[0], crc_16[1], 0xac };
            var frameR = new byte[] { 0xab, 0x01, Convert.ToByte(idstr, 16) };
            return Tuple.Create(command.ToArray(), frameR.ToArray());
        }
        /// <summary>
        /// Takes no id. Its payload begins 0x10, 0x00, and the second array is 171, 16, 0, which is
        /// 0xab, 0x10, 0x00 in decimal form.
        /// </summary>
        public static Tuple<byte[], byte[]> Connection()
        {

                        byte[] crc_16 = Crc16.ComputeChecksum(new byte[] { 0x10, 0x00, 0x53, 0x74, 0x61, 0x72, 0x74, 0x50, 0x61, 0x63, 0x6b, 0x65, 0x74, 0x73, 0x54, 0x72, 0x61, 0x6e, 0x73, 0x70, 0x6f, 0x72, 0x74 });
            var command = new List<byte> { 0xab, 0x10, 0x00, 0x53, 0x74, 0x61, 0x72, 0x74, 0x50, 0x61, 0x63, 0x6b, 0x65, 0x74, 0x73, 0x54, 0x72, 0x61, 0x6e, 0x73, 0x70, 0x6f, 0x72, 0x74, crc_16[0], crc_16[1], 0xac  };
            var frameR = new byte[] { 171, 16, 0 };
            return Tuple.Create(command.ToArray(),frameR.ToArray());
        }
        /// <summary>
        /// Uses the same 0x10, 0x00 payload start as Connection, but returns only the command and
        /// no second array.
        /// </summary>
        public static byte[] Connection_Version ()
        {
                        byte[] crc_16 = Crc16.ComputeChecksum(new byte[] { 0x10, 0x00, 0x50, 0x61, 0x63, 0x6b, 0x65, 0x74, 0x73, 0x54, 0x72, 0x61, 0x6e, 0x73, 0x70, 0x6f, 0x72, 0x74, 0x56, 0x65, 0x72, 0x73, 0x69, 0x6f, 0x6e });
            var command = new List<byte> { 0xab, 0x10, 0x00, 0x50, 0x61, 0x63, 0x6b, 0x65, 0x74, 0x73, 0x54, 0x72, 0x61, 0x6e, 0x73, 0x70, 0x6f, 0x72, 0x74, 0x56, 0x65, 0x72, 0x73, 0x69, 0x6f, 0x6e,crc_16[0], crc_16[1], 0xac };
            return command.ToArray();
        }
        /// <summary>
        /// Has the same layout and the same second array as Connection. Only the payload bytes
        /// after 0x10, 0x00 differ.
        /// </summary>
        public static Tuple<byte[], byte[]> Close_Connection ()
        {
                        byte[] crc_16 = Crc16.ComputeChecksum(new byte[] { 0x10, 0x00, 0x53, 0x74, 0x6f, 0x70, 0x50, 0x61, 0x63, 0x6b, 0x65, 0x74, 0x73, 0x54, 0x72, 0x61, 0x6e, 0x73, 0x70, 0x6f, 0x72, 0x74 });
            var command = new List<byte> { 0xab, 0x10, 0x00, 0x53, 0x74, 0x6f, 0x70, 0x50, 0x61, 0x63, 0x6b, 0x65, 0x74, 0x73, 0x54, 0x72, 0x61, 0x6e, 0x73, 0x70, 0x6f, 0x72, 0x74, crc_16[0], crc_16[1], 0xac };
            var frameR = new byte[] { 171, 16, 0 };
            return Tuple.Create(command.ToArray(), frameR.ToArray());
        }
        /// <summary>
        /// This builder and BaudRate_57600 produce identical frames except for the three payload
        /// bytes just before the checksum: 0xc2, 0x01, 0x00 here and 0xe1, 0x00, 0x00 there.
        /// Because of that difference, their checksum bytes also differ.
        /// </summary>
        public static Tuple<byte[], byte[]> BaudRate_115200 ()
        {
                        byte[] crc_16 = Crc16.ComputeChecksum(new byte[] { 0x10, 0x00, 0x50, 0x61, 0x63, 0x6b, 0x65, 0x74, 0x73, 0x54, 0x72, 0x61, 0x6e, 0x73, 0x70, 0x6f, 0x72, 0x74, 0x43, 0x6f, 0x6d, 0x53, 0x70, 0x65, 0x65, 0x64, 0x00, 0xc2, 0x01, 0x00 });
            var command = new List<byte> { 0xab, 0x10, 0x00, 0x50, 0x61, 0x63, 0x6b, 0x65, 0x74, 0x73, 0x54, 0x72, 0x61, 0x6e, 0x73, 0x70, 0x6f, 0x72, 0x74, 0x43, 0x6f, 0x6d, 0x53, 0x70, 0x65, 0x65, 0x64, 0x00, 0xc2, 0x01, 0x00,crc_16[0], crc_16[1], 0xac };
            var frameR = new byte[] { 171, 16, 0 };
            return Tuple.Create(command.ToArray(), frameR.ToArray());
        }
        public static Tuple<byte[], byte[]> BaudRate_57600()
        {
            byte[] crc_16 = Crc16.ComputeChecksum(new byte[] { 0x10, 0x00, 0x50, 0x61, 0x63, 0x6b, 0x65, 0x74, 0x73, 0x54, 0x72, 0x61, 0x6e, 0x73, 0x70, 0x6f, 0x72, 0x74, 0x43, 0x6f, 0x6d, 0x53, 0x70, 0x65, 0x65, 0x64, 0x00, 0xe1, 0x00, 0x00 });
            var command = new List<byte> { 0xab, 0x10, 0x00, 0x50, 0x61, 0x63, 0x6b, 0x65, 0x74, 0x73, 0x54, 0x72, 0x61, 0x6e, 0x73, 0x70, 0x6f, 0x72, 0x74, 0x43, 0x6f, 0x6d, 0x53, 0x70, 0x65, 0x65, 0x64, 0x00, 0xe1, 0x00, 0x00, crc_16[0], crc_16[1], 0xac};
            var frameR = new byte[] { 171, 16, 0 };
            return Tuple.Create(command.ToArray(), frameR.ToArray());
        }
        /// <summary>
        /// Open_Concentrator and Close_Concentrator share the payload 0x01, id, 0x2b and differ
        /// only in the four bytes that follow. Their second arrays are identical.
        /// </summary>
        public static Tuple<byte[], byte[]> Open_Concentrator (int id)
        {
            var idstr = id.ToString("X");
            var crc_16 = Crc16.ComputeChecksum(new byte[] { 0x01, Convert.ToByte(idstr, 16), 0x2b, 0x74, 0x72, 0x61, 0x6e });
            var command = new List<byte> { 0xab, 0x01, Convert.ToByte(idstr, 16), 0x2b,0x74, 0x72, 0x61, 0x6e, crc_16[0], crc_16[1], 0xac };
            var frameR = new byte[] { 171, 1, Convert.ToByte(idstr, 16)};
            return Tuple.Create(command.ToArray(), frameR.ToArray());
        }
        public static Tuple<byte[], byte[]> Close_Concentrator (int id)
        {
            var idstr = id.ToString("X");
            var crc_16 = Crc16.ComputeChecksum(new byte[] { 0x01, Convert.ToByte(idstr, 16), 0x2b, 0x6e, 0x6f, 0x72, 0x6d });
            var command = new List<byte> { 0xab, 0x01, Convert.ToByte(idstr, 16), 0x2b, 0x6e, 0x6f, 0x72, 0x6d, crc_16[0], crc_16[1], 0xac };
            var frameR = new byte[] { 171, 1, Convert.ToByte(idstr, 16)};
            return Tuple.Create(command.ToArray(), frameR.ToArray());
        }
        /// <summary>
        /// The id sits after 0x01, 0x04, 0x04 here, one place later than in the concentrator
        /// frames.
        /// </summary>
        public static Tuple<byte[], byte[]> Open_Afalink(int id)
        {
            var idstr = id.ToString("X");
            var crc_16 = Crc16.ComputeChecksum(new byte[] { 0x01, 0x04, 0x04, Convert.ToByte(idstr, 16), 0x2b, 0x74, 0x72, 0x61, 0x6e});
            var command = new List<byte> { 0xab, 0x01, 0x04,0x04, Convert.ToByte(idstr, 16), 0x2b, 0x74, 0x72, 0x61, 0x6e, crc_16[0], crc_16[1], 0xac };
            // The second array reorders the payload: 0x04 and the id come first, followed by the
            // payload's leading 0x01 and 0x04.
            var frameR = new byte[] { 171, 4, Convert.ToByte(idstr, 16) , 0x01, 0x04 };
            return Tuple.Create(command.ToArray(), frameR.ToArray());
        }
        public static Tuple<byte[], byte[]> Close_Afalink(int id)
        {
            var idstr = id.ToString("X");
            var crc_16 = Crc16.ComputeChecksum(new byte[] { 0x01, 0x04, 0x04, Convert.ToByte(idstr, 16), 0x2b, 0x6e, 0x6f, 0x72, 0x6d });
            var command = new List<byte> { 0xab, 0x01, 0x04,0x04, Convert.ToByte(idstr, 16), 0x2b, 0x6e, 0x6f, 0x72, 0x6d, crc_16[0], crc_16[1], 0xac };
            var frameR = new byte[] { 171, 4, Convert.ToByte(idstr, 16), 0x01, 0x04};
            return Tuple.Create(command.ToArray(), frameR.ToArray());
        }
        /// <summary>
        /// These frames use the payload 0x43, 0x21, a type byte, the id, and then a command byte.
        /// Here the type byte is 0x02, and Ble_Version, Afalink_Version, Transparent, Vms_Version
        /// and VmsSortie_Version use 0x08, 0x04, 0x02, 0x03 and 0x07.
        /// </summary>
        public static Tuple<byte[], byte[]> Sensor_Version (int id)
        {
            var idstr = id.ToString("X");
            var crc_16 = Crc16.ComputeChecksum(new byte[] { 0x43, 0x21, 0x02, Convert.ToByte(idstr, 16), 0x74});
            var command = new List<byte> { 0xab, 0x43, 0x21 ,0x02 , Convert.ToByte(idstr, 16), 0x74, crc_16[0], crc_16[1], 0xac };
            // The second array is 0xab, then the type byte, the id, 0x43, 0x21 and the last
            // payload byte.
            var frameR = new byte[] { 171, 02, Convert.ToByte(idstr, 16), 0x43, 0x21, 0x74 };
            return Tuple.Create(command.ToArray(), frameR.ToArray());
        }
        public static Tuple<byte[], byte[]> Ble_Version (int id)
        {
            var idstr = id.ToString("X");
            var crc_16 = Crc16.ComputeChecksum(new byte[] { 0x43, 0x21, 0x08, Convert.ToByte(idstr, 16), 0x74});
            var command = new List<byte> { 0xab, 0x43, 0x21, 0x08 , Convert.ToByte(idstr, 16), 0x74, crc_16[0], crc_16[1], 0xac } ;
            var frameR = new byte[] { 171, 08, Convert.ToByte(idstr, 16), 0x43, 0x21, 0x74 };
            return Tuple.Create(command.ToArray(), frameR.ToArray());
        }
        /// <summary>
        /// The command ends in two bytes, 0x76 and 0x73, but the second array repeats only the
        /// first of them.
        /// </summary>
        public static Tuple<byte[], byte[]> Afalink_Version(int id)
        {
            var idstr = id.ToString("X");
                        byte[] crc_16 = Crc16.ComputeChecksum(new byte[] { 0x43, 0x21, 0x04, Convert.ToByte(idstr, 16), 0x76, 0x73 });
            var command = new List<byte> { 0xab, 0x43, 0x21, 0x04, Convert.ToByte(idstr, 16), 0x76, 0x73, crc_16[0], crc_16[1], 0xac };
            var frameR = new byte[] { 171, 04, Convert.ToByte(idstr, 16), 0x43, 0x21, 0x76 };
            return Tuple.Create(command.ToArray(), frameR.ToArray());
        }
        public static Tuple<byte[], byte[]> Transparent(int id)
        {
            var idstr = id.ToString("X");
                        byte[] crc_16 = Crc16.ComputeChecksum(new byte[] { 0x43, 0x21, 0x02, Convert.ToByte(idstr, 16), 0x2B, 0x74, 0x72, 0x61, 0x6E });
            var command = new List<byte> { 0xab, 0x43, 0x21, 0x02, Convert.ToByte(idstr, 16), 0x2B, 0x74, 0x72, 0x61, 0x6E, crc_16[0], crc_16[1], 0xac };
            // The last two bytes of this second array, 0x73 and 0x31, do not come from the command
            // payload, which continues 0x74, 0x72 after 0x2B.
            var frameR = new byte[] { 171, 2, Convert.ToByte(idstr, 16), 0x43, 0x21, 0x2B, 0x73, 0x31 };
            return Tuple.Create(command.ToArray(), frameR.ToArray());
        }
        public static Tuple<byte[], byte[]> Vms_Version(int id)
        {
            // The id is raised by one before conversion, so both arrays carry id + 1. For example,
            // 5 is sent as 0x06, and an id of 255 becomes 256 and overflows in Convert.ToByte.
            id++;
            var idstr = id.ToString("X");
            var crc_16 = Crc16.ComputeChecksum(new byte[] { 0x43, 0x21, 0x03, Convert.ToByte(idstr, 16), 0x74});
            var command = new List<byte> { 0xab, 0x43, 0x21, 0x03, Convert.ToByte(idstr, 16), 0x74, crc_16[0], crc_16[1], 0xac };
            // Unlike the other sensor-style second arrays, this one stops after 0x43, 0x21 and has
            // no trailing command byte.
            var frameR = new byte[] { 171, 3, Convert.ToByte(idstr, 16), 0x43, 0x21 };
            return Tuple.Create(command.ToArray(), frameR.ToArray()) ;
        }
        /// <summary>
        /// Unlike Vms_Version, the id is used unchanged here. The reply prefix echoes 0x07 and the
        /// id, then 0x43 and 0x21, as for the other signs.
        /// </summary>
        public static Tuple<byte[], byte[]> VmsSortie_Version(int id)
        {
            var idstr = id.ToString("X");
                        byte[] crc_16 = Crc16.ComputeChecksum(new byte[] { 0x43, 0x21, 0x07, Convert.ToByte(idstr, 16), 0x74 });
            var command = new List<byte> { 0xab, 0x43, 0x21, 0x07, Convert.ToByte(idstr, 16), 0x74, crc_16[0], crc_16[1], 0xac };
            var frameR = new byte[] { 171, 7, Convert.ToByte(idstr, 16), 0x43, 0x21 };
            return Tuple.Create(command.ToArray(), frameR.ToArray());
        }
        /// <summary>
        /// These frames use the payload 0x00, 0x00, 0x02, the id, and then the command bytes. The
        /// second array repeats 0x02, the id and 0x00, 0x00, followed by 0x6b.
        /// </summary>
        public static Tuple<byte[], byte[]> Sensor_Calibration (int id)
        {
            var idstr = id.ToString("X");
            var crc_16 = Crc16.ComputeChecksum(new byte[] { 0x00, 0x00, 0x02, Convert.ToByte(idstr, 16), 0x6b });
            var command = new List<byte> { 0xab, 0x00, 0x00,0x02, Convert.ToByte(idstr, 16), 0x6b, crc_16[0], crc_16[1], 0xac };
            var frameR = new byte[] { 171, 02, Convert.ToByte(idstr, 16), 0x00, 0x00, 0x6b };
            return Tuple.Create(command.ToArray(), frameR.ToArray());
        }
        /// <summary>
        /// Shares its payload start with Sensor_Calibration. Its second array is only 0xab, 0x02
        /// and the id.
        /// </summary>
        public static Tuple<byte[], byte[]> Sensor_SendCalibration_AIO (int id)
        {
            var idstr = id.ToString("X");
            var crc_16 = Crc16.ComputeChecksum(new byte[] { 0x00, 0x00, 0x02, Convert.ToByte(idstr, 16), 0x4b, 0x57, 0x59, 0x53, 0x0a });
            var command = new List<byte> { 0xab, 0x00, 0x00, 0x02, Convert.ToByte(idstr, 16), 0x4b, 0x57, 0x59, 0x53, 0x0a, crc_16[0], crc_16[1], 0xac };
            var frameR = new byte[] { 171, 02, Convert.ToByte(idstr, 16) };
            return Tuple.Create(command.ToArray(), frameR.ToArray());
        }
        /// <summary>
        /// Differs from the AIO variant only in the five bytes after the id, so the two checksums
        /// differ as well.
        /// </summary>
        public static Tuple<byte[], byte[]> Sensor_SendCalibration_DUO (int id)
        {
            var idstr = id.ToString("X");
            var crc_16 = Crc16.ComputeChecksum(new byte[] { 0x00, 0x00, 0x02, Convert.ToByte(idstr, 16), 0x4b, 0x41, 0x4c, 0x49, 0x42 });
            var command = new List<byte> { 0xab, 0x00, 0x00, 0x02, Convert.ToByte(idstr, 16), 0x4b, 0x41, 0x4c, 0x49, 0x42, crc_16[0], crc_16[1], 0xac };
            var frameR = new byte[] { 171, 02, Convert.ToByte(idstr, 16) };
            return Tuple.Create(command.ToArray(), frameR.ToArray());
        }
        /// <summary>
        /// Returns only the command, with the single command byte 0x73 after the id.
        /// </summary>
        public static byte[] Sensor_Small(int id)
        {
            var idstr = id.ToString("X");
                        byte[] crc_16 = Crc16.ComputeChecksum(new byte[] { 0x00, 0x00, 0x02, Convert.ToByte(idstr, 16), 0x73 });
            var command = new List<byte> { 0xab, 0x00, 0x00, 0x02, Convert.ToByte(idstr, 16), 0x73, crc_16[0], crc_16[1], 0xac };
            return command.ToArray();
        }
        /// <summary>
        /// The payload is 0x01, the id and 0x5e, with no second array. Reset_Slaves builds the same
        /// payload with 0xFF in the id position.
        /// </summary>
        public static byte[] Concentrator_Boot(int id)
        {
            var idstr = id.ToString("X");
                        byte[] crc_16 = Crc16.ComputeChecksum(new byte[] { 0x01, Convert.ToByte(idstr, 16),0x5e});
            var command = new List<byte> { 0xab, 0x01, Convert.ToByte(idstr, 16), 0x5e, crc_16[0], crc_16[1], 0xac };
            return command.ToArray();
        }
        /// <summary>
        /// Uses the 0x00, 0x00, 0x02 payload start with five bytes after the id, and returns only
        /// the command.
        /// </summary>
        public static byte[] Sensor_Boot (int id)
        {
            var idstr = id.ToString("X");
                        byte[] crc_16 = Crc16.ComputeChecksum(new byte[] { 0x00, 0x00, 0x02, Convert.ToByte(idstr, 16), 0x52, 0x45, 0x53, 0x45, 0x54 });
            var command = new List<byte> { 0xab, 0x00, 0x00, 0x02, Convert.ToByte(idstr, 16), 0x52, 0x45, 0x53, 0x45, 0x54, crc_16[0], crc_16[1], 0xac };
            return command.ToArray();
        }
        /// <summary>
        /// Takes no id, and its frame is identical to Concentrator_Boot(255). That equality holds
        /// because 255 converts to the byte 0xFF.
        /// </summary>
        public static byte[] Reset_Slaves ()
        {
                        byte[] crc_16 = Crc16.ComputeChecksum(new byte[] { 0x01, 0xFF, 0x5E });
            var command = new List<byte> { 0xab, 0x01, 0xFF, 0x5E, crc_16[0], crc_16[1], 0xac };
            return command.ToArray();
        }
    }
}

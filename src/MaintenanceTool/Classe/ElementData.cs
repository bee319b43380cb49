/*
 * Value type holding twelve public int fields; it has no methods.
 */
namespace MaintenanceTool.Classe
{
    struct ElementData
    {
        public int minLine, maxLine, minCon, maxCon, concentratorPacket, sensorPacket, blePacket, vmsPacket, vmssortiePacket, afalinkPacket, fcsensorPacket, calibrationRetry;
    }
}

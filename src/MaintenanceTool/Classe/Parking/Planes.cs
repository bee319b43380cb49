/*
 * Describes one plane level: its id, its name and the scale SavePlanes computes for it.
 */
namespace MaintenanceTool.Classe
{
    public class Planes
    {
        public int id;
        public string name;

        public float scale;
    }
}

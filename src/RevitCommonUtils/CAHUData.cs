using System.Collections.Generic;

namespace Welvidor.RevitCommonUtils
{
    /// <summary>
    /// One air handling unit as CAhuFamilyCreator.createUnitXmlFile writes it into a Block: its props as
    /// text, its duct connections and its geometry (gmModel, in millimetres, e.g. from
    /// CElementToGmModel).
    /// </summary>
    public class CAHUData
    {
        public CAHUData()
        {
            ductConnections = new List<CAHUConnectionData>();
        }

        public string blockId { get; set; }
        public string qpdClass { get; set; }
        public string productId { get; set; }
        public string productCode { get; set; }
        public string description { get; set; }
        public string soundSurrounding { get; set; }
        public string hexType { get; set; }
        public List<CAHUConnectionData> ductConnections { get; set; }
        public CGmModel gmModel { get; set; }
    }

    /// <summary>
    /// One duct connection of a unit: system name (supply, outdoor, extract or exhaust), size "w,h,0"
    /// and position "x,y,z" in millimetres, direction and normal "x,y,z", flow in l/s, pressure drop in
    /// Pa and sound data, all as text.
    /// </summary>
    public class CAHUConnectionData
    {
        public string connectionId { get; set; }
        public string systemType { get; set; }
        public string dimension_mm { get; set; }
        public string position_mm { get; set; }
        public string direction { get; set; }
        public string normal { get; set; }
        public string flow_ls { get; set; }
        public string pressureDrop_pa { get; set; }
        public string soundGeneration { get; set; }
        public string soundAttenuation { get; set; }
    }
}

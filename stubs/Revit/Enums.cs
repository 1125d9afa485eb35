// Stand-in for the Revit API: the enumerations the library names. Members the library only reaches
// through a number cast carry that number, so both spellings meet (e.g. CONNECTOR_RADIUS = -1133401).
namespace Autodesk.Revit.DB
{
    public enum ParameterType
    {
        Invalid, Text, Integer, Number, Length, Angle, URL, Material, YesNo, HVACAirflow, HVACDuctSize, HVACPressure,
        PipingFlow = 137, PipeSize = 143
    }

    public enum StorageType { None, Integer, Double, String, ElementId }

    public enum BuiltInParameterGroup
    {
        INVALID = -1, PG_GEOMETRY, PG_DATA, PG_GRAPHICS, PG_ELECTRICAL, PG_ELECTRICAL_CIRCUITING, PG_FIRE_PROTECTION,
        PG_PREFABRICATION, PG_ADSK_MODEL_PROPERTIES, PG_TEXT, PG_MECHANICAL_FLOW, PG_GENERAL = -5000101,
        PG_MECHANICAL = -5000113, PG_MECHANICAL_AIRFLOW = -5000127
    }

    public enum BuiltInCategory
    {
        INVALID = -1, OST_GenericModel, OST_Views, OST_Sections, OST_DetailComponents, OST_Lines, OST_TextNotes,
        OST_ProjectInformation, OST_ConnectorElem, OST_MechanicalEquipment, OST_DuctTerminal, OST_DuctAccessory,
        OST_DuctSystem, OST_PipeAccessory, OST_PlumbingFixtures, OST_Sprinklers, OST_ElectricalEquipment,
        OST_ElectricalFixtures, OST_LightingFixtures, OST_LightingDevices, OST_FireAlarmDevices, OST_DataDevices,
        OST_CommunicationDevices, OST_SecurityDevices, OST_NurseCallDevices, OST_FilledRegion,
        OST_GenericAnnotation = -2000150
    }

    public enum BuiltInParameter
    {
        INVALID = -1, RBS_DUCT_SYSTEM_TYPE_PARAM, RBS_ELEC_APPARENT_LOAD, RBS_ELEC_LOAD_CLASSIFICATION,
        RBS_ELEC_NUMBER_OF_POLES, RBS_ELEC_POWER_FACTOR, RBS_ELEC_VOLTAGE, RBS_ELEC_CIRCUIT_TYPE, FAMILY_WORK_PLANE_BASED,
        FAMILY_ALWAYS_VERTICAL, FAMILY_SHARED, FAMILY_ROOM_BASED, ELEMENT_IS_CUTTING, IFC_EXPORT_ELEMENT_AS,
        SKETCH_LINE_IS_REFERENCE, CURVE_IS_BOUNDARY, MATERIAL_ID_PARAM, SYMBOL_DISPLAY_SCALE, TEXT_SIZE, TEXT_STYLE_TABS,
        TEXT_BACKGROUND, TEXT_ALIGN_HORZ, TEXT_ALIGN_VERT, EXTRUSION_END_PARAM, EXTRUSION_START_PARAM,
        GEOM_VISIBILITY_PARAM, RBS_FP_SPRINKLER_TEMPERATURE_PARAM,
        CONNECTOR_PROFILE_TYPE = -1133400, CONNECTOR_RADIUS = -1133401, CONNECTOR_WIDTH = -1133403,
        CONNECTOR_HEIGHT = -1133404, RBS_DUCT_FLOW_PARAM = -1013405, RBS_CONNECTOR_DESCRIPTION = -1140000,
        RBS_PIPE_FLOW_PARAM = -1140213, RBS_DUCT_FLOW_CONFIGURATION_PARAM = -1140219,
        RBS_DUCT_FLOW_DIRECTION_PARAM = -1140221, RBS_PIPE_CONNECTOR_SYSTEM_CLASSIFICATION_PARAM = -1140223,
        RBS_PIPE_FLOW_DIRECTION_PARAM = -1140248, RBS_PIPE_FLOW_CONFIGURATION_PARAM = -1140249,
        RBS_FP_SPRINKLER_K_FACTOR_PARAM = -1140264
    }

    public enum ViewType { FloorPlan, Section }

    public enum ViewDetailLevel { Fine }

    public enum DimensionStyleType { Linear, Angular, Radial }

    public enum TextAlignFlags
    {
        TEF_ALIGN_LEFT = 1, TEF_ALIGN_RIGHT = 2, TEF_ALIGN_CENTER = 4, TEF_ALIGN_TOP = 8, TEF_ALIGN_BOTTOM = 16,
        TEF_ALIGN_MIDDLE = 32
    }

    public enum SetComparisonResult { Disjoint, Overlap, Equal }

    public enum ChangePriority { Annotations, FreeStandingComponents }

    public enum Domain { DomainUndefined, DomainHvac, DomainElectrical, DomainPiping }

    public enum FlowDirectionType { Bidirectional, In, Out }

    // Round and Rectangular are the 0 and 1 that CConnectorDimension gives CONNECTOR_PROFILE_TYPE
    public enum ConnectorProfileType { Round, Rectangular }

    // A duct system's classification is compared with its connectors' DuctSystemType as a number
    public enum MEPSystemClassification { SupplyAir = 1, ReturnAir, ExhaustAir }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public enum DuctSystemType { UndefinedSystemType, SupplyAir, ReturnAir, ExhaustAir, Global = 29 }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public enum PipeSystemType
    {
        UndefinedSystemType, SupplyHydronic, ReturnHydronic, OtherPipe, Sanitary = 16, FireProtectWet = 23, Global = 29
    }
}

namespace Autodesk.Revit.DB.Electrical
{
    public enum ElectricalSystemType
    {
        UndefinedSystemType, Data, PowerCircuit, Security, FireAlarm, NurseCall
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType { NonStructural }
}

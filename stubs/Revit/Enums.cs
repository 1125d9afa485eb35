// Stand-in for the Revit API: the enumerations the library names. Members the library only reaches
// through a number cast carry that number, so both spellings meet (e.g. CONNECTOR_RADIUS = -1133401).
namespace Autodesk.Revit.DB
{
    public enum ParameterType
    {
        Invalid = 0, Text = 1, Integer = 2, Number = 3, Length = 4, Angle = 7, URL = 8, Material = 9, YesNo = 10,
        HVACAirflow = 11, HVACDuctSize = 12, HVACPressure = 13, PipingFlow = 137, PipeSize = 143
    }

    public enum StorageType { None = 0, Integer = 1, Double = 2, String = 3, ElementId = 4 }

    public enum BuiltInParameterGroup
    {
        INVALID = -1, PG_GENERAL = -5000101, PG_MECHANICAL = -5000113, PG_MECHANICAL_AIRFLOW = -5000127,
        PG_MECHANICAL_FLOW = -5000128, PG_GEOMETRY = -5000200, PG_DATA = -5000201, PG_GRAPHICS = -5000202,
        PG_ELECTRICAL = -5000203, PG_ELECTRICAL_CIRCUITING = -5000204, PG_FIRE_PROTECTION = -5000205,
        PG_PREFABRICATION = -5000206, PG_ADSK_MODEL_PROPERTIES = -5000207, PG_TEXT = -5000209
    }

    public enum BuiltInCategory
    {
        INVALID = -1, OST_GenericAnnotation = -2000150, OST_GenericModel = -2000151, OST_Views = -2000279,
        OST_Sections = -2000200, OST_DetailComponents = -2002000, OST_Lines = -2000051, OST_TextNotes = -2000300,
        OST_ProjectInformation = -2003101, OST_ConnectorElem = -2001085, OST_MechanicalEquipment = -2001140,
        OST_DuctTerminal = -2008013, OST_DuctAccessory = -2008016, OST_DuctSystem = -2008015,
        OST_PipeAccessory = -2008055, OST_PlumbingFixtures = -2001160, OST_Sprinklers = -2008099,
        OST_ElectricalEquipment = -2001040, OST_ElectricalFixtures = -2001060, OST_LightingFixtures = -2001120,
        OST_LightingDevices = -2008087, OST_FireAlarmDevices = -2008085, OST_DataDevices = -2008083,
        OST_CommunicationDevices = -2008081, OST_SecurityDevices = -2008079, OST_NurseCallDevices = -2008077,
        OST_FilledRegion = -2000399
    }

    public enum BuiltInParameter
    {
        INVALID = -1, CONNECTOR_PROFILE_TYPE = -1133400, CONNECTOR_RADIUS = -1133401, CONNECTOR_WIDTH = -1133403,
        CONNECTOR_HEIGHT = -1133404, RBS_DUCT_FLOW_PARAM = -1013405, RBS_CONNECTOR_DESCRIPTION = -1140000,
        RBS_PIPE_FLOW_PARAM = -1140213, RBS_DUCT_FLOW_CONFIGURATION_PARAM = -1140219,
        RBS_DUCT_FLOW_DIRECTION_PARAM = -1140221, RBS_PIPE_CONNECTOR_SYSTEM_CLASSIFICATION_PARAM = -1140223,
        RBS_PIPE_FLOW_DIRECTION_PARAM = -1140248, RBS_PIPE_FLOW_CONFIGURATION_PARAM = -1140249,
        RBS_DUCT_SYSTEM_TYPE_PARAM = -1140250, RBS_ELEC_APPARENT_LOAD = -1140300,
        RBS_ELEC_LOAD_CLASSIFICATION = -1140301, RBS_ELEC_NUMBER_OF_POLES = -1140302,
        RBS_ELEC_POWER_FACTOR = -1140303, RBS_ELEC_VOLTAGE = -1140304, RBS_ELEC_CIRCUIT_TYPE = -1140305,
        FAMILY_WORK_PLANE_BASED = -1002500, FAMILY_ALWAYS_VERTICAL = -1002501, FAMILY_SHARED = -1002502,
        FAMILY_ROOM_BASED = -1002503, ELEMENT_IS_CUTTING = -1002504, IFC_EXPORT_ELEMENT_AS = -1002505,
        SKETCH_LINE_IS_REFERENCE = -1002600, CURVE_IS_BOUNDARY = -1002601, MATERIAL_ID_PARAM = -1002602,
        SYMBOL_DISPLAY_SCALE = -1002603, TEXT_SIZE = -1002700, TEXT_STYLE_TABS = -1002701,
        TEXT_BACKGROUND = -1002702, TEXT_ALIGN_HORZ = -1002703, TEXT_ALIGN_VERT = -1002704,
        EXTRUSION_END_PARAM = -1002800, EXTRUSION_START_PARAM = -1002801, GEOM_VISIBILITY_PARAM = -1002802
    }

    public enum ViewType { FloorPlan = 1, Section = 5 }

    public enum ViewDetailLevel { Fine = 3 }

    public enum DimensionStyleType { Linear = 0, Angular = 1, Radial = 2 }

    public enum TextAlignFlags
    {
        TEF_ALIGN_LEFT = 1, TEF_ALIGN_RIGHT = 2, TEF_ALIGN_CENTER = 4, TEF_ALIGN_TOP = 8, TEF_ALIGN_BOTTOM = 16,
        TEF_ALIGN_MIDDLE = 32
    }

    public enum SetComparisonResult { Disjoint = 4, Overlap = 8, Equal = 64 }

    public enum ChangePriority { Annotations, FreeStandingComponents }

    public enum Domain { DomainUndefined = 0, DomainHvac = 1, DomainElectrical = 2, DomainPiping = 3 }

    public enum FlowDirectionType { Bidirectional = 0, In = 1, Out = 2 }

    public enum ConnectorProfileType { Invalid = -1, Round = 0, Rectangular = 1 }

    public enum MEPSystemClassification { SupplyAir = 1, ReturnAir = 2, ExhaustAir = 3 }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public enum DuctSystemType { UndefinedSystemType = 0, SupplyAir = 1, ReturnAir = 2, ExhaustAir = 3, Global = 29 }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public enum PipeSystemType
    {
        UndefinedSystemType = 0, SupplyHydronic = 7, ReturnHydronic = 8, Sanitary = 16, FireProtectWet = 23,
        Global = 29, OtherPipe = 30
    }
}

namespace Autodesk.Revit.DB.Electrical
{
    public enum ElectricalSystemType
    {
        UndefinedSystemType = 0, Data = 1, PowerCircuit = 2, Security = 4, FireAlarm = 5, NurseCall = 6
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType { NonStructural = 0 }
}

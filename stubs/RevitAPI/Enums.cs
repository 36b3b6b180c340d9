// Revit API 的替身（stand-in）：在 Revit 之外运行 PlugIn_Rev 用。只有插件用到的枚举值。
namespace Autodesk.Revit.DB
{
    public enum BuiltInParameter
    {
        ALL_MODEL_TYPE_NAME = -1001000,
        ELEM_TYPE_PARAM = -1001001,
        FAMILY_BASE_LEVEL_PARAM = -1001002,
        FAMILY_TOP_LEVEL_PARAM = -1001028,
        FLOOR_ATTR_THICKNESS_PARAM = -1001003,
        FLOOR_HEIGHTABOVELEVEL_PARAM = -1001004,
        HOST_VOLUME_COMPUTED = -1001005,
        INSTANCE_REFERENCE_LEVEL_PARAM = -1001006,
        LEVEL_PARAM = -1001007,
        LINE_COLOR = -1001008,
        REVISION_CLOUD_REVISION_DESC = -1001009,
        SCHEDULE_BASE_LEVEL_PARAM = -1001010,
        STRUCTURAL_BEAM_END0_ELEVATION = -1001011,
        STRUCTURAL_BEAM_END1_ELEVATION = -1001012,
        STRUCTURAL_BEAM_END_ELEVATION = -1001013,
        STRUCTURAL_BEAM_END_LEVEL_OFFSET_PARAM = -1001014,
        STRUCTURAL_BEAM_START_LEVEL_OFFSET_PARAM = -1001015,
        STRUCTURAL_ELEVATION_AT_TOP = -1001016,
        STRUCTURAL_SECTION_SHAPE = -1001017,
        SYMBOL_NAME_PARAM = -1001018,
        TEXT_BACKGROUND = -1001019,
        TEXT_SIZE = -1001020,
        TEXT_WIDTH_SCALE = -1001021,
        WALL_ATTR_WIDTH_PARAM = -1001022,
        WALL_BASE_CONSTRAINT = -1001023,
        WALL_HEIGHT_TYPE = -1001024,
        WALL_TOP_OFFSET = -1001025,
        WALL_USER_HEIGHT_PARAM = -1001026,
        Z_OFFSET_VALUE = -1001027,
    }

    public enum BuiltInCategory
    {
        OST_StructuralFraming = -2000000,
        OST_StructuralColumns = -2000001,
        OST_Walls = -2000002,
        OST_Floors = -2000003,
        OST_StructuralFoundation = -2000004,
        OST_GenericAnnotation = -2000005,
        OST_DetailComponents = -2000006,
        OST_StructuralColumnTags = -2000007,
        OST_StructuralFramingTags = -2000008,
        OST_WallTags = -2000009,
        OST_FloorTags = -2000010,
        OST_Levels = -2000011,
        OST_Grids = -2000012,
        OST_Views = -2000013,
        OST_TextNotes = -2000014,
        OST_Dimensions = -2000015,
        OST_RevisionClouds = -2000016,
        OST_RevisionCloudTags = -2000017,
        OST_DetailComponentTags = -2000018,
    }
}

// Revit API 的替身（stand-in）：在 Revit 之外运行 PlugIn_Rev 用。本文件：模型图元（标高、轴网、类型、梁柱基础墙板、位置）及其实体与包围盒、视图、事务、连接、旋转与单位换算。
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType { NonStructural, Beam, Column, Footing }
}

namespace Autodesk.Revit.DB
{
    public partial class Element
    {
        // 图元的实体：梁、柱、基础、墙、板各一个棱柱，其余为 null；每次按当前状态重新生成
        internal virtual Solid BuildSolid() { return null; }
        // 没有实体时包围盒所取的点
        internal virtual IList<XYZ> KeyPoints()
        {
            if (Location is LocationPoint) return new[] { ((LocationPoint)Location).Point };
            if (Location is LocationCurve) return ((LocationCurve)Location).Curve.Tessellate();
            return null;
        }

        public GeometryElement get_Geometry(Options options)
        {
            Solid s = BuildSolid();
            if (s == null) return new GeometryElement(new GeometryObject[0]);
            // 梁另有一条可见的定位线（带引用），同 Revit，尺寸标注以它为中心线参照
            if ((this as FamilyInstance)?.StructuralType != StructuralType.Beam) return new GeometryElement(new GeometryObject[] { s });
            Curve c = ((LocationCurve)Location).Curve, line = Line.CreateBound(c.GetEndPoint(0), c.GetEndPoint(1));
            line.Reference = new Reference(Id, line);
            return new GeometryElement(new GeometryObject[] { s, line });
        }
        public BoundingBoxXYZ get_BoundingBox(View view)
        {
            Solid s = BuildSolid();
            if (s != null) return s.Bounds();
            IList<XYZ> p = KeyPoints();
            if (p == null || p.Count == 0) return null;
            return new BoundingBoxXYZ
            {
                Min = new XYZ(p.Min(v => v.X), p.Min(v => v.Y), p.Min(v => v.Z)),
                Max = new XYZ(p.Max(v => v.X), p.Max(v => v.Y), p.Max(v => v.Z)),
            };
        }

        internal double LevelElevation(ElementId levelId) { return (Document?.GetElement(levelId) as Level)?.Elevation ?? 0; }
        // 实例的类型参数：过滤规则按类型名比较
        internal void AddTypeParameters()
        {
            AddParameter(BuiltInParameter.ELEM_TYPE_PARAM, "类型", () => GetTypeId());
            AddParameter(BuiltInParameter.SYMBOL_NAME_PARAM, "类型名称", () => TypeElement?.Name);
            AddParameter(BuiltInParameter.ALL_MODEL_TYPE_NAME, "类型名称", () => TypeElement?.Name);
        }
        internal void AddVolumeParameter() { AddParameter(BuiltInParameter.HOST_VOLUME_COMPUTED, "体积", () => BuildSolid()?.Volume ?? 0.0); }
        // 以 c 为中心、边沿 u、v 方向、边长 a、b 的矩形
        internal static List<XYZ> Rect(XYZ c, XYZ u, XYZ v, double a, double b)
        {
            u = u.Normalize() * (a / 2); v = v.Normalize() * (b / 2);
            return new List<XYZ> { c - u - v, c + u - v, c + u + v, c - u + v };
        }
        internal static readonly XYZ Up = new XYZ(0, 0, 1);
    }

    public class Level : Element
    {
        internal Level(string name, double elevation) { Name = name; Elevation = elevation; Category = Category.Get(BuiltInCategory.OST_Levels); }
        public double Elevation { get; }
    }

    public class Grid : Element
    {
        internal Grid(string name, Curve curve) { Name = name; Curve = curve; Category = Category.Get(BuiltInCategory.OST_Grids); }
        public Curve Curve { get; }
        internal override IList<XYZ> KeyPoints() { return Curve.Tessellate(); }
    }

    public class Family : Element
    {
        internal Family(string name, Category category) { Name = name; Category = category; }
    }

    // 族类型：尺寸等参数按名称（B、H…）存放
    public class FamilySymbol : ElementType
    {
        internal FamilySymbol(Family family, string name) { Family = family; Name = name; Category = family.Category; }
        public Family Family { get; }
    }

    public class WallType : ElementType
    {
        // 无厚度的墙类型（如幕墙）没有宽度参数
        internal WallType(string name, double? width)
        {
            Name = name; Category = Category.Get(BuiltInCategory.OST_Walls);
            if (width != null) AddParameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM, "宽度", width.Value);
        }
    }

    public class FloorType : ElementType
    {
        internal FloorType(string name, double thickness)
        {
            Name = name; Category = Category.Get(BuiltInCategory.OST_Floors);
            AddParameter(BuiltInParameter.FLOOR_ATTR_THICKNESS_PARAM, "默认的厚度", thickness);
        }
    }

    public class ViewFamilyType : ElementType
    {
        internal ViewFamilyType(string name) { Name = name; }
    }

    // 位置：Move 的做法由具体图元给出；改动都记入撤销
    public class Location
    {
        internal Element Owner;
        internal Action<XYZ> Mover;
        public bool Move(XYZ translation) { Mover(translation); return true; }
        internal void Record(Action undo) { Owner?.Document?.Record(undo); }
    }

    public class LocationCurve : Location
    {
        Curve curve;
        internal LocationCurve(Curve curve)
        {
            this.curve = curve;
            Mover = v => Curve = Line.CreateBound(Curve.GetEndPoint(0) + v, Curve.GetEndPoint(1) + v);
        }
        public Curve Curve
        {
            get { return curve; }
            set { Curve old = curve; curve = value; Record(() => curve = old); }
        }
    }

    public class LocationPoint : Location
    {
        XYZ point;
        double rotation;
        internal LocationPoint(XYZ point) { this.point = point; Mover = v => Point = Point + v; }
        public XYZ Point
        {
            get { return point; }
            set { XYZ old = point; point = value; Record(() => point = old); }
        }
        public double Rotation
        {
            get { return rotation; }
            internal set { double old = rotation; rotation = value; Record(() => rotation = old); }
        }
    }

    // 族实例：梁（线）、柱与基础（点）、详图项目（视图专有，无实体）
    public class FamilyInstance : Element
    {
        internal ElementId LevelId = ElementId.InvalidElementId, TopLevelId = ElementId.InvalidElementId;
        internal double BaseOffset, TopOffset, ZOffset;

        internal FamilyInstance() { AddTypeParameters(); }

        // 读模型时建梁、柱、基础：参数与各自的状态相连
        internal static FamilyInstance Create(FamilySymbol symbol, Location location, Level level)
        {
            FamilyInstance fi = new FamilyInstance { Category = symbol.Category, Location = location, LevelId = level.Id };
            fi.Symbol = symbol;
            fi.AddVolumeParameter();
            switch (fi.StructuralType)
            {
                case StructuralType.Beam:
                    fi.AddParameter(BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM, "参照标高", () => fi.LevelId);
                    foreach (BuiltInParameter p in new[] { BuiltInParameter.STRUCTURAL_BEAM_END0_ELEVATION, BuiltInParameter.STRUCTURAL_BEAM_START_LEVEL_OFFSET_PARAM })
                        fi.AddParameter(p, "起点标高偏移", () => fi.EndOffset(0), v => fi.SetEndOffset(0, Convert.ToDouble(v)));
                    foreach (BuiltInParameter p in new[] { BuiltInParameter.STRUCTURAL_BEAM_END1_ELEVATION, BuiltInParameter.STRUCTURAL_BEAM_END_LEVEL_OFFSET_PARAM })
                        fi.AddParameter(p, "终点标高偏移", () => fi.EndOffset(1), v => fi.SetEndOffset(1, Convert.ToDouble(v)));
                    // STRUCTURAL_BEAM_END_ELEVATION 按 Z 轴偏移值处理（插件以“终点偏移 + 它”作梁顶相对标高）
                    foreach (BuiltInParameter p in new[] { BuiltInParameter.Z_OFFSET_VALUE, BuiltInParameter.STRUCTURAL_BEAM_END_ELEVATION })
                        fi.AddParameter(p, "Z 轴偏移值", () => fi.ZOffset, v => fi.ZOffset = Convert.ToDouble(v));
                    fi.AddParameter(BuiltInParameter.STRUCTURAL_ELEVATION_AT_TOP, "顶部高程", () => Math.Max(fi.End(0).Z, fi.End(1).Z) + fi.ZOffset);
                    fi.AddParameter(BuiltInParameter.STRUCTURAL_SECTION_SHAPE, "截面形状", 0);
                    break;
                case StructuralType.Column:
                    fi.AddParameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM, "底部标高", () => fi.LevelId);
                    fi.AddParameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM, "顶部标高", () => fi.TopLevelId);
                    break;
                case StructuralType.Footing:
                    fi.AddParameter(BuiltInParameter.SCHEDULE_BASE_LEVEL_PARAM, "标高", () => fi.LevelId);
                    break;
            }
            return fi;
        }

        public override Location Location
        {
            get { return base.Location; }
            internal set { base.Location = value; if (value != null) value.Owner = this; }
        }
        public FamilySymbol Symbol
        {
            get { return TypeElement as FamilySymbol; }
            set { ChangeTypeId(value.Id); }
        }
        public override string Name { get { return Symbol?.Name ?? base.Name; } }
        public GeometryElement GetOriginalGeometry(Options options) { return get_Geometry(options); }
        public Transform GetTransform() { return new Transform(); }

        internal StructuralType StructuralType
        {
            get
            {
                if (OwnerViewId != ElementId.InvalidElementId || Category == null) return StructuralType.NonStructural;
                switch (Category.BuiltInCategory)
                {
                    case BuiltInCategory.OST_StructuralFraming: return StructuralType.Beam;
                    case BuiltInCategory.OST_StructuralColumns: return StructuralType.Column;
                    case BuiltInCategory.OST_StructuralFoundation: return StructuralType.Footing;
                    default: return StructuralType.NonStructural;
                }
            }
        }

        // 梁：定位线在梁顶（参照标高 + 起终点偏移）
        XYZ End(int i) { return ((LocationCurve)Location).Curve.GetEndPoint(i); }
        double EndOffset(int i) { return End(i).Z - LevelElevation(LevelId); }
        void SetEndOffset(int i, double offset)
        {
            XYZ p = End(i);
            p = new XYZ(p.X, p.Y, LevelElevation(LevelId) + offset);
            ((LocationCurve)Location).Curve = i == 0 ? Line.CreateBound(p, End(1)) : Line.CreateBound(End(0), p);
        }
        double Dim(string name) { return Symbol?.GetParameters(name).FirstOrDefault()?.AsDouble() ?? 0; }

        internal override Solid BuildSolid()
        {
            double b = Dim("B"), h = Dim("H");
            if (b <= 0 || h <= 0) return null;
            switch (StructuralType)
            {
                case StructuralType.Beam:   // 截面 b×h 沿定位线拉伸，截面竖直
                    {
                        XYZ p0 = End(0), d = End(1) - p0;
                        return Solid.Extrude(Rect(p0 + Up * (ZOffset - h / 2), new XYZ(-d.Y, d.X, 0), Up, b, h), d, d.GetLength(), Id);
                    }
                case StructuralType.Column: // b 沿 X、h 沿 Y，随 Rotation 转动
                    {
                        LocationPoint lp = (LocationPoint)Location;
                        double z0 = LevelElevation(LevelId) + BaseOffset, z1 = LevelElevation(TopLevelId) + TopOffset, r = lp.Rotation;
                        XYZ c = new XYZ(lp.Point.X, lp.Point.Y, z0);
                        return Solid.Extrude(Rect(c, new XYZ(Math.Cos(r), Math.Sin(r), 0), new XYZ(-Math.Sin(r), Math.Cos(r), 0), b, h), Up, z1 - z0, Id);
                    }
                case StructuralType.Footing: // 顶在标高处，平面 B×L（L 缺省同 B），高 H
                    {
                        LocationPoint lp = (LocationPoint)Location;
                        double l = Dim("L") > 0 ? Dim("L") : b;
                        XYZ c = new XYZ(lp.Point.X, lp.Point.Y, LevelElevation(LevelId) + BaseOffset);
                        return Solid.Extrude(Rect(c, new XYZ(1, 0, 0), new XYZ(0, 1, 0), b, l), -Up, h, Id);
                    }
                default: return null;
            }
        }
    }

    public class Wall : Element
    {
        internal ElementId BaseLevelId, TopLevelId;
        internal double BaseOffset, TopOffset;
        internal Wall(WallType type, Line line, Level baseLevel, Level topLevel, double baseOffset, double topOffset)
        {
            Category = Category.Get(BuiltInCategory.OST_Walls);
            ChangeTypeId(type.Id);
            Location = new LocationCurve(line) { Owner = this };
            BaseLevelId = baseLevel.Id; TopLevelId = topLevel.Id; BaseOffset = baseOffset; TopOffset = topOffset;
            AddTypeParameters();
            AddVolumeParameter();
            AddParameter(BuiltInParameter.WALL_BASE_CONSTRAINT, "底部约束", () => BaseLevelId);
            AddParameter(BuiltInParameter.WALL_HEIGHT_TYPE, "顶部约束", () => TopLevelId);
            AddParameter(BuiltInParameter.WALL_TOP_OFFSET, "顶部偏移", () => TopOffset, v => TopOffset = Convert.ToDouble(v));
            AddParameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM, "无连接高度", () => Top - Bottom);
        }
        double Bottom { get { return LevelElevation(BaseLevelId) + BaseOffset; } }
        double Top { get { return LevelElevation(TopLevelId) + TopOffset; } }
        public WallType WallType
        {
            get { return TypeElement as WallType; }
            set { ChangeTypeId(value.Id); }
        }
        public override string Name { get { return WallType?.Name ?? base.Name; } }

        internal override Solid BuildSolid()
        {
            Curve c = ((LocationCurve)Location).Curve;
            XYZ p0 = c.GetEndPoint(0), p1 = c.GetEndPoint(1), d = new XYZ(p1.X - p0.X, p1.Y - p0.Y, 0);
            double w = WallType?.get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM)?.AsDouble() ?? 0;
            XYZ mid = new XYZ((p0.X + p1.X) / 2, (p0.Y + p1.Y) / 2, Bottom);
            return Solid.Extrude(Rect(mid, d, new XYZ(-d.Y, d.X, 0), d.GetLength(), w), Up, Top - Bottom, Id);
        }
    }

    public enum FloorFace { Top }

    // 楼板：水平多边形轮廓，顶面在标高 + 偏移处，向下为板厚
    public class Floor : Element
    {
        internal ElementId LevelId;
        internal double Offset;
        internal List<XYZ> Outline;
        internal Floor(FloorType type, Level level, IEnumerable<XYZ> outline, double offset)
        {
            Category = Category.Get(BuiltInCategory.OST_Floors);
            ChangeTypeId(type.Id);
            LevelId = level.Id; Outline = outline.ToList(); Offset = offset;
            Location = new Location { Owner = this, Mover = Move };
            AddTypeParameters();
            AddVolumeParameter();
            AddParameter(BuiltInParameter.LEVEL_PARAM, "标高", () => LevelId);
            AddParameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM, "自标高的高度偏移", () => Offset, v => Offset = Convert.ToDouble(v));
        }
        double TopZ { get { return LevelElevation(LevelId) + Offset; } }
        void Move(XYZ v)
        {
            List<XYZ> oldOutline = Outline;
            double oldOffset = Offset;
            Outline = Outline.Select(p => p + new XYZ(v.X, v.Y, 0)).ToList();
            Offset += v.Z;
            Document?.Record(() => { Outline = oldOutline; Offset = oldOffset; });
        }
        public FloorType FloorType
        {
            get { return TypeElement as FloorType; }
            set { ChangeTypeId(value.Id); }
        }
        public override string Name { get { return FloorType?.Name ?? base.Name; } }

        // 竖直投到顶面上；点不在轮廓内（含边上 1e-4 英尺内）时为 null
        public XYZ GetVerticalProjectionPoint(XYZ point, FloorFace faceType)
        {
            bool inside = false, onEdge = false;
            for (int i = 0, j = Outline.Count - 1; i < Outline.Count; j = i++)
            {
                XYZ a = Outline[i], b = Outline[j];
                if ((a.Y > point.Y) != (b.Y > point.Y) && point.X < (b.X - a.X) * (point.Y - a.Y) / (b.Y - a.Y) + a.X) inside = !inside;
                XYZ ab = new XYZ(b.X - a.X, b.Y - a.Y, 0), ap = new XYZ(point.X - a.X, point.Y - a.Y, 0);
                double t = Math.Max(0, Math.Min(1, ap.DotProduct(ab) / Math.Max(ab.DotProduct(ab), 1e-12)));
                if ((ap - ab * t).GetLength() < 1e-4) onEdge = true;
            }
            return inside || onEdge ? new XYZ(point.X, point.Y, TopZ) : null;
        }

        internal override Solid BuildSolid()
        {
            double t = FloorType?.get_Parameter(BuiltInParameter.FLOOR_ATTR_THICKNESS_PARAM).AsDouble() ?? 0;
            return Solid.Extrude(Outline.Select(p => new XYZ(p.X, p.Y, TopZ)).ToList(), -Up, t, Id);
        }
    }

    // ---------- 视图 ----------
    public enum DisplayStyle { HLR, ShadingWithEdges }
    public enum PlanViewPlane { BottomClipPlane }

    public class PlanViewRange
    {
        internal double Bottom;
        public double GetOffset(PlanViewPlane plane) { return Bottom; }
    }

    public partial class View : Element
    {
        DisplayStyle displayStyle = DisplayStyle.HLR;
        internal ElementId GenLevelId = ElementId.InvalidElementId;
        public Level GenLevel { get { return Document?.GetElement(GenLevelId) as Level; } }
        public int Scale { get; internal set; } = 100;
        public XYZ ViewDirection { get; internal set; } = new XYZ(0, 0, 1);
        public DisplayStyle DisplayStyle
        {
            get { return displayStyle; }
            set { DisplayStyle old = displayStyle; displayStyle = value; Document?.Record(() => displayStyle = old); }
        }
        // 视图是否显示某个模型图元（视图专有图元另按 OwnerViewId 算）
        internal virtual bool Shows(Element e) { return false; }
        internal static bool IsModel(Element e)
        {
            return e.OwnerViewId == ElementId.InvalidElementId && (e is FamilyInstance || e is Wall || e is Floor || e is Grid);
        }
    }

    // 结构平面：显示轴网，以及包围盒与 [标高 + 底部偏移（缺省 -1500 mm）, 标高 + 剖切面 1200 mm) 相交的模型图元
    public class ViewPlan : View
    {
        const double CutPlane = 1200 / 304.8;
        readonly PlanViewRange range = new PlanViewRange { Bottom = -1500 / 304.8 };
        internal ViewPlan(string name, Level level, string subDiscipline)
        {
            Name = name; GenLevelId = level.Id; Category = Category.Get(BuiltInCategory.OST_Views);
            AddParameter(null, "子规程", subDiscipline);
        }
        public PlanViewRange GetViewRange() { return range; }
        internal override bool Shows(Element e)
        {
            if (!IsModel(e)) return false;
            if (e is Grid) return true;
            BoundingBoxXYZ b = e.get_BoundingBox(this);
            double z = GenLevel?.Elevation ?? 0;
            return b != null && b.Max.Z >= z + range.Bottom - 1e-6 && b.Min.Z < z + CutPlane - 1e-6;
        }
    }

    // 三维视图：显示全部模型图元（轴网除外）；设了剖面框时只显示与之相交的
    public class View3D : View
    {
        BoundingBoxXYZ sectionBox;
        View3D()
        {
            Category = Category.Get(BuiltInCategory.OST_Views);
            ViewDirection = new XYZ(1, -1, 1).Normalize();   // 东南轴测，指向观察者
            AddParameter(null, "子规程", "");
        }
        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId)
        {
            View3D v = new View3D { Name = "三维视图 " + (document.Elements.OfType<View3D>().Count() + 1) };
            v.ChangeTypeId(viewFamilyTypeId);
            return document.AddElement(v);
        }
        public BoundingBoxXYZ GetSectionBox()
        {
            BoundingBoxXYZ b = sectionBox;
            if (b == null)
            {
                List<BoundingBoxXYZ> all = Document.Elements.Where(e => IsModel(e) && !(e is Grid)).Select(e => e.get_BoundingBox(this)).Where(x => x != null).ToList();
                if (all.Count == 0) return new BoundingBoxXYZ { Min = new XYZ(-100, -100, -100), Max = new XYZ(100, 100, 100) };
                b = new BoundingBoxXYZ
                {
                    Min = new XYZ(all.Min(x => x.Min.X), all.Min(x => x.Min.Y), all.Min(x => x.Min.Z)),
                    Max = new XYZ(all.Max(x => x.Max.X), all.Max(x => x.Max.Y), all.Max(x => x.Max.Z)),
                };
            }
            return new BoundingBoxXYZ { Min = b.Min, Max = b.Max };
        }
        public void SetSectionBox(BoundingBoxXYZ boundingBox)
        {
            BoundingBoxXYZ old = sectionBox;
            sectionBox = new BoundingBoxXYZ { Min = boundingBox.Min, Max = boundingBox.Max };
            Document?.Record(() => sectionBox = old);
        }
        internal override bool Shows(Element e)
        {
            if (!IsModel(e) || e is Grid) return false;
            if (sectionBox == null) return true;
            BoundingBoxXYZ b = e.get_BoundingBox(this);
            return b != null && BoundingBoxIntersectsFilter.Overlaps(b, sectionBox.Min, sectionBox.Max);
        }
    }

    // ---------- 事务与失败处理 ----------
    public enum FailureSeverity { Warning, Error }
    public enum FailureProcessingResult { Continue, ProceedWithCommit }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public class FailureMessageAccessor
    {
        internal readonly FailureSeverity Severity;
        internal FailureMessageAccessor(FailureSeverity severity) { Severity = severity; }
        public FailureSeverity GetSeverity() { return Severity; }
    }

    // 替身不产生失败消息：提交时预处理器看到的是空表
    public class FailuresAccessor
    {
        readonly List<FailureMessageAccessor> messages = new List<FailureMessageAccessor>();
        internal FailuresAccessor() { }
        public IList<FailureMessageAccessor> GetFailureMessages() { return messages.ToList(); }
        public void ResolveFailure(FailureMessageAccessor failure) { messages.Remove(failure); }
        public void DeleteWarning(FailureMessageAccessor failure) { messages.Remove(failure); }
        public void DeleteAllWarnings() { messages.RemoveAll(m => m.Severity == FailureSeverity.Warning); }
    }

    public class FailureHandlingOptions
    {
        internal IFailuresPreprocessor Preprocessor;
        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor) { Preprocessor = preprocessor; return this; }
        public FailureHandlingOptions SetClearAfterRollback(bool clearAfterRollback) { return this; }
    }

    // 事务：Start 开始记录撤销，Commit 保留改动，RollBack 与未提交的 Dispose 撤销；同时只能开一个（同 Revit）
    public class Transaction : IDisposable
    {
        readonly Document doc;
        FailureHandlingOptions options = new FailureHandlingOptions();
        bool open;
        public Transaction(Document document, string name) { doc = document; }
        public void Start()
        {
            if (doc.InTransaction) throw new InvalidOperationException("文档中已有打开的事务。");
            doc.BeginUndo();
            open = true;
        }
        public void Commit()
        {
            if (!open) throw new InvalidOperationException("事务没有开始。");
            options.Preprocessor?.PreprocessFailures(new FailuresAccessor());
            open = false;
            doc.EndUndo(false);
        }
        public void RollBack()
        {
            if (!open) throw new InvalidOperationException("事务没有开始。");
            open = false;
            doc.EndUndo(true);
        }
        public FailureHandlingOptions GetFailureHandlingOptions() { return options; }
        public void SetFailureHandlingOptions(FailureHandlingOptions failureHandlingOptions) { options = failureHandlingOptions; }
        public void Dispose() { if (open) RollBack(); }
    }

    // 事务组：只让组内事务各自提交
    public class TransactionGroup : IDisposable
    {
        public TransactionGroup(Document document, string name) { }
        public void Start() { }
        public void Assimilate() { }
        public void Dispose() { }
    }

    // ---------- 工具 ----------
    public enum DisplayUnitType { DUT_MILLIMETERS, DUT_DECIMAL_FEET }

    public static class UnitUtils
    {
        static double Feet(DisplayUnitType unit) { return unit == DisplayUnitType.DUT_MILLIMETERS ? 1 / 304.8 : 1; }
        public static double Convert(double value, DisplayUnitType currentDisplayUnit, DisplayUnitType desiredDisplayUnit)
        {
            return value * Feet(currentDisplayUnit) / Feet(desiredDisplayUnit);
        }
    }

    public static class ElementTransformUtils
    {
        // 绕竖直轴在 XY 平面内转动位置点（并增加 Rotation）或定位线
        public static void RotateElement(Document document, ElementId elementToRotate, Line axis, double angle)
        {
            Element e = document.GetElement(elementToRotate);
            XYZ c = axis.GetEndPoint(0);
            if (axis.Direction.Z < 0) angle = -angle;
            double cos = Math.Cos(angle), sin = Math.Sin(angle);
            Func<XYZ, XYZ> rot = p => new XYZ(c.X + (p.X - c.X) * cos - (p.Y - c.Y) * sin, c.Y + (p.X - c.X) * sin + (p.Y - c.Y) * cos, p.Z);
            LocationPoint lp = e.Location as LocationPoint;
            LocationCurve lc = e.Location as LocationCurve;
            if (lp != null) { lp.Point = rot(lp.Point); lp.Rotation += angle; }
            else if (lc != null) lc.Curve = Line.CreateBound(rot(lc.Curve.GetEndPoint(0)), rot(lc.Curve.GetEndPoint(1)));
        }
    }

    public partial class Document
    {
        // 几何连接：每对 [切割者, 被切割者]
        internal readonly List<ElementId[]> Joins = new List<ElementId[]>();
    }

    public static class JoinGeometryUtils
    {
        static ElementId[] Find(Document doc, Element a, Element b)
        {
            return doc.Joins.FirstOrDefault(j => (j[0] == a.Id && j[1] == b.Id) || (j[0] == b.Id && j[1] == a.Id));
        }
        static ElementId[] Get(Document doc, Element a, Element b)
        {
            return Find(doc, a, b) ?? throw new ArgumentException("两个图元没有连接。");
        }
        public static bool AreElementsJoined(Document document, Element firstElement, Element secondElement)
        {
            return Find(document, firstElement, secondElement) != null;
        }
        // 第一个图元切割第二个；实体不相交或已连接时抛出异常
        public static void JoinGeometry(Document document, Element firstElement, Element secondElement)
        {
            Solid a = firstElement.BuildSolid(), b = secondElement.BuildSolid();
            if (Find(document, firstElement, secondElement) != null || a == null || b == null || !a.Intersects(b, true))
                throw new ArgumentException("所选图元不相交，无法连接。");   // Revit 连接相交或共面的图元
            ElementId[] j = { firstElement.Id, secondElement.Id };
            document.Joins.Add(j);
            document.Record(() => document.Joins.Remove(j));
        }
        public static void UnjoinGeometry(Document document, Element firstElement, Element secondElement)
        {
            ElementId[] j = Get(document, firstElement, secondElement);
            document.Joins.Remove(j);
            document.Record(() => document.Joins.Add(j));
        }
        public static bool IsCuttingElementInJoin(Document document, Element firstElement, Element secondElement)
        {
            return Get(document, firstElement, secondElement)[0] == firstElement.Id;
        }
        public static void SwitchJoinOrder(Document document, Element firstElement, Element secondElement)
        {
            ElementId[] j = Get(document, firstElement, secondElement);
            Array.Reverse(j);
            document.Record(() => Array.Reverse(j));
        }
        public static ICollection<ElementId> GetJoinedElements(Document document, Element element)
        {
            return document.Joins.Where(j => j.Contains(element.Id)).Select(j => j[0] == element.Id ? j[1] : j[0])
                .Where(id => document.GetElement(id) != null).ToList();
        }
    }
}

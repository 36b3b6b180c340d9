// Revit API 的替身（stand-in）：在 Revit 之外运行 PlugIn_Rev 用。本文件：注释与视图图形（视图过滤器、图形替换、填充图案、文字、标记、尺寸标注、云线、填充区域、doc.Create）。
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    // 视图的过滤器：按加入顺序保存，各带图形替换与可见性
    public partial class View
    {
        class FilterSetting
        {
            internal ElementId Id;
            internal OverrideGraphicSettings Overrides = new OverrideGraphicSettings();
            internal bool Visible = true;
            internal FilterSetting Copy() { return (FilterSetting)MemberwiseClone(); }
        }
        List<FilterSetting> filters = new List<FilterSetting>();

        FilterSetting Find(ElementId id) { return filters.FirstOrDefault(f => f.Id == id); }
        // 改动前存下整份旧表，供撤销
        void ChangeFilters(Action<List<FilterSetting>> edit)
        {
            List<FilterSetting> old = filters;
            filters = old.Select(f => f.Copy()).ToList();
            edit(filters);
            Document?.Record(() => filters = old);
        }
        // 视图中还没有该过滤器时先加入（Revit 亦如此）
        void ChangeFilter(ElementId id, Action<FilterSetting> edit)
        {
            ChangeFilters(list =>
            {
                FilterSetting f = list.FirstOrDefault(x => x.Id == id);
                if (f == null) list.Add(f = new FilterSetting { Id = id });
                edit(f);
            });
        }

        public ICollection<ElementId> GetFilters() { return filters.Select(f => f.Id).ToList(); }
        public OverrideGraphicSettings GetFilterOverrides(ElementId filterElementId) { return Find(filterElementId).Overrides.Copy(); }
        public bool GetFilterVisibility(ElementId filterElementId) { return Find(filterElementId).Visible; }
        public void SetFilterOverrides(ElementId filterElementId, OverrideGraphicSettings settings)
        {
            ChangeFilter(filterElementId, f => f.Overrides = settings.Copy());
        }
        public void SetFilterVisibility(ElementId filterElementId, bool visibility)
        {
            ChangeFilter(filterElementId, f => f.Visible = visibility);
        }
        public void RemoveFilter(ElementId filterElementId)
        {
            ChangeFilters(list => list.RemoveAll(f => f.Id == filterElementId));
        }

        // 图元的视图专有替换
        Dictionary<ElementId, OverrideGraphicSettings> elementOverrides = new Dictionary<ElementId, OverrideGraphicSettings>();
        public OverrideGraphicSettings GetElementOverrides(ElementId elementId)
        {
            OverrideGraphicSettings o;
            return elementOverrides.TryGetValue(elementId, out o) ? o.Copy() : new OverrideGraphicSettings();
        }
        public void SetElementOverrides(ElementId elementId, OverrideGraphicSettings settings)
        {
            Dictionary<ElementId, OverrideGraphicSettings> old = elementOverrides;
            elementOverrides = new Dictionary<ElementId, OverrideGraphicSettings>(old) { [elementId] = settings.Copy() };
            Document?.Record(() => elementOverrides = old);
        }
    }

    public class ParameterFilterElement : Element
    {
        internal List<ElementId> CategoryIds { get; private set; }
        internal ElementFilter ElementFilter { get; private set; }

        public static ParameterFilterElement Create(Document document, string name, ICollection<ElementId> categories)
        {
            if (document.Elements.OfType<ParameterFilterElement>().Any(x => x.Name == name)) throw new ArgumentException("过滤器名称“" + name + "”已被使用。");   // 同 Revit
            ParameterFilterElement f = new ParameterFilterElement { CategoryIds = categories.ToList() };
            f.Name = name;
            return document.AddElement(f);
        }
        public bool SetElementFilter(ElementFilter elementFilter)
        {
            ElementFilter old = ElementFilter;
            ElementFilter = elementFilter;
            Document?.Record(() => ElementFilter = old);
            return true;
        }
        // 该过滤器在视图中会选中的图元：类别相符且通过规则
        internal bool Selects(Element e)
        {
            return e.Category != null && CategoryIds.Contains(e.Category.Id) && (ElementFilter == null || ElementFilter.Passes(e));
        }
    }

    public class Color
    {
        public Color(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; }
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
    }

    public class OverrideGraphicSettings
    {
        public Color SurfaceForegroundPatternColor { get; private set; }
        public Color CutForegroundPatternColor { get; private set; }
        public Color ProjectionLineColor { get; private set; }
        public Color CutLineColor { get; private set; }
        internal ElementId SurfaceForegroundPatternId { get; private set; } = ElementId.InvalidElementId;
        internal ElementId CutForegroundPatternId { get; private set; } = ElementId.InvalidElementId;
        internal bool Halftone { get; private set; }
        internal OverrideGraphicSettings Copy() { return (OverrideGraphicSettings)MemberwiseClone(); }

        public OverrideGraphicSettings SetSurfaceForegroundPatternColor(Color color) { SurfaceForegroundPatternColor = color; return this; }
        public OverrideGraphicSettings SetCutForegroundPatternColor(Color color) { CutForegroundPatternColor = color; return this; }
        public OverrideGraphicSettings SetProjectionLineColor(Color color) { ProjectionLineColor = color; return this; }
        public OverrideGraphicSettings SetCutLineColor(Color color) { CutLineColor = color; return this; }
        public OverrideGraphicSettings SetSurfaceForegroundPatternId(ElementId id) { SurfaceForegroundPatternId = id; return this; }
        public OverrideGraphicSettings SetCutForegroundPatternId(ElementId id) { CutForegroundPatternId = id; return this; }
        public OverrideGraphicSettings SetHalftone(bool halftone) { Halftone = halftone; return this; }
    }

    public enum FillPatternTarget { Drafting, Model }

    public class FillPattern
    {
        internal FillPattern(bool isSolid, FillPatternTarget target) { IsSolidFill = isSolid; Target = target; }
        public bool IsSolidFill { get; }
        public FillPatternTarget Target { get; }
    }

    public class FillPatternElement : Element
    {
        readonly FillPattern pattern;
        internal FillPatternElement(string name, bool isSolid, FillPatternTarget target)
        {
            Name = name;
            pattern = new FillPattern(isSolid, target);
        }
        public FillPattern GetFillPattern() { return pattern; }
        public static FillPatternElement GetFillPatternElementByName(Document doc, FillPatternTarget target, string name)
        {
            return doc.Elements.OfType<FillPatternElement>().FirstOrDefault(f => f.Name == name && f.pattern.Target == target);
        }
    }

    public class TextElement : Element
    {
        string text = "";
        public string Text
        {
            get { return text; }
            set { string old = text; text = value; Document?.Record(() => text = old); }
        }
    }

    public class TextNote : TextElement
    {
        internal TextNote(ElementId viewId, XYZ position, string text, ElementId typeId)
        {
            OwnerViewId = viewId;
            Coord = position;
            Text = text;
            Category = Category.Get(BuiltInCategory.OST_TextNotes);
            ChangeTypeId(typeId);
        }
        internal XYZ Coord { get; }
    }

    public class TextNoteType : ElementType
    {
        internal TextNoteType()
        {
            AddParameter(BuiltInParameter.TEXT_SIZE, "文字大小", 2.5 / 304.8);
            AddParameter(BuiltInParameter.LINE_COLOR, "颜色", 0);
            AddParameter(BuiltInParameter.TEXT_BACKGROUND, "背景", 1);   // 0 不透明，1 透明
            AddParameter(BuiltInParameter.TEXT_WIDTH_SCALE, "宽度系数", 1.0);
        }
    }

    public enum TagMode { TM_ADDBY_CATEGORY }
    public enum TagOrientation { Horizontal }

    // 标记：视图专有；类别由被标记图元的类别决定，类型为该标记类别的第一个族类型
    public class IndependentTag : Element
    {
        static readonly Dictionary<BuiltInCategory, BuiltInCategory> tagCategories = new Dictionary<BuiltInCategory, BuiltInCategory>
        {
            { BuiltInCategory.OST_StructuralFraming, BuiltInCategory.OST_StructuralFramingTags },
            { BuiltInCategory.OST_StructuralColumns, BuiltInCategory.OST_StructuralColumnTags },
            { BuiltInCategory.OST_Walls, BuiltInCategory.OST_WallTags },
            { BuiltInCategory.OST_Floors, BuiltInCategory.OST_FloorTags },
            { BuiltInCategory.OST_RevisionClouds, BuiltInCategory.OST_RevisionCloudTags },
            { BuiltInCategory.OST_DetailComponents, BuiltInCategory.OST_DetailComponentTags },
        };
        XYZ head;

        internal ElementId TaggedElementId { get; private set; }
        internal bool HasLeader { get; private set; }

        public static IndependentTag Create(Document document, ElementId ownerDBViewId, Reference referenceToTag, bool addLeader,
            TagMode tagMode, TagOrientation tagOrientation, XYZ pnt)
        {
            Element e = document.GetElement(referenceToTag);
            BuiltInCategory bic;
            if (e?.Category == null || !tagCategories.TryGetValue(e.Category.BuiltInCategory, out bic))
                throw new InvalidOperationException("该图元不能按类别标记。");
            Category cat = Category.Get(bic);
            FamilySymbol type = document.Elements.OfType<FamilySymbol>().FirstOrDefault(s => s.Category == cat);
            if (type == null) throw new InvalidOperationException("没有载入“" + cat.Name + "”族。");
            IndependentTag tag = new IndependentTag { OwnerViewId = ownerDBViewId, Category = cat, TaggedElementId = e.Id, HasLeader = addLeader, head = pnt };
            tag.ChangeTypeId(type.Id);
            return document.AddElement(tag);
        }

        public XYZ TagHeadPosition
        {
            get { return head; }
            set { XYZ old = head; head = value; Document?.Record(() => head = old); }
        }
        // 标记显示被标记图元的类型名
        public string TagText { get { return Document.GetElement(TaggedElementId)?.TypeElement?.Name ?? ""; } }
        // 标记的名称是其类型名
        public override string Name
        {
            get { return TypeElement?.Name ?? base.Name; }
            set { base.Name = value; }
        }
    }

    public class ReferenceArray : IEnumerable
    {
        readonly List<Reference> list = new List<Reference>();
        public void Append(Reference reference) { list.Add(reference); }
        public int Size { get { return list.Count; } }
        public Reference this[int index] { get { return list[index]; } set { list[index] = value; } }
        public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
    }

    public enum DimensionShape { Linear, Radial }

    public class DimensionSegment
    {
        readonly Dimension owner;
        readonly int index;
        internal DimensionSegment(Dimension owner, int index, double value, XYZ origin) { this.owner = owner; this.index = index; Value = value; Origin = origin; }
        public double? Value { get; }
        public XYZ Origin { get; }
        // 文字位置存在标注上（分段每次读取时新建），缺省在分段中点
        public XYZ TextPosition
        {
            get { XYZ p; return owner.TextPositions.TryGetValue(index, out p) ? p : Origin; }
            set { XYZ old = TextPosition; owner.TextPositions[index] = value; owner.Document?.Record(() => owner.TextPositions[index] = old); }
        }
    }

    public class DimensionSegmentArray : IEnumerable
    {
        readonly List<DimensionSegment> list;
        internal DimensionSegmentArray(List<DimensionSegment> list) { this.list = list; }
        public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
    }

    // 线性尺寸标注：各参照在标注线上的位置（XY 中与参照线的交点）随模型实时计算
    public class Dimension : Element
    {
        readonly Line line;
        readonly List<Reference> references;
        internal readonly Dictionary<int, XYZ> TextPositions = new Dictionary<int, XYZ>();
        internal Dimension(Line line, List<Reference> references)
        {
            this.line = line; this.references = references;
            Category = Category.Get(BuiltInCategory.OST_Dimensions);
        }

        public Curve Curve { get { return line; } }
        public DimensionShape DimensionShape { get { return DimensionShape.Linear; } }
        public ReferenceArray References
        {
            get { ReferenceArray a = new ReferenceArray(); foreach (Reference r in references) a.Append(r); return a; }
        }
        public int NumberOfSegments { get { return references.Count > 2 ? references.Count - 1 : 0; } }
        public double? Value
        {
            get { if (NumberOfSegments > 0) return null; List<double> t = Positions(); return t[1] - t[0]; }
        }
        public XYZ Origin { get { List<double> t = Positions(); return PointAt((t.First() + t.Last()) / 2); } }
        public DimensionSegmentArray Segments
        {
            get
            {
                List<DimensionSegment> segs = new List<DimensionSegment>();
                List<double> t = Positions();
                if (NumberOfSegments > 0)
                    for (int i = 1; i < t.Count; i++) segs.Add(new DimensionSegment(this, i, t[i] - t[i - 1], PointAt((t[i] + t[i - 1]) / 2)));
                return new DimensionSegmentArray(segs);
            }
        }

        XYZ Dir { get { XYZ d = line.Direction; return new XYZ(d.X, d.Y, 0).Normalize(); } }
        XYZ PointAt(double t) { return line.GetEndPoint(0) + Dir * t; }
        // 各参照沿标注线的位置，由小到大
        List<double> Positions() { return references.Select(Position).OrderBy(t => t).ToList(); }
        double Position(Reference r)
        {
            Element e = Document.GetElement(r);
            Curve c = r.GeometryObject is Edge ? ((Edge)r.GeometryObject).AsCurve() : r.GeometryObject as Curve;
            if (c == null) c = (e as Grid)?.Curve ?? (e?.Location as LocationCurve)?.Curve;
            XYZ p = c != null ? c.GetEndPoint(0) : ((LocationPoint)e.Location).Point;
            XYZ v = p - line.GetEndPoint(0), dir = Dir;
            if (c != null)
            {
                XYZ d = c.GetEndPoint(1) - p;
                double cross = dir.X * d.Y - dir.Y * d.X;
                if (Math.Abs(cross) > 1e-9 * Math.Sqrt(d.X * d.X + d.Y * d.Y)) return (v.X * d.Y - v.Y * d.X) / cross;
            }
            return v.X * dir.X + v.Y * dir.Y;
        }
    }

    public class Revision : Element
    {
        public static Revision Create(Document document) { return document.AddElement(new Revision()); }
    }

    public class RevisionCloud : Element
    {
        internal ElementId RevisionId { get; private set; }
        internal List<Curve> Curves { get; private set; }

        public static RevisionCloud Create(Document document, View view, ElementId revisionId, IList<Curve> curves)
        {
            RevisionCloud c = new RevisionCloud { OwnerViewId = view.Id, RevisionId = revisionId, Curves = curves.ToList() };
            c.Category = Category.Get(BuiltInCategory.OST_RevisionClouds);
            c.AddParameter(null, "修订", "");
            c.AddParameter(BuiltInParameter.REVISION_CLOUD_REVISION_DESC, "修订说明", "");
            return document.AddElement(c);
        }
    }

    public class FilledRegionType : ElementType
    {
        internal FilledRegionType(string name) { Name = name; }
    }

    // 填充区域：视图专有，类别为详图项目（同 Revit）
    public class FilledRegion : Element
    {
        internal List<CurveLoop> Boundaries { get; private set; }

        public static FilledRegion Create(Document document, ElementId typeId, ElementId viewId, IList<CurveLoop> boundaries)
        {
            if (!(document.GetElement(typeId) is FilledRegionType)) throw new ArgumentException("typeId 不是填充区域类型。");
            FilledRegion r = new FilledRegion { OwnerViewId = viewId, Boundaries = boundaries.ToList() };
            r.Category = Category.Get(BuiltInCategory.OST_DetailComponents);
            r.ChangeTypeId(typeId);
            return document.AddElement(r);
        }
    }

    public partial class Document
    {
        public Autodesk.Revit.Creation.Document Create { get { return new Autodesk.Revit.Creation.Document(this); } }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public class Document
    {
        // 插件会在详图族实例上设置的参数，按族分组：线式（板洞线、注释线）与点式（折断线）
        static readonly string[][] lineFamilies = { new[] { "a", "b", "A", "B", "边框可见" }, new[] { "注释内容", "文字定位" } };
        static readonly string[][] pointFamilies = { new[] { "长度" } };

        readonly DB.Document doc;
        internal Document(DB.Document doc) { this.doc = doc; }

        public FamilyInstance NewFamilyInstance(Line line, FamilySymbol symbol, View specView)
        {
            return NewDetailInstance(symbol, specView, new LocationCurve(line), lineFamilies);
        }
        public FamilyInstance NewFamilyInstance(XYZ origin, FamilySymbol symbol, View specView)
        {
            return NewDetailInstance(symbol, specView, new LocationPoint(origin), pointFamilies);
        }

        // 视图专有的详图族实例：族类型的参数复制为实例参数（同读模型时的详图项目）；
        // 再补齐族类型所属那组（看不出属哪组时为各组）中缺少的参数
        FamilyInstance NewDetailInstance(FamilySymbol symbol, View view, Location location, string[][] families)
        {
            FamilyInstance fi = new FamilyInstance { Category = symbol.Category, Location = location, OwnerViewId = view.Id };
            fi.Symbol = symbol;
            foreach (Parameter p in symbol.Parameters)
                if (fi.GetParameters(p.Definition.Name).Count == 0) fi.AddParameter(p.Id, p.Definition.Name, p.Value);
            List<string[]> own = families.Where(g => g.Any(n => symbol.GetParameters(n).Count > 0)).ToList();
            foreach (string n in (own.Count > 0 ? own : families.ToList()).SelectMany(g => g))
                if (fi.GetParameters(n).Count == 0) fi.AddParameter(null, n, n == "边框可见" ? 1 : n == "注释内容" ? (object)"" : 0.0);
            return doc.AddElement(fi);
        }

        public Dimension NewDimension(View view, Line line, ReferenceArray references)
        {
            List<Reference> refs = references.Cast<Reference>().ToList();
            if (refs.Contains(null)) throw new ArgumentNullException("references");
            if (refs.Count < 2) throw new ArgumentException("尺寸标注至少需要两个参照。");
            return doc.AddElement(new Dimension(line, refs) { OwnerViewId = view.Id });
        }
    }
}

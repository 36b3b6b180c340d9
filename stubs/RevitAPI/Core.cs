// Revit API 的替身（stand-in）：在 Revit 之外运行 PlugIn_Rev 用。只有插件调用的成员。
// 本文件：图元、图元 Id、参数、类别、文档（内存中的模型）与撤销记录。
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("PlugIn_Rev.Tests")]

namespace Autodesk.Revit.DB
{
    public class ElementId : IEquatable<ElementId>
    {
        internal static readonly ElementId InvalidElementId = new ElementId(-1);
        public ElementId(int id) { IntegerValue = id; }
        public ElementId(BuiltInParameter parameter) { IntegerValue = (int)parameter; }
        public ElementId(BuiltInCategory category) { IntegerValue = (int)category; }
        public int IntegerValue { get; }
        public bool Equals(ElementId other) { return !ReferenceEquals(other, null) && other.IntegerValue == IntegerValue; }
        public override bool Equals(object obj) { return Equals(obj as ElementId); }
        public override int GetHashCode() { return IntegerValue; }
        public override string ToString() { return IntegerValue.ToString(); }
        public static bool operator ==(ElementId a, ElementId b) { return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b); }
        public static bool operator !=(ElementId a, ElementId b) { return !(a == b); }
    }

    public class ElementSet { }

    // 类别：名称是中文版 Revit 的类别名
    public class Category
    {
        static readonly Dictionary<BuiltInCategory, string> names = new Dictionary<BuiltInCategory, string>
        {
            { BuiltInCategory.OST_StructuralFraming, "结构框架" },
            { BuiltInCategory.OST_StructuralColumns, "结构柱" },
            { BuiltInCategory.OST_Walls, "墙" },
            { BuiltInCategory.OST_Floors, "楼板" },
            { BuiltInCategory.OST_StructuralFoundation, "结构基础" },
            { BuiltInCategory.OST_GenericAnnotation, "常规注释" },
            { BuiltInCategory.OST_DetailComponents, "详图项目" },
            { BuiltInCategory.OST_StructuralColumnTags, "结构柱标记" },
            { BuiltInCategory.OST_StructuralFramingTags, "结构框架标记" },
            { BuiltInCategory.OST_WallTags, "墙标记" },
            { BuiltInCategory.OST_FloorTags, "楼板标记" },
            { BuiltInCategory.OST_Levels, "标高" },
            { BuiltInCategory.OST_Grids, "轴网" },
            { BuiltInCategory.OST_Views, "视图" },
            { BuiltInCategory.OST_TextNotes, "文字注释" },
            { BuiltInCategory.OST_Dimensions, "尺寸标注" },
            { BuiltInCategory.OST_RevisionClouds, "云线批注" },
            { BuiltInCategory.OST_RevisionCloudTags, "云线批注标记" },
            { BuiltInCategory.OST_DetailComponentTags, "详图项目标记" },
        };
        static readonly Dictionary<BuiltInCategory, Category> all = new Dictionary<BuiltInCategory, Category>();
        Category(BuiltInCategory bic) { BuiltInCategory = bic; Id = new ElementId(bic); Name = names[bic]; }
        internal static Category Get(BuiltInCategory bic)
        {
            Category c;
            if (!all.TryGetValue(bic, out c)) all[bic] = c = new Category(bic);
            return c;
        }
        internal BuiltInCategory BuiltInCategory { get; }
        public ElementId Id { get; }
        public string Name { get; }
    }

    public class Definition
    {
        internal Definition(string name) { Name = name; }
        public string Name { get; }
    }

    // 参数：值存在参数里（Value），或由 Getter/Setter 与图元自身的状态相连
    public class Parameter
    {
        readonly Element owner;
        object value;
        internal Func<object> Getter;
        internal Action<object> Setter;
        internal Parameter(Element owner, BuiltInParameter? id, string name, object value)
        {
            this.owner = owner; Id = id; Definition = new Definition(name); this.value = value;
        }
        internal BuiltInParameter? Id { get; }
        public Definition Definition { get; }
        internal object Value { get { return Getter != null ? Getter() : value; } }
        public double AsDouble() { object v = Value; return v is double ? (double)v : v is int ? (int)v : 0; }
        internal int AsInteger() { object v = Value; return v is int ? (int)v : v is double ? (int)(double)v : 0; }
        public string AsString() { object v = Value; return v is string ? (string)v : null; }
        public ElementId AsElementId() { return Value as ElementId ?? ElementId.InvalidElementId; }
        public bool Set(double v) { return SetValue(v); }
        public bool Set(int v) { return SetValue(v); }
        public bool Set(string v) { return SetValue(v); }
        bool SetValue(object v)
        {
            object old = Value;
            if (Setter != null) Setter(v); else value = v;
            owner.Document?.Record(() => { if (Setter != null) Setter(old); else value = old; });
            return true;
        }
    }

    public class ParameterSet : IEnumerable
    {
        readonly List<Parameter> list;
        internal ParameterSet(List<Parameter> list) { this.list = list; }
        public int Size { get { return list.Count; } }
        public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
    }

    public partial class Element
    {
        List<Parameter> parameters = new List<Parameter>();
        string name;
        ElementId typeId = ElementId.InvalidElementId;

        public Document Document { get; internal set; }
        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
        public virtual string Name
        {
            get { return name; }
            set { string old = name; name = value; Document?.Record(() => name = old); }
        }
        public Category Category { get; internal set; }
        public virtual Location Location { get; internal set; }
        public ElementId OwnerViewId { get; internal set; } = ElementId.InvalidElementId;
        public ParameterSet Parameters { get { return new ParameterSet(parameters); } }

        public Parameter get_Parameter(BuiltInParameter id)
        {
            return parameters.FirstOrDefault(p => p.Id == id);
        }
        public IList<Parameter> GetParameters(string name)
        {
            return parameters.Where(p => p.Definition.Name == name).ToList();
        }
        // 加一个参数（builtIn 为 null 时只按名称找得到）
        internal Parameter AddParameter(BuiltInParameter? builtIn, string name, object value)
        {
            Parameter p = new Parameter(this, builtIn, name, value);
            parameters.Add(p);
            return p;
        }
        internal Parameter AddParameter(BuiltInParameter builtIn, string name, Func<object> getter, Action<object> setter = null)
        {
            Parameter p = AddParameter((BuiltInParameter?)builtIn, name, (object)null);
            p.Getter = getter; p.Setter = setter;
            return p;
        }

        public virtual ElementId GetTypeId() { return typeId; }
        public virtual void ChangeTypeId(ElementId id)
        {
            ElementId old = typeId; typeId = id;
            Document?.Record(() => typeId = old);
        }
        internal ElementType TypeElement { get { return Document?.GetElement(GetTypeId()) as ElementType; } }

        public bool IsHidden(View view) { return false; }
    }

    public partial class ElementType : Element
    {
        public virtual ElementType Duplicate(string name)
        {
            ElementType copy = (ElementType)MemberwiseCloneWithParameters();
            copy.Name = name;
            Document.AddElement(copy);
            return copy;
        }
    }

    public partial class Element
    {
        // 复制图元及其参数（参数值各自独立）
        internal Element MemberwiseCloneWithParameters()
        {
            Element copy = (Element)MemberwiseClone();
            copy.parameters = new List<Parameter>();
            foreach (Parameter p in parameters)
                if (p.Getter == null) copy.AddParameter(p.Id, p.Definition.Name, p.Value);
            copy.Id = ElementId.InvalidElementId;
            copy.Document = null;
            return copy;
        }
    }

    public class Reference
    {
        public Reference(Element element) { ElementId = element.Id; }
        internal Reference(ElementId id, GeometryObject geometry) { ElementId = id; GeometryObject = geometry; }
        public ElementId ElementId { get; }
        internal GeometryObject GeometryObject { get; }
    }

    // 文档：内存中的模型
    public partial class Document
    {
        readonly SortedDictionary<int, Element> elements = new SortedDictionary<int, Element>();
        int nextId = 100000;
        List<Action> undo;   // 事务打开时的撤销记录

        public string PathName { get; internal set; } = "";
        public string Title { get; internal set; } = "";
        public View ActiveView { get; internal set; }

        internal IEnumerable<Element> Elements { get { return elements.Values.ToList(); } }

        // 加入图元，给它新 Id
        internal T AddElement<T>(T e) where T : Element
        {
            e.Document = this;
            e.Id = new ElementId(nextId++);
            elements[e.Id.IntegerValue] = e;
            Record(() => elements.Remove(e.Id.IntegerValue));
            return e;
        }

        public Element GetElement(ElementId id)
        {
            Element e;
            return id != null && elements.TryGetValue(id.IntegerValue, out e) ? e : null;
        }
        public Element GetElement(Reference reference) { return GetElement(reference.ElementId); }

        public ICollection<ElementId> Delete(ICollection<ElementId> ids)
        {
            List<ElementId> deleted = new List<ElementId>();
            foreach (ElementId id in ids.ToList())
            {
                Element e = GetElement(id);
                if (e == null) continue;
                elements.Remove(id.IntegerValue);
                deleted.Add(id);
                Record(() => elements[e.Id.IntegerValue] = e);
                // 视图专有图元随视图一起删除
                foreach (Element owned in Elements.Where(o => o.OwnerViewId == id))
                    deleted.AddRange(Delete(new List<ElementId> { owned.Id }));
                // 删除的过滤器从各视图中移除（Revit 亦如此）
                if (e is ParameterFilterElement) foreach (View v in Elements.OfType<View>()) if (v.GetFilters().Contains(id)) v.RemoveFilter(id);
            }
            return deleted;
        }
        public ElementId Delete(ElementId id) { Delete(new List<ElementId> { id }); return id; }

        public void Regenerate() { }

        // 事务打开时记下撤销动作；RollBack 倒序执行
        internal void Record(Action undoAction) { if (undo != null) undo.Add(undoAction); }
        internal void BeginUndo() { undo = new List<Action>(); }
        internal void EndUndo(bool rollBack)
        {
            List<Action> list = undo;
            undo = null;
            if (rollBack && list != null) for (int i = list.Count - 1; i >= 0; i--) list[i]();
        }
        internal bool InTransaction { get { return undo != null; } }
    }
}

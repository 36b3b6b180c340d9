// Revit API 的替身（stand-in）：在 Revit 之外运行 PlugIn_Rev 用。本文件：图元收集器、图元过滤器与参数过滤规则。
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    // 收集器：过滤器累加，每次枚举时按文档当前状态重新求值
    public class FilteredElementCollector : IEnumerable<Element>, IDisposable
    {
        readonly Document doc;
        readonly Func<Element, bool> scope;
        readonly List<ElementFilter> filters = new List<ElementFilter>();

        public FilteredElementCollector(Document document) { doc = document; scope = e => true; }
        // 视图中的图元：该视图专有的图元，加上视图显示的模型图元
        public FilteredElementCollector(Document document, ElementId viewId)
        {
            doc = document;
            View view = doc.GetElement(viewId) as View;
            scope = e => e.OwnerViewId == viewId || (view != null && view.Shows(e));
        }
        public FilteredElementCollector(Document document, ICollection<ElementId> elementIds)
        {
            doc = document;
            List<ElementId> ids = elementIds.ToList();
            scope = e => ids.Contains(e.Id);
        }

        public FilteredElementCollector OfClass(Type type) { return WherePasses(new ElementClassFilter(type)); }
        public FilteredElementCollector OfCategory(BuiltInCategory category) { return WherePasses(new ElementCategoryFilter(category)); }
        public FilteredElementCollector WherePasses(ElementFilter filter) { filters.Add(filter); return this; }
        public IList<Element> ToElements() { return this.ToList(); }

        public IEnumerator<Element> GetEnumerator()
        {
            return doc.Elements.Where(e => scope(e) && filters.All(f => f.Passes(e))).GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        public void Dispose() { }
    }

    public abstract class ElementFilter
    {
        internal abstract bool Passes(Element e);
    }

    // 该类及其子类的图元
    public class ElementClassFilter : ElementFilter
    {
        readonly Type type;
        public ElementClassFilter(Type type) { this.type = type; }
        internal override bool Passes(Element e) { return type.IsInstanceOfType(e); }
    }

    public class ElementCategoryFilter : ElementFilter
    {
        readonly BuiltInCategory category;
        public ElementCategoryFilter(BuiltInCategory category) { this.category = category; }
        internal override bool Passes(Element e) { return e.Category != null && e.Category.BuiltInCategory == category; }
    }

    public class LogicalAndFilter : ElementFilter
    {
        readonly ElementFilter first, second;
        public LogicalAndFilter(ElementFilter filter1, ElementFilter filter2) { first = filter1; second = filter2; }
        internal override bool Passes(Element e) { return first.Passes(e) && second.Passes(e); }
    }

    // 包围盒与给定范围相交（含接触）
    public class BoundingBoxIntersectsFilter : ElementFilter
    {
        readonly Outline outline;
        public BoundingBoxIntersectsFilter(Outline outline) { this.outline = outline; }
        internal override bool Passes(Element e)
        {
            BoundingBoxXYZ b = e.get_BoundingBox(null);
            return b != null && Overlaps(b, outline.MinimumPoint, outline.MaximumPoint);
        }
        internal static bool Overlaps(BoundingBoxXYZ b, XYZ min, XYZ max)
        {
            const double eps = 1e-9;
            return b.Min.X <= max.X + eps && b.Max.X >= min.X - eps && b.Min.Y <= max.Y + eps && b.Max.Y >= min.Y - eps
                && b.Min.Z <= max.Z + eps && b.Max.Z >= min.Z - eps;
        }
    }

    // 图元的实体与给定实体有体积重叠
    public class ElementIntersectsSolidFilter : ElementFilter
    {
        readonly Solid solid;
        public ElementIntersectsSolidFilter(Solid solid) { this.solid = solid; }
        internal override bool Passes(Element e)
        {
            Solid s = e.BuildSolid();
            return s != null && s.Intersects(solid);
        }
    }

    // 全部规则都满足
    public class ElementParameterFilter : ElementFilter
    {
        readonly List<FilterRule> rules;
        public ElementParameterFilter(IList<FilterRule> rules) { this.rules = rules.ToList(); }
        public ElementParameterFilter(FilterRule rule) { rules = new List<FilterRule> { rule }; }
        internal override bool Passes(Element e) { return rules.All(r => r.Passes(e)); }
    }

    // 规则：按参数 Id（= BuiltInParameter 值）找图元的参数，图元没有该参数时不通过
    public abstract class FilterRule
    {
        internal abstract bool Passes(Element e);
        internal static Parameter Find(Element e, ElementId parameterId) { return e.get_Parameter((BuiltInParameter)parameterId.IntegerValue); }
    }

    public class ParameterValueProvider
    {
        public ParameterValueProvider(ElementId parameter) { Parameter = parameter; }
        internal ElementId Parameter { get; }
    }

    public abstract class FilterNumericRuleEvaluator { }
    public class FilterNumericEquals : FilterNumericRuleEvaluator { }

    public class FilterElementIdRule : FilterRule
    {
        readonly ParameterValueProvider provider;
        readonly ElementId value;
        public FilterElementIdRule(ParameterValueProvider valueProvider, FilterNumericRuleEvaluator evaluator, ElementId ruleValue)
        {
            provider = valueProvider; value = ruleValue;
        }
        internal override bool Passes(Element e)
        {
            Parameter p = Find(e, provider.Parameter);
            return p != null && p.AsElementId() == value;
        }
    }

    class ValueRule : FilterRule
    {
        readonly ElementId parameter;
        readonly Func<Element, Parameter, bool> test;
        internal ValueRule(ElementId parameter, Func<Element, Parameter, bool> test) { this.parameter = parameter; this.test = test; }
        internal override bool Passes(Element e)
        {
            Parameter p = Find(e, parameter);
            return p != null && test(e, p);
        }
    }

    public static class ParameterFilterRuleFactory
    {
        public static FilterRule CreateContainsRule(ElementId parameter, string value, bool caseSensitive)
        {
            return new ValueRule(parameter, (e, p) => Text(e, p)?.IndexOf(value, Comparison(caseSensitive)) >= 0);
        }
        public static FilterRule CreateEqualsRule(ElementId parameter, string value, bool caseSensitive)
        {
            return new ValueRule(parameter, (e, p) => Text(e, p) != null && string.Equals(Text(e, p), value, Comparison(caseSensitive)));
        }
        public static FilterRule CreateLessOrEqualRule(ElementId parameter, double value, double epsilon)
        {
            return new ValueRule(parameter, (e, p) => p.AsDouble() <= value + epsilon);
        }
        public static FilterRule CreateGreaterOrEqualRule(ElementId parameter, double value, double epsilon)
        {
            return new ValueRule(parameter, (e, p) => p.AsDouble() >= value - epsilon);
        }
        static StringComparison Comparison(bool caseSensitive) { return caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase; }
        // 字符串值；值为图元 Id 时（如 ELEM_TYPE_PARAM）取那个图元的名称
        static string Text(Element e, Parameter p)
        {
            ElementId id = p.Value as ElementId;
            return id != null ? e.Document?.GetElement(id)?.Name : p.AsString();
        }
    }
}

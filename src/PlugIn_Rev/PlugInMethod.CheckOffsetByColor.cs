/*
 * Colours structural elements in the active view by a shared property, so each distinct value
 * stands out in its own colour. Each public method follows the same path. It reads the document's
 * parameter filters, finds a solid fill pattern, collects distinct values from elements in the
 * active view, asks PlugInCommonTool.GetColorGroup for colours, then creates or reuses one named
 * view filter per value and gives it solid-fill colour overrides. Filter names are a fixed prefix
 * plus the value, so running a method again reuses and rewrites the same filters. The methods
 * change the document and the active view, so the caller must hold an open transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Linq;

namespace PlugIn_Rev
{
    public partial class PlugInMethod
    {
        /// <summary>
        /// Groups floors shown in the active view by their height-above-level offset and colours
        /// each group. Offsets are read in internal feet, sorted ascending, and returned in
        /// millimetres. For example, offsets -0.5 and 0 ft return "-152.4" and "0", and -0.5 gets
        /// the first colour.
        /// </summary>
        public List<string> CheckFloorOffsetByColor_Rev(Document doc, Application app)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            // Existing filters are read once up front and then searched by name for every value,
            // so each value ends up with one filter in the document.
            IList<Element> filter_list = collector.OfClass(typeof(ParameterFilterElement)).ToElements();

            //获取实色填充
            collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(FillPatternElement));
            // First throws if the document has no solid fill pattern. The pattern id is later set
            // on both surface and cut so the override colour fills the element.
            FillPatternElement fillPattern = collector.First(f => (f as FillPatternElement).GetFillPattern().IsSolidFill) as FillPatternElement;

            //获取楼板种类的偏移量
            collector = new FilteredElementCollector(doc, doc.ActiveView.Id);
            List<double> floor_offset = new List<double>();
            collector.OfClass(typeof(Floor));
            foreach (Element elem in collector)
            {
                // Floors hidden in the active view are left out, so they add no value and no
                // colour.
                if (elem.IsHidden(doc.ActiveView))
                    continue;
                Parameter parameter = elem.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM);
                // AsDouble gives the offset in internal feet, the same unit the filter rules
                // compare against.
                double temp = parameter.AsDouble();
                // Values closer than 0.001 ft merge into the first one seen. For example, 1.0 and
                // 1.0004 keep only 1.0, and the ±0.001 band built later for 1.0 still catches both
                // floors.
                if (!floor_offset.Exists(o => Math.Abs(o - temp) < 0.001))//与过滤规则的容差一致
                    floor_offset.Add(temp);
            }
            // Sorting fixes the colour order: the lowest offset gets the first colour.
            floor_offset.Sort((a, b) =>
            {
                return a.CompareTo(b);
            });

            // One colour is asked for per value. The loops below read entries from index 1 up to
            // Count, so the group must hold at least Count + 1 entries. A null result ends the
            // method before any filter is touched.
            var color_group = PlugInCommonTool.GetColorGroup(floor_offset.Count, app.BackgroundColor);
            if (color_group == null)
            {
                TaskDialog.Show("提示", "种类数量超出范围，操作失败！");
                // An empty list tells the caller nothing was coloured.
                return new List<string>();
            }

            List<ElementId> cats = new List<ElementId>();
            // The filter is limited to the floor category.
            cats.Add(new ElementId(BuiltInCategory.OST_Floors));
            // Wraps a built-in parameter in the ElementId form the rule factory takes.
            ElementId paraId(BuiltInParameter para)
            {
                return new ElementId(para);
            }


            var floorOffsetParaId = paraId(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM);
            for (int i = 0; i < floor_offset.Count; i++)
            {
                ParameterFilterElement filterElem = null;
                int IsFilter = 0;
                foreach (Element elem in filter_list)
                {
                    // The name holds the value's default ToString text in feet, for example the
                    // prefix followed by "-0.5". A filter whose name matches exactly is reused.
                    if (elem.Name == "板偏移颜色区分# -" + floor_offset[i].ToString())
                    {
                        filterElem = elem as ParameterFilterElement;
                        IsFilter = 1;
                        break;
                    }
                }
                if (IsFilter == 0)
                {
                    filterElem = ParameterFilterElement.Create(doc, "板偏移颜色区分# -" + floor_offset[i].ToString(), cats);
                    // Adding the new filter to the cached list lets any later lookup in this call
                    // find it.
                    filter_list.Add(filterElem);
                }

                List<FilterRule> rules = new List<FilterRule>();
                // The two rules, each with zero epsilon, form a closed band of ±0.001 ft around
                // the value, the same tolerance used when merging values above. For example, 0.5
                // ft gives 0.499 to 0.501.
                rules.Add(ParameterFilterRuleFactory.CreateLessOrEqualRule(floorOffsetParaId, floor_offset[i] + 0.001, 0));
                rules.Add(ParameterFilterRuleFactory.CreateGreaterOrEqualRule(floorOffsetParaId, floor_offset[i] - 0.001, 0));
                // Rules are set on every run, so a reused filter is brought in line with the
                // current value.
                filterElem.SetElementFilter(new ElementParameterFilter(rules));

                OverrideGraphicSettings OGSFloor = new OverrideGraphicSettings();
                // color_group is read from index 1, so value i takes entry i + 1. The same colour
                // goes to fill patterns and lines, in both cut and projection.
                OGSFloor.SetSurfaceForegroundPatternColor(color_group[i + 1]);
                OGSFloor.SetCutForegroundPatternColor(color_group[i + 1]);
                OGSFloor.SetCutLineColor(color_group[i + 1]);
                OGSFloor.SetProjectionLineColor(color_group[i + 1]);
                OGSFloor.SetCutForegroundPatternId(fillPattern.Id);
                OGSFloor.SetSurfaceForegroundPatternId(fillPattern.Id);
                // Overrides and visibility are set on the active view only.
                doc.ActiveView.SetFilterOverrides(filterElem.Id, OGSFloor);
                doc.ActiveView.SetFilterVisibility(filterElem.Id, true);
            }

            List<string> offsetList = new List<string>();
            // Each offset is converted from feet to millimetres. List order matches colour order,
            // so entry k pairs with color_group[k + 1].
            for (int i = 0; i < floor_offset.Count; i++)
                offsetList.Add(UnitUtils.Convert(floor_offset[i], DisplayUnitType.DUT_DECIMAL_FEET, DisplayUnitType.DUT_MILLIMETERS).ToString());
            return offsetList;
        }

        /// <summary>
        /// Colours structural framing in the active view by name, one colour per distinct name.
        /// Names keep first-seen collection order and are not sorted, and that list of names is
        /// what the method returns.
        /// </summary>
        public List<string> CheckBeamTypeByColor_Rev(Document doc, Application app)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            IList<Element> filter_list = collector.OfClass(typeof(ParameterFilterElement)).ToElements();

            //获取实色填充
            collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(FillPatternElement));
            FillPatternElement fillPattern = collector.First(f => (f as FillPatternElement).GetFillPattern().IsSolidFill) as FillPatternElement;

            //获取梁种类的名称
            collector = new FilteredElementCollector(doc, doc.ActiveView.Id);
            List<string> beam_type = new List<string>();
            // Only family instances in the structural framing category are read.
            collector.OfClass(typeof(FamilyInstance)).OfCategory(BuiltInCategory.OST_StructuralFraming);
            foreach (Element elem in collector)
            {
                // The instance's Name is the value, and it is later matched against the type-name
                // parameter.
                string temp = elem.Name;
                // Names are compared exactly, so names that differ only in case stay separate.
                if (!beam_type.Contains(temp))
                    beam_type.Add(temp);
            }

            var color_group = PlugInCommonTool.GetColorGroup(beam_type.Count, app.BackgroundColor);
            if (color_group == null)
            {
                TaskDialog.Show("提示", "种类数量超出范围，操作失败！");
                return new List<string>();
            }

            var cats = new List<ElementId>();
            cats.Add(new ElementId(BuiltInCategory.OST_StructuralFraming));
            ElementId paraId(BuiltInParameter para)
            {
                return new ElementId(para);
            }

            var beamTypeNameParaId = paraId(BuiltInParameter.SYMBOL_NAME_PARAM);
            for (int i = 0; i < beam_type.Count; i++)
            {
                ParameterFilterElement filterElem = null;
                int IsFilter = 0;
                foreach (Element elem in filter_list)
                {
                    // The filter name carries the text value directly after the prefix.
                    if (elem.Name == "梁类型颜色区分# -" + beam_type[i])
                    {
                        filterElem = elem as ParameterFilterElement;
                        IsFilter = 1;
                        break;
                    }
                }
                if (IsFilter == 0)
                {
                    filterElem = ParameterFilterElement.Create(doc, "梁类型颜色区分# -" + beam_type[i], cats);
                    filter_list.Add(filterElem);
                }

                List<FilterRule> rules = new List<FilterRule>();
                // A single case-sensitive equality rule on the type-name parameter; text needs no
                // tolerance band.
                rules.Add(ParameterFilterRuleFactory.CreateEqualsRule(beamTypeNameParaId, beam_type[i], true));
                filterElem.SetElementFilter(new ElementParameterFilter(rules));

                OverrideGraphicSettings OGSBeam = new OverrideGraphicSettings();
                OGSBeam.SetSurfaceForegroundPatternColor(color_group[i + 1]);
                OGSBeam.SetCutForegroundPatternColor(color_group[i + 1]);
                OGSBeam.SetCutLineColor(color_group[i + 1]);
                OGSBeam.SetProjectionLineColor(color_group[i + 1]);
                OGSBeam.SetCutForegroundPatternId(fillPattern.Id);
                OGSBeam.SetSurfaceForegroundPatternId(fillPattern.Id);
                doc.ActiveView.SetFilterOverrides(filterElem.Id, OGSBeam);
                doc.ActiveView.SetFilterVisibility(filterElem.Id, true);
            }

            // Names come back in colour order, so index k pairs with color_group[k + 1].
            return beam_type;
        }
        /// <summary>
        /// Colours beams in the active view by top elevation, counting only beams whose two end
        /// offsets are both near zero. Values are sorted ascending and returned in millimetres.
        /// </summary>
        public List<string> CheckBeamOffsetByColor_Rev(Document doc, Application app)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            IList<Element> filter_list = collector.OfClass(typeof(ParameterFilterElement)).ToElements();

            //获取实色填充
            collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(FillPatternElement));
            FillPatternElement fillPattern = collector.First(f => (f as FillPatternElement).GetFillPattern().IsSolidFill) as FillPatternElement;

            //获取梁种类的偏移量
            collector = new FilteredElementCollector(doc, doc.ActiveView.Id);
            List<double> beam_offset = new List<double>();
            collector.OfClass(typeof(FamilyInstance)).OfCategory(BuiltInCategory.OST_StructuralFraming);
            foreach (Element elem in collector)
            {
                // A beam is skipped when either end offset is more than 0.0001 ft from zero, for
                // example a start offset of 0.01 ft.
                if ((Math.Abs(elem.get_Parameter(BuiltInParameter.STRUCTURAL_BEAM_END0_ELEVATION).AsDouble()) > 0.0001) || (Math.Abs(elem.get_Parameter(BuiltInParameter.STRUCTURAL_BEAM_END1_ELEVATION).AsDouble()) > 0.0001))
                    continue;
                Parameter parameter = elem.get_Parameter(BuiltInParameter.STRUCTURAL_ELEVATION_AT_TOP);
                double temp = parameter.AsDouble();
                // Values merge only when exactly equal; no tolerance is applied here.
                if (!beam_offset.Contains(temp))
                    beam_offset.Add(temp);
            }
            beam_offset.Sort((a, b) =>
            {
                return a.CompareTo(b);
            });

            var color_group = PlugInCommonTool.GetColorGroup(beam_offset.Count, app.BackgroundColor);
            if (color_group == null)
            {
                TaskDialog.Show("提示", "种类数量超出范围，操作失败！");
                return new List<string>();
            }

            List<ElementId> cats = new List<ElementId>();
            cats.Add(new ElementId(BuiltInCategory.OST_StructuralFraming));
            ElementId paraId(BuiltInParameter para)
            {
                return new ElementId(para);
            }

            // The top elevation carries the value, and the two end offsets carry the level check.
            var beamAheightParaId = paraId(BuiltInParameter.STRUCTURAL_ELEVATION_AT_TOP);
            var beamBegheightParaId = paraId(BuiltInParameter.STRUCTURAL_BEAM_END0_ELEVATION);
            var beamEndheightParaId = paraId(BuiltInParameter.STRUCTURAL_BEAM_END1_ELEVATION);
            for (int i = 0; i < beam_offset.Count; i++)
            {
                ParameterFilterElement filterElem = null;
                int IsFilter = 0;
                foreach (Element elem in filter_list)
                {
                    if (elem.Name == "梁偏移颜色区分# -" + beam_offset[i].ToString())
                    {
                        filterElem = elem as ParameterFilterElement;
                        IsFilter = 1;
                        break;
                    }
                }
                if (IsFilter == 0)
                {
                    filterElem = ParameterFilterElement.Create(doc, "梁偏移颜色区分# -" + beam_offset[i].ToString(), cats);
                    filter_list.Add(filterElem);
                }

                List<FilterRule> rules = new List<FilterRule>();
                // The first pair bands the top elevation to ±0.001 ft around the value.
                rules.Add(ParameterFilterRuleFactory.CreateLessOrEqualRule(beamAheightParaId, beam_offset[i] + 0.001, 0));
                rules.Add(ParameterFilterRuleFactory.CreateGreaterOrEqualRule(beamAheightParaId, beam_offset[i] - 0.001, 0));
                // The remaining two pairs keep both end offsets within ±0.001 ft of zero, so the
                // filter only matches beams with no offset at either end.
                rules.Add(ParameterFilterRuleFactory.CreateLessOrEqualRule(beamBegheightParaId, 0.001, 0));
                rules.Add(ParameterFilterRuleFactory.CreateGreaterOrEqualRule(beamBegheightParaId, -0.001, 0));
                rules.Add(ParameterFilterRuleFactory.CreateLessOrEqualRule(beamEndheightParaId, 0.001, 0));
                rules.Add(ParameterFilterRuleFactory.CreateGreaterOrEqualRule(beamEndheightParaId, -0.001, 0));
                filterElem.SetElementFilter(new ElementParameterFilter(rules));

                OverrideGraphicSettings OGSBeam = new OverrideGraphicSettings();
                OGSBeam.SetSurfaceForegroundPatternColor(color_group[i + 1]);
                OGSBeam.SetCutForegroundPatternColor(color_group[i + 1]);
                OGSBeam.SetCutLineColor(color_group[i + 1]);
                OGSBeam.SetProjectionLineColor(color_group[i + 1]);
                OGSBeam.SetCutForegroundPatternId(fillPattern.Id);
                OGSBeam.SetSurfaceForegroundPatternId(fillPattern.Id);
                doc.ActiveView.SetFilterOverrides(filterElem.Id, OGSBeam);
                doc.ActiveView.SetFilterVisibility(filterElem.Id, true);
            }

            List<string> offsetList = new List<string>();
            for (int i = 0; i < beam_offset.Count; i++)
                offsetList.Add(UnitUtils.Convert(beam_offset[i], DisplayUnitType.DUT_DECIMAL_FEET, DisplayUnitType.DUT_MILLIMETERS).ToString());
            return offsetList;
        }
        /// <summary>
        /// Colours beams and floors together, so a beam top elevation and a floor offset with the
        /// same value share one colour. Beam values come first, then floor values, in collection
        /// order. The list is not sorted, so colours follow that order. Each value gets both a beam
        /// filter and a floor filter, under the same names the single-category methods use, so
        /// running this method rewrites those filters.
        /// </summary>
        public List<string> CheckBeamAndFloorOffsetByColor_Rev(Document doc, Application app)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            IList<Element> filter_list = collector.OfClass(typeof(ParameterFilterElement)).ToElements();

            //获取实色填充
            collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(FillPatternElement));
            FillPatternElement fillPattern = collector.First(f => (f as FillPatternElement).GetFillPattern().IsSolidFill) as FillPatternElement;

            //获取梁和楼板的偏移量
            collector = new FilteredElementCollector(doc, doc.ActiveView.Id);
            List<double> beamFloor_offset = new List<double>();
            collector.OfClass(typeof(FamilyInstance)).OfCategory(BuiltInCategory.OST_StructuralFraming);
            foreach (Element elem in collector)
            {
                if ((Math.Abs(elem.get_Parameter(BuiltInParameter.STRUCTURAL_BEAM_END0_ELEVATION).AsDouble()) > 0.0001) || (Math.Abs(elem.get_Parameter(BuiltInParameter.STRUCTURAL_BEAM_END1_ELEVATION).AsDouble()) > 0.0001))
                    continue;
                Parameter parameter = elem.get_Parameter(BuiltInParameter.STRUCTURAL_ELEVATION_AT_TOP);
                double temp = parameter.AsDouble();
                // Beam values merge only on exact equality.
                if (!beamFloor_offset.Contains(temp))
                    beamFloor_offset.Add(temp);
            }
            // Floors go into the same list. A floor offset equal to a beam value adds nothing, so
            // the two share one colour.
            collector = new FilteredElementCollector(doc, doc.ActiveView.Id);
            collector.OfClass(typeof(Floor));
            foreach (Element elem in collector)
            {
                Parameter parameter = elem.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM);
                double temp = parameter.AsDouble();
                if (!beamFloor_offset.Contains(temp))
                    beamFloor_offset.Add(temp);
            }

            // The colour count is the number of distinct values across both categories together.
            var color_group = PlugInCommonTool.GetColorGroup(beamFloor_offset.Count, app.BackgroundColor);
            if (color_group == null)
            {
                TaskDialog.Show("提示", "种类数量超出范围，操作失败！");
                return new List<string>();
            }

            // cats scopes the beam filters to structural framing, and cats2 below scopes the floor
            // filters to floors.
            List<ElementId> cats = new List<ElementId>();
            cats.Add(new ElementId(BuiltInCategory.OST_StructuralFraming));
            ElementId paraId(BuiltInParameter para)
            {
                return new ElementId(para);
            }

            var beamAheightParaId = paraId(BuiltInParameter.STRUCTURAL_ELEVATION_AT_TOP);
            var beamBegheightParaId = paraId(BuiltInParameter.STRUCTURAL_BEAM_END0_ELEVATION);
            var beamEndheightParaId = paraId(BuiltInParameter.STRUCTURAL_BEAM_END1_ELEVATION);
            List<ElementId> cats2 = new List<ElementId>();
            cats2.Add(new ElementId(BuiltInCategory.OST_Floors));
            var floorOffsetParaId = paraId(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM);
            // Every value gets both filters, even a value that came from only one category. A
            // filter with no matching elements colours nothing.
            for (int i = 0; i < beamFloor_offset.Count; i++)
            {
                {
                    ParameterFilterElement filterElem = null;
                    int IsFilter = 0;
                    foreach (Element elem in filter_list)
                    {
                        // This is the same name CheckBeamOffsetByColor_Rev uses, so a beam filter
                        // left by that method is reused and rewritten here.
                        if (elem.Name == "梁偏移颜色区分# -" + beamFloor_offset[i].ToString())
                        {
                            filterElem = elem as ParameterFilterElement;
                            IsFilter = 1;
                            break;
                        }
                    }
                    if (IsFilter == 0)
                    {
                        filterElem = ParameterFilterElement.Create(doc, "梁偏移颜色区分# -" + beamFloor_offset[i].ToString(), cats);
                        filter_list.Add(filterElem);
                    }

                    List<FilterRule> rules = new List<FilterRule>();
                    rules.Add(ParameterFilterRuleFactory.CreateLessOrEqualRule(beamAheightParaId, beamFloor_offset[i] + 0.001, 0));
                    rules.Add(ParameterFilterRuleFactory.CreateGreaterOrEqualRule(beamAheightParaId, beamFloor_offset[i] - 0.001, 0));
                    rules.Add(ParameterFilterRuleFactory.CreateLessOrEqualRule(beamBegheightParaId, 0.001, 0));
                    rules.Add(ParameterFilterRuleFactory.CreateGreaterOrEqualRule(beamBegheightParaId, -0.001, 0));
                    rules.Add(ParameterFilterRuleFactory.CreateLessOrEqualRule(beamEndheightParaId, 0.001, 0));
                    rules.Add(ParameterFilterRuleFactory.CreateGreaterOrEqualRule(beamEndheightParaId, -0.001, 0));
                    filterElem.SetElementFilter(new ElementParameterFilter(rules));

                    OverrideGraphicSettings OGS = new OverrideGraphicSettings();
                    OGS.SetSurfaceForegroundPatternColor(color_group[i + 1]);
                    OGS.SetCutForegroundPatternColor(color_group[i + 1]);
                    OGS.SetCutLineColor(color_group[i + 1]);
                    OGS.SetProjectionLineColor(color_group[i + 1]);
                    OGS.SetCutForegroundPatternId(fillPattern.Id);
                    OGS.SetSurfaceForegroundPatternId(fillPattern.Id);
                    doc.ActiveView.SetFilterOverrides(filterElem.Id, OGS);
                    doc.ActiveView.SetFilterVisibility(filterElem.Id, true);
                }

                {
                    ParameterFilterElement filterElem = null;
                    int IsFilter = 0;
                    foreach (Element elem in filter_list)
                    {
                        // This is the same name CheckFloorOffsetByColor_Rev uses, so its floor
                        // filter for this value is reused and rewritten.
                        if (elem.Name == "板偏移颜色区分# -" + beamFloor_offset[i].ToString())
                        {
                            filterElem = elem as ParameterFilterElement;
                            IsFilter = 1;
                            break;
                        }
                    }
                    if (IsFilter == 0)
                    {
                        filterElem = ParameterFilterElement.Create(doc, "板偏移颜色区分# -" + beamFloor_offset[i].ToString(), cats2);
                        filter_list.Add(filterElem);
                    }

                    List<FilterRule> rules = new List<FilterRule>();
                    rules.Add(ParameterFilterRuleFactory.CreateLessOrEqualRule(floorOffsetParaId, beamFloor_offset[i] + 0.001, 0));
                    rules.Add(ParameterFilterRuleFactory.CreateGreaterOrEqualRule(floorOffsetParaId, beamFloor_offset[i] - 0.001, 0));
                    filterElem.SetElementFilter(new ElementParameterFilter(rules));

                    OverrideGraphicSettings OGSFloor = new OverrideGraphicSettings();
                    // Both blocks read color_group[i + 1], which is what gives a beam and a floor
                    // at the same value one colour.
                    OGSFloor.SetSurfaceForegroundPatternColor(color_group[i + 1]);
                    OGSFloor.SetCutForegroundPatternColor(color_group[i + 1]);
                    OGSFloor.SetCutLineColor(color_group[i + 1]);
                    OGSFloor.SetProjectionLineColor(color_group[i + 1]);
                    OGSFloor.SetCutForegroundPatternId(fillPattern.Id);
                    OGSFloor.SetSurfaceForegroundPatternId(fillPattern.Id);
                    doc.ActiveView.SetFilterOverrides(filterElem.Id, OGSFloor);
                    doc.ActiveView.SetFilterVisibility(filterElem.Id, true);
                }
            }

            List<string> offsetList = new List<string>();
            // Values come back in millimetres, in the unsorted beam-then-floor order that the
            // colours follow.
            for (int i = 0; i < beamFloor_offset.Count; i++)
                offsetList.Add(UnitUtils.Convert(beamFloor_offset[i], DisplayUnitType.DUT_DECIMAL_FEET, DisplayUnitType.DUT_MILLIMETERS).ToString());
            return offsetList;
        }


    }
}

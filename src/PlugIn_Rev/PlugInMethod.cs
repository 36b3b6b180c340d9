/*
 * Colour-codes structural columns and walls in the active view by type, and fills floors in a
 * given view according to their height offset. Each of these works through parameter filters that
 * are looked up by a fixed name prefix plus a key, created if missing, and then given graphic
 * overrides. The file also finds the straight solid edge of an element that lies under a picked
 * point, and shifts straight beams sideways so that their nearest parallel edge meets a line.
 * Filter lookups start from every filter in the document, so repeated runs reuse and update the
 * same filters. Creating filters, setting overrides and moving elements all change the document,
 * so the caller must hold an open transaction.
 */
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ProjectPub_Rev;
using System.Windows.Forms;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Exceptions;
using System.Linq;
using Microsoft.Win32;
using Autodesk.Revit.DB.Analysis;
using System.Windows;
using System.Collections.Generic;
using System;
using Autodesk.Revit.ApplicationServices;
using System.IO;

namespace PlugIn_Rev
{
    public partial class PlugInMethod
    {
        /// <summary>
        /// 将当前视图中的柱按类型以颜色区分
        /// </summary>
        /// <returns>当前视图中柱的类型名列表</returns>
        public List<string> CheckColumnTypeByColor_Rev(Document doc, Autodesk.Revit.ApplicationServices.Application app)
        {
            // Every parameter filter in the document is read once here. The name lookup below
            // searches this list, so a matching filter from any view is reused rather than
            // duplicated.
            FilteredElementCollector elemcol = new FilteredElementCollector(doc);
            IList<Element> filterlist = elemcol.OfClass(typeof(ParameterFilterElement)).ToElements();
            FilteredElementCollector fpcol = new FilteredElementCollector(doc);
            fpcol.OfClass(typeof(FillPatternElement));
            // The first fill pattern that is a solid fill is used for every type. First throws
            // InvalidOperationException when the document holds no such pattern.
            FillPatternElement solidfp = fpcol.First
                (f => (f as FillPatternElement).GetFillPattern().IsSolidFill) as FillPatternElement;

            // The collector is rebuilt scoped to the active view, so only columns collected in
            // that view are colour-coded.
            elemcol = new FilteredElementCollector(doc, doc.ActiveView.Id);
            List<string> typenamelist = new List<string>();

            elemcol.OfClass(typeof(FamilyInstance)).OfCategory(BuiltInCategory.OST_StructuralColumns);
            foreach (Element elem in elemcol)
            {
                // For a family instance, Name gives its type name. Duplicates are dropped, so each
                // type appears once in the order first met, and that order fixes which colour each
                // type gets.
                string typename = elem.Name;
                if (!typenamelist.Contains(typename))
                    typenamelist.Add(typename);
            }

            // The type count and the background colour go to GetColorGroup. A null result is
            // treated as too many types.
            List<Color> colorgroup = PlugInCommonTool.GetColorGroup(typenamelist.Count, app.BackgroundColor);
            if (colorgroup == null)
            {
                // On null the user is told and an empty list is returned, before any filter is
                // created or changed.
                TaskDialog.Show("提示", "种类数量超出范围，操作失败！");
                return new List<string>();
            }

            List<ElementId> categories = new List<ElementId>();
            categories.Add(new ElementId(BuiltInCategory.OST_StructuralColumns));
            // The rule tests the built-in type name parameter, which holds the same text as the
            // names collected above.
            ElementId paraId = new ElementId(BuiltInParameter.ALL_MODEL_TYPE_NAME);
            for (int i = 0; i < typenamelist.Count;i++ )
            {
                ParameterFilterElement thefilter = null;
                int IsFilter = 0;
                foreach (Element e in filterlist)
                {
                    // A filter name is the column prefix plus the type name, so type "C1" maps to
                    // the prefix followed by "C1". That exact string is how later runs find the
                    // same filter.
                    if (e.Name == "柱类型颜色区分# -" + typenamelist[i])
                    {
                        thefilter = e as ParameterFilterElement;
                        IsFilter = 1;
                        break;
                    }
                }
                if (IsFilter == 0)
                {
                    thefilter = ParameterFilterElement.Create
                    (doc, "柱类型颜色区分# -" + typenamelist[i], categories);
                    // Appending the new filter keeps filterlist in step with the document within
                    // this call.
                    filterlist.Add(thefilter);
                }

                List<FilterRule> filterrules = new List<FilterRule>();
                // The equals rule compares against the type name exactly, with case-sensitive
                // matching from the true argument.
                filterrules.Add(ParameterFilterRuleFactory.CreateEqualsRule
                    (paraId, typenamelist[i], true));

                // Setting the element filter on every pass replaces whatever rule a reused filter
                // had, so it always ends up with this single type-name rule.
                thefilter.SetElementFilter(new ElementParameterFilter(filterrules));

                OverrideGraphicSettings overridesetting = new OverrideGraphicSettings();
                // Colours are read from index i + 1, so index 0 of colorgroup is never used. With
                // three types, entries 1, 2 and 3 are read, so the list must hold at least Count +
                // 1 colours.
                overridesetting.SetSurfaceForegroundPatternColor(colorgroup[i + 1]);
                overridesetting.SetCutForegroundPatternColor(colorgroup[i + 1]);
                overridesetting.SetCutLineColor(colorgroup[i + 1]);
                overridesetting.SetProjectionLineColor(colorgroup[i + 1]);
                // The solid pattern paired with the foreground colours fills cut and surface faces
                // fully in the type colour, not just the outlines.
                overridesetting.SetCutForegroundPatternId(solidfp.Id);
                overridesetting.SetSurfaceForegroundPatternId(solidfp.Id);
                // Overrides and visibility are set on the active view only. Other views that use
                // the same filter keep their own settings.
                doc.ActiveView.SetFilterOverrides(thefilter.Id, overridesetting);
                doc.ActiveView.SetFilterVisibility(thefilter.Id, true);
            }

            // The returned names are in the order the colours were applied, so entry i pairs with
            // colorgroup[i + 1].
            return typenamelist;
        }
        /// <summary>
        /// Follows the same steps as the column method, but for Wall elements and the walls
        /// category. It uses its own name prefix, so wall and column filters never share a name.
        /// </summary>
        public List<string> CheckWallTypeByColor_Rev(Document doc, Autodesk.Revit.ApplicationServices.Application app)
        {
            FilteredElementCollector elemcol = new FilteredElementCollector(doc);
            IList<Element> filterlist = elemcol.OfClass(typeof(ParameterFilterElement)).ToElements();
            FilteredElementCollector fpcol = new FilteredElementCollector(doc);
            fpcol.OfClass(typeof(FillPatternElement));
            FillPatternElement solidfp = fpcol.First
                (f => (f as FillPatternElement).GetFillPattern().IsSolidFill) as FillPatternElement;

            elemcol = new FilteredElementCollector(doc, doc.ActiveView.Id);
            List<string> typenamelist = new List<string>();

            // Only wall instances in the active view are collected. Two walls of one type yield
            // one entry, because duplicate names are skipped below.
            elemcol.OfClass(typeof(Wall));
            foreach (Element elem in elemcol)
            {
                string typename = elem.Name;
                if (!typenamelist.Contains(typename))
                    typenamelist.Add(typename);
            }

            // A null colour list aborts before any filter is touched, and an empty list is
            // returned.
            List<Color> colorgroup = PlugInCommonTool.GetColorGroup(typenamelist.Count, app.BackgroundColor);
            if (colorgroup == null)
            {
                TaskDialog.Show("提示", "种类数量超出范围，操作失败！");
                return new List<string>();
            }

            List<ElementId> categories = new List<ElementId>();
            categories.Add(new ElementId(BuiltInCategory.OST_Walls));
            ElementId paraId = new ElementId(BuiltInParameter.ALL_MODEL_TYPE_NAME);
            for (int i = 0; i < typenamelist.Count; i++)
            {
                ParameterFilterElement thefilter = null;
                int IsFilter = 0;
                foreach (Element e in filterlist)
                {
                    // The name match uses the wall prefix plus the type name, the same string used
                    // to create the filter below.
                    if (e.Name == "墙类型颜色区分# -" + typenamelist[i])
                    {
                        thefilter = e as ParameterFilterElement;
                        IsFilter = 1;
                        break;
                    }
                }
                if (IsFilter == 0)
                {
                    thefilter = ParameterFilterElement.Create
                    (doc, "墙类型颜色区分# -" + typenamelist[i], categories);
                    filterlist.Add(thefilter);
                }

                List<FilterRule> filterrules = new List<FilterRule>();
                filterrules.Add(ParameterFilterRuleFactory.CreateEqualsRule
                    (paraId, typenamelist[i], true));

                // A reused wall filter has its rule reset to this one type-name equality.
                thefilter.SetElementFilter(new ElementParameterFilter(filterrules));

                OverrideGraphicSettings overridesetting = new OverrideGraphicSettings();
                // Wall colours also start at index 1, so for n types entries 1 to n are read.
                overridesetting.SetSurfaceForegroundPatternColor(colorgroup[i+1]);
                overridesetting.SetCutForegroundPatternColor(colorgroup[i + 1]);
                overridesetting.SetCutLineColor(colorgroup[i + 1]);
                overridesetting.SetProjectionLineColor(colorgroup[i + 1]);
                overridesetting.SetCutForegroundPatternId(solidfp.Id);
                overridesetting.SetSurfaceForegroundPatternId(solidfp.Id);
                // Overrides and visibility land on the active view only.
                doc.ActiveView.SetFilterOverrides(thefilter.Id, overridesetting);
                doc.ActiveView.SetFilterVisibility(thefilter.Id, true);
            }

            return typenamelist;
        }
        /// <summary>
        /// Fills floors by height offset in the given view. FloorOffsetList holds offsets in feet,
        /// and patnameList[i] names the pattern for FloorOffsetList[i], so patnameList must be at
        /// least as long as FloorOffsetList.
        /// </summary>
        public void FillFloorForOffset_Rev(Document doc, Autodesk.Revit.ApplicationServices.Application app, Autodesk.Revit.DB.View view,
            List<double> FloorOffsetList, List<string> patnameList)
        {
            FilteredElementCollector elemcol = new FilteredElementCollector(doc);
            IList<Element> filterlist = elemcol.OfClass(typeof(ParameterFilterElement)).ToElements();

            // Each offset is converted from feet to millimetres and turned into text, which is the
            // suffix used in filter names. For example, 1.0 ft gives "304.8".
            List<string> filloffsetlist = new List<string>();
            foreach (double off in FloorOffsetList)
                filloffsetlist.Add(UnitUtils.Convert(off,
                 DisplayUnitType.DUT_DECIMAL_FEET,
                 DisplayUnitType.DUT_MILLIMETERS).ToString());
            // Filters on this view that carry the floor prefix but whose suffix is no longer among
            // the current offsets are removed, so dropped offsets stop showing. Filters without
            // the prefix are left alone.
            foreach (ElementId eid in view.GetFilters())
            {
                Element tempelem = doc.GetElement(eid);
                if (tempelem.Name.Contains("板偏移填充# - "))
                    if (!filloffsetlist.Contains(tempelem.Name.Replace("板偏移填充# - ", "")))
                        try
                        {
                            // A failing removal is swallowed, so the remaining filters are still
                            // checked.
                            view.RemoveFilter(eid);
                        }
                        catch { }
            }

            for (int i = 0; i < FloorOffsetList.Count; i++)
            {
                // The no-fill marker means the filter for this offset is taken off the view and
                // nothing is applied. The filter element itself stays in the document.
                if (patnameList[i] == "<无填充>")
                {
                    // 若填充为无填充，则把选中偏移的过滤器移除并跳过以下程序
                    foreach (Element e in filterlist)
                    {
                        if (e.Name == "板偏移填充# - " +
                            UnitUtils.Convert(FloorOffsetList[i],
                            DisplayUnitType.DUT_DECIMAL_FEET,
                            DisplayUnitType.DUT_MILLIMETERS).ToString())
                        {
                            try
                            {
                                view.RemoveFilter(e.Id);
                            }
                            catch
                            {
                                // Both paths leave the loop after the first name match, whether or
                                // not the removal threw.
                                break;
                            }
                            break;
                        }
                    }
                }
                else
                {
                    // The pattern is looked up by exact name among drafting fill patterns.
                    FillPatternElement fillpattern = FillPatternElement.GetFillPatternElementByName
                        (doc, FillPatternTarget.Drafting, patnameList[i]);

                    List<ElementId> categories = new List<ElementId>();
                    categories.Add(new ElementId(BuiltInCategory.OST_Floors));
                    // Floors are matched on their height-offset-from-level parameter, which is in
                    // feet like FloorOffsetList.
                    ElementId paraId = new ElementId(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM);

                    ParameterFilterElement thefilter = null;
                    int IsFilter = 0;
                    foreach (Element e in filterlist)
                    {
                        // The lookup builds the same millimetre text as above, so one offset maps
                        // to one filter across runs.
                        if (e.Name == "板偏移填充# - " +
                            UnitUtils.Convert(FloorOffsetList[i],
                            DisplayUnitType.DUT_DECIMAL_FEET,
                            DisplayUnitType.DUT_MILLIMETERS).ToString())
                        {
                            thefilter = e as ParameterFilterElement;
                            IsFilter = 1;
                            break;
                        }
                    }
                    if (IsFilter == 0)
                    {
                        thefilter = ParameterFilterElement.Create
                        (doc, "板偏移填充# - " +
                            UnitUtils.Convert(FloorOffsetList[i],
                            DisplayUnitType.DUT_DECIMAL_FEET,
                            DisplayUnitType.DUT_MILLIMETERS).ToString(), categories);
                        filterlist.Add(thefilter);
                    }

                    List<FilterRule> filterrules = new List<FilterRule>();
                    // Together the two rules accept offsets within 0.001 ft, about 0.3 mm, either
                    // side. Offset 1.0 ft matches floors from 0.999 to 1.001 ft. The epsilon
                    // argument is 0.00, so all tolerance comes from the widened bounds.
                    filterrules.Add(ParameterFilterRuleFactory.CreateLessOrEqualRule(
                        paraId, FloorOffsetList[i] + 0.001, 0.00));
                    filterrules.Add(ParameterFilterRuleFactory.CreateGreaterOrEqualRule(
                        paraId, FloorOffsetList[i] - 0.001, 0.00));

                    // A reused filter has its rules replaced by this range on every call.
                    thefilter.SetElementFilter(new ElementParameterFilter(filterrules));

                    OverrideGraphicSettings overridesetting = new OverrideGraphicSettings();
                    overridesetting.SetCutForegroundPatternId(fillpattern.Id);
                    // Cut and surface patterns use a fixed grey of 180, 180, 180, and the floors
                    // are also drawn halftone.
                    overridesetting.SetCutForegroundPatternColor(new Autodesk.Revit.DB.Color(180, 180, 180));
                    overridesetting.SetSurfaceForegroundPatternId(fillpattern.Id);
                    overridesetting.SetSurfaceForegroundPatternColor(new Autodesk.Revit.DB.Color(180, 180, 180));
                    overridesetting.SetHalftone(true);
                    // Overrides are set on the view passed in, which need not be the active view.
                    view.SetFilterOverrides(thefilter.Id, overridesetting);
                    view.SetFilterVisibility(thefilter.Id, true);
                }

            }

        }
        /// <summary>
        /// Returns a straight solid edge of elem whose ends, after LetPointForm3Dto2D, pass the
        /// Is2DPointAt2DLine test with selectedP. Solids held directly by the element are tried
        /// first, then solids inside geometry instances. The edge is rebuilt from converted
        /// endpoints, and null means no edge matched.
        /// </summary>
        public Line GetLineFromPointAtBeamWallCol_Rev(Document doc,XYZ selectedP,Element elem)
        {
            Line line = null;
            Options op = new Options();
            // References are not needed, because only edge curves are read.
            op.ComputeReferences = false;
            int solve = 0;
            GeometryElement geoele = elem.get_Geometry(op);
            foreach (GeometryObject go in geoele)
            {
                Solid solid = go as Solid;
                if (solid == null)
                    continue;
                // Solids with no volume are skipped, so only real bodies supply edges.
                if (solid.Volume <= 0)
                    continue;
                {
                    foreach (Edge ed in solid.Edges)
                    {
                        Curve cur = ed.AsCurve();
                        if (!(cur is Line))
                            continue;
                        // Both signs are tested, because an edge's direction follows its own
                        // start-to-end order.
                        if ((cur as Line).Direction.Normalize().IsAlmostEqualTo 
                            (doc.ActiveView.ViewDirection) ||
                            (cur as Line).Direction.Normalize().IsAlmostEqualTo
                            (-doc.ActiveView.ViewDirection)) //去掉轴对象在视图下只是“一个点”的情况
                            continue;
                        
                        // Both endpoints are converted the same way before the test, so they are
                        // compared in the same form as selectedP.
                        XYZ orignP = PlugInCommonTool.LetPointForm3Dto2D(cur.GetEndPoint(0));
                        XYZ offsetP = PlugInCommonTool.LetPointForm3Dto2D(cur.GetEndPoint(1));
                        if (PlugInCommonTool.Is2DPointAt2DLine(selectedP, orignP, offsetP))
                        {
                            line = ed.AsCurve() as Line;
                            solve = 1;
                            break;
                        }
                    }
                    // The solve flag also ends the outer loop, so the first matching edge among
                    // directly held solids wins.
                    if (solve == 1)
                        break;
                }
            }
            // The fallback runs only when no directly held solid matched, which covers elements
            // whose solids sit inside a GeometryInstance.
            if (line == null)
            {
                foreach (GeometryObject go in geoele)
                {
                    if (go is GeometryInstance)
                    {
                        GeometryInstance geoins = go as GeometryInstance;
                        // GetInstanceGeometry returns the instance's geometry placed in model
                        // coordinates, so its edges compare with the same points as above.
                        GeometryElement geoeleins = geoins.GetInstanceGeometry();
                        foreach (GeometryObject goo in geoeleins)
                        {
                            Solid solid = goo as Solid;
                            if (solid == null)
                                continue;
                            if (solid.Volume <= 0)
                                continue;
                            {
                                foreach (Edge ed in solid.Edges)
                                {
                                    Curve cur = ed.AsCurve();
                                    if (!(cur is Line))
                                        continue;
                                    Line ln = cur as Line;
                                    XYZ orignP = PlugInCommonTool.LetPointForm3Dto2D(ln.GetEndPoint(0));
                                    XYZ offsetP = PlugInCommonTool.LetPointForm3Dto2D(ln.GetEndPoint(1));
                                    if (ln.Direction.Normalize().IsAlmostEqualTo
                                        (doc.ActiveView.ViewDirection) ||
                                        ln.Direction.Normalize().IsAlmostEqualTo
                                        (-doc.ActiveView.ViewDirection))
                                        continue; //去掉轴对象在视图下只是“一个点”的情况
                                    
                                    if (PlugInCommonTool.Is2DPointAt2DLine(selectedP, orignP, offsetP))
                                    {
                                        line = ln;
                                        solve = 1;
                                        // This break leaves only the edge loop. Scanning continues
                                        // through later solids and instances, so a later matching
                                        // edge replaces line.
                                        break;
                                    }
                                    
                                }
                            }
                        }
                    }
                }
            }

            // The result is rebuilt from converted endpoints, so the caller gets a line in the
            // same form as the points it was tested against.
            if (line != null)
                line = Line.CreateBound
                    (PlugInCommonTool.LetPointForm3Dto2D(line.GetEndPoint(0)),
                    PlugInCommonTool.LetPointForm3Dto2D(line.GetEndPoint(1)));
            return line;
        }

        /// <summary>
        /// For each selected beam whose location line is parallel to alignline, finds the edge of a
        /// horizontal face that is parallel to the line and nearest to it. The beam is then moved
        /// by that distance so the edge reaches the line. Beams that are curved, not parallel, or
        /// have no qualifying edge are left unmoved.
        /// </summary>
        public void AlignBeamToLine_Rev(Document doc,List<Element> selectedbeamList, Line alignline)
        {
            
            Options op = new Options();
            op.ComputeReferences = false;
            // Geometry is read as the active view shows it.
            op.View = doc.ActiveView;

            foreach (Element elem in selectedbeamList)
            {
                // The location is cast to LocationCurve, and beams whose location curve is not a
                // line are skipped.
                if (!((elem.Location as LocationCurve).Curve is Line))
                    continue;
                // Direction is checked both ways, so beams drawn in either direction count as
                // parallel.
                if (!((elem.Location as LocationCurve).Curve as Line).Direction.Normalize().IsAlmostEqualTo(alignline.Direction.Normalize()) &&
                    !((elem.Location as LocationCurve).Curve as Line).Direction.Normalize().IsAlmostEqualTo(-alignline.Direction.Normalize()))
                    continue;
                                
                XYZ starpoint = PlugInCommonTool.LetPointForm3Dto2D((elem.Location as LocationCurve).Curve.GetEndPoint(0));
                XYZ endpoint = PlugInCommonTool.LetPointForm3Dto2D((elem.Location as LocationCurve).Curve.GetEndPoint(1));
                Line beamline = Line.CreateBound(starpoint, endpoint);

                // k holds the smallest distance found so far. If it is still 999999 after both
                // scans, no edge qualified and the beam is skipped.
                double k = 999999;
                XYZ optimizepoint = null;
                GeometryElement geometry = elem.get_Geometry(op);
                Transform tran = (elem as FamilyInstance).GetTransform();//被连接或剪切的梁没有 GeometryInstance，取实例自身的变换
                // Any GeometryInstance's transform replaces the default. When several exist, the
                // last one met wins.
                foreach (GeometryObject geoobj in geometry)
                    if (geoobj is GeometryInstance)
                        tran = (geoobj as GeometryInstance).Transform;
                // The original family geometry, which has no joins or cuts, is moved to the
                // instance position, so the faces below describe the full beam section.
                geometry = (elem as FamilyInstance).GetOriginalGeometry(op).GetTransformed(tran);
                int isgeosolid = 0;
                foreach (GeometryObject geoobj in geometry)
                {
                    Solid solid = geoobj as Solid;
                    if (solid == null)
                        continue;
                    if (solid.Volume <= 0)
                        continue;
                    isgeosolid = 1;
                    foreach (Face fa in solid.Faces)
                    {
                        // The normal is taken at UV(0,0). Only faces pointing straight up or down,
                        // whose first loop has at least four curves, pass this test.
                        XYZ facenormal = fa.ComputeNormal(new UV()).Normalize();
                        if (!(facenormal.IsAlmostEqualTo(new XYZ(0, 0, 1)) ||
                            facenormal.IsAlmostEqualTo(new XYZ(0, 0, -1))) ||
                            fa.GetEdgesAsCurveLoops().First().Count() < 4)
                            continue;
                        foreach (Curve cur in fa.GetEdgesAsCurveLoops().First())
                        {
                            XYZ tpoint = PlugInCommonTool.LetPointForm3Dto2D(cur.GetEndPoint(0));
                            XYZ tpoint1 = PlugInCommonTool.LetPointForm3Dto2D(cur.GetEndPoint(1));
                            XYZ tvector = (tpoint1 - tpoint).Normalize();
                            // Only edges parallel to the line are measured. For those, the
                            // distance from the start point equals the distance from any point on
                            // the edge.
                            if (tvector.IsAlmostEqualTo(alignline.Direction.Normalize()) ||
                                tvector.IsAlmostEqualTo(-alignline.Direction.Normalize()))
                                if (PlugInCommonTool.GetDistanceFromPointToLine(tpoint,
                                    PlugInCommonTool.LetPointForm3Dto2D(alignline.GetEndPoint(0)),
                                    PlugInCommonTool.LetPointForm3Dto2D(alignline.GetEndPoint(1))) < k)
                                {
                                    k = PlugInCommonTool.GetDistanceFromPointToLine(tpoint,
                                        PlugInCommonTool.LetPointForm3Dto2D(alignline.GetEndPoint(0)),
                                        PlugInCommonTool.LetPointForm3Dto2D(alignline.GetEndPoint(1)));
                                    // The midpoint of the nearest edge is kept to decide later
                                    // which side of the line the beam lies on.
                                    optimizepoint = (tpoint + tpoint1) / 2;

                                }
                        }
                        // This break stops after the first horizontal face that passes the test,
                        // so only one such face per solid is measured.
                        break;
                    }

                }

                if (isgeosolid == 0)   //有单位化族面没有solid
                    foreach (GeometryObject geoobj in geometry)
                    {
                        // The fallback applies the same face and edge test to solids inside
                        // geometry instances of the transformed geometry.
                        if (geoobj is GeometryInstance)
                        {
                            GeometryInstance geoobj2 = geoobj as GeometryInstance;
                            tran = geoobj2.Transform;
                            GeometryElement geometryele = geoobj2.GetInstanceGeometry();
                            foreach (GeometryObject geoobj3 in geometryele)
                            {
                                Solid solid = geoobj3 as Solid;
                                if (solid == null)
                                    continue;
                                if (solid.Volume <= 0)
                                    continue;
                                foreach (Face fa in solid.Faces)
                                {
                                    XYZ facenormal = fa.ComputeNormal(new UV()).Normalize();
                                    if (!(facenormal.IsAlmostEqualTo(new XYZ(0, 0, 1)) ||
                                        facenormal.IsAlmostEqualTo(new XYZ(0, 0, -1))) ||
                                        fa.GetEdgesAsCurveLoops().First().Count() < 4)
                                        continue;
                                    foreach (Curve cur in fa.GetEdgesAsCurveLoops().First())
                                    {
                                        XYZ tpoint = PlugInCommonTool.LetPointForm3Dto2D(cur.GetEndPoint(0));
                                        XYZ tpoint1 = PlugInCommonTool.LetPointForm3Dto2D(cur.GetEndPoint(1));
                                        XYZ tvector = (tpoint1 - tpoint).Normalize();
                                        if (tvector.IsAlmostEqualTo(alignline.Direction.Normalize()) ||
                                            tvector.IsAlmostEqualTo(-alignline.Direction.Normalize()))
                                            if (PlugInCommonTool.GetDistanceFromPointToLine(tpoint,
                                                PlugInCommonTool.LetPointForm3Dto2D(alignline.GetEndPoint(0)),
                                                PlugInCommonTool.LetPointForm3Dto2D(alignline.GetEndPoint(1))) < k)
                                            {
                                                k = PlugInCommonTool.GetDistanceFromPointToLine(tpoint,
                                                    PlugInCommonTool.LetPointForm3Dto2D(alignline.GetEndPoint(0)),
                                                    PlugInCommonTool.LetPointForm3Dto2D(alignline.GetEndPoint(1)));
                                                optimizepoint = (tpoint + tpoint1) / 2;

                                            }
                                    }
                                    // As above, only the first qualifying horizontal face of each
                                    // solid is measured.
                                    break;
                                }
                            }
                        }
                    }


                // A beam with no qualifying edge is left where it is.
                if (k == 999999)
                    continue;
                // The move direction comes from GetVerticalDir of the line direction. It is
                // flipped when DianCheng of it with midpoint minus optimizepoint is negative.
                XYZ vec1 = PlugInCommonTool.GetVerticalDir(alignline.Direction,1).Normalize();
                XYZ midpoint = (alignline.GetEndPoint(0) + alignline.GetEndPoint(1)) / 2;
                if (PlugInCommonTool.DianCheng(vec1, midpoint - optimizepoint)<0)
                    vec1 = -vec1;
                // The whole beam moves by k along vec1, keeping its length and direction. An edge
                // 0.5 ft from the line gives a 0.5 ft shift.
                elem.Location.Move(vec1*k);

            }

        }


    }
}

/*
 * Finds structural elements in a Revit document by level and by a plan rectangle, and colors
 * floors by type through view filters. The five collector builders return an unrun
 * FilteredElementCollector whose element-id rule compares one level parameter with the given
 * level's Id. The four rectangle selectors first keep elements whose level parameter points to a
 * level whose name is in the given list. They then keep only elements whose solid edges,
 * tessellated into points, all pass PlugInCommonTool.IsPointInQuadrilateral against a rectangle
 * built from two corners. The filter methods find ParameterFilterElement objects by a substring of
 * their name and delete them, detach them from a view, or reuse or create one per floor type and
 * color it in the active view.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.ApplicationServices;
using ProjectPub_Rev;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;
using Autodesk.Revit.UI;

namespace PlugIn_Rev
{
    public partial class PlugInMethod
    {
        //窗口Over
        /// <summary>
        /// 窗口响应
        /// </summary>
        /// <returns></returns>
        [DllImport("user32.dll")]
        public static extern IntPtr GetActiveWindow();

        /// <summary>
        /// 窗口激活
        /// </summary>
        /// <param name="hwnd"></param>
        /// <returns></returns>
        [DllImport("user32.dll")]
        public static extern IntPtr SetActiveWindow(IntPtr hwnd);

        /// <summary>
        /// 获取指定标高上的梁的collector
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        public FilteredElementCollector GetBeamCollectorByLevel_Rev(Document doc, Level level)
        {
            //建立过滤器
            ParameterValueProvider ParaPvdByLevel = new ParameterValueProvider(new ElementId((int)BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM));
            // Paired with FilterElementIdRule, this equality evaluator compares the ElementId
            // stored in the parameter with the level's Id, so a match means the same level
            // element, not just a level with the same name.
            FilterNumericRuleEvaluator FilevElequals = new FilterNumericEquals();
            // Beams are tied to a level only through INSTANCE_REFERENCE_LEVEL_PARAM, so the level
            // that counts is the one stored there, not the height where the beam's geometry sits.
            FilterRule RuleByLevel = new FilterElementIdRule(ParaPvdByLevel, FilevElequals, level.Id);
            ElementParameterFilter FilterByLevel = new ElementParameterFilter(RuleByLevel);

            //收集
            FilteredElementCollector CollBeamByLevel = new FilteredElementCollector(doc);
            // OfCategory and OfClass are quick filters that narrow the set to structural framing
            // family instances before the parameter filter runs; nothing is iterated here.
            CollBeamByLevel.OfCategory(BuiltInCategory.OST_StructuralFraming).OfClass(typeof(FamilyInstance)).WherePasses(FilterByLevel);

            // Returned unrun: the query executes only when the caller iterates, counts or converts
            // the collector.
            return CollBeamByLevel;
        }

        /// <summary>
        /// 获取指定标高上的柱子的collector
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        public FilteredElementCollector GetColumnCollectorByLevel_Rev(Document doc, Level level)
        {
            //建立过滤器
            ParameterValueProvider ParaPvdByLevel = new ParameterValueProvider(new ElementId((int)BuiltInParameter.FAMILY_BASE_LEVEL_PARAM));
            // Columns are matched on FAMILY_BASE_LEVEL_PARAM, so only the base level counts; a
            // column whose base sits on a lower level does not match even if it reaches the given
            // one.
            FilterNumericRuleEvaluator FilevElequals = new FilterNumericEquals();
            FilterRule RuleByLevel = new FilterElementIdRule(ParaPvdByLevel, FilevElequals, level.Id);
            ElementParameterFilter FilterByLevel = new ElementParameterFilter(RuleByLevel);

            //收集
            FilteredElementCollector CollColumnByLevel = new FilteredElementCollector(doc);
            // Only structural columns are collected; other column categories are not part of
            // OST_StructuralColumns.
            CollColumnByLevel.OfCategory(BuiltInCategory.OST_StructuralColumns).OfClass(typeof(FamilyInstance)).WherePasses(FilterByLevel);

            // Returned unrun, like the beam collector.
            return CollColumnByLevel;
        }

        /// <summary>
        /// 获取指定标高上的墙的collector
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        public FilteredElementCollector GetWallCollectorByLevel_Rev(Document doc, Level level)
        {
            //建立过滤器
            ParameterValueProvider ParaPvdByLevel = new ParameterValueProvider(new ElementId((int)BuiltInParameter.WALL_HEIGHT_TYPE));
            // Walls are compared on WALL_HEIGHT_TYPE rather than on a base-level parameter, so the
            // given level must be the one stored in that parameter.
            FilterNumericRuleEvaluator FilevElequals = new FilterNumericEquals();
            FilterRule RuleByLevel = new FilterElementIdRule(ParaPvdByLevel, FilevElequals, level.Id);
            ElementParameterFilter FilterByLevel = new ElementParameterFilter(RuleByLevel);

            //收集
            FilteredElementCollector CollWallByLevel = new FilteredElementCollector(doc);
            // No category filter is applied, so every element of class Wall is a candidate,
            // structural or not.
            CollWallByLevel.OfClass(typeof(Wall)).WherePasses(FilterByLevel);

            return CollWallByLevel;
        }

        /// <summary>
        /// 获取指定标高上的楼板的collecotr
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        public FilteredElementCollector GetFloorCollectorByLevel_Rev(Document doc, Level level)
        {
            //建立过滤器
            ParameterValueProvider ParaPvdByLevel = new ParameterValueProvider(new ElementId((int)BuiltInParameter.LEVEL_PARAM));
            // Floors are compared on LEVEL_PARAM, the level the floor is hosted on.
            FilterNumericRuleEvaluator FilevElequals = new FilterNumericEquals();
            FilterRule RuleByLevel = new FilterElementIdRule(ParaPvdByLevel, FilevElequals, level.Id);
            ElementParameterFilter FilterByLevel = new ElementParameterFilter(RuleByLevel);

            //收集
            FilteredElementCollector CollFloorByLevel = new FilteredElementCollector(doc);
            // Only class Floor is collected; floors are not further narrowed by category.
            CollFloorByLevel.OfClass(typeof(Floor)).WherePasses(FilterByLevel);

            return CollFloorByLevel;
        }

        //变更(基础)
        /// <summary>
        /// 获取指定标高上的基础的collecotr
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        public FilteredElementCollector GetFoundationCollectorByLevel_Rev(Document doc, Level level)
        {
            //建立过滤器
            ParameterValueProvider ParaPvdByLevel = new ParameterValueProvider(new ElementId((int)BuiltInParameter.SCHEDULE_BASE_LEVEL_PARAM));
            // Foundations are compared on SCHEDULE_BASE_LEVEL_PARAM rather than on the parameters
            // used for beams or columns.
            FilterNumericRuleEvaluator FilevElequals = new FilterNumericEquals();
            FilterRule RuleByLevel = new FilterElementIdRule(ParaPvdByLevel, FilevElequals, level.Id);
            ElementParameterFilter FilterByLevel = new ElementParameterFilter(RuleByLevel);

            //收集
            FilteredElementCollector CollFoundationByLevel = new FilteredElementCollector(doc);
            // The order of OfClass and OfCategory does not change the result; both quick filters
            // must pass.
            CollFoundationByLevel.OfClass(typeof(FamilyInstance)).OfCategory(BuiltInCategory.OST_StructuralFoundation).WherePasses(FilterByLevel);
            // Returned unrun, so each iteration by the caller queries the document again.
            return CollFoundationByLevel;
        }

        /// <summary>
        /// 框选梁,并按标高过滤
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="minp"></param>
        /// <param name="maxp"></param>
        /// <param name="levnameList"></param>
        /// <param name="sel"></param>
        /// <returns></returns>
        //变更(返回值为列表)
        public List<Element> SelectBeamByRect_Rev(Document doc, XYZ minp, XYZ maxp, List<string> levnameList, Selection sel)
        {
            // Holds the beams that pass both the level check and the rectangle check; an empty
            // list means none passed.
            List<Element> list = new List<Element>();

            //获取options
            Options opt = new Options();
            // Geometry is read only for edge coordinates, so references are not computed.
            opt.ComputeReferences = false;

            //做出矩形区域
            XYZ pt1 = minp;
            // Corners are laid out in order around the rectangle; with minp (0,0) and maxp (10,5)
            // the four points are (0,0), (10,0), (10,5), (0,5). Only pt2 and pt4 get Z 0; pt1 and
            // pt3 keep the Z of the inputs.
            XYZ pt2 = new XYZ(maxp.X, minp.Y, 0);
            XYZ pt3 = maxp;
            XYZ pt4 = new XYZ(minp.X, maxp.Y, 0);


            //标高过滤（指定标高）
            List<FamilyInstance> targetbeam = new List<FamilyInstance>();
            FilteredElementCollector allbeam = new FilteredElementCollector(doc);
            // All structural framing instances are read here; the level choice is made by name
            // below, not by the Id rule of the collector builder.
            allbeam.OfCategory(BuiltInCategory.OST_StructuralFraming).OfClass(typeof(FamilyInstance));
            foreach (Element element in allbeam)
            {
                // The reference level parameter holds an ElementId, which is turned back into the
                // level element so its name can be compared.
                Element elementlev = doc.GetElement(element.get_Parameter(BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM).AsElementId());
                // An empty or invalid level Id gives no element, and such beams are skipped.
                if (elementlev == null)
                {
                    continue;
                }
                // The name must equal one entry exactly; List.Contains uses case-sensitive string
                // equality, and duplicate names in the list change nothing.
                if (!levnameList.Contains(elementlev.Name))
                {
                    continue;
                }
                targetbeam.Add(element as FamilyInstance);
            }

            //框选
            foreach (Element element in targetbeam)
            {
                // Stays 1 only while every tested point lies inside the rectangle; one outside
                // point sets it to 0 for the whole element.
                int isPassedRect = 1;
                //做包围检验
                int isSolid = 0;
                // Geometry is read once and walked again in the second pass below when no solid is
                // found at the top level.
                GeometryElement geoele = element.get_Geometry(opt);
                // First pass: solids that sit directly in the element's geometry.
                foreach (GeometryObject geoobj in geoele)
                {
                    Solid solid = geoobj as Solid;
                    if (solid == null)
                    {
                        continue;
                    }
                    // Zero-volume solids carry no shape and are skipped so they neither count as a
                    // solid nor fail the test.
                    if (solid.Volume <= 0)
                    {
                        continue;
                    }
                    // Marks that at least one real solid was found, which both skips the second
                    // pass and is required before the beam can be added.
                    isSolid = 1;
                    // Every edge of the solid is tessellated, so curved edges are tested at
                    // several points, not just at their ends.
                    foreach (Edge edge in solid.Edges)
                    {
                        Curve curve = edge.AsCurve();
                        {
                            //  检查曲线上各点是否都在矩形内
                            foreach (XYZ p in curve.Tessellate())
                            {
                                // A single point outside the rectangle rejects the whole beam.
                                if (!PlugInCommonTool.IsPointInQuadrilateral(p, pt1, pt2, pt3, pt4))
                                {
                                    isPassedRect = 0;
                                    break;
                                }
                            }

                            // The breaks at each level carry the failure out of the point, edge
                            // and solid loops at once.
                            if (isPassedRect == 0)
                            {
                                break;
                            }
                        }
                    }
                    if (isPassedRect == 0)
                    {
                        break;
                    }
                }

                //过滤空solid
                if (isSolid == 0)
                {
                    // Second pass, used only when no top-level solid exists: family geometry
                    // nested in a GeometryInstance is searched instead.
                    foreach (GeometryObject geoobj in geoele)
                    {
                        if (geoobj is GeometryInstance)
                        {
                            GeometryInstance geoinstance = geoobj as GeometryInstance;
                            // GetInstanceGeometry gives the nested geometry already placed in
                            // model coordinates, so its points can be compared directly with the
                            // rectangle.
                            GeometryElement eleinstance = geoinstance.GetInstanceGeometry();
                            foreach (GeometryObject geoobj1 in eleinstance)
                            {
                                Solid solid = geoobj1 as Solid;
                                if (solid == null)
                                {
                                    continue;
                                }
                                if (solid.Volume <= 0)
                                {
                                    continue;
                                }
                                // Same rule as the first pass: a positive-volume nested solid
                                // counts as found.
                                isSolid = 1;
                                foreach (Edge edge in solid.Edges)
                                {
                                    Curve curve = edge.AsCurve();
                                    {
                                        //  检查曲线上各点是否都在矩形内
                                        foreach (XYZ p in curve.Tessellate())
                                        {
                                            if (!PlugInCommonTool.IsPointInQuadrilateral(p, pt1, pt2, pt3, pt4))
                                            {
                                                isPassedRect = 0;
                                                break;
                                            }
                                        }

                                        if (isPassedRect == 0)
                                        {
                                            break;
                                        }
                                    }
                                }
                                if (isPassedRect == 0)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }

                // A beam with any point outside is dropped here.
                if (isPassedRect == 0)
                {
                    continue;
                }
                // A beam is added only if all points passed and a solid was found in one of the
                // two passes; a beam with no solid at all is left out.
                if (isPassedRect == 1 && isSolid == 1)
                {
                    list.Add(element);
                }
            }

            return list;
        }

        /// <summary>
        /// 框选柱,并按标高过滤
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="minp"></param>
        /// <param name="maxp"></param>
        /// <param name="levnameList"></param>
        /// <param name="sel"></param>
        /// <returns></returns>
        //变更(返回值为列表)
        public List<Element> SelectColumnByRect_Rev(Document doc, XYZ minp, XYZ maxp, List<string> levnameList, Selection sel)
        {
            // Holds the columns that pass both the level check and the rectangle check.
            List<Element> list = new List<Element>();

            //获取options
            Options opt = new Options();
            opt.ComputeReferences = false;

            //做出矩形区域
            XYZ pt1 = minp;
            // Same rectangle as in the beam selector; for minp (2,3) and maxp (8,9) the corners
            // are (2,3), (8,3), (8,9), (2,9).
            XYZ pt2 = new XYZ(maxp.X, minp.Y, 0);
            XYZ pt3 = maxp;
            XYZ pt4 = new XYZ(minp.X, maxp.Y, 0);


            //标高过滤（指定标高）
            List<FamilyInstance> targetcol = new List<FamilyInstance>();
            FilteredElementCollector allcol = new FilteredElementCollector(doc);
            // All structural column instances are read, then filtered by base-level name below.
            allcol.OfCategory(BuiltInCategory.OST_StructuralColumns).OfClass(typeof(FamilyInstance));

            foreach (Element element in allcol)
            {
                // The base level Id is resolved to the level element so its name can be compared.
                Element elementlev = doc.GetElement(element.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM).AsElementId());
                // A column whose base level resolves to no element is skipped.
                if (elementlev == null)
                {
                    continue;
                }
                // Exact, case-sensitive match against the level names given.
                if (!levnameList.Contains(elementlev.Name))
                {
                    continue;
                }
                targetcol.Add(element as FamilyInstance);
            }

            //框选
            foreach (Element element in targetcol)
            {
                // Point-placed columns get a quick test of their placement point first; other
                // location types go straight to the geometry test.
                if (element.Location is LocationPoint)
                {
                    // If the placement point is outside the rectangle, the column cannot be wholly
                    // inside, so the geometry is not read.
                    if (!PlugInCommonTool.IsPointInQuadrilateral((element.Location as LocationPoint).Point, pt1, pt2, pt3, pt4))
                    {
                        continue;
                    }
                }
                // Same flag rule as for beams: one outside point rejects the column.
                int isPassedRect = 1;
                //做包围检验
                int isSolid = 0;
                // Columns are then tested on their solid edges in the same two passes as beams.
                GeometryElement geoele = element.get_Geometry(opt);
                foreach (GeometryObject geoobj in geoele)
                {
                    Solid solid = geoobj as Solid;
                    if (solid == null)
                    {
                        continue;
                    }
                    if (solid.Volume <= 0)
                    {
                        continue;
                    }
                    isSolid = 1;
                    foreach (Edge edge in solid.Edges)
                    {
                        Curve curve = edge.AsCurve();
                        {
                            //  检查曲线上各点是否都在矩形内
                            foreach (XYZ p in curve.Tessellate())
                            {
                                // Any tessellated edge point outside the rectangle rejects the
                                // column.
                                if (!PlugInCommonTool.IsPointInQuadrilateral(p, pt1, pt2, pt3, pt4))
                                {
                                    isPassedRect = 0;
                                    break;
                                }
                            }

                            if (isPassedRect == 0)
                            {
                                break;
                            }
                        }
                    }
                    if (isPassedRect == 0)
                    {
                        break;
                    }
                }

                //过滤空solid
                if (isSolid == 0)
                {
                    // Second pass into nested instance geometry when the column has no top-level
                    // solid.
                    foreach (GeometryObject geoobj in geoele)
                    {
                        if (geoobj is GeometryInstance)
                        {
                            GeometryInstance geoinstance = geoobj as GeometryInstance;
                            // Instance geometry is in model coordinates, matching the rectangle.
                            GeometryElement eleinstance = geoinstance.GetInstanceGeometry();
                            foreach (GeometryObject geoobj1 in eleinstance)
                            {
                                Solid solid = geoobj1 as Solid;
                                if (solid == null)
                                {
                                    continue;
                                }
                                if (solid.Volume <= 0)
                                {
                                    continue;
                                }
                                isSolid = 1;
                                foreach (Edge edge in solid.Edges)
                                {
                                    Curve curve = edge.AsCurve();
                                    {
                                        //  检查曲线上各点是否都在矩形内
                                        foreach (XYZ p in curve.Tessellate())
                                        {
                                            // Nested solids are held to the same all-points-inside
                                            // rule.
                                            if (!PlugInCommonTool.IsPointInQuadrilateral(p, pt1, pt2, pt3, pt4))
                                            {
                                                isPassedRect = 0;
                                                break;
                                            }
                                        }

                                        if (isPassedRect == 0)
                                        {
                                            break;
                                        }
                                    }
                                }
                                if (isPassedRect == 0)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }

                if (isPassedRect == 0)
                {
                    continue;
                }
                // A column is added only if it had a solid and every tested point passed.
                if (isPassedRect == 1 && isSolid == 1)
                {
                    list.Add(element);
                }
            }

            return list;
        }

        /// <summary>
        /// 框选墙,并按标高过滤
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="minp"></param>
        /// <param name="maxp"></param>
        /// <param name="levnameList"></param>
        /// <param name="sel"></param>
        /// <returns></returns>
        //变更(返回值为列表)
        public List<Element> SelectWallByRect_Rev(Document doc, XYZ minp, XYZ maxp, List<string> levnameList, Selection sel)
        {
            // Holds the walls that pass both checks.
            List<Element> list = new List<Element>();

            //获取options
            Options opt = new Options();
            opt.ComputeReferences = false;

            //做出矩形区域
            XYZ pt1 = minp;
            // Same four-corner rectangle as in the other selectors.
            XYZ pt2 = new XYZ(maxp.X, minp.Y, 0);
            XYZ pt3 = maxp;
            XYZ pt4 = new XYZ(minp.X, maxp.Y, 0);


            //标高过滤（指定标高）
            List<Element> targetwall = new List<Element>();
            FilteredElementCollector allwall = new FilteredElementCollector(doc);
            // Every Wall element is read; the level choice is made from WALL_HEIGHT_TYPE below.
            allwall.OfClass(typeof(Wall));

            foreach (Element element in allwall)
            {
                // Unlike beams and columns, the parameter itself is checked for null before its
                // value is read.
                Parameter param = element.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE);
                if (param == null)
                {
                    continue;
                }
                else
                {
                    // The stored Id is resolved to a level element; an empty Id gives no element.
                    Element elementlev = doc.GetElement(param.AsElementId());
                    if (elementlev == null)
                    {
                        continue;
                    }
                    // Exact, case-sensitive name match.
                    if (!levnameList.Contains(elementlev.Name))
                    {
                        continue;
                    }
                    targetwall.Add(element);
                }
            }

            //框选
            foreach (Element element in targetwall)
            {
                // Walls keep no solid-found flag and are not searched for nested instance
                // geometry, so a wall whose geometry holds no positive-volume solid leaves this at
                // 1 and is added.
                int isPassedRect = 1;
                //做包围检验
                GeometryElement geoele = element.get_Geometry(opt);
                foreach (GeometryObject geoobj in geoele)
                {
                    Solid solid = geoobj as Solid;
                    if (solid == null)
                    {
                        continue;
                    }
                    if (solid.Volume <= 0)
                    {
                        continue;
                    }
                    foreach (Edge edge in solid.Edges)
                    {
                        Curve curve = edge.AsCurve();
                        {
                            //  检查曲线上各点是否都在矩形内
                            foreach (XYZ p in curve.Tessellate())
                            {
                                // One tessellated point outside the rectangle rejects the wall.
                                if (!PlugInCommonTool.IsPointInQuadrilateral(p, pt1, pt2, pt3, pt4))
                                {
                                    isPassedRect = 0;
                                    break;
                                }
                            }

                            if (isPassedRect == 0)
                            {
                                break;
                            }
                        }
                    }
                    if (isPassedRect == 0)
                    {
                        break;
                    }
                }

                if (isPassedRect == 0)
                {
                    continue;
                }
                // Reached only when no tested point fell outside.
                if (isPassedRect == 1)
                {
                    list.Add(element);
                }
            }

            return list;
        }

        /// <summary>
        /// 框选楼板,并按标高过滤
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="minp"></param>
        /// <param name="maxp"></param>
        /// <param name="levnameList"></param>
        /// <param name="sel"></param>
        /// <returns></returns>
        //变更(返回值为列表),增加x,y,z偏移
        public List<Element> SelectFloorByRect_Rev(Document doc, XYZ minp, XYZ maxp, List<string> levnameList, double x, double y, double z, Selection sel)
        {
            // Holds the floors that pass both checks.
            List<Element> list = new List<Element>();

            //获取options
            Options opt = new Options();
            opt.ComputeReferences = false;

            //做出矩形区域
            XYZ pt1 = minp;
            // Same four-corner rectangle; the floor test adds the x, y, z offset to the geometry
            // points rather than to these corners.
            XYZ pt2 = new XYZ(maxp.X, minp.Y, 0);
            XYZ pt3 = maxp;
            XYZ pt4 = new XYZ(minp.X, maxp.Y, 0);


            //标高过滤（指定标高）
            List<Element> targetfloor = new List<Element>();
            FilteredElementCollector allfloor = new FilteredElementCollector(doc);
            // Every Floor element is read, then filtered by the name of its LEVEL_PARAM level.
            allfloor.OfClass(typeof(Floor));

            foreach (Element element in allfloor)
            {
                // A floor without this parameter is skipped.
                Parameter param = element.get_Parameter(BuiltInParameter.LEVEL_PARAM);

                if (param == null)
                {
                    continue;
                }
                else
                {
                    // The level Id is resolved to the level element for the name comparison.
                    Element elementlev = doc.GetElement(param.AsElementId());
                    // Exact, case-sensitive name match against the given level names.
                    if (!levnameList.Contains(elementlev.Name))
                    {
                        continue;
                    }
                    targetfloor.Add(element);
                }
            }

            //框选
            foreach (Element element in targetfloor)
            {
                // Same flag rule: one outside point rejects the floor.
                int isPassedRect = 1;
                //做包围检验
                GeometryElement geoele = element.get_Geometry(opt);
                foreach (GeometryObject geoobj in geoele)
                {
                    Solid solid = geoobj as Solid;
                    if (solid == null)
                    {
                        continue;
                    }
                    if (solid.Volume <= 0)
                    {
                        continue;
                    }
                    foreach (Edge edge in solid.Edges)
                    {
                        Curve curve = edge.AsCurve();
                        {
                            //  检查曲线上各点是否都在矩形内
                            foreach (XYZ p in curve.Tessellate())
                            {
                                // The offset moves each point before testing; with p (1,2,0) and x
                                // 10, y 0, z 0 the tested point is (11,2,0). The rectangle itself
                                // is not moved.
                                XYZ pxyz = p + new XYZ(x, y, z);
                                // Any shifted point outside the rectangle rejects the floor.
                                if (!PlugInCommonTool.IsPointInQuadrilateral(pxyz, pt1, pt2, pt3, pt4))
                                {
                                    isPassedRect = 0;
                                    break;
                                }
                            }

                            if (isPassedRect == 0)
                            {
                                break;
                            }
                        }
                    }
                    // A failure found on the edges ends the solid loop at once.
                    if (isPassedRect == 0)
                    {
                        break;
                    }
                    else  //没有edge时，考虑每个面的边缘循环
                    {
                        // Runs only when the edge test passed; for a solid that reports no edges,
                        // the faces' edge loops are tested instead so the floor is not accepted
                        // with no test at all.
                        if (solid.Edges.Size == 0)
                        {
                            foreach (Face face in solid.Faces)
                            {
                                // Only the first edge loop of each face is read.
                                foreach (Edge edge in face.EdgeLoops[0])
                                {
                                    // Only the two endpoints of each edge are tested, each with
                                    // the same offset added, not the tessellated points.
                                    XYZ pto1 = edge.AsCurve().GetEndPoint(0) + new XYZ(x, y, z);
                                    XYZ pto2 = edge.AsCurve().GetEndPoint(1) + new XYZ(x, y, z);
                                    // Either endpoint outside the rectangle rejects the floor.
                                    if (!PlugInCommonTool.IsPointInQuadrilateral(pto1, pt1, pt2, pt3, pt4) || !PlugInCommonTool.IsPointInQuadrilateral(pto2, pt1, pt2, pt3, pt4))
                                    {
                                        isPassedRect = 0;
                                        break;
                                    }
                                }
                                if (isPassedRect == 0)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }

                if (isPassedRect == 0)
                {
                    continue;
                }
                // Reached only when no tested point was outside; no solid-found flag is kept, so a
                // floor with no positive-volume solid is added.
                if (isPassedRect == 1)
                {
                    list.Add(element);
                }
            }

            return list;
        }

        /// <summary>
        /// 按颜色删除过滤器
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public void DeleteFilterOfColor_Rev(Document doc, string keyword)
        {
            // Every ParameterFilterElement in the document is a candidate, whether or not any view
            // uses it.
            FilteredElementCollector fec = new FilteredElementCollector(doc);
            IList<Element> fiList = fec.OfClass(typeof(ParameterFilterElement)).ToElements();

            ICollection<ElementId> icoll = new List<ElementId>();
            foreach (Element ele in fiList)
            {
                // Substring, case-sensitive match on the filter's name; a filter is chosen if the
                // keyword appears anywhere in it.
                if (ele.Name.Contains(keyword))
                {
                    // Ids are gathered first and deleted in one call, rather than deleting while
                    // the list is being walked.
                    icoll.Add(ele.Id);
                }
                else
                {
                    continue;
                }
            }

            // Deleting changes the document, so the caller must have a transaction open.
            doc.Delete(icoll);
        }

        /// <summary>
        /// 按颜色移除指定视图过滤器
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public void RemoveFilterOfColorFromView_Rev(Document doc, View view, string keyword)
        {
            // Filters are looked up document-wide, then removed from the one given view only; the
            // filter elements stay in the document.
            FilteredElementCollector fec = new FilteredElementCollector(doc);
            IList<Element> fiList = fec.OfClass(typeof(ParameterFilterElement)).ToElements();
            foreach (Element ele in fiList)
            {
                try
                {
                    // Same case-sensitive substring match as in the delete method.
                    if (ele.Name.Contains(keyword))
                    {
                        // Any exception thrown for one filter is swallowed below, so the loop goes
                        // on with the rest.
                        view.RemoveFilter(ele.Id);
                    }
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// 按颜色检查版厚
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        //变更（返回值为List<string>）
        public List<string> CheckFloorThicknessByColor_Rev(Document doc, Autodesk.Revit.ApplicationServices.Application app)
        {
            //获取当前已有ParameterFilterElement,FillPatternElement
            FilteredElementCollector fec = new FilteredElementCollector(doc);
            // Existing filters are read once and reused below to find one with the expected name
            // before creating a new one.
            IList<Element> fiList = fec.OfClass(typeof(ParameterFilterElement)).ToElements();
            FilteredElementCollector fec3 = new FilteredElementCollector(doc);
            fec3.OfClass(typeof(FillPatternElement));
            // LINQ First throws InvalidOperationException if the document has no solid fill
            // pattern; otherwise the first solid fill found is used for all overrides.
            FillPatternElement fps = fec3.First(m => (m as FillPatternElement).GetFillPattern().IsSolidFill) as FillPatternElement;


            //根据结构楼板确定参数
            FilteredElementCollector fec2 = new FilteredElementCollector(doc, doc.ActiveView.Id);
            // Collects each distinct floor name found in the active view, in the order first met;
            // its count sets how many colors are requested.
            List<string> floorTypeNameList = new List<string>();
            fec2.OfClass(typeof(Floor));
            // Only floors visible to the active view's collector are counted, not all floors in
            // the document.
            foreach (Element ele in fec2)
            {
                string floorTypeName = ele.Name;
                // Keeps the list free of duplicates, so each name gets one filter and one color.
                if (!floorTypeNameList.Contains(floorTypeName)) //筛选不同类型的楼板名
                {
                    floorTypeNameList.Add(floorTypeName);
                }
                else
                {
                    continue;
                }
            }

            //按种类配对颜色
            List<Color> colorList = PlugInCommonTool.GetColorGroup(floorTypeNameList.Count, app.BackgroundColor);
            // A null color group ends the method after a message, with no filter created or
            // changed.
            if (colorList == null)
            {
                TaskDialog.Show("提示", "种类数量超出范围，操作失败！");
                // An empty list tells the caller nothing was colored.
                return new List<string>();
            }
            //创建过滤器
            ICollection<ElementId> icoll = new List<ElementId>() { new ElementId(BuiltInCategory.OST_Floors) };
            // Every rule built below compares the element's type parameter, ELEM_TYPE_PARAM.
            ElementId paraId = new ElementId((int)BuiltInParameter.ELEM_TYPE_PARAM);
            // One filter and one color per distinct floor name, index i in both lists.
            for (int i = 0; i < floorTypeNameList.Count; i++)
            {
                ParameterFilterElement pfe1 = null;
                // Set to 1 when a filter with the expected name already exists, so it is reused
                // instead of created again.
                int IsFilter = 0;
                foreach (Element ele in fiList)
                {
                    // The filter name is a fixed prefix plus the floor name; running the method
                    // again finds the same names and updates those filters.
                    if (ele.Name == "板厚颜色区分# -" + floorTypeNameList[i])
                    {
                        pfe1 = ele as ParameterFilterElement;
                        IsFilter = 1;
                        break;
                    }
                }
                if (IsFilter == 0)
                {
                    // A new filter applies to the Floors category only.
                    pfe1 = ParameterFilterElement.Create(doc, "板厚颜色区分# -" + floorTypeNameList[i], icoll);
                    // The new filter is added to the local list so a later name in the same run
                    // can find it.
                    fiList.Add(pfe1);
                }
                //筛选条件
                IList<FilterRule> list1 = new List<FilterRule>();
                // The rule is case-sensitive (third argument true) and replaces any rule the
                // filter had before, so a reused filter is rebuilt each run.
                list1.Add(ParameterFilterRuleFactory.CreateEqualsRule(paraId, floorTypeNameList[i], true));


                //创建新参数值的ParameterFilterElement
                pfe1.SetElementFilter(new ElementParameterFilter(list1));

                //替换颜色
                OverrideGraphicSettings ogs = new OverrideGraphicSettings();
                // Color entry i + 1 is used for name i: with three names, entries 1, 2 and 3 are
                // read and entry 0 is never assigned.
                ogs.SetSurfaceForegroundPatternColor(colorList[i + 1]);
                ogs.SetCutForegroundPatternColor(colorList[i + 1]);
                ogs.SetProjectionLineColor(colorList[i + 1]);
                // Setting the solid fill pattern for cut and surface makes the color fill the
                // whole face rather than only tint lines.
                ogs.SetCutForegroundPatternId(fps.Id);
                ogs.SetSurfaceForegroundPatternId(fps.Id);

                //添加过滤器到视图
                doc.ActiveView.SetFilterOverrides(pfe1.Id, ogs);
                // The filter is made visible so the override shows even if the view had it hidden.
                doc.ActiveView.SetFilterVisibility(pfe1.Id, true);
            }

            //返回楼板类型
            return floorTypeNameList;
        }
    }
}

/*
 * Sets which element cuts which in Revit geometry joins between floors, walls, structural columns
 * and beams, and builds a temporary section-boxed 3D view of one plan level. Every join method
 * takes the same path: the IDs of one list become a candidate set, then each element of the other
 * list takes its bounding box in the active view and collects the candidates whose boxes meet it.
 * Each such pair then has its join created where the method does so, and its order flipped so the
 * intended element cuts. Exceptions for one pair are swallowed so the loop carries on with the
 * rest. The join methods change the document and so need the caller's open transaction, while the
 * 3D view method opens and commits its own before switching the active view.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Linq;
using System.Windows.Controls;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using ProjectPub_Rev;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Collections;
using System.Windows;

namespace PlugIn_Rev
{
    public partial class PlugInMethod
    {
        /// <summary>
        /// 按照选区让楼板切梁
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="FloorList"></param>
        /// <param name="BeamList"></param>
        /// <param name="opt"></param>
        public void LetFloorCutBeamBySelected_Rev(Document doc, List<Element> FloorList, List<Element> BeamList,Options opt)
        {
            // The beams form the candidate set; an empty beam list ends the method before any
            // collector is built.
            ICollection<ElementId> targetIds = new List<ElementId>();
            foreach (Element e in BeamList)
            {
                targetIds.Add(e.Id);
            }
            if (targetIds.Count == 0) return;
            foreach (Element e in FloorList)
            {
                // A fresh collector is built per floor because OfCategory, OfClass and WherePasses
                // add filters to the collector itself, so reusing one would also apply the
                // previous floor's box. Only structural framing family instances among the beam
                // IDs remain.
                FilteredElementCollector Felecol = new FilteredElementCollector(doc, targetIds);
                Felecol.OfCategory(BuiltInCategory.OST_StructuralFraming).OfClass(typeof(FamilyInstance));
    
                BoundingBoxXYZ bb = e.get_BoundingBox(doc.ActiveView);
                Outline outline = new Outline(bb.Min, bb.Max);
                // BoundingBoxIntersectsFilter keeps candidates whose boxes overlap the floor's
                // outline, a coarse test, so pairs whose solids don't actually meet can still
                // reach the join calls.
                BoundingBoxIntersectsFilter bbfilter = new BoundingBoxIntersectsFilter(outline);
                Felecol.WherePasses(bbfilter);
                foreach (Element e1 in Felecol)
                {
                    // e is the floor and e1 the beam. A missing join is created first because the
                    // cutter test and the switch act on an existing join, then the order is
                    // flipped if the floor isn't the cutter.
                    try
                    {
                        //如果尚未连接则连接
                        if (!JoinGeometryUtils.AreElementsJoined(doc, e, e1)) JoinGeometryUtils.JoinGeometry(doc, e, e1);
                        //判断是切割者构件还是被切割者构件
                        //如果e是切割者e1是被切割者
                        if (!JoinGeometryUtils.IsCuttingElementInJoin(doc, e, e1)) JoinGeometryUtils.SwitchJoinOrder(doc, e, e1);

                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// 让墙切楼板
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="WallList"></param>
        /// <param name="FloorList"></param>
        /// <param name="opt"></param>
        public void LetWallCutFloorBySelected_Rev(Document doc, List<Element> WallList, List<Element> FloorList, Options opt)
        {
            // The floors form the candidate set and the outer loop runs over walls; an empty floor
            // list returns at once.
            ICollection<ElementId> targetIds = new List<ElementId>();
            foreach (Element e in FloorList)
            {
                targetIds.Add(e.Id);
            }
            if (targetIds.Count == 0) return;
            foreach (Element e in WallList)
            {
                // A new collector for each wall, narrowed by OfClass(Floor) to floor elements
                // among the IDs.
                FilteredElementCollector Felecol = new FilteredElementCollector(doc, targetIds);
                Felecol.OfClass(typeof(Floor));

                BoundingBoxXYZ bb = e.get_BoundingBox(doc.ActiveView);
                Outline outline = new Outline(bb.Min, bb.Max);
                BoundingBoxIntersectsFilter bbfilter = new BoundingBoxIntersectsFilter(outline);
                Felecol.WherePasses(bbfilter);
                foreach (Element e1 in Felecol)
                {
                    // e is the wall and e1 the floor, and the test asks whether the wall cuts the
                    // floor. SwitchJoinOrder is passed (floor, wall), but it reverses the pair's
                    // current order, so the wall ends up cutting.
                    try
                    {
                        //如果尚未连接则连接
                        if (!JoinGeometryUtils.AreElementsJoined(doc, e, e1)) JoinGeometryUtils.JoinGeometry(doc, e, e1);
                        //判断是切割者构件还是被切割者构件
                        //墙切楼板，则判断墙是否为切割者，如果不是切割者则切换连接顺序
                        if (!JoinGeometryUtils.IsCuttingElementInJoin(doc, e, e1)) JoinGeometryUtils.SwitchJoinOrder(doc, e1, e);

                    }
                    catch { }
                }
            }

        }

        /// <summary>
        /// 让楼板切墙
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="FloorList"></param>
        /// <param name="WallList"></param>
        /// <param name="opt"></param>
        public void LetFloorCutWallBySelected_Rev(Document doc, List<Element> FloorList, List<Element> WallList, Options opt)
        {
            // Floors are the candidates and walls drive the search, as in the wall-cuts-floor
            // method; only the cutter test below differs.
            ICollection<ElementId> targetIds = new List<ElementId>();
            foreach (Element e in FloorList)
            {
                targetIds.Add(e.Id);
            }
            if (targetIds.Count == 0) return;
            foreach (Element e in WallList)
            {
                FilteredElementCollector Felecol = new FilteredElementCollector(doc, targetIds);
                Felecol.OfClass(typeof(Floor));

                BoundingBoxXYZ bb = e.get_BoundingBox(doc.ActiveView);
                Outline outline = new Outline(bb.Min, bb.Max);
                BoundingBoxIntersectsFilter bbfilter = new BoundingBoxIntersectsFilter(outline);
                Felecol.WherePasses(bbfilter);
                foreach (Element e1 in Felecol)
                {
                    // The test puts the floor first, so a floor that isn't already cutting the
                    // wall has the order reversed and becomes the cutter.
                    try
                    {
                        //如果尚未连接则连接
                        if (!JoinGeometryUtils.AreElementsJoined(doc, e, e1)) JoinGeometryUtils.JoinGeometry(doc, e, e1);
                        //判断是切割者构件还是被切割者构件，楼板切墙，则判断楼板是否为切割者，如果不是切割者则设置为切割者
                        if (!JoinGeometryUtils.IsCuttingElementInJoin(doc, e1, e)) JoinGeometryUtils.SwitchJoinOrder(doc, e1, e);

                    }
                    catch { }
                }
            }

        }

        /// <summary>
        /// 让结构柱切楼板
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="ColumnList"></param>
        /// <param name="FloorList"></param>
        /// <param name="opt"></param>
        public void LetColumnCutFloorBySelected_Rev(Document doc, List<Element> ColumnList, List<Element> FloorList, Options opt)
        {
            // Floors are the candidates and each column's box picks the floors it may touch.
            ICollection<ElementId> targetIds = new List<ElementId>();
            foreach (Element e in FloorList)
            {
                targetIds.Add(e.Id);
            }
            if (targetIds.Count == 0) return;
            foreach (Element e in ColumnList)
            {
                FilteredElementCollector Felecol = new FilteredElementCollector(doc, targetIds);
                Felecol.OfClass(typeof(Floor));

                BoundingBoxXYZ bb = e.get_BoundingBox(doc.ActiveView);
                Outline outline = new Outline(bb.Min, bb.Max);
                BoundingBoxIntersectsFilter bbfilter = new BoundingBoxIntersectsFilter(outline);
                Felecol.WherePasses(bbfilter);
                foreach (Element e1 in Felecol)
                {
                    // e is the column and e1 the floor. After the join is made if absent, a column
                    // that doesn't cut the floor has the order reversed.
                    try
                    {
                        //如果尚未连接则连接
                        if (!JoinGeometryUtils.AreElementsJoined(doc, e, e1)) JoinGeometryUtils.JoinGeometry(doc, e, e1);
                        //判断是切割者构件还是被切割者构件
                        if (!JoinGeometryUtils.IsCuttingElementInJoin(doc, e, e1)) JoinGeometryUtils.SwitchJoinOrder(doc, e1, e);

                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// 让楼板切结构柱
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="FloorList"></param>
        /// <param name="ColumnList"></param>
        /// <param name="opt"></param>
        public void LetFloorCutColumnBySelected_Rev(Document doc, List<Element> FloorList, List<Element> ColumnList, Options opt)
        {
            // The same search as the column-cuts-floor method: floors are the candidates and each
            // column's box finds them. The two differ only in which element the cutter test
            // checks.
            ICollection<ElementId> targetIds = new List<ElementId>();
            foreach (Element e in FloorList)
            {
                targetIds.Add(e.Id);
            }
            if (targetIds.Count == 0) return;
            foreach (Element e in ColumnList)
            {
                FilteredElementCollector Felecol = new FilteredElementCollector(doc, targetIds);
                Felecol.OfClass(typeof(Floor));

                BoundingBoxXYZ bb = e.get_BoundingBox(doc.ActiveView);
                Outline outline = new Outline(bb.Min, bb.Max);
                BoundingBoxIntersectsFilter bbfilter = new BoundingBoxIntersectsFilter(outline);
                Felecol.WherePasses(bbfilter);
                foreach (Element e1 in Felecol)
                {
                    // The test puts the floor first, so a floor not already cutting this column is
                    // switched to be the cutter.
                    try
                    {
                        //如果尚未连接则连接
                        if (!JoinGeometryUtils.AreElementsJoined(doc, e, e1)) JoinGeometryUtils.JoinGeometry(doc, e, e1);
                        //判断是切割者构件还是被切割者构件
                        if (!JoinGeometryUtils.IsCuttingElementInJoin(doc, e1, e)) JoinGeometryUtils.SwitchJoinOrder(doc, e1, e);

                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// 让结构柱切墙
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="ColumnList"></param>
        /// <param name="WallList"></param>
        /// <param name="opt"></param>
        public void LetColumnCutWallBySelected_Rev(Document doc, List<Element> ColumnList, List<Element> WallList, Options opt)
        {
            // Walls are the candidates and columns drive the search; an empty wall list returns
            // before any join is touched.
            ICollection<ElementId> targetIds = new List<ElementId>();
            foreach (Element e in WallList)
            {
                targetIds.Add(e.Id);
            }
            if (targetIds.Count == 0) return;
            foreach (Element e in ColumnList)
            {
                FilteredElementCollector Felecol = new FilteredElementCollector(doc, targetIds);
                // OfClass(Wall) keeps only wall elements among the candidate IDs.
                Felecol.OfClass(typeof(Wall));

                BoundingBoxXYZ bb = e.get_BoundingBox(doc.ActiveView);
                Outline outline = new Outline(bb.Min, bb.Max);
                BoundingBoxIntersectsFilter bbfilter = new BoundingBoxIntersectsFilter(outline);
                Felecol.WherePasses(bbfilter);
                foreach (Element e1 in Felecol)
                {
                    // e is the column and e1 the wall. After the join is ensured, the column is
                    // made the cutter if it isn't already.
                    try
                    {
                        //如果尚未连接则连接
                        if (!JoinGeometryUtils.AreElementsJoined(doc, e, e1)) JoinGeometryUtils.JoinGeometry(doc, e, e1);
                        //判断是切割者构件还是被切割者构件
                        if (!JoinGeometryUtils.IsCuttingElementInJoin(doc, e, e1)) JoinGeometryUtils.SwitchJoinOrder(doc, e, e1);

                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// 让墙切结构柱
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="WallList"></param>
        /// <param name="ColumnList"></param>
        /// <param name="opt"></param>
        public void LetWallCutColumnBySelected_Rev(Document doc, List<Element> WallList, List<Element> ColumnList, Options opt)
        {
            // Walls are the candidates and columns drive the search, as in the column-cuts-wall
            // method, with the cutter test reversed.
            ICollection<ElementId> targetIds = new List<ElementId>();
            foreach (Element e in WallList)
            {
                targetIds.Add(e.Id);
            }
            if (targetIds.Count == 0) return;
            foreach (Element e in ColumnList)
            {
                FilteredElementCollector Felecol = new FilteredElementCollector(doc, targetIds);
                Felecol.OfClass(typeof(Wall));

                BoundingBoxXYZ bb = e.get_BoundingBox(doc.ActiveView);
                Outline outline = new Outline(bb.Min, bb.Max);
                BoundingBoxIntersectsFilter bbfilter = new BoundingBoxIntersectsFilter(outline);
                Felecol.WherePasses(bbfilter);
                foreach (Element e1 in Felecol)
                {
                    // The test asks whether the wall e1 cuts the column e; when it doesn't, the
                    // order is reversed so the wall becomes the cutter.
                    try
                    {
                        //如果尚未连接则连接
                        if (!JoinGeometryUtils.AreElementsJoined(doc, e, e1)) JoinGeometryUtils.JoinGeometry(doc, e, e1);
                        //判断是切割者构件还是被切割者构件
                        if (!JoinGeometryUtils.IsCuttingElementInJoin(doc, e1, e)) JoinGeometryUtils.SwitchJoinOrder(doc, e, e1);

                    }
                    catch { }
                }
            }
        }
        /// <summary>
        /// 让柱切梁
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="ColumnList"></param>
        /// <param name="BeamList"></param>
        /// <param name="opt"></param>
        public void LetColumnCutBeamBySelected_Rev(Document doc, List<Element> ColumnList, List<Element> BeamList, Options opt)
        {
            // Beams are the candidates and columns drive the search; an empty beam list returns at
            // once.
            ICollection<ElementId> targetIds = new List<ElementId>();
            foreach (Element e in BeamList)
            {
                targetIds.Add(e.Id);
            }
            if (targetIds.Count == 0) return;
            foreach (Element e in ColumnList)
            {
                FilteredElementCollector Felecol = new FilteredElementCollector(doc, targetIds);
                // Only structural framing family instances among the beam IDs are kept.
                Felecol.OfCategory(BuiltInCategory.OST_StructuralFraming).OfClass(typeof(FamilyInstance));

                BoundingBoxXYZ bb = e.get_BoundingBox(doc.ActiveView);
                Outline outline = new Outline(bb.Min, bb.Max);
                BoundingBoxIntersectsFilter bbfilter = new BoundingBoxIntersectsFilter(outline);
                Felecol.WherePasses(bbfilter);
                foreach (Element e1 in Felecol)
                {
                    // e is the column and e1 the beam. The join is made if needed and flipped if
                    // the column isn't cutting.
                    try
                    {
                        //如果尚未连接则连接
                        if (!JoinGeometryUtils.AreElementsJoined(doc, e, e1)) JoinGeometryUtils.JoinGeometry(doc, e, e1);
                        //判断是切割者构件还是被切割者构件
                        //如果e是切割者e1是被切割者
                        if (!JoinGeometryUtils.IsCuttingElementInJoin(doc, e, e1)) JoinGeometryUtils.SwitchJoinOrder(doc, e, e1);

                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// 让梁切构造柱或梯柱
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="BeamList"></param>
        /// <param name="ColumnList"></param>
        /// <param name="opt"></param>
        public void LetBeamCutConsAndStairsColumnBySelected_Rev(Document doc, List<Element> BeamList, List<Element> ColumnList, Options opt)
        {
            // Candidate beams leave out any whose family or type name contains 圈梁, 梯梁 or 楼梯. If
            // every beam is left out, the method returns.
            ICollection<ElementId> targetIds = new List<ElementId>();
            foreach (Element e in BeamList)
            {
                // Each beam is expected to be a FamilyInstance, since Symbol and Name are read
                // from the cast result outside any try.
                FamilyInstance f = e as FamilyInstance;
                if (f.Symbol.Family.Name.Contains("圈梁") || f.Name.Contains("圈梁") ||
                    f.Symbol.Family.Name.Contains("梯梁") || f.Name.Contains("梯梁") ||
                    f.Symbol.Family.Name.Contains("楼梯") || f.Name.Contains("楼梯")) continue;
                targetIds.Add(e.Id);
            }
            if (targetIds.Count == 0) return;
            foreach (Element e in ColumnList)
            {
                // Only columns whose family or type name contains 构造, 梯柱, 楼梯 or 吊柱 go on; any
                // other column is skipped before a collector is built.
                FamilyInstance f = e as FamilyInstance;
                if (!(f.Symbol.Family.Name.Contains("构造") || f.Name.Contains("构造") ||
                    f.Symbol.Family.Name.Contains("梯柱") || f.Name.Contains("梯柱") ||
                    f.Symbol.Family.Name.Contains("楼梯") || f.Name.Contains("楼梯") ||
                    f.Symbol.Family.Name.Contains("吊柱") || f.Name.Contains("吊柱"))) continue;
                // No class or category filter is applied here: any kept beam ID whose box meets
                // the column's box is tried.
                FilteredElementCollector Felecol = new FilteredElementCollector(doc, targetIds);
                
                BoundingBoxXYZ bb = e.get_BoundingBox(doc.ActiveView);
                Outline outline = new Outline(bb.Min, bb.Max);
                BoundingBoxIntersectsFilter bbfilter = new BoundingBoxIntersectsFilter(outline);
                Felecol.WherePasses(bbfilter);
                foreach (Element e1 in Felecol)
                {
                    // This method never calls JoinGeometry, so it only reorders. If beam e1
                    // doesn't cut column e the order is reversed, and any exception is dropped.
                    try
                    {
                        //判断是切割者构件还是被切割者构件
                        //如果e1不是切割者则切换连接顺序
                        if (!JoinGeometryUtils.IsCuttingElementInJoin(doc, e1, e)) JoinGeometryUtils.SwitchJoinOrder(doc, e, e1);

                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// 让梁切挑板或低板
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="BeamList"></param>
        /// <param name="SlabList"></param>
        /// <param name="opt"></param>
        public void LetBeamCutBrudgingAndLowSlabBySelected_Rev(Document doc, List<Element> BeamList, List<Element> SlabList, Options opt)
        {
            // All beams form the candidate set and the slabs drive the search.
            ICollection<ElementId> targetIds = new List<ElementId>();
            foreach (Element e in BeamList)
            {
                targetIds.Add(e.Id);
            }
            if (targetIds.Count == 0) return;
            foreach (Element e in SlabList)
            {
                // Each slab is expected to be a Floor, since FloorType and Name are read from the
                // cast result outside any try.
                Floor f = e as Floor;
                // Slabs whose type or instance name contains 挑板 take this branch: every beam whose
                // box meets the slab is tried, with no elevation test.
                if (f.FloorType.Name.Contains("挑板") || f.Name.Contains("挑板"))
                {
                    FilteredElementCollector Felecol = new FilteredElementCollector(doc, targetIds);
                    BoundingBoxXYZ bb = e.get_BoundingBox(doc.ActiveView);
                    Outline outline = new Outline(bb.Min, bb.Max);
                    BoundingBoxIntersectsFilter bbfilter = new BoundingBoxIntersectsFilter(outline);
                    Felecol.WherePasses(bbfilter);
                    // No join is created here; an existing join is reversed when the beam isn't
                    // the cutter, and exceptions are dropped.
                    foreach (Element e1 in Felecol)
                    {
                        try
                        {
                            //判断是切割者构件还是被切割者构件
                            //如果e1不是切割者则切换连接顺序
                            if (!JoinGeometryUtils.IsCuttingElementInJoin(doc, e1, e)) JoinGeometryUtils.SwitchJoinOrder(doc, e, e1);

                        }
                        catch { }
                    }
                }
                else
                {
                    // The slab's height offset from its level, in Revit's internal length unit
                    // (feet).
                    double elevation = f.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM).AsDouble();
                    // The name checks repeat the negation of the first branch, so only the offset
                    // decides. For example, an offset of -0.5 passes, while 0.005 is within 0.01
                    // of the level and the slab is skipped.
                    if (!f.FloorType.Name.Contains("挑板")&& !f.Name.Contains("挑板") && Math.Abs(elevation) > 0.01)
                    { 
                        FilteredElementCollector Felecol = new FilteredElementCollector(doc, targetIds);
                        BoundingBoxXYZ bb = e.get_BoundingBox(doc.ActiveView);
                        Outline outline = new Outline(bb.Min, bb.Max);
                        BoundingBoxIntersectsFilter bbfilter = new BoundingBoxIntersectsFilter(outline);
                        Felecol.WherePasses(bbfilter);
                        foreach (Element e1 in Felecol)
                        {
                            // These are the beam's end and start level offsets and its end
                            // elevation; a beam lacking any of them is skipped.
                            Parameter p1 = e1.get_Parameter(BuiltInParameter.STRUCTURAL_BEAM_END_LEVEL_OFFSET_PARAM);
                            Parameter p2 = e1.get_Parameter(BuiltInParameter.STRUCTURAL_BEAM_START_LEVEL_OFFSET_PARAM);
                            Parameter p3 = e1.get_Parameter(BuiltInParameter.STRUCTURAL_BEAM_END_ELEVATION);
                            if (p1 == null || p2 == null || p3 == null) continue;
                            // A beam whose start and end offsets differ by more than 0.01 is
                            // skipped, so only beams with equal offsets at both ends go on.
                            if ((Math.Abs(p1.AsDouble() - p2.AsDouble())) > 0.01) continue;
                            // A beam is skipped when its end offset plus end elevation matches the
                            // slab offset within 0.01. With a slab offset of -0.5, p1 = p2 = -0.2
                            // and p3 = -0.3 sum to -0.5, so the beam is skipped; with p3 = 0 the
                            // sum is -0.2, which is 0.3 away, so the join order is checked.
                            if (Math.Abs(p1.AsDouble() + p3.AsDouble() - elevation) < 0.01) continue;
                            // This is the same reorder-only step as the 挑板 branch: the beam
                            // becomes the cutter if an existing join has it the other way.
                            try
                            {
                                //判断是切割者构件还是被切割者构件
                                //如果e1不是切割者则切换连接顺序
                                if (!JoinGeometryUtils.IsCuttingElementInJoin(doc, e1, e)) JoinGeometryUtils.SwitchJoinOrder(doc, e, e1);

                            }
                            catch { }
                        }
                    }
                }
            }
        }
        #region 原系统转换方法 20200616
        /// <summary>
        /// 将视图切换到三维视图 原方法
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="view"></param>
        /// <param name="uidoc"></param>
        public void Show3DViewOfOneFloorview_Rev(Document doc, View view, UIDocument uidoc)
        {
            // view3d stays null until a matching view family type creates a view. If none matches,
            // GetSectionBox below throws and the catch rolls everything back.
            View3D view3d = null;

            FilteredElementCollector collector = new FilteredElementCollector(doc);

            #region
            // Deleting the old view, creating the new one and setting its box, parameter and name
            // all happen in this one transaction, so a failure anywhere undoes them all.
            using (Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(doc, "校审-楼层三维"))
            {
                try
                {
                    transaction.Start();
                    #region 删除之前放置的视口
                    // This removes the first 3D view named 临时视图-楼层三维; doing so before the new view
                    // takes that name avoids a duplicate view name, which Revit rejects.
                    collector = new FilteredElementCollector(doc);
                    collector.OfClass(typeof(Autodesk.Revit.DB.View3D));
                    foreach (Element e1 in collector)
                    {
                        if (e1.Name == "临时视图-楼层三维")
                        {
                            doc.Delete(new List<ElementId>() { e1.Id });
                            break;
                        }
                    }
                    // The document is regenerated after the delete, before the new view is
                    // created.
                    doc.Regenerate();
                    #endregion
                    #region 获取之前创建的三维视图
                    // Each view family type whose name contains 三维视图 creates a new isometric view,
                    // and view3d keeps the last one created.
                    if (view3d == null)
                    {
                        collector = new FilteredElementCollector(doc);
                        collector.OfClass(typeof(ViewFamilyType));
                        foreach (ViewFamilyType v in collector.ToList())
                            if (v.Name.Contains("三维视图")) view3d = View3D.CreateIsometric(doc, v.Id);
                    }
                    #endregion
                    #region 获取视图三维范围
                    //创建校审视图中自动获取三维范围,创建之后上下文三维视图
                    List<XYZ> xYZs = new List<XYZ>();
                    XYZ xYZmin = null;
                    XYZ xYZmax = null;
                    // The Z range in feet runs from 12 below to 6 above the plan's level. For
                    // example, a level at 30 gives 18 to 36.
                    double min = view.GenLevel.Elevation - 12;
                    double max = view.GenLevel.Elevation + 6;
                    FilteredElementCollector filteredElementCollector_WallView;
                    FilteredElementCollector filteredElementCollector_AllComponent;
                    FilteredElementCollector filteredElementCollector_FloorView;
                    // These three collectors are scoped to the plan view, so only walls, family
                    // instances and floors visible in it supply extent points.
                    filteredElementCollector_WallView = new FilteredElementCollector(doc, view.Id);
                    filteredElementCollector_WallView.OfClass(typeof(Wall));
                    filteredElementCollector_AllComponent = new FilteredElementCollector(doc, view.Id);
                    filteredElementCollector_AllComponent.OfClass(typeof(FamilyInstance));
                    filteredElementCollector_FloorView = new FilteredElementCollector(doc, view.Id);
                    filteredElementCollector_FloorView.OfClass(typeof(Floor));
                    // Walls add points along their tessellated location curves.
                    foreach (var item in filteredElementCollector_WallView)
                    {
                        if (item.Location is LocationCurve)
                        {
                            LocationCurve locationCurve = item.Location as LocationCurve;
                            IList<XYZ> pointList = locationCurve.Curve.Tessellate();
                            foreach (XYZ xyz in pointList) xYZs.Add(xyz);
                        }
                    }
                    // Family instances add either curve points or their single location point; one
                    // with neither kind of location adds nothing.
                    foreach (var item in filteredElementCollector_AllComponent)
                    {
                        if (item.Location is LocationCurve)
                        {
                            LocationCurve locationCurve = item.Location as LocationCurve;
                            IList<XYZ> pointList = locationCurve.Curve.Tessellate();
                            foreach (XYZ xyz in pointList) xYZs.Add(xyz);
                        }
                        if (item.Location is LocationPoint)
                        {
                            LocationPoint locationPoint = item.Location as LocationPoint;
                            xYZs.Add(locationPoint.Point);
                        }
                    }
                    // Floors add the min and max corners of their box as seen in the plan view.
                    foreach (var item in filteredElementCollector_FloorView)
                    {
                        xYZs.Add(item.get_BoundingBox(view).Min);
                        xYZs.Add(item.get_BoundingBox(view).Max);
                    }
                    // The new view's section box is read so its X and Y can serve when no points
                    // were gathered, and so the same object can be edited and set back.
                    BoundingBoxXYZ bb = view3d.GetSectionBox();
                    if (xYZs.Count == 0)
                    {
                        xYZmin = new XYZ(bb.Min.X, bb.Min.Y, min);
                        xYZmax = new XYZ(bb.Max.X, bb.Max.Y, max);
                    }
                    else
                    {
                        // Sorting by X and taking the first and last points gives the X bounds,
                        // widened by 10 on each side. For example, X values from 3 to 50 give -7
                        // to 60. The Y sort then reorders the same list, which is harmless because
                        // the X bounds are already stored.
                        xYZs.Sort(delegate (XYZ a, XYZ b)
                        {
                            return a.X.CompareTo(b.X);
                        }
                        );
                        double tempmin = xYZs.First().X - 10;
                        double tempmax = xYZs.Last().X + 10;
                        xYZs.Sort(delegate (XYZ a, XYZ b)
                        {
                            return a.Y.CompareTo(b.Y);
                        }
                        );
                        double tempy = xYZs.First().Y - 10;
                        double tempy2 = xYZs.Last().Y + 10;
                        xYZmin = new XYZ(tempmin, tempy, min);
                        xYZmax = new XYZ(tempmax, tempy2, max);
                    }
                    // The box's Z always comes from the level range, never from the gathered
                    // points.
                    bb.Min = xYZmin;
                    bb.Max = xYZmax;
                    view3d.SetSectionBox(bb);
                    // The first parameter named 子规程 is given a fixed string only when the view has
                    // such a parameter.
                    if (view3d.GetParameters("子规程").Count > 0)
                        view3d.GetParameters("子规程").First().Set("S01_三维视图");
                    view3d.DisplayStyle = DisplayStyle.ShadingWithEdges;
                    // Naming the view comes after the earlier view of this name was deleted, so
                    // the name is free.
                    view3d.Name = "临时视图-楼层三维";
                    transaction.Commit();
                    #endregion
                }
                catch (Exception ex)
                {
                    // Any failure rolls back every change and reports the message; the return
                    // skips activating the view.
                    transaction.RollBack();
                    TaskDialog.Show("提示", "生成视图失败：" + ex.Message);
                    return;
                }
            }


            #endregion
            // The view is activated only after the transaction has committed and been disposed,
            // and only on the success path.
            uidoc.ActiveView = view3d;
        }
        #endregion
    }
}

/*
 * Draws a filled-region section, in the active view, of each beam or wall that a two-point fence
 * picked by the user crosses, with short stubs for the floors joined to it on either side. Beams
 * and walls are collected once, and each pick pair is tested against their tessellated location
 * curves. For each crossed element the code builds a plan rectangle of width by depth around the
 * crossing point and finds floors near the element, offset by floormovedir. It then probes which
 * floors touch each face and joins one profile per floor into a single closed loop. Each region is
 * committed through trans inside a transaction group, which is assimilated when a pick is
 * cancelled.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ProjectPub_Rev;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlugIn_Rev
{
    public partial class PlugInMethod
    {

        //剖面-多级拉伸_定位线需为竖直线
        //指定梁放置
        //多根梁
        public void MakeSectionOfBeamWithOffsetFloor_Rev(Autodesk.Revit.DB.Document doc, XYZ floormovedir
            , Autodesk.Revit.UI.Selection.Selection sel, PlugIn_Rev.PlugInWindows.MakeSectionWindow msWindow)
        {
            // 启动事务
            Transaction trans = new Transaction(doc, "错层剖面");

            // Beams are collected once, before any picking, and only from the active view; every
            // pick pair below is tested against this same list.
            FilteredElementCollector collector = new FilteredElementCollector(doc, doc.ActiveView.Id);
            var beamList = collector.OfCategory(BuiltInCategory.OST_StructuralFraming).OfClass(typeof(FamilyInstance)).ToList();
            collector = new FilteredElementCollector(doc, doc.ActiveView.Id);
            // The collector is recreated because a FilteredElementCollector is narrowed in place
            // by OfCategory/OfClass, so reusing the first one would keep the beam filters.
            var wallList = collector.OfCategory(BuiltInCategory.OST_Walls).OfClass(typeof(Wall)).ToList();

            // Each filled region is committed by its own Start/Commit of trans; the group gathers
            // all of those commits so that Assimilate at the end turns them into a single undo
            // step.
            using (Autodesk.Revit.DB.TransactionGroup tg = new Autodesk.Revit.DB.TransactionGroup(doc, "快速标注-错层剖面"))
            {
                tg.Start();
                while (true)
                {
                    XYZ P1 = null;
                    XYZ P2 = null;
                    try
                    {
                        // PickPoint throws when the user cancels the pick, and the catch below
                        // turns that into the only way out of the while loop.
                        P1 = PlugInCommonTool.LetPointForm3Dto2D(sel.PickPoint("点1"));
                        P2 = PlugInCommonTool.LetPointForm3Dto2D(sel.PickPoint("点2"));
                    }
                    catch
                    {
                        break;
                    }

                    // Two picks closer than 0.0001 internal units cannot form a bound line, so the
                    // user is warned and asked to pick again, without leaving the loop.
                    if (P1.DistanceTo(P2) < 0.0001)
                    {
                        Autodesk.Revit.UI.TaskDialog.Show("提示", "给定线太短");
                        continue;
                    }
                    //获取剖切梁和墙
                    //得到夹角
                    List<Element> cutElementList = new List<Element>();
                    Line lineFence = Line.CreateBound(P1, P2);
                    XYZ vecFence = (P2 - P1).Normalize();
                    // vecFence0 is a direction across the fence line.
                    XYZ vecFence0 = PlugInCommonTool.GetVerticalDir(vecFence, 1).Normalize();

                    foreach (var beam in beamList)
                    {
                        Curve c = (beam.Location as LocationCurve).Curve;
                        // Tessellating lets arcs and other curved elements be tested chord by
                        // chord. The break adds an element at most once, even when several chords
                        // cross the fence.
                        var verList = c.Tessellate();
                        for (int i = 0; i < verList.Count - 1; i++)
                        {
                            Line cLine = Line.CreateBound(verList[i], verList[i + 1]);
                            if (PlugInCommonTool.IsSegmentCross(lineFence, cLine) == true)
                            {
                                cutElementList.Add(beam);
                                break;
                            }
                        }
                    }
                    foreach (var wall in wallList)
                    {
                        if ((wall as Wall).WallType.get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM) == null) continue;//无厚度的墙（如幕墙）不剖
                        Curve c = (wall.Location as LocationCurve).Curve;
                        var verList = c.Tessellate();
                        for (int i = 0; i < verList.Count - 1; i++)
                        {
                            Line cLine = Line.CreateBound(verList[i], verList[i + 1]);
                            if (PlugInCommonTool.IsSegmentCross(lineFence, cLine) == true)
                            {
                                cutElementList.Add(wall);
                                break;
                            }
                        }
                    }

                    // When nothing is crossed, no transaction is started and the loop goes back to
                    // picking.
                    if (cutElementList.Count == 0)
                    {
                        continue;
                    }


                    //判断剖切梁的位置，并绘制轮廓
                    foreach (var cutelement in cutElementList)
                    {
                        // P1 and P2 are overwritten further down, where they are turned square to
                        // the current element, so they must be restored from the fence for each
                        // element.
                        P1 = lineFence.GetEndPoint(0);//每个构件都从拾取的两点开始（下面会按构件改写）
                        P2 = lineFence.GetEndPoint(1);
                        #region 判断位置并做偏移
                        XYZ s = PlugInCommonTool.LetPointForm3Dto2D((cutelement.Location as LocationCurve).Curve.GetEndPoint(0));
                        XYZ e = PlugInCommonTool.LetPointForm3Dto2D((cutelement.Location as LocationCurve).Curve.GetEndPoint(1));
                        Line cutBeamLine = Line.CreateBound((cutelement.Location as LocationCurve).Curve.GetEndPoint(0)
                            , (cutelement.Location as LocationCurve).Curve.GetEndPoint(1));
                        XYZ vecCut = (e - s).Normalize();
                        // vecCut runs along the element in plan and vecCut0 across it. The section
                        // is drawn in plan, with vecCut standing for the vertical axis: depth is
                        // laid along vecCut and width along vecCut0.
                        XYZ vecCut0 = PlugInCommonTool.GetVerticalDir(vecCut, 1).Normalize();

                        //求相交点
                        UV uvInterSection = PlugInCommonTool.GetIntersectionOfLineAndCurve(lineFence, (cutelement.Location as LocationCurve).Curve);
                        // CenterPoint is the fence/element crossing placed at Z = 0. The rectangle
                        // and the floor probes below are all built around it.
                        XYZ CenterPoint = new XYZ(uvInterSection.U
                            , uvInterSection.V, 0);
                        //剖切线的方向线
                        UV uvYanshen = PlugInCommonTool.GetIntersectionOfTwoLines(
                            Line.CreateBound(P1 - 1e7 * vecFence, P2 + 1e7 * vecFence), Line.CreateBound(s, e));
                        // pY is where the fence, stretched 1e7 both ways, meets the straight chord
                        // from s to e. Its distance from s is used only to interpolate a sloped
                        // beam's elevation.
                        XYZ pY = new XYZ(uvYanshen.U, uvYanshen.V, 0);
                        double width = 0;
                        double height = 0;
                        double zOffset = 0;
                        if (cutelement is FamilyInstance)
                        {
                            // The family type must carry parameters named "B" and "H". First()
                            // throws if either is missing.
                            width = ((cutelement as FamilyInstance).Symbol.GetParameters("B").First()).AsDouble();
                            height = ((cutelement as FamilyInstance).Symbol.GetParameters("H").First()).AsDouble();
                            //判断放置标高

                            double z = (cutelement as FamilyInstance).get_Parameter(BuiltInParameter.Z_OFFSET_VALUE).AsDouble();
                            zOffset = 0;

                            Level l = doc.GetElement(cutelement.get_Parameter(BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM).AsElementId()) as Level;
                            double lEle = l.Elevation;
                            double lOffset = cutelement.get_Parameter(BuiltInParameter.Z_OFFSET_VALUE).AsDouble();
                            double sOffset = cutelement.get_Parameter(BuiltInParameter.STRUCTURAL_BEAM_END0_ELEVATION).AsDouble();
                            double eOffset = cutelement.get_Parameter(BuiltInParameter.STRUCTURAL_BEAM_END1_ELEVATION).AsDouble();
                            // A level beam takes its elevation as level elevation plus Z offset
                            // plus end offset. Otherwise the end offsets are interpolated by where
                            // the fence crosses.
                            if (sOffset == eOffset)
                                zOffset = lEle + lOffset + sOffset;
                            else
                            {
                                // For example, with sOffset 1 and eOffset 0, a crossing at the
                                // midpoint gives eOffset + 1 × 0.5, which is 0.5 above level plus
                                // Z offset. A crossing at s gives the full sOffset.
                                zOffset = lEle + lOffset + eOffset + (sOffset - eOffset) * (1 - pY.DistanceTo(s) / e.DistanceTo(s));
                                double k = (sOffset - eOffset) / e.DistanceTo(s);//梁的坡度
                                // The depth is stretched to the cut through a sloped beam,
                                // height·√(1+k²). For example, k = 0.75 turns a depth of 2 into
                                // 2.5.
                                height = Math.Sqrt(height * k * height * k + height * height);//梁的斜高
                            }

                        }
                        else if (cutelement is Wall)
                        {
                            Wall w = cutelement as Wall;
                            width = (w.WallType.get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM).AsDouble());
                            // A wall has no depth parameter here, so its drawn depth is three
                            // times its thickness. For example, a thickness of 0.5 gives a depth
                            // of 1.5.
                            height = 3 * width;
                            //判断放置标高
                            Level l1 = doc.GetElement(cutelement.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE).AsElementId()) as Level;
                            Level l2 = doc.GetElement(cutelement.get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT).AsElementId()) as Level;
                            // If the wall has a top level, its reference elevation is that level
                            // plus the top offset. Otherwise it is the base level plus the
                            // unconnected height.
                            if (l1 != null)
                                zOffset = l1.Elevation + w.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET).AsDouble();
                            else
                                zOffset = l2.Elevation + w.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble();
                        }

                        //剖切块的背面
                        XYZ pc1 = CenterPoint + vecCut * height / 2 + vecCut0 * width / 2 + floormovedir;
                        // pc1/pc2 lie on the +vecCut0 face and pc3/pc4 on the −vecCut0 face. pc1
                        // and pc3 are at +vecCut; pc2 and pc4 are at −vecCut.
                        XYZ pc2 = CenterPoint - vecCut * height / 2 + vecCut0 * width / 2 + floormovedir;

                        XYZ pc3 = CenterPoint + vecCut * height / 2 - vecCut0 * width / 2 + floormovedir;
                        XYZ pc4 = CenterPoint - vecCut * height / 2 - vecCut0 * width / 2 + floormovedir;
                        // flag is the sign applied to vecCut when floor levels are measured from
                        // pc1/pc3. It becomes 1 whenever the corner pairs are swapped below.
                        var flag = -1;

                        // The test depends only on the direction of pc2 − pc1, which is −vecCut,
                        // against (0,−1,0). Each swap keeps each pair on its own face and only
                        // exchanges the ends, so pc1/pc3 always end up at the end chosen by this
                        // test.
                        if (PlugInCommonTool.ChaCheng(pc2 - pc1, new XYZ(0, -1, 0)).Z > 0)
                        {

                            var tempor = new XYZ();
                            tempor = pc1;
                            pc1 = pc2;
                            pc2 = tempor;


                            tempor = pc3;
                            pc3 = pc4;
                            pc4 = tempor;
                            flag = 1;
                        }
                        else if (PlugInCommonTool.ChaCheng(pc2 - pc1, new XYZ(0, -1, 0)).Z == 0)
                        {
                            // When the direction is parallel to −Y, the side test gives zero. A
                            // negative DianCheng then decides whether the pairs are swapped.
                            if (PlugInCommonTool.DianCheng(pc2 - pc1, new XYZ(0, -1, 0)) < 0)
                            {
                                var tempor = new XYZ();
                                tempor = pc1;
                                pc1 = pc2;
                                pc2 = tempor;


                                tempor = pc3;
                                pc3 = pc4;
                                pc4 = tempor;
                                flag = 1;
                            }
                        }

                        #endregion

                        #region 筛选楼板创建填充区域
                        XYZ a = null;
                        XYZ b = null;
                        if (cutelement is FamilyInstance)
                        {


                            // The beam's box is raised by its Z offset at the top only and moved
                            // by floormovedir, so floors are searched around the shifted position.
                            a = cutelement.get_BoundingBox(doc.ActiveView).Max + floormovedir + new XYZ(0, 0, cutelement.get_Parameter(BuiltInParameter.Z_OFFSET_VALUE).AsDouble());
                            b = cutelement.get_BoundingBox(doc.ActiveView).Min + floormovedir;
                        }
                        else if (cutelement is Wall)
                        {

                            var d = (cutelement.get_BoundingBox(doc.ActiveView).Max.Z - cutelement.get_BoundingBox(doc.ActiveView).Min.Z);
                            a = cutelement.get_BoundingBox(doc.ActiveView).Max + floormovedir;
                            // The added term is zero times the wall height, so the wall's box is
                            // used as it is, moved by floormovedir.
                            b = cutelement.get_BoundingBox(doc.ActiveView).Min + new XYZ(0, 0, 0 * d) + floormovedir;

                        }
                        //增大BoundingBox
                        var dir = a - b;
                        // Both corners are pushed 1e-6 outward along the box diagonal, so floors
                        // that only touch the box still intersect it.
                        a = a + dir.Normalize() * 1e-6;
                        b = b - dir.Normalize() * 1e-6;
                        //筛选
                        var outline = new Outline(b, a);
                        // Only floors from the collector for the active view's level are
                        // considered, and the box filter narrows them further.
                        FilteredElementCollector col = GetFloorCollectorByLevel_Rev(doc, doc.ActiveView.GenLevel);
                        BoundingBoxIntersectsFilter bbiFilter = new BoundingBoxIntersectsFilter(outline);
                        col.WherePasses(bbiFilter);
                        List<Floor> selectedFloor = new List<Floor>();
                        foreach (var f in col)
                            selectedFloor.Add(f as Floor);
                        // With no floor near the element, this element is skipped and the next
                        // crossed element is tried.
                        if (selectedFloor.Count == 0)
                            continue;
                        else
                        {
                            #region 判断平面，并且获得准确的标高
                            List<double> zlist = new List<double>();
                            foreach (var f1 in selectedFloor)
                            {
                                // Each floor's top face is sampled at both faces of the element.
                                // GetVerticalProjectionPoint gives null when the point is not over
                                // that face, and the checks below skip such values.
                                var p = f1.GetVerticalProjectionPoint(CenterPoint + vecCut0 * width / 2 + floormovedir, FloorFace.Top);
                                var p1 = f1.GetVerticalProjectionPoint(CenterPoint - vecCut0 * width / 2 + floormovedir, FloorFace.Top);
                                //得到更为精确的标高
                                if (p != null)
                                    zlist.Add(p.Z);
                                if (p1 != null)
                                    zlist.Add(p1.Z);


                            }
                            if (zlist.Count == 0)
                            { continue; }
                            zlist.Sort();
                            // upZ and downZ bound the floor tops found at the two faces. The
                            // probes below span from 0.005 below downZ up to upZ; for example,
                            // tops of 9.5 and 10 give a span from 9.495 to 10.
                            var upZ = zlist.Last();
                            var downZ = zlist.First();
                            var fenceStart = P1 + 0.005 * vecFence0 + new XYZ(0, 0, downZ - 0.005) + floormovedir;
                            var fenceEnd = P2 - 0.005 * vecFence0 + new XYZ(0, 0, downZ - 0.005) + floormovedir;
                            var t1 = fenceStart - 0.01 * vecFence0;
                            var t2 = fenceEnd;
                            var t3 = fenceEnd + 0.01 * vecFence0;
                            var t4 = fenceStart;
                            Line fline1 = Line.CreateBound(t1, t2);
                            Line fline2 = Line.CreateBound(t2, t3);
                            Line fline3 = Line.CreateBound(t3, t4);
                            Line fline4 = Line.CreateBound(t4, t1);

                            var floorLoop = new CurveLoop();
                            floorLoop.Append(fline1);
                            floorLoop.Append(fline2);
                            floorLoop.Append(fline3);
                            floorLoop.Append(fline4);
                            List<CurveLoop> loopsFloor = new List<CurveLoop>();
                            loopsFloor.Add(floorLoop);
                            Solid solidfloor = GeometryCreationUtilities.CreateExtrusionGeometry(loopsFloor
                                , new XYZ(0, 0, 1), upZ - downZ + 0.005);

                            List<Floor> selectedFloorForCutBeam = new List<Floor>();
                            List<Floor> otherfloor = new List<Floor>();
                            // A 0.005 square, set 0.001 beyond the +vecCut0 face, is extruded
                            // through the floor-top range. Floors intersecting it are taken as
                            // joined on that side.
                            var p11 = CenterPoint + vecCut0 * (width / 2 + 0.001) + floormovedir;
                            p11 = new XYZ(p11.X, p11.Y, downZ - 0.005);
                            t1 = p11;
                            t2 = p11 + vecCut0 * 0.005;
                            t3 = p11 + vecCut0 * 0.005 + vecCut * 0.005;
                            t4 = p11 + vecCut * 0.005;
                            fline1 = Line.CreateBound(t1, t2);
                            fline2 = Line.CreateBound(t2, t3);
                            fline3 = Line.CreateBound(t3, t4);
                            fline4 = Line.CreateBound(t4, t1);

                            //可以用来判断楼板截取的一侧
                            floorLoop = new CurveLoop();
                            floorLoop.Append(fline1);
                            floorLoop.Append(fline2);
                            floorLoop.Append(fline3);
                            floorLoop.Append(fline4);
                            loopsFloor = new List<CurveLoop>();
                            loopsFloor.Add(floorLoop);
                            Solid solidfloorForCutBeam1 = GeometryCreationUtilities.CreateExtrusionGeometry(loopsFloor
                            , new XYZ(0, 0, 1), upZ - downZ + 0.005);
                            //需要判断，与梁相交的楼板，不选择被切楼板上面的
                            for (int i = selectedFloor.Count - 1; i >= 0; i--)
                            {
                                // The collector is limited to this one floor's id, so the solid
                                // filter yields either this floor or nothing.
                                var c = new FilteredElementCollector(doc, new List<ElementId> { selectedFloor[i].Id });
                                var solidFilter = new ElementIntersectsSolidFilter(solidfloorForCutBeam1);
                                c.WherePasses(solidFilter);
                                if (c != null && c.Count() > 0)
                                {
                                    selectedFloorForCutBeam.Add(selectedFloor[i]);
                                    c.Dispose();
                                }
                                else
                                {
                                    c.Dispose();
                                }
                            }



                            // This repeats the probe on the −vecCut0 face and collects into
                            // otherfloor. A floor can land in both lists if it touches both
                            // probes.
                            p11 = CenterPoint - vecCut0 * (width / 2 + 0.001) + floormovedir;
                            p11 = new XYZ(p11.X, p11.Y, downZ - 0.005);
                            t1 = p11;
                            t2 = p11 - vecCut0 * 0.005;
                            t3 = p11 - vecCut0 * 0.005 + vecCut * 0.005;
                            t4 = p11 + vecCut * 0.005;
                            fline1 = Line.CreateBound(t1, t2);
                            fline2 = Line.CreateBound(t2, t3);
                            fline3 = Line.CreateBound(t3, t4);
                            fline4 = Line.CreateBound(t4, t1);

                            //可以用来判断楼板截取的一侧
                            floorLoop = new CurveLoop();
                            floorLoop.Append(fline1);
                            floorLoop.Append(fline2);
                            floorLoop.Append(fline3);
                            floorLoop.Append(fline4);
                            loopsFloor = new List<CurveLoop>();
                            loopsFloor.Add(floorLoop);
                            Solid solidfloorForCutBeam2 = GeometryCreationUtilities.CreateExtrusionGeometry(loopsFloor
                            , new XYZ(0, 0, 1), upZ - downZ + 0.005);
                            for (int i = selectedFloor.Count - 1; i >= 0; i--)
                            {
                                var c = new FilteredElementCollector(doc, new List<ElementId> { selectedFloor[i].Id });
                                var solidFilter = new ElementIntersectsSolidFilter(solidfloorForCutBeam2);
                                c.WherePasses(solidFilter);
                                if (c != null && c.Count() > 0)
                                {
                                    otherfloor.Add(selectedFloor[i]);
                                    c.Dispose();
                                }
                                else
                                {
                                    c.Dispose();
                                }
                            }
                            // P1 and P2 are turned square to the element through CenterPoint,
                            // keeping each one's distance from it. The sign test puts P1 on the
                            // side it started on, relative to vecCut0.
                            if (PlugInCommonTool.ChaCheng(vecCut0, P1 - CenterPoint).Z < 0)
                            {
                                P1 = CenterPoint + vecCut0 * P1.DistanceTo(CenterPoint);
                                P2 = CenterPoint - vecCut0 * P2.DistanceTo(CenterPoint);
                            }
                            else
                            {
                                P1 = CenterPoint - vecCut0 * P1.DistanceTo(CenterPoint);
                                P2 = CenterPoint + vecCut0 * P2.DistanceTo(CenterPoint);
                            }
                            XYZ startPoint = null;
                            XYZ endPoint = null;
                            // startPoint becomes whichever turned end is nearer the pc1–pc2 face,
                            // and endPoint the other. The +vecCut0 floors are sampled from
                            // startPoint, and the −vecCut0 floors from endPoint.
                            if (PlugInCommonTool.GetDistanceFromPointToLine(P1 + floormovedir, pc1, pc2) <
                                PlugInCommonTool.GetDistanceFromPointToLine(P1 + floormovedir, pc3, pc4))
                            {
                                startPoint = P1 + floormovedir;
                                endPoint = P2 + floormovedir;
                            }
                            else
                            {
                                startPoint = P2 + floormovedir;
                                endPoint = P1 + floormovedir;
                            }
                            Line cutLine = Line.CreateBound(startPoint, endPoint);

                            //求解正确的起点和终点
                            XYZ r1 = (pc2 - pc1).Normalize();
                            XYZ r2 = (pc4 - pc3).Normalize();
                            double s1 = (pc1.DistanceTo(pc2));
                            double s2 = (pc3.DistanceTo(pc4));
                            // The floormovedir shift is removed, and each face is shortened about
                            // its midpoint to the ratio typed in the window. For example, a depth
                            // of 2 and a ratio of 0.6 move each end in by 0.4, leaving 1.2.
                            // Non-numeric text makes Double.Parse throw.
                            pc1 = pc1 - floormovedir + r1 * s1 * (1 - Double.Parse(msWindow.textBox.Text)) / 2;
                            pc2 = pc2 - floormovedir - r1 * s1 * (1 - Double.Parse(msWindow.textBox.Text)) / 2;
                            pc3 = pc3 - floormovedir + r2 * s2 * (1 - Double.Parse(msWindow.textBox.Text)) / 2;
                            pc4 = pc4 - floormovedir - r2 * s2 * (1 - Double.Parse(msWindow.textBox.Text)) / 2;


                            //获取轮廓
                            List<List<XYZ>> filledPointsXZPlus = new List<List<XYZ>>();
                            List<List<XYZ>> filledPointsXZMinus = new List<List<XYZ>>();
                            XYZ floorStartPoint = null;
                            XYZ dir_Length = null;
                            foreach (var f in selectedFloorForCutBeam)
                            {
                                floorStartPoint = startPoint;
                                dir_Length = vecCut0;
                                // Left is the floor top under startPoint and Right is the floor
                                // top at the element face. If Left is null, the floor is treated
                                // as flat.
                                XYZ floorPoint_Left = f.GetVerticalProjectionPoint(floorStartPoint, FloorFace.Top);
                                XYZ floorPoint_Right = f.GetVerticalProjectionPoint(CenterPoint + vecCut0 * width / 2 + floormovedir, FloorFace.Top);
                                double length = 1.05 * width;
                                // The rise between the two samples is rescaled to the stub length
                                // of 1.05·width. For example, a rise of 0.1 over a distance of 2
                                // with width 1 gives deltaZ = 0.1 × 1.05 / 2 = 0.0525.
                                double deltaZ = floorPoint_Left == null ? 0 : (floorPoint_Right.Z - floorPoint_Left.Z) * length / floorPoint_Right.DistanceTo(floorPoint_Left);//拾取点不在板上时按平板

                                double thickness = f.FloorType.get_Parameter(BuiltInParameter.FLOOR_ATTR_THICKNESS_PARAM).AsDouble();
                                // k is measured over the distance from CenterPoint to the sample
                                // point, and the thickness is stretched by √(1+k²) in the same way
                                // as a sloped beam's depth.
                                double k = deltaZ / CenterPoint.DistanceTo(floorStartPoint);//楼板的坡度
                                thickness = Math.Sqrt(thickness * k * thickness * k + thickness * thickness);
                                //楼板标高
                                double floorZ = zOffset - floorPoint_Right.Z;
                                //间接方式确定填充区域的轮廓
                                List<XYZ> fillPoints = new List<XYZ>();
                                // The four stub corners are the top at the face, the top at the
                                // far end (out by length and raised by deltaZ), the bottom at the
                                // far end, and the bottom at the face. The loop below walks them
                                // in this order.
                                fillPoints.Add(pc1 + flag * vecCut * floorZ);
                                fillPoints.Add(pc1 + flag * vecCut * (floorZ + deltaZ) + dir_Length * length);
                                fillPoints.Add(pc1 + flag * vecCut * (floorZ + deltaZ + thickness) + dir_Length * length);
                                fillPoints.Add(pc1 + flag * vecCut * (floorZ + thickness));
                                filledPointsXZPlus.Add(fillPoints);
                            }
                            foreach (var f in otherfloor)
                            {
                                // On the −vecCut0 side the same stub is built from pc3 and
                                // endPoint and runs out along −vecCut0. The loop walks its corners
                                // in reverse order.
                                floorStartPoint = endPoint;
                                dir_Length = -vecCut0;
                                XYZ floorPoint_Left = f.GetVerticalProjectionPoint(floorStartPoint, FloorFace.Top);
                                XYZ floorPoint_Right = f.GetVerticalProjectionPoint(CenterPoint - vecCut0 * width / 2 + floormovedir, FloorFace.Top);
                                double length = 1.05 * width;
                                double deltaZ = floorPoint_Left == null ? 0 : (floorPoint_Right.Z - floorPoint_Left.Z) * length / floorPoint_Right.DistanceTo(floorPoint_Left);//拾取点不在板上时按平板

                                double thickness = f.FloorType.get_Parameter(BuiltInParameter.FLOOR_ATTR_THICKNESS_PARAM).AsDouble();
                                double k = deltaZ / CenterPoint.DistanceTo(floorStartPoint);//楼板的坡度
                                thickness = Math.Sqrt(thickness * k * thickness * k + thickness * thickness);
                                //楼板标高
                                double floorZ = zOffset - floorPoint_Right.Z;
                                //间接方式确定填充区域的轮廓
                                List<XYZ> fillPoints = new List<XYZ>();
                                fillPoints.Add(pc3 + flag * vecCut * floorZ);
                                fillPoints.Add(pc3 + flag * vecCut * (floorZ + deltaZ) + dir_Length * length);
                                fillPoints.Add(pc3 + flag * vecCut * (floorZ + deltaZ + thickness) + dir_Length * length);
                                fillPoints.Add(pc3 + flag * vecCut * (floorZ + thickness));
                                filledPointsXZMinus.Add(fillPoints);
                            }

                            #endregion
                            //排序
                            filledPointsXZPlus.Sort(delegate (List<XYZ> x, List<XYZ> y)
                            {
                                // Stubs are ordered along each face so the loop can join them one
                                // after another. The plus side is sorted by distance from pc1, and
                                // the minus side by the face-end corner's distance from pc4.
                                return x[0].DistanceTo(pc1).CompareTo(y[0].DistanceTo(pc1));
                            });
                            filledPointsXZMinus.Sort(delegate (List<XYZ> x, List<XYZ> y)
                            {

                                return x[3].DistanceTo(pc4).CompareTo(y[3].DistanceTo(pc4));

                            });
                            //开启事务，放置填充
                            trans.Start();
                            // The loop runs from pc1 down the plus face to pc2, across to pc4, and
                            // back up the minus face to pc1. Each stub is spliced in where it
                            // meets its face.
                            var loop = new CurveLoop();
                            List<CurveLoop> loopList = new List<CurveLoop>();
                            // With no floor on the plus side, that face is a single edge, followed
                            // by the crossing from pc2 to pc4.
                            if (filledPointsXZPlus.Count == 0)
                            {
                                loop.Append(Line.CreateBound(pc1, pc2));
                                loop.Append(Line.CreateBound(pc2, pc4));
                            }
                            for (int i = 0; i < filledPointsXZPlus.Count; i++)
                            {
                                // Edges shorter than 1e-3 are not added. A stub starting at pc1 is
                                // entered directly, and one ending at pc2 goes straight across to
                                // pc4.
                                if (i == 0 && filledPointsXZPlus[i][0].DistanceTo(pc1) > 1e-3)
                                    loop.Append(Line.CreateBound(pc1, filledPointsXZPlus[i][0]));
                                if (i > 0)
                                    loop.Append(Line.CreateBound(filledPointsXZPlus[i - 1][3], filledPointsXZPlus[i][0]));

                                loop.Append(Line.CreateBound(filledPointsXZPlus[i][0], filledPointsXZPlus[i][1]));
                                loop.Append(Line.CreateBound(filledPointsXZPlus[i][1], filledPointsXZPlus[i][2]));
                                loop.Append(Line.CreateBound(filledPointsXZPlus[i][2], filledPointsXZPlus[i][3]));
                                if (i == filledPointsXZPlus.Count - 1 && filledPointsXZPlus[i][3].DistanceTo(pc2) > 1e-3)
                                {
                                    loop.Append(Line.CreateBound(filledPointsXZPlus[i][3], pc2));
                                    loop.Append(Line.CreateBound(pc2, pc4));
                                }
                                else if (i == filledPointsXZPlus.Count - 1 && filledPointsXZPlus[i][3].DistanceTo(pc2) <= 1e-3)
                                    loop.Append(Line.CreateBound(filledPointsXZPlus[i][3], pc4));
                            }
                            // With no floor on the minus side, the loop closes with pc4 to pc3 to
                            // pc1.
                            if (filledPointsXZMinus.Count == 0)
                            {
                                loop.Append(Line.CreateBound(pc4, pc3));
                                loop.Append(Line.CreateBound(pc3, pc1));
                            }
                            for (int i = 0; i < filledPointsXZMinus.Count; i++)
                            {
                                // This mirrors the plus side, entering each stub at its face-end
                                // corner 3 and leaving at corner 0, with the same 1e-3 rule at pc4
                                // and pc3.
                                if (i == 0 && filledPointsXZMinus[i][3].DistanceTo(pc4) > 1e-3)
                                    loop.Append(Line.CreateBound(pc4, filledPointsXZMinus[i][3]));
                                if (i > 0)
                                    loop.Append(Line.CreateBound(filledPointsXZMinus[i - 1][0], filledPointsXZMinus[i][3]));

                                loop.Append(Line.CreateBound(filledPointsXZMinus[i][3], filledPointsXZMinus[i][2]));
                                loop.Append(Line.CreateBound(filledPointsXZMinus[i][2], filledPointsXZMinus[i][1]));
                                loop.Append(Line.CreateBound(filledPointsXZMinus[i][1], filledPointsXZMinus[i][0]));
                                if (i == filledPointsXZMinus.Count - 1 && filledPointsXZMinus[i][0].DistanceTo(pc3) > 1e-3)
                                {
                                    loop.Append(Line.CreateBound(filledPointsXZMinus[i][0], pc3));
                                    loop.Append(Line.CreateBound(pc3, pc1));
                                }
                                else if (i == filledPointsXZMinus.Count - 1 && filledPointsXZMinus[i][0].DistanceTo(pc3) <= 1e-3)
                                    loop.Append(Line.CreateBound(filledPointsXZMinus[i][0], pc1));

                            }


                            loopList.Add(loop);

                            // Exactly four edges are built when neither side found a joined floor.
                            // The empty transaction is rolled back and the user is told.
                            if (loop.Count() == 4)
                            {
                                trans.RollBack();
                                TaskDialog.Show("提示", "某根剖切梁没有与之相连接的楼板");
                            }
                            else
                            {
                                // 创建填充区域
                                FilteredElementCollector fr = new
        FilteredElementCollector(doc);
                                fr.OfClass(typeof(FilledRegionType));
                                ElementId id = null;
                                foreach (Element regionType in fr)
                                {
                                    // The region type is matched by name with the window's
                                    // selection. If no name matches, id stays null.
                                    if (regionType.Name == msWindow.comboBox.SelectedItem as string)
                                    { id = regionType.Id; break; }
                                }
                                try
                                {
                                    // If Create fails (for example, on an open loop or a null
                                    // type), the empty transaction is committed and the next
                                    // crossed element is tried.
                                    FilledRegion.Create(doc, id, doc.ActiveView.Id, loopList);
                                }
                                catch
                                {
                                    trans.Commit();
                                    continue;
                                }
                                trans.Commit();
                            }

                        }
                        #endregion
                    }
                }
                // Reached only after a cancelled pick. All commits made while picking are merged
                // into one undo step.
                tg.Assimilate();
            }
        }
    }
}

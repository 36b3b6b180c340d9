/*
 * Repeatedly lets the user pick two points in the active view and, for each pair, places one
 * linear dimension across the structural framing or grids that the picked segment crosses. A
 * transparent overlay form is shown between the first and second pick, and any exception while
 * picking ends the command. The framing and grid lists are collected once and reused for every
 * pick. Crossing beams must all be parallel. When none cross, two or more parallel crossing grids
 * are dimensioned instead. For beams, the code chooses a centerline or side-edge reference for
 * each beam according to nearby parallel grids and neighbouring beams. It records which references
 * to drop in index lists that mirror the reference array, then builds the dimension from what
 * remains inside one transaction per pick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using PlugIn_Rev.PlugInWindows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PlugIn_Rev
{
    public partial class PlugInMethod
    {
        /// <summary>
        /// Uses the class field active and SetActiveWindow, both declared elsewhere in the partial
        /// class. floormovedir shifts the floor-detection boxes, uiview supplies the screen
        /// geometry for the overlay, and sel performs the picks.
        /// </summary>
        public void QuickBeamDim_Rev(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.XYZ floormovedir, Autodesk.Revit.UI.UIView uiview, Autodesk.Revit.UI.Selection.Selection sel)
        {
            //活动窗口
            active = Autodesk.Windows.ComponentManager.ApplicationWindow;

            // 获取结构梁集合
            FilteredElementCollector stucollector = new FilteredElementCollector(doc, doc.ActiveView.Id);
            // Both collectors are limited to the active view and run once before the loop. Framing
            // and grids are not re-queried between picks, so elements added during the command are
            // not in these lists.
            IList<Element> stucolelems = stucollector.OfClass(typeof(FamilyInstance))
                                               .OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFraming)
                                               .ToElements();
            // 获取轴网集合
            FilteredElementCollector gridcollector = new FilteredElementCollector(doc, doc.ActiveView.Id);
            IList<Element> gridelems = gridcollector.OfClass(typeof(Grid)).ToElements();

            //定义窗口，先不显示，示意是否可操作
            PlugInWindows.DashTransparentForm dashtransparentform = null;
            // One overlay instance is created up front and reused on every pass. It is only shown
            // after the first point is picked and is hidden, not closed, after the second.
            dashtransparentform = new PlugInWindows.DashTransparentForm(uiview);
            // The loop has no break condition of its own. It exits only through the return in the
            // catch block, so picking continues until a pick or an overlay step throws.
            while (true)
            {
                //第一个点  
                XYZ beamp0 = null;
                //第二个点
                XYZ beamp1 = null;

                UV beamp0_2d = null;
                XYZ beamlinedir = null;
                // The try covers only the two picks and the overlay handling. Any exception here,
                // including cancelling a PickPoint, closes the overlay and leaves the method.
                try
                {
                    //选择第一个点
                    beamp0 = sel.PickPoint("点1");
                    // The overlay is given the first point in model coordinates together with the
                    // view rectangle, the zoom corners and the first point converted to screen
                    // coordinates through those corners.
                    dashtransparentform.revitpoint0 = beamp0;
                    dashtransparentform.rect = uiview.GetWindowRectangle();
                    dashtransparentform.conerpList = uiview.GetZoomCorners();
                    dashtransparentform.screenpoint0 = PlugInCommonTool.RevitPointToScreenPoint(dashtransparentform.revitpoint0,
                        uiview.GetWindowRectangle(), dashtransparentform.conerpList[0], dashtransparentform.conerpList[1]);
                    // A 20 ms pause comes between preparing the overlay data and showing the form.
                    System.Threading.Thread.Sleep(20);
                    //窗口显示
                    dashtransparentform.Show();
                    // The form is sized and placed to cover the view rectangle exactly. For
                    // example, Left 100, Right 900, Top 50 and Bottom 650 give a form 800 wide and
                    // 600 high placed at (100, 50).
                    dashtransparentform.Width = dashtransparentform.rect.Right - dashtransparentform.rect.Left;
                    dashtransparentform.Height = dashtransparentform.rect.Bottom - dashtransparentform.rect.Top;
                    dashtransparentform.Top = dashtransparentform.rect.Top;
                    dashtransparentform.Left = dashtransparentform.rect.Left;
                    // Activation goes back to the application window captured at the start of the
                    // method before the second point is requested.
                    SetActiveWindow(active);

                    //选择第二个点
                    beamp1 = sel.PickPoint("点2");
                    // The first point flattened to 2D is the origin used later to sort beams by
                    // where they cross the picked segment.
                    beamp0_2d = new UV(beamp0.X, beamp0.Y);
                    // Hiding rather than closing keeps the form available for the next pass of the
                    // loop.
                    dashtransparentform.Visible = false;
                }
                catch
                {
                    // The form is always non-null here because it is created before the loop, so
                    // every exit through this catch closes and disposes it.
                    if (dashtransparentform != null)
                    {
                        dashtransparentform.Close();
                        dashtransparentform.Dispose();
                    }
                    return;
                }

                // Points closer than 0.0001 model units are rejected because Line.CreateBound
                // cannot build such a segment. A message is shown and the user picks again.
                if (beamp0.DistanceTo(beamp1) < 0.0001)
                {
                    TaskDialog.Show("提示", "给定线太短");
                    continue;
                }
                else
                {
                    //事务
                    using (Transaction trans = new Transaction(doc, "标注-梁快标"))
                    {
                        // The failure preprocessor is attached to this transaction's failure
                        // handling, and ClearAfterRollback is set on the same options.
                        FailureHandlingOptions options = trans.GetFailureHandlingOptions();
                        MyFailuresPreProcessor preprocessor = new MyFailuresPreProcessor();
                        options.SetFailuresPreprocessor(preprocessor);
                        options.SetClearAfterRollback(true);
                        trans.SetFailureHandlingOptions(options);
                        trans.Start();
                        List<FamilyInstance> beamlis = new List<FamilyInstance>();
                        // The picked segment is the probe that every beam and grid crossing test
                        // runs against.
                        Autodesk.Revit.DB.Line givedline = Autodesk.Revit.DB.Line.CreateBound(beamp0, beamp1);
                        XYZ reflinedir = beamp1 - beamp0;
                        // beamdirflag counts the accepted crossing beams and is set to -1 as soon
                        // as one beam is not parallel to the first.
                        int beamdirflag = 0;
                        //查看该线周围是否存在梁
                        foreach (Element beamelem in stucolelems)
                        {
                            // Framing whose location curve is not a straight line, such as an arc,
                            // is skipped.
                            Autodesk.Revit.DB.Line otherlocline = (beamelem.Location as LocationCurve).Curve as Autodesk.Revit.DB.Line;
                            if (otherlocline == null) continue;
                            //查看是否穿过线
                            if (PlugInCommonTool.IsSegmentCross(givedline, otherlocline))
                            {
                                //查看选择的梁的切面方向是否一致
                                if (beamdirflag == 0)
                                    beamlinedir = otherlocline.Direction;
                                else
                                {
                                    // The first accepted beam fixes beamlinedir. Each later beam
                                    // passes only if the absolute value from GetCosa reaches the
                                    // near-one threshold, so a result close to -1 (opposite
                                    // direction) is accepted as well as one close to 1.
                                    if (Math.Abs(PlugInCommonTool.GetCosa(otherlocline.GetEndPoint(1) - otherlocline.GetEndPoint(0), beamlinedir)) < 0.9999999995065)
                                    {
                                        beamdirflag = -1;
                                        break;
                                    }
                                }
                                // A beam is added only after it passes the direction check, so
                                // beamlis holds only mutually parallel beams in collector order.
                                beamlis.Add(beamelem as FamilyInstance);
                                ++beamdirflag;
                            }
                        }

                        //如果有梁切面方向不一致，那么跳出该梁专门的标注
                        if (beamdirflag == -1)
                        {
                            //如果该梁切面方向不一致，报警
                            TaskDialog.Show("提示", "选中的梁中有方向不一致的项，请重新选择");
                            // Committing here ends a transaction that made no change, and continue
                            // returns to picking a new pair of points.
                            trans.Commit();
                            continue;
                        }

                        //标注梁：
                        //（1）没有存在梁，只有轴线
                        if (beamlis.Count == 0)
                        {
                            //1、获取轴线集合
                            int beamdirflag2 = 0;
                            // With no crossing beams, the crossing grids are gathered in the grid
                            // collector's order.
                            List<Grid> gridlist = new List<Grid>();
                            foreach (Element gridelem in gridelems)
                            {
                                Grid griditem = gridelem as Grid;
                                Autodesk.Revit.DB.Line gridline = griditem.Curve as Autodesk.Revit.DB.Line;
                                if (gridline == null) continue;
                                if (PlugInCommonTool.IsSegmentCross(givedline, gridline))
                                {
                                    gridlist.Add(griditem);
                                }
                            }
                            // A dimension needs at least two references, so zero or one crossing
                            // grid is reported and the user picks again.
                            if (gridlist.Count <= 1)
                            {
                                //如果该轴线根本没有梁或没有2个及以上的轴线交过来那么报警
                                TaskDialog.Show("提示", "没有与给定线相交的梁或轴线，请重新选择");
                                trans.Commit();
                                continue;
                            }
                            else
                            {
                                //2、获取轴线切面方向，查看是否有范围不一致的梁
                                foreach (Element gridelem in gridlist)
                                {
                                    Grid griditem = gridelem as Grid;
                                    Autodesk.Revit.DB.Line gridline = griditem.Curve as Autodesk.Revit.DB.Line;
                                    //查看轴线方向是否一致
                                    if (beamdirflag2 == 0)
                                        beamlinedir = gridline.Direction;
                                    else
                                    {
                                        // Grids go through the same parallel test as beams, and
                                        // beamlinedir is reset to the first grid's direction.
                                        if (Math.Abs(PlugInCommonTool.GetCosa(gridline.GetEndPoint(1) - gridline.GetEndPoint(0), beamlinedir)) < 0.9999999995065)
                                        {
                                            beamdirflag2 = -1;
                                            break;
                                        }
                                    }
                                    beamdirflag2++;
                                }
                                //3、如果有梁切面方向不一致，那么跳出该梁专门的标注
                                if (beamdirflag2 == -1)
                                {
                                    //如果该轴线面方向不一致，报警
                                    TaskDialog.Show("提示", "选中的轴线中有方向不一致的项，请重新选择");
                                }
                                else
                                {
                                    //标注轴线或者模型线
                                    XYZ griddir = (gridlist[0].Curve as Autodesk.Revit.DB.Line).Direction;
                                    //投影距离为1m
                                    XYZ projectdir = PlugInCommonTool.GetVerticalDir(griddir, 1);
                                    // The dimension line starts at the first picked point and runs
                                    // along the direction GetVerticalDir derives from the first
                                    // grid's direction. This line sets where the dimension string
                                    // is placed.
                                    Autodesk.Revit.DB.Line dimline = Autodesk.Revit.DB.Line.CreateBound(beamp0, beamp0 + projectdir);
                                    ReferenceArray refarray = new ReferenceArray();
                                    foreach (Grid griditem in gridlist)
                                        refarray.Append(new Reference(griditem));
                                    // Each grid contributes its own reference, in the order the
                                    // grids were collected.
                                    Dimension beamdim = doc.Create.NewDimension(doc.ActiveView, dimline, refarray);
                                }
                                // The transaction is committed on both the mismatch branch and the
                                // dimension branch, and picking resumes.
                                trans.Commit();
                                continue;
                            }
                        }
                        //存在梁
                        else
                        {
                            //1、梁按照给定线的交点进行排序，用于确定后面的边是否取内还是取外
                            beamlis.Sort((a, b) =>
                            {
                                // Beams are ordered by the distance from the first picked point to
                                // their intersection with the picked segment. For example,
                                // intersections 2.0 and 5.5 away put the 2.0 beam first. Adjacent
                                // entries are treated as neighbours below.
                                return PlugInCommonTool.GetIntersectionOfTwoLines(givedline, ((a.Location as LocationCurve).Curve as Autodesk.Revit.DB.Line)).DistanceTo(beamp0_2d) 
                                .CompareTo(PlugInCommonTool.GetIntersectionOfTwoLines(givedline, ((b.Location as LocationCurve).Curve as Autodesk.Revit.DB.Line)).DistanceTo(beamp0_2d));
                            });

                            //2、记录一下中心线、左边缘线、右边缘线
                            List<Autodesk.Revit.DB.Line> linelocs = new List<Autodesk.Revit.DB.Line>();
                            // leftboundry and rightboundry receive the two edges GetLineEdgeForDim
                            // returns for each solid found. The per-beam loops below index them
                            // with the same index as linelocs.
                            List<Edge> leftboundry = new List<Edge>();
                            List<Edge> rightboundry = new List<Edge>();

                            //3、查看是否存在相同的图元，如果存在，可以考虑在标注要素记录一下
                            //并且记录有哪些图元，向偏移线通过的图元要避开
                            Options options1 = new Options();
                            //需要先设置一下它
                            options1.ComputeReferences = true;
                            //返回不可见的物体
                            options1.IncludeNonVisibleObjects = true;

                            // refarray2 gathers candidate references. In the loop that fills it,
                            // linerightboundry gets one entry per appended reference, so positions
                            // in linerightboundry match positions in refarray2.
                            ReferenceArray refarray2 = new ReferenceArray();
                            // delindex holds refarray2 positions to drop when the final reference
                            // array is built.
                            List<int> delindex = new List<int>();//被边缘线替代的中心线参照的序号
                            Autodesk.Revit.DB.Curve firstbeamcurve = (beamlis.First().Location as LocationCurve).Curve;
                            // The normalized direction of the nearest beam's location curve is the
                            // direction handed to GetLineEdgeForDim for every beam.
                            XYZ linedir2 = (firstbeamcurve.GetEndPoint(1) - firstbeamcurve.GetEndPoint(0)).Normalize();
                            //先循环获取中心线以及它的面域
                            foreach (FamilyInstance beamelem in beamlis)
                            {
                                // ComputeReferences makes the returned lines and edges carry
                                // references that NewDimension can use. IncludeNonVisibleObjects
                                // adds geometry that is not visible.
                                GeometryElement geoelement = beamelem.get_Geometry(options1);
                                int linefamilyflag = 0;
                                // The count before scanning tells whether this beam contributed a
                                // visible line.
                                int linecount = linelocs.Count;
                                foreach (GeometryObject geoobj in geoelement)
                                {
                                    //通过这个获取中心线
                                    if (geoobj is Autodesk.Revit.DB.Line && geoobj.Visibility == Autodesk.Revit.DB.Visibility.Visible)
                                    {
                                        linelocs.Add(geoobj as Autodesk.Revit.DB.Line);
                                        break;
                                    }
                                }
                                //没有可见中心线的梁记为空，中心线与边缘线按梁一一对应
                                if (linelocs.Count == linecount) linelocs.Add(null);
                                foreach (GeometryObject geoobj in geoelement)
                                {
                                    Solid geoitem = geoobj as Solid;
                                    if (geoitem == null) continue;
                                    if (geoitem.Volume <= 0) continue;
                                    //该族为找到可见的中心线的族，故梁构件还需要找面域
                                    linefamilyflag = 1;
                                    // Only the first solid with positive volume is used. Its two
                                    // edges are stored as this beam's left and right boundary.
                                    List<Edge> twoboundary = PlugInCommonTool.GetLineEdgeForDim( linedir2, geoitem);
                                    leftboundry.Add(twoboundary[0]);
                                    rightboundry.Add(twoboundary[1]);
                                    break;//每根梁只取一个实体
                                }
                                //获取面域
                                if (linefamilyflag == 0)
                                {
                                    //该族为未找到可见中心线的族
                                    foreach (GeometryObject geoobj in geoelement)
                                    {
                                        // If there is no direct solid, nested instance geometry is
                                        // searched, taking the first solid with positive volume
                                        // inside each instance.
                                        if (geoobj is GeometryInstance)
                                        {
                                            GeometryInstance geoinstance = geoobj as GeometryInstance;
                                            GeometryElement geoelement2 = geoinstance.GetInstanceGeometry();
                                            foreach (GeometryObject geoobj2 in geoelement2)
                                            {
                                                Solid geoitem = geoobj2 as Solid;
                                                if (geoitem == null) continue;
                                                if (geoitem.Volume <= 0) continue;

                                                List<Edge> twoboundary = PlugInCommonTool.GetLineEdgeForDim( linedir2, geoitem);
                                                leftboundry.Add(twoboundary[0]);
                                                rightboundry.Add(twoboundary[1]);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            //查看是否有类似阿间距墙那种一样的轴线，或者模型线
                            List<Grid> betweengridlist = new List<Grid>();
                            // This second grid pass, over all grids in the view, finds grids that
                            // cross the picked segment and run parallel to the beams.
                            foreach (Element gridelem in gridelems)
                            {
                                Grid griditem = gridelem as Grid;
                                Autodesk.Revit.DB.Line gridline = griditem.Curve as Autodesk.Revit.DB.Line;
                                if (gridline == null) continue;

                                //如果这条轴线在遍历集合，那么由于更短，直接忽略   如果两个不平行，那么也忽略
                                //查看线是否通过原始的三个线，如果共线并且通过则该轴线也存在需要标注
                                if (PlugInCommonTool.IsSegmentCross(givedline, gridline))
                                {
                                    // beamlinedir still holds the direction of the first crossing
                                    // beam. Grids not parallel to it are ignored.
                                    if (Math.Abs(PlugInCommonTool.GetCosa(gridline.Direction, beamlinedir)) < 0.9999999995065)
                                        continue;
                                    XYZ gridstartpoint = griditem.Curve.GetEndPoint(0);
                                    for (int k = 0; k < linelocs.Count; ++k)
                                    {
                                        if (linelocs[k] == null) continue;
                                        // Centerline endpoints are flattened to z = 0 so that only
                                        // plan distance to the grid start point counts.
                                        XYZ linestartpoint = new XYZ(linelocs[k].GetEndPoint(0).X, linelocs[k].GetEndPoint(0).Y, 0);
                                        XYZ lineendpoint = new XYZ(linelocs[k].GetEndPoint(1).X, linelocs[k].GetEndPoint(1).Y, 0);
                                        double linedistance = PlugInCommonTool.GetDistanceFromPointToLine(gridstartpoint, linestartpoint, lineendpoint);
                                        // A beam centerline within 0.000033 of the grid in plan is
                                        // set to null. The grid's reference then stands in for
                                        // that centerline and the beam falls to the edge or null
                                        // handling below.
                                        if (PlugInCommonTool.IsNumAlmostEqual(linedistance,0,0.000033))
                                        {
                                            linelocs[k] = null;
                                        }
                                    }
                                    // Every crossing parallel grid is kept, whether or not it
                                    // coincided with a beam centerline. These grids are appended
                                    // as references near the end.
                                    betweengridlist.Add(griditem);
                                }
                            }

                            //如果让线中心线与面域的左右边缘线同时判断的话，那么需要加入另外两个数组方向保持一致
                            List<Autodesk.Revit.DB.Line> lineleftboundry = new List<Autodesk.Revit.DB.Line>();
                            List<Autodesk.Revit.DB.Line> linerightboundry = new List<Autodesk.Revit.DB.Line>();
                            // This pass fills lineleftboundry with one entry per beam. A non-null
                            // entry marks a beam whose position a grid already accounts for.
                            // linerightboundry mirrors each reference appended to refarray2.
                            int lenarray = linelocs.Count;
                            for (int i = 0; i < lenarray; ++i)
                            {
                                if (linelocs[i] == null)
                                {
                                    // A beam with no centerline adds no reference in this pass and
                                    // no linerightboundry entry. Its edges may still be added by
                                    // the neighbour pass.
                                    lineleftboundry.Add(null);
                                    continue;
                                }
                                else
                                {
                                    int nullflag = 0;
                                    // The boundary edges are indexed by beam position here, so the
                                    // code relies on each beam having stored exactly one left and
                                    // one right edge.
                                    Autodesk.Revit.DB.Curve nowcurve = leftboundry[i].AsCurve();
                                    Autodesk.Revit.DB.Curve nowcurve2 = rightboundry[i].AsCurve();
                                    // Edge endpoints are flattened to z = 0 for plan distance
                                    // checks.
                                    XYZ nowcurstartepoint = new XYZ(nowcurve.GetEndPoint(0).X, nowcurve.GetEndPoint(0).Y, 0);
                                    XYZ nowcurendepoint = new XYZ(nowcurve.GetEndPoint(1).X, nowcurve.GetEndPoint(1).Y, 0);
                                    XYZ nowcurstartepoint2 = new XYZ(nowcurve2.GetEndPoint(0).X, nowcurve2.GetEndPoint(0).Y, 0);
                                    XYZ nowcurendepoint2 = new XYZ(nowcurve2.GetEndPoint(1).X, nowcurve2.GetEndPoint(1).Y, 0);

                                    foreach (Grid griditem in betweengridlist)
                                    {
                                        Autodesk.Revit.DB.Curve gridcurve = griditem.Curve;
                                        XYZ gridstartpoint = gridcurve.GetEndPoint(0);
                                        //查看三条线是否共线
                                        double neardistance1 = PlugInCommonTool.GetDistanceFromPointToLine(gridstartpoint, nowcurstartepoint, nowcurendepoint);
                                        double neardistance2 = PlugInCommonTool.GetDistanceFromPointToLine(gridstartpoint, nowcurstartepoint2, nowcurendepoint2);
                                        // Example: edges 0.5 apart with the grid 0.2 from one and
                                        // 0.3 from the other give max 0.3 < 0.499, so the grid
                                        // lies inside the beam. A grid on an edge gives d1 = 0 and
                                        // d2 = 0.5, which matches d3 and takes the second branch.
                                        double neardistance3 = PlugInCommonTool.GetDistanceFromPointToLine(nowcurstartepoint, nowcurstartepoint2, nowcurendepoint2);
                                        //这种情况是该边线是内的边界线
                                        if (Math.Max(neardistance1, neardistance2) < neardistance3 - 0.001)
                                        {
                                            //然后标注就是面域
                                            refarray2.Append(leftboundry[i].Reference);
                                            // The beam is measured by both of its edges instead of
                                            // its centerline.
                                            refarray2.Append(rightboundry[i].Reference);
                                            //并且中心线设为空
                                            linerightboundry.Add(null);
                                            // Two nulls keep linerightboundry aligned with the two
                                            // edge references just appended.
                                            linerightboundry.Add(null);
                                            nullflag = 1;
                                            break;
                                        }
                                        else if (PlugInCommonTool.IsNumAlmostEqual(Math.Max(neardistance1, neardistance2), neardistance3, 0.0001))
                                        {
                                            // When a grid sits on an edge, the beam adds no
                                            // reference, and the grid reference covers that edge.
                                            nullflag = 1;
                                            break;
                                        }
                                    }
                                    // When no grid touches the beam, its centerline reference is
                                    // used, and the line is stored at the same position in
                                    // linerightboundry so that IndexOf can find the reference
                                    // later.
                                    if (nullflag == 0)
                                    {
                                        //正常情况，添加中心线
                                        lineleftboundry.Add(null);
                                        refarray2.Append(linelocs[i].Reference);
                                        linerightboundry.Add(linelocs[i]);
                                    }
                                    else
                                    {
                                        // Storing the centerline here marks the beam as handled by
                                        // a grid for the neighbour pass below.
                                        lineleftboundry.Add(linelocs[i]);
                                    }
                                }
                            }
                            //实现去重
                            //如果存在，优先考虑相邻的梁的大小来提取引用，例如有+字形的梁相交，那么就是考虑靠近的那个梁
                            //如果相邻梁都不存在呢？那么取一个引用中心线即可，不能两个都取
                            for (int k = 0; k < beamlis.Count - 1; ++k)
                            {
                                //记录这两个梁与线的交点
                                UV beamlineip1 = PlugInCommonTool.GetIntersectionOfTwoLines(givedline, ((beamlis[k].Location as LocationCurve).Curve as Autodesk.Revit.DB.Line));
                                UV beamlineip2 = PlugInCommonTool.GetIntersectionOfTwoLines(givedline, ((beamlis[k + 1].Location as LocationCurve).Curve as Autodesk.Revit.DB.Line));
                                // The midpoint between two adjacent beams' crossing points, at z =
                                // 0, centres the probe for a floor lying between them.
                                XYZ beamlineip1pos = new XYZ(beamlineip1.U, beamlineip1.V, 0);
                                XYZ beamlineip2pos = new XYZ(beamlineip2.U, beamlineip2.V, 0);
                                XYZ beamliemidpoint = (beamlineip1pos + beamlineip2pos) / 2;

                                //用线取交搜索附近是否有其他梁，如果有则去他的边界线，没有则取中心线
                                FilteredElementCollector floorcollector = GetFloorCollectorByLevel_Rev(doc, doc.ActiveView.GenLevel);
                                //字体最低的参照面高度
                                double leastheight = 0.05;
                                if (beamlis[k].Symbol != null && beamlis[k].Location is LocationCurve && beamlis[k].get_Parameter(BuiltInParameter.STRUCTURAL_SECTION_SHAPE) != null)
                                {
                                    if (beamlis[k].Symbol.GetParameters("H").Count > 0)
                                    {
                                        // Example: level elevation 10, both endpoints at z 9.5, a
                                        // section parameter value of 0 and H 1.5 give 10 − 9.5 − 0
                                        // + 1.5 = 2.0.
                                        leastheight = Math.Max(doc.ActiveView.GenLevel.Elevation - (beamlis[k].Location as LocationCurve).Curve.GetEndPoint(0).Z
                                                                 , doc.ActiveView.GenLevel.Elevation - (beamlis[k].Location as LocationCurve).Curve.GetEndPoint(1).Z) -
                                                                    beamlis[k].get_Parameter(BuiltInParameter.STRUCTURAL_SECTION_SHAPE).AsDouble() + beamlis[k].Symbol.GetParameters("H").First().AsDouble();
                                    }
                                }
                                //正方体检测区域
                                XYZ boxdetectpointmin = beamliemidpoint + new XYZ(-0.01, -0.01,
                                    doc.ActiveView.GenLevel.Elevation - leastheight) + floormovedir;
                                // The box spans ±0.01 in plan around the midpoint and, in z, from
                                // level − leastheight to level + 0.05. Everything is shifted by
                                // floormovedir.
                                XYZ boxdetectpointmax = beamliemidpoint + new XYZ(0.01, 0.01, doc.ActiveView.GenLevel.Elevation + 0.05) + floormovedir;
                                Outline boxheck = new Outline(boxdetectpointmin, boxdetectpointmax);
                                BoundingBoxIntersectsFilter bdfilter = new BoundingBoxIntersectsFilter(boxheck);
                                // WherePasses narrows floorcollector in place to elements whose
                                // bounding boxes meet the box.
                                floorcollector.WherePasses(bdfilter);

                                //获取带有体积的正方体
                                XYZ p1 = boxdetectpointmin;
                                // The box's bottom face becomes a square loop of four lines,
                                // traced counter-clockwise from the minimum corner.
                                XYZ p2 = new XYZ(boxdetectpointmax.X, boxdetectpointmin.Y, boxdetectpointmin.Z);
                                XYZ p3 = new XYZ(boxdetectpointmax.X, boxdetectpointmax.Y, boxdetectpointmin.Z);
                                XYZ p4 = new XYZ(boxdetectpointmin.X, boxdetectpointmax.Y, boxdetectpointmin.Z);
                                Autodesk.Revit.DB.Line l1 = Autodesk.Revit.DB.Line.CreateBound(p1, p2);
                                Autodesk.Revit.DB.Line l2 = Autodesk.Revit.DB.Line.CreateBound(p2, p3);
                                Autodesk.Revit.DB.Line l3 = Autodesk.Revit.DB.Line.CreateBound(p3, p4);
                                Autodesk.Revit.DB.Line l4 = Autodesk.Revit.DB.Line.CreateBound(p4, p1);
                                CurveLoop loop = new CurveLoop();
                                loop.Append(l1); loop.Append(l2); loop.Append(l3); loop.Append(l4);
                                List<CurveLoop> loops = new List<CurveLoop>();
                                // The square is extruded upward by leastheight + 6. With
                                // leastheight 2.0 the solid runs 8 units up from the box bottom.
                                loops.Add(loop);
                                //实现拉长
                                Solid sol = GeometryCreationUtilities.CreateExtrusionGeometry(loops, new XYZ(0, 0, 1), leastheight + 6);

                                //过滤器对象筛选
                                int nullflag = 0;
                                // Each floor candidate is tested separately against the solid.
                                // Meeting a single intersecting element is enough to set nullflag.
                                foreach (Element floorelem in floorcollector)
                                {
                                    //过滤构建范围内的图元
                                    FilteredElementCollector collector = new FilteredElementCollector(doc, new List<ElementId>() {(floorelem).Id });
                                    ElementIntersectsSolidFilter filter = new ElementIntersectsSolidFilter(sol);
                                    collector.WherePasses(filter);
                                    //如果存在则，说明这两个梁相邻
                                    if (collector != null && collector.Count<Element>() > 0)
                                    {
                                        nullflag = 1;
                                        collector.Dispose();
                                        break;
                                    }
                                    collector.Dispose();
                                }
                                // If a floor meets the probe, this pair adds no edges. Otherwise
                                // the case depends on which of the two beams a grid already marks
                                // in lineleftboundry. When both are marked, the pair is skipped.
                                if (nullflag == 1)
                                    continue;

                                //注意引用顺序，引用顺序可能导致无法识别
                                else if (lineleftboundry[k] != null && lineleftboundry[k + 1] == null)
                                {
                                    //谁离梁近，谁更可能被梁包含
                                    if (PlugInCommonTool.GetDistanceFromPointToLine(leftboundry[k + 1].AsCurve().GetEndPoint(0), (beamlis[k].Location as LocationCurve).Curve.GetEndPoint(0),
                          (beamlis[k].Location as LocationCurve).Curve.GetEndPoint(1)) >= PlugInCommonTool.GetDistanceFromPointToLine(rightboundry[k + 1].AsCurve().GetEndPoint(0),
                          (beamlis[k].Location as LocationCurve).Curve.GetEndPoint(0), (beamlis[k].Location as LocationCurve).Curve.GetEndPoint(1)))
                                    {
                                        // Beam k is grid-marked, so only beam k+1 switches to an
                                        // edge: the one nearer beam k's location line. For
                                        // example, left 3.2 and right 2.8 select the right edge.
                                        refarray2.Append(rightboundry[k + 1].Reference);
                                    }
                                    else
                                    {
                                        refarray2.Append(leftboundry[k + 1].Reference);
                                    }
                                    if (linelocs[k + 1] != null)
                                    {
                                        // IndexOf finds where that centerline reference sits in
                                        // refarray2 so it can be dropped. A result of −1 never
                                        // matches a position and so removes nothing.
                                        int mindex = linerightboundry.IndexOf(linelocs[k + 1]);
                                        delindex.Add(mindex);
                                    }

                                }
                                else if (lineleftboundry[k] == null && lineleftboundry[k + 1] == null)
                                {
                                    //谁离梁近，谁更可能被梁包含
                                    if (PlugInCommonTool.GetDistanceFromPointToLine(leftboundry[k + 1].AsCurve().GetEndPoint(0), (beamlis[k].Location as LocationCurve).Curve.GetEndPoint(0),
                          (beamlis[k].Location as LocationCurve).Curve.GetEndPoint(1)) >= PlugInCommonTool.GetDistanceFromPointToLine(rightboundry[k + 1].AsCurve().GetEndPoint(0),
                          (beamlis[k].Location as LocationCurve).Curve.GetEndPoint(0), (beamlis[k].Location as LocationCurve).Curve.GetEndPoint(1)))
                                    {
                                        // Neither beam is marked, so each contributes the edge
                                        // facing the other beam.
                                        refarray2.Append(rightboundry[k + 1].Reference);
                                    }
                                    else
                                    {
                                        refarray2.Append(leftboundry[k + 1].Reference);
                                    }
                                    if (PlugInCommonTool.GetDistanceFromPointToLine(leftboundry[k].AsCurve().GetEndPoint(0), (beamlis[k + 1].Location as LocationCurve).Curve.GetEndPoint(0),
                          (beamlis[k + 1].Location as LocationCurve).Curve.GetEndPoint(1)) >= PlugInCommonTool.GetDistanceFromPointToLine(rightboundry[k].AsCurve().GetEndPoint(0),
                          (beamlis[k + 1].Location as LocationCurve).Curve.GetEndPoint(0), (beamlis[k + 1].Location as LocationCurve).Curve.GetEndPoint(1)))
                                    {
                                        refarray2.Append(rightboundry[k].Reference);
                                    }
                                    else
                                    {
                                        refarray2.Append(leftboundry[k].Reference);
                                    }

                                    // Both centerlines give way to the facing edges, so their
                                    // recorded reference positions are queued for removal.
                                    if (linelocs[k] != null)
                                    {
                                        int mindex = linerightboundry.IndexOf(linelocs[k]);
                                        delindex.Add(mindex);
                                    }
                                    if (linelocs[k + 1] != null)
                                    {
                                        int mindex = linerightboundry.IndexOf(linelocs[k + 1]);
                                        delindex.Add(mindex);
                                    }
                                }
                                else if (lineleftboundry[k] == null && lineleftboundry[k + 1] != null)
                                {
                                    // Only beam k is unmarked, so it contributes its edge nearer
                                    // beam k+1, and its centerline reference is dropped below.
                                    if (PlugInCommonTool.GetDistanceFromPointToLine(leftboundry[k].AsCurve().GetEndPoint(0), (beamlis[k + 1].Location as LocationCurve).Curve.GetEndPoint(0),
                          (beamlis[k + 1].Location as LocationCurve).Curve.GetEndPoint(1)) >= PlugInCommonTool.GetDistanceFromPointToLine(rightboundry[k].AsCurve().GetEndPoint(0),
                          (beamlis[k + 1].Location as LocationCurve).Curve.GetEndPoint(0), (beamlis[k + 1].Location as LocationCurve).Curve.GetEndPoint(1)))
                                    {
                                        refarray2.Append(rightboundry[k].Reference);
                                    }
                                    else
                                    {
                                        refarray2.Append(leftboundry[k].Reference);
                                    }
                                    if (linelocs[k] != null)
                                    {
                                        int mindex = linerightboundry.IndexOf(linelocs[k]);
                                        delindex.Add(mindex);
                                    }
                                }
                                else continue;
                            }
                            //添加轴线
                            foreach (Grid griditem in betweengridlist)
                                refarray2.Append(new Reference(griditem));
                            //投影距离为1m,参照线与给定线平行
                            XYZ linedirg = ((beamlis[0].Location as LocationCurve).Curve as Autodesk.Revit.DB.Line).Direction;
                            // The dimension line runs from the first picked point along
                            // GetVerticalDir of the nearest beam's direction.
                            XYZ projectdir = PlugInCommonTool.GetVerticalDir(linedirg, 1);
                            Autodesk.Revit.DB.Line dimline = Autodesk.Revit.DB.Line.CreateBound(beamp0, beamp0 + projectdir);
                            ReferenceArray refarray3 = new ReferenceArray();
                            // delindex positions refer to refarray2 as it was built, and later
                            // appends only add at the end, so those positions stay valid.
                            // Duplicate positions from a beam shared by two pairs are harmless
                            // because Contains is used.
                            for (int r = 0; r < refarray2.Size; ++r)
                                if (!delindex.Contains(r)) refarray3.Append(refarray2[r]);
                            refarray2 = refarray3;
                            // If fewer than two references remain, no dimension can be made. The
                            // empty transaction is committed and the user is told to pick again.
                            if (refarray2.Size <= 1)
                            {
                                trans.Commit();
                                TaskDialog.Show("提示", "未能标注选中的梁，请继续选择");
                                continue;
                            }
                            // The dimension is created from the filtered references and then
                            // passed to adjustDimension before the commit.
                            Dimension beamdim = doc.Create.NewDimension(doc.ActiveView, dimline, refarray2);
                            //调整
                            PlugInCommonTool.adjustDimension(doc, beamdim);
                            // Every path through the beam branch commits and returns to picking,
                            // so each successful pick yields its own undoable transaction.
                            trans.Commit();
                            continue;
                        }
                    }
                }
            }
        }

	}

}

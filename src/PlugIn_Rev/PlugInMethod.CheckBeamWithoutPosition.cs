/*
 * Finds structural framing beams in a view whose position is not fixed by a dimension, a grid, a
 * shear wall or a structural column, and marks each such beam, or each run of collinear beams,
 * with a revision cloud. One method does all the work in stages that share two lists of beam ids.
 * Every beam in the view starts in unlocatedBeamIds and moves to locatedBeamIds when a rule shows
 * it is positioned. The stages run in this order: dimensions, shear wall faces, column faces,
 * spreading along collinear beams, then grouping of what is left and drawing the clouds. The
 * geometry tests are done by PlugInCommonTool helpers such as IsTwoLineAtSame2DLine and
 * GetLineEdgeForDim.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Structure;

using ProjectPub_Rev;


namespace PlugIn_Rev
{
    public partial class PlugInMethod
    {
        /// <summary>
        /// Every collector is scoped to view.Id, so only elements in this view are examined, and
        /// the clouds are drawn into the same view. A new Revision is created on every call, even
        /// when no beam is left to cloud. Revision.Create and RevisionCloud.Create modify the
        /// document, so the caller must already have an open Revit transaction. Beam ids are held
        /// as int through ElementId.IntegerValue and turned back into ElementId when the elements
        /// are needed again.
        /// </summary>
        public void CheckBeamWithoutPosition_Rev(Document doc, View view)
        {
            // 修改Options里面的参数
            Options options = new Options();
            // ComputeReferences makes the returned geometry carry references.
            // IncludeNonVisibleObjects keeps hidden geometry objects in the result. Setting View
            // makes get_Geometry return each element's geometry as it appears in this view. The
            // same options object is reused for beams, walls and columns below.
            options.ComputeReferences = true;
            options.IncludeNonVisibleObjects = true;
            options.View = view;

            // 变量初始化
            List<Element> beamListInView = new List<Element>();
            // beamListInView is the fixed set of candidate beams. Its ids seed unlocatedBeamIds,
            // and the grid-only and grid-and-beam dimension cases scan it again for beams that no
            // dimension references.
            List<Element> gridListInView = new List<Element>();

            // The structural framing category plus the FamilyInstance class limits the list to
            // placed framing instances in this view.
            FilteredElementCollector collector = new FilteredElementCollector(doc, view.Id);
            beamListInView = collector
                .OfCategory(BuiltInCategory.OST_StructuralFraming)
                .OfClass(typeof(FamilyInstance))
                .ToList<Element>();

            // A new collector is built for each query because the filters of a
            // FilteredElementCollector are applied to it in place.
            collector = new FilteredElementCollector(doc, view.Id);
            // Grids visible in the view. Only the beam-only dimension case uses them, to find a
            // grid that the dimension runs to.
            gridListInView = collector
                .OfClass(typeof(Grid))
                .ToList<Element>();

            collector = new FilteredElementCollector(doc, view.Id);
            // OfClass narrows this collector in place, and the dimension loop below iterates it
            // directly.
            collector.OfClass(typeof(Dimension));

            // 依次筛选横梁和柱子都能标注到或标注不到的
            List<int> locatedBeamIds = new List<int>();
            // From here on, an id stays in unlocatedBeamIds until some rule locates that beam. It
            // is then removed there and appended to locatedBeamIds. The Contains check before
            // every Add keeps locatedBeamIds free of duplicates when several rules locate the same
            // beam.
            List<int> unlocatedBeamIds = new List<int>();

            foreach (Element item in beamListInView)
            {
                // Every beam starts out unlocated.
                unlocatedBeamIds.Add(item.Id.IntegerValue);
            }

            // Each dimension is sorted by what its references point to and handled by one of four
            // cases: radial, grid only, beam only, or grid and beam.
            foreach (Element item0 in collector)
            {
                Dimension dim = item0 as Dimension;

                // The curve is read before the radial test but is used only in the linear branch.
                Autodesk.Revit.DB.Curve curve = dim.Curve;

                List<Element> dim_Beams = new List<Element>();
                List<Grid> dim_Grids = new List<Grid>();
                // The two int flags act as booleans. Each becomes 1 once at least one grid or one
                // beam reference has been seen.
                int dim_Beam_Flag = 0;
                int dim_Grid_Flag = 0;

                // A beam reference is recognised by a FamilyInstance whose category Name equals
                // the fixed literal, not by BuiltInCategory. The element is therefore checked by
                // its category name string. References to other elements fall into neither list.
                foreach (Reference item in dim.References)
                {
                    if ((doc.GetElement(item) as Grid) != null)
                    {
                        dim_Grids.Add(doc.GetElement(item) as Grid);
                        dim_Grid_Flag = 1;
                    }
                    if ((doc.GetElement(item) as FamilyInstance) != null && doc.GetElement(item).Category.Name == "结构框架")
                    {
                        dim_Beams.Add(doc.GetElement(item));
                        dim_Beam_Flag = 1;
                    }
                }

                // 半径标注只要参考了横梁，就把这些横梁算作已标注
                if (dim.DimensionShape == DimensionShape.Radial)
                {
                    // Both alternatives require dim_Beam_Flag == 1 and together cover both grid
                    // states. The test therefore reduces to: the radial dimension references at
                    // least one beam. Grid references make no difference here.
                    if ((dim_Grid_Flag == 1 && dim_Beam_Flag == 1) || (dim_Grid_Flag == 0 && dim_Beam_Flag == 1))
                    {
                        foreach (Element item in dim_Beams)
                        {
                            if (!locatedBeamIds.Contains(item.Id.IntegerValue))
                                locatedBeamIds.Add(item.Id.IntegerValue);
                            // List.Remove does nothing when an earlier dimension has already
                            // removed the id, so a beam referenced by several dimensions is still
                            // counted once.
                            unlocatedBeamIds.Remove(item.Id.IntegerValue);
                        }
                    }
                }
                else
                {

                    // 标注是线性的
                    /** If curves returns a line, one can determine a direction and a length.
                         * Otherwise, if it returns an arc, then the spot dimension refers to the radius of
                         * the arc.The direction and length will be null.
                         */

                    if (curve == null)
                    {
                        // A dimension without a curve gives no direction, so it locates nothing.
                        continue;
                    }

                    if (curve is Arc)
                    {
                        // Arc-shaped dimension curves are skipped. Only straight dimensions go on
                        // to the span computation.
                        continue;
                    }

                    Line curveAsLine = curve as Line;
                    // This is the unit direction of the dimension line. The two ends of each span
                    // are found by stepping half its value both ways along it from the span's
                    // origin.
                    XYZ curveDirection = curveAsLine.Direction.Normalize();
                    List<XYZ> tP = new List<XYZ>();
                    // A count of 0 is treated as one span whose value and origin sit on the
                    // Dimension itself. Otherwise each DimensionSegment supplies its own value and
                    // origin.
                    if (dim.NumberOfSegments == 0)
                    {
                        double ds = (double)dim.Value;
                        // Example: origin (3,0,0), direction (1,0,0) and value 4 give the ends
                        // (5,0,0) and (1,0,0).
                        XYZ txP1 = dim.Origin + curveDirection * ds / 2;
                        XYZ txP2 = dim.Origin - curveDirection * ds / 2;
                        tP.Add(txP1);
                        tP.Add(txP2);
                    }
                    else
                    {
                        // Each segment adds its own pair of ends. For a chain of segments, the
                        // ends shared between neighbours appear twice in tP, which does not change
                        // the farthest pair.
                        foreach (DimensionSegment item in dim.Segments)
                        {
                            double ds = (double)item.Value;
                            XYZ txP1 = item.Origin + curveDirection * ds / 2;
                            XYZ txP2 = item.Origin - curveDirection * ds / 2;
                            tP.Add(txP1);
                            tP.Add(txP2);
                        }
                    }

                    // Of all the span ends, the two farthest apart bound the whole dimension
                    // chain. For segments covering 0..4 and 4..10 on the x axis, the pair is
                    // (0,0,0) and (10,0,0).
                    List<XYZ> tp2Max = PlugInCommonTool.GetFarestTwoPoint(tP);
                    XYZ extendDir = (tp2Max[1] - tp2Max[0]).Normalize();
                    // curveAsLine is replaced by this span, lengthened by 0.001 internal units
                    // past each end, so segment-cross tests below also count elements lying
                    // exactly at either extremity. If the pair comes back as (0,0,0), (10,0,0),
                    // the line runs from (10.001,0,0) to (-0.001,0,0).
                    curveAsLine = Line.CreateBound(tp2Max[1] + 0.001 * extendDir, tp2Max[0] - 0.001 * extendDir);

                    // 既不交grid也不交梁的话就直接跳过
                    if (dim_Grid_Flag == 0 && dim_Beam_Flag == 0)
                    {
                        // A linear dimension that references neither grids nor beams leaves every
                        // beam as it was.
                        continue;
                    }

                    // 只交grid不交梁的话：
                    // 1.有结构梁不能标记出，说明结构梁没有在grid上。
                    // 2.有结构梁被标记出来了，说明结构梁本来就在参考的grid上。
                    // 只交梁不交grid的话，则需要确定该梁不与grid相碰即可，不需要考虑grid是直的还是斜的，有效尺寸标注特征是第一个点是端点
                    else if (dim_Grid_Flag == 1 && dim_Beam_Flag == 0)
                    {
                        XYZ bp0 = curveAsLine.GetEndPoint(1);
                        List<Element> beamInDim = new List<Element>();
                        // No beam is referenced in this case. The candidates are every straight
                        // beam in the view whose 2D location direction matches the first straight
                        // referenced grid in either sense. They are not limited to beams near the
                        // dimension.
                        foreach (Element ele_Beam in beamListInView)
                        {
                            Line ele_Beam_Line = ((ele_Beam.Location as LocationCurve).Curve) as Line;
                            if (ele_Beam_Line == null)
                            {
                                continue;
                            }
                            // The beam direction is taken from its endpoints after
                            // LetPointForm3Dto2D, so a sloped beam is compared by its plan
                            // direction.
                            XYZ beamDir = (PlugInCommonTool.LetPointForm3Dto2D(ele_Beam_Line.GetEndPoint(1)) - PlugInCommonTool.LetPointForm3Dto2D(ele_Beam_Line.GetEndPoint(0))).Normalize();
                            // Arc grids have no direction, so the first referenced grid whose
                            // curve is a Line is used.
                            Line firstGridLine = dim_Grids.Select(g => g.Curve as Line).FirstOrDefault(l => l != null);//取第一条直线轴网（弧形轴网没有方向）
                            // If every referenced grid is an arc, the candidate loop stops at
                            // once, and this dimension locates no beam.
                            if (firstGridLine == null) break;
                            XYZ gridDir = firstGridLine.Direction;
                            // IsAlmostEqualTo compares within a tolerance. Testing -gridDir as
                            // well accepts beams drawn in either direction along the grid.
                            if (beamDir.IsAlmostEqualTo(gridDir) || beamDir.IsAlmostEqualTo(-gridDir))
                            {
                                beamInDim.Add(ele_Beam);
                            }
                        }
                        // A candidate is located when, for some straight referenced grid, its
                        // centre line or one of its two long solid edges lies on the grid's 2D
                        // line. The break stops at the first grid that matches.
                        foreach (Element ele_Beam in beamInDim)
                        {
                            Line ele_Beam_Line = ((ele_Beam.Location as LocationCurve).Curve) as Line;
                            foreach (Grid grid in dim_Grids)
                            {
                                Line grid_Line = grid.Curve as Line;
                                // Arc grids cannot be compared as lines, so they are passed over.
                                if (grid_Line == null)
                                {
                                    continue;
                                }
                                // First test: the beam's centre line lies on the grid line, as
                                // when a beam is drawn along a grid.
                                if (PlugInCommonTool.IsTwoLineAtSame2DLine(grid_Line, ele_Beam_Line))
                                {
                                    if (!locatedBeamIds.Contains(ele_Beam.Id.IntegerValue))
                                        locatedBeamIds.Add(ele_Beam.Id.IntegerValue);
                                    unlocatedBeamIds.Remove(ele_Beam.Id.IntegerValue);
                                    break;
                                }
                                else
                                {
                                    // Second test, for a beam set off its grid so that one face is
                                    // flush with it. The edges of the beam solid that run along
                                    // the beam direction are collected.
                                    List<Edge> edgeListForDim = new List<Edge>();
                                    int geoSolidFlag = 0;
                                    // Solids with zero or negative volume are ignored. If several
                                    // solids qualify, the edges of the last one are kept.
                                    GeometryElement geoElement = ele_Beam.get_Geometry(options);
                                    foreach (GeometryObject geoObject in geoElement)
                                    {
                                        Solid beamAsSolid = geoObject as Solid;
                                        if (beamAsSolid == null)
                                            continue;
                                        if (beamAsSolid.Volume <= 0)
                                            continue;
                                        geoSolidFlag = 1;
                                        edgeListForDim = PlugInCommonTool.GetLineEdgeForDim(ele_Beam_Line.Direction, beamAsSolid);
                                    }
                                    // When the family's geometry is not exposed as top-level
                                    // solids, it is read from each GeometryInstance.
                                    // GetInstanceGeometry returns that geometry placed in model
                                    // coordinates.
                                    if (geoSolidFlag == 0)
                                    {
                                        foreach (GeometryObject geoObject in geoElement)
                                        {
                                            if (geoObject is GeometryInstance)
                                            {
                                                GeometryInstance geoInstance = geoObject as GeometryInstance;
                                                GeometryElement geoElement0 = geoInstance.GetInstanceGeometry();

                                                foreach (GeometryObject geoObject0 in geoElement0)
                                                {
                                                    Solid instanceAsSolid = geoObject0 as Solid;
                                                    if (instanceAsSolid == null)
                                                        continue;
                                                    if (instanceAsSolid.Volume <= 0)
                                                        continue;
                                                    edgeListForDim = PlugInCommonTool.GetLineEdgeForDim(ele_Beam_Line.Direction, instanceAsSolid);
                                                }
                                            }
                                        }
                                    }
                                    // Without usable edges, this grid cannot locate the beam, and
                                    // the loop moves on to the next referenced grid.
                                    if (edgeListForDim == null)
                                        continue;
                                    if (edgeListForDim.Count == 0)
                                        continue;
                                    // Only the first two edges returned by GetLineEdgeForDim are
                                    // compared with the grid.
                                    Line forCheckLine0 = edgeListForDim[0].AsCurve() as Line;
                                    Line forCheckLine1 = edgeListForDim[1].AsCurve() as Line;
                                    if (PlugInCommonTool.IsTwoLineAtSame2DLine(grid_Line, forCheckLine0) || PlugInCommonTool.IsTwoLineAtSame2DLine(grid_Line, forCheckLine1))
                                    {
                                        if (!locatedBeamIds.Contains(ele_Beam.Id.IntegerValue))
                                            locatedBeamIds.Add(ele_Beam.Id.IntegerValue);
                                        unlocatedBeamIds.Remove(ele_Beam.Id.IntegerValue);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // 如果是只与梁参考而不与grid参考的话，这里的确定方式为
                    else if (dim_Grid_Flag == 0 && dim_Beam_Flag == 1)
                    {
                        // Beam-only case: the dimension must end on a grid. The candidate grids
                        // are straight grids in the view that cross the extended span and are
                        // perpendicular to the dimension direction.
                        List<Grid> grid4dim = new List<Grid>();
                        foreach (Grid ele_grid in gridListInView)
                        {
                            Line ele_grid_Line = ele_grid.Curve as Line;
                            if (ele_grid_Line == null)
                            {
                                continue;
                            }
                            if (PlugInCommonTool.IsSegmentCross(curveAsLine, ele_grid_Line) && PlugInCommonTool.IsVertical(curveDirection.Normalize(), ele_grid_Line.Direction))
                                grid4dim.Add(ele_grid);
                        }
                        // For each candidate grid, the span ends are computed again. If any end
                        // lies on the grid's 2D line, every beam the dimension references is
                        // located and the search stops. Example: a dimension from x=2 to x=8 along
                        // the x axis, next to a grid on x=8 running along y, has its end at x=8 on
                        // that grid.
                        foreach (Grid ele_grid in grid4dim)
                        {
                            int isonLineFlag = 0;
                            Line ele_grid_Line = ele_grid.Curve as Line;
                            // This is the same single-span versus multi-segment split as in the
                            // span computation above.
                            if (dim.NumberOfSegments == 0)
                            {
                                double ds = (double)dim.Value;
                                XYZ txP1 = dim.Origin + curveDirection * ds / 2;
                                XYZ txP2 = dim.Origin - curveDirection * ds / 2;
                                if (PlugInCommonTool.Is2DPointAt2DLine(txP1, ele_grid_Line.GetEndPoint(0), ele_grid_Line.GetEndPoint(1)) || PlugInCommonTool.Is2DPointAt2DLine(txP2, ele_grid_Line.GetEndPoint(0), ele_grid_Line.GetEndPoint(1)))
                                {
                                    isonLineFlag = 1;
                                    foreach (Element item in dim_Beams)
                                    {
                                        if (!locatedBeamIds.Contains(item.Id.IntegerValue))
                                            locatedBeamIds.Add(item.Id.IntegerValue);
                                        unlocatedBeamIds.Remove(item.Id.IntegerValue);
                                    }
                                    // In the single-span branch, this break leaves the grid loop
                                    // at once.
                                    break;
                                }
                            }
                            else
                            {
                                foreach (DimensionSegment item in dim.Segments)
                                {
                                    double ds = (double)item.Value;
                                    XYZ txP1 = item.Origin + curveDirection * ds / 2;
                                    XYZ txP2 = item.Origin - curveDirection * ds / 2;
                                    if (PlugInCommonTool.Is2DPointAt2DLine(txP1, ele_grid_Line.GetEndPoint(0), ele_grid_Line.GetEndPoint(1)) || PlugInCommonTool.Is2DPointAt2DLine(txP2, ele_grid_Line.GetEndPoint(0), ele_grid_Line.GetEndPoint(1)))
                                    {
                                        isonLineFlag = 1;
                                        foreach (Element ele_beam in dim_Beams)
                                        {
                                            if (!locatedBeamIds.Contains(ele_beam.Id.IntegerValue))
                                                locatedBeamIds.Add(ele_beam.Id.IntegerValue);
                                            unlocatedBeamIds.Remove(ele_beam.Id.IntegerValue);
                                        }
                                        // Here the break leaves only the segment loop.
                                        // isonLineFlag carries the result out so the grid loop can
                                        // stop as well.
                                        break;
                                    }
                                }
                            }
                            if (isonLineFlag == 1)
                                break;
                        }
                    }

                    // 首先要考虑什么情况下会对同一个横梁标记两次
                    // 1.一个尺寸标注中包含了两个横梁则不用处理
                    // 2.一个横梁绘制在了两个重合在一起的grid上 
                    // 3.一个梁被横梁参考，一个没被横梁参考，这样那个没被横梁参考的梁就不会被参考，可以参考该横梁
                    // 4.只参考了grid的不考虑
                    else
                    {
                        // Grid-and-beam case: the beams that the dimension references directly are
                        // located first.
                        foreach (Element ele_Beam in dim_Beams)
                        {
                            if (!locatedBeamIds.Contains(ele_Beam.Id.IntegerValue))
                                locatedBeamIds.Add(ele_Beam.Id.IntegerValue);
                            unlocatedBeamIds.Remove(ele_Beam.Id.IntegerValue);
                        }
                        // Beams the dimension does not reference, but whose straight location line
                        // crosses the extended span, are then tested against the referenced grids.
                        List<Element> beamInDim = new List<Element>();
                        foreach (Element ele_Beam in beamListInView)
                        {
                            Line ele_Beam_Line = ((ele_Beam.Location as LocationCurve).Curve) as Line;
                            if (ele_Beam_Line == null)
                            {
                                continue;
                            }
                            if (PlugInCommonTool.IsSegmentCross(curveAsLine, ele_Beam_Line))
                            {
                                beamInDim.Add(ele_Beam);
                            }
                        }
                        // Each crossing beam gets the same two-step test as in the grid-only case:
                        // centre line on the grid first, then either of its two long solid edges.
                        foreach (Element ele_Beam in beamInDim)
                        {
                            int isonLineFlag = 0;
                            Line ele_Beam_Line = ((ele_Beam.Location as LocationCurve).Curve) as Line;
                            foreach (Grid grid in dim_Grids)
                            {
                                Line grid_Line = grid.Curve as Line;
                                if (grid_Line == null)
                                {
                                    continue;
                                }
                                if (PlugInCommonTool.IsTwoLineAtSame2DLine(grid_Line, ele_Beam_Line))
                                {
                                    if (!locatedBeamIds.Contains(ele_Beam.Id.IntegerValue))
                                        locatedBeamIds.Add(ele_Beam.Id.IntegerValue);
                                    unlocatedBeamIds.Remove(ele_Beam.Id.IntegerValue);
                                    // The first grid that locates the beam ends the search for
                                    // that beam.
                                    break;
                                }
                                else
                                {
                                    List<Edge> edgeListForDim = new List<Edge>();
                                    int geoSolidFlag = 0;
                                    GeometryElement geoElement = ele_Beam.get_Geometry(options);
                                    foreach (GeometryObject geoObject in geoElement)
                                    {
                                        Solid beamAsSolid = geoObject as Solid;
                                        if (beamAsSolid == null)
                                            continue;
                                        if (beamAsSolid.Volume <= 0)
                                            continue;
                                        geoSolidFlag = 1;
                                        edgeListForDim = PlugInCommonTool.GetLineEdgeForDim(ele_Beam_Line.Direction, beamAsSolid);
                                    }
                                    if (geoSolidFlag == 0)
                                    {
                                        foreach (GeometryObject geoObject in geoElement)
                                        {
                                            if (geoObject is GeometryInstance)
                                            {
                                                GeometryInstance geoInstance = geoObject as GeometryInstance;
                                                GeometryElement geoElement0 = geoInstance.GetInstanceGeometry();

                                                foreach (GeometryObject geoObject0 in geoElement0)
                                                {
                                                    Solid instanceAsSolid = geoObject0 as Solid;
                                                    if (instanceAsSolid == null)
                                                        continue;
                                                    if (instanceAsSolid.Volume <= 0)
                                                        continue;
                                                    edgeListForDim = PlugInCommonTool.GetLineEdgeForDim(ele_Beam_Line.Direction, instanceAsSolid);
                                                }
                                            }
                                        }
                                    }
                                    if (edgeListForDim == null)
                                        continue;
                                    if (edgeListForDim.Count == 0)
                                        continue;
                                    Line forCheckLine0 = edgeListForDim[0].AsCurve() as Line;
                                    Line forCheckLine1 = edgeListForDim[1].AsCurve() as Line;
                                    if (PlugInCommonTool.IsTwoLineAtSame2DLine(grid_Line, forCheckLine0) || PlugInCommonTool.IsTwoLineAtSame2DLine(grid_Line, forCheckLine1))
                                    {
                                        if (!locatedBeamIds.Contains(ele_Beam.Id.IntegerValue))
                                            locatedBeamIds.Add(ele_Beam.Id.IntegerValue);
                                        unlocatedBeamIds.Remove(ele_Beam.Id.IntegerValue);
                                        // An edge match also ends the grid loop for this beam.
                                        break;
                                    }
                                }
                            }

                        }
                    }
                }
            }

            // Shear-wall stage: a beam whose long edge is flush with a wall face is counted as
            // located, whether or not any dimension referenced it.
            List<Element> wall = new List<Element>();
            collector = new FilteredElementCollector(doc, view.Id);
            wall = collector
                .OfClass(typeof(Wall))
                .ToList<Element>();
            // The wall's type name must contain the literal tested below. Walls on arcs are
            // skipped before their geometry is read.
            foreach (Element item in wall)
            {
                // 这里只考虑剪力墙不考虑一般墙体
                if ((item as Wall).WallType.Name.Contains("剪力墙") == false)
                {
                    continue;
                }

                if ((item.Location as LocationCurve).Curve is Arc)
                    continue;

                Line item_line = (item.Location as LocationCurve).Curve as Line;
                XYZ wallp0 = PlugInCommonTool.LetPointForm3Dto2D(item_line.GetEndPoint(0));
                XYZ wallp1 = PlugInCommonTool.LetPointForm3Dto2D(item_line.GetEndPoint(1));
                XYZ wallDir = item_line.Direction;
                // The edges of the wall solid that run along the wall direction are collected. As
                // with beams, the last positive-volume solid wins. Walls are read only from
                // top-level solids, without the GeometryInstance fallback used for beams and
                // columns.
                List<Edge> edgeListForDim = new List<Edge>();
                Solid wallAsSolid = null;
                GeometryElement geoElement = item.get_Geometry(options);
                foreach (GeometryObject geoObject in geoElement)
                {
                    wallAsSolid = geoObject as Solid;
                    if (wallAsSolid == null)
                        continue;
                    if (wallAsSolid.Volume <= 0)
                        continue;
                    edgeListForDim = PlugInCommonTool.GetLineEdgeForDim(wallDir, wallAsSolid);
                }
                if (edgeListForDim == null)
                    continue;
                if (edgeListForDim.Count == 0)
                    continue;
                // The first two wall edges are the ones compared with beam edges.
                Line forCheckLine0 = edgeListForDim[0].AsCurve() as Line;
                Line forCheckLine1 = edgeListForDim[1].AsCurve() as Line;

                // Only beams whose bounding box in this view intersects the wall's bounding box in
                // this view are tested. This keeps the edge comparisons to beams near the wall.
                BoundingBoxIntersectsFilter bBIFilter = new BoundingBoxIntersectsFilter(new Outline(item.get_BoundingBox(view).Min, item.get_BoundingBox(view).Max));
                FilteredElementCollector beamCollector = new FilteredElementCollector(doc, view.Id);
                beamCollector.OfCategory(BuiltInCategory.OST_StructuralFraming).OfClass(typeof(FamilyInstance));
                beamCollector.WherePasses(bBIFilter);
                // Each nearby straight beam is located if either of its two long edges shares a 2D
                // line with either wall edge, four pairings in all.
                foreach (Element ele_Beam in beamCollector)
                {
                    // Arc beams have no straight edges to compare, so they are skipped.
                    if ((ele_Beam.Location as LocationCurve).Curve is Arc)
                        continue;

                    List<Edge> edgeListForDim_beam = new List<Edge>();
                    Line ele_Beam_Line = (ele_Beam.Location as LocationCurve).Curve as Line;

                    int geoSolidFlag = 0;
                    GeometryElement geoElement0 = ele_Beam.get_Geometry(options);
                    foreach (GeometryObject geoObject in geoElement0)
                    {
                        Solid beamAsSolid0 = geoObject as Solid;
                        if (beamAsSolid0 == null)
                            continue;
                        if (beamAsSolid0.Volume <= 0)
                            continue;
                        geoSolidFlag = 1;
                        edgeListForDim_beam = PlugInCommonTool.GetLineEdgeForDim(ele_Beam_Line.Direction, beamAsSolid0);
                    }
                    if (geoSolidFlag == 0)
                    {
                        foreach (GeometryObject geoObject in geoElement0)
                        {
                            if (geoObject is GeometryInstance)
                            {
                                GeometryInstance geoInstance = geoObject as GeometryInstance;
                                GeometryElement geoElement1 = geoInstance.GetInstanceGeometry();

                                foreach (GeometryObject geoObject0 in geoElement1)
                                {
                                    Solid instanceAsSolid = geoObject0 as Solid;
                                    if (instanceAsSolid == null)
                                        continue;
                                    if (instanceAsSolid.Volume <= 0)
                                        continue;
                                    edgeListForDim_beam = PlugInCommonTool.GetLineEdgeForDim(ele_Beam_Line.Direction, instanceAsSolid);
                                }
                            }
                        }
                    }
                    if (edgeListForDim_beam == null)
                        continue;
                    if (edgeListForDim_beam.Count == 0)
                        continue;
                    Line forCheckLine0_beam0 = edgeListForDim_beam[0].AsCurve() as Line;
                    Line forCheckLine1_beam0 = edgeListForDim_beam[1].AsCurve() as Line;

                    if (PlugInCommonTool.IsTwoLineAtSame2DLine(forCheckLine0, forCheckLine0_beam0) || PlugInCommonTool.IsTwoLineAtSame2DLine(forCheckLine0, forCheckLine1_beam0) || PlugInCommonTool.IsTwoLineAtSame2DLine(forCheckLine1, forCheckLine0_beam0) || PlugInCommonTool.IsTwoLineAtSame2DLine(forCheckLine1, forCheckLine1_beam0))
                    {
                        if (!locatedBeamIds.Contains(ele_Beam.Id.IntegerValue))
                            locatedBeamIds.Add(ele_Beam.Id.IntegerValue);
                        unlocatedBeamIds.Remove(ele_Beam.Id.IntegerValue);
                    }
                }
            }

            // 结构柱的云线判定（跳过构造柱和梯柱）
            List<Element> struc_column = new List<Element>();
            // Column stage: this works like the wall stage, but the column edges come from its top
            // or bottom face. Any side of the column outline can therefore match a beam edge.
            collector = new FilteredElementCollector(doc, view.Id);
            struc_column = collector
                .OfCategory(BuiltInCategory.OST_StructuralColumns)
                .OfClass(typeof(FamilyInstance))
                .ToList<Element>();

            foreach (Element item0 in struc_column)
            {
                // Column types whose symbol name contains any of the three literals are skipped.
                if (((item0 as FamilyInstance).Symbol).Name.Contains("构造") || ((item0 as FamilyInstance).Symbol).Name.Contains("GZ") || ((item0 as FamilyInstance).Symbol).Name.Contains("梯柱"))
                    continue;

                List<Edge> edgeListForDim = new List<Edge>();
                Solid colAsSolid = null;
                int geoSolidFlag = 0;
                GeometryElement geoElement = item0.get_Geometry(options);
                foreach (GeometryObject geoObject in geoElement)
                {
                    colAsSolid = geoObject as Solid;
                    if (colAsSolid == null)
                        continue;
                    if (colAsSolid.Volume <= 0)
                        continue;
                    geoSolidFlag = 1;
                    // Here too the last positive-volume solid wins, with the instance geometry
                    // read only when no top-level solid is found.
                    edgeListForDim = PlugInCommonTool.GetLineEdgeFromTopOrBottomFace(colAsSolid);
                }

                if (geoSolidFlag == 0)
                {
                    foreach (GeometryObject geoObject in geoElement)
                    {
                        if (geoObject is GeometryInstance)
                        {
                            GeometryInstance geoInstance = geoObject as GeometryInstance;
                            GeometryElement geoElement0 = geoInstance.GetInstanceGeometry();

                            foreach (GeometryObject geoObject0 in geoElement0)
                            {
                                colAsSolid = geoObject0 as Solid;
                                if (colAsSolid == null)
                                    continue;
                                if (colAsSolid.Volume <= 0)
                                    continue;
                                edgeListForDim = PlugInCommonTool.GetLineEdgeFromTopOrBottomFace(colAsSolid);
                            }
                        }
                    }
                }

                // A column with no edges cannot locate any beam. Each of its edges is turned into
                // a Line for the comparisons.
                if (edgeListForDim.Count == 0)
                    continue;
                List<Line> edgeForCheck = new List<Line>();
                foreach (Edge item in edgeListForDim)
                    edgeForCheck.Add(item.AsCurve() as Line);

                // The beams tested are those whose bounding box in this view intersects the
                // column's bounding box in this view.
                BoundingBoxIntersectsFilter bBIFilter = new BoundingBoxIntersectsFilter(new Outline(item0.get_BoundingBox(view).Min, item0.get_BoundingBox(view).Max));
                FilteredElementCollector beamCollector = new FilteredElementCollector(doc, view.Id);
                beamCollector.OfCategory(BuiltInCategory.OST_StructuralFraming).OfClass(typeof(FamilyInstance));
                beamCollector.WherePasses(bBIFilter);
                foreach (Element ele_Beam in beamCollector)
                {
                    if ((ele_Beam.Location as LocationCurve).Curve is Arc)
                        continue;

                    List<Edge> edgeListForDim_beam = new List<Edge>();
                    Line ele_Beam_Line = (ele_Beam.Location as LocationCurve).Curve as Line;
                    XYZ p0 = PlugInCommonTool.LetPointForm3Dto2D(ele_Beam_Line.GetEndPoint(0));
                    XYZ p1 = PlugInCommonTool.LetPointForm3Dto2D(ele_Beam_Line.GetEndPoint(1));
                    XYZ mp = (p0 + p1) / 2;

                    int geoSolidFlag0 = 0;
                    GeometryElement geoElement0 = ele_Beam.get_Geometry(options);
                    foreach (GeometryObject geoObject in geoElement0)
                    {
                        Solid beamAsSolid0 = geoObject as Solid;
                        if (beamAsSolid0 == null)
                            continue;
                        if (beamAsSolid0.Volume <= 0)
                            continue;
                        geoSolidFlag0 = 1;
                        edgeListForDim_beam = PlugInCommonTool.GetLineEdgeForDim(ele_Beam_Line.Direction, beamAsSolid0);
                    }
                    if (geoSolidFlag0 == 0)
                    {
                        foreach (GeometryObject geoObject in geoElement0)
                        {
                            if (geoObject is GeometryInstance)
                            {
                                GeometryInstance geoInstance = geoObject as GeometryInstance;
                                GeometryElement geoElement1 = geoInstance.GetInstanceGeometry();

                                foreach (GeometryObject geoObject0 in geoElement1)
                                {
                                    Solid instanceAsSolid = geoObject0 as Solid;
                                    if (instanceAsSolid == null)
                                        continue;
                                    if (instanceAsSolid.Volume <= 0)
                                        continue;
                                    edgeListForDim_beam = PlugInCommonTool.GetLineEdgeForDim(ele_Beam_Line.Direction, instanceAsSolid);
                                }
                            }
                        }
                    }
                    if (edgeListForDim_beam == null)
                        continue;
                    if (edgeListForDim_beam.Count == 0)
                        continue;
                    Line forCheckLine0_beam0 = edgeListForDim_beam[0].AsCurve() as Line;
                    Line forCheckLine1_beam0 = edgeListForDim_beam[1].AsCurve() as Line;

                    // A beam is located as soon as any column edge shares a 2D line with either of
                    // its two long edges.
                    foreach (Line line in edgeForCheck)
                    {
                        if (PlugInCommonTool.IsTwoLineAtSame2DLine(line, forCheckLine0_beam0) || PlugInCommonTool.IsTwoLineAtSame2DLine(line, forCheckLine1_beam0))
                        {
                            if (!locatedBeamIds.Contains(ele_Beam.Id.IntegerValue))
                                locatedBeamIds.Add(ele_Beam.Id.IntegerValue);
                            unlocatedBeamIds.Remove(ele_Beam.Id.IntegerValue);
                            break;
                        }
                    }
                }
            }

            // 把跟已经筛出来了的梁有交集的也要筛出来
            for (int i = 0; i < locatedBeamIds.Count; i++)
            {
                // 上面筛出来了的按顺序每一个梁
                Element ele_Beam0 = doc.GetElement(new ElementId(locatedBeamIds[i]));

                // locatedBeamIds.Count is read again on every pass of the outer loop. Beams
                // located inside this loop are therefore used as sources later, so the located
                // status spreads along a chain of collinear beams. Arc beams are neither sources
                // nor targets.
                if ((ele_Beam0.Location as LocationCurve).Curve is Arc)
                    continue;

                // 取出来每一个梁对应的line
                Line beam_line0 = (ele_Beam0.Location as LocationCurve).Curve as Line;
                // 取出来这条线的线点以及线方向
                XYZ expp0 = PlugInCommonTool.LetPointForm3Dto2D(beam_line0.GetEndPoint(0));
                XYZ expp1 = PlugInCommonTool.LetPointForm3Dto2D(beam_line0.GetEndPoint(1));
                XYZ expm = (expp0 + expp1) / 2;
                // line_dir0 is a plan vector and is normalised only when it is compared.
                XYZ line_dir0 = expp1 - expp0;
                // The unlocated list is walked backwards, so Remove inside this loop does not
                // shift the indexes that are still to be visited.
                for (int j = unlocatedBeamIds.Count - 1; j >= 0; j--)
                {
                    // 没有筛出来的按顺序每一个梁
                    Element ele_Beam1 = doc.GetElement(new ElementId(unlocatedBeamIds[j]));

                    if ((ele_Beam1.Location as LocationCurve).Curve is Arc)
                        continue;

                    Line beam_line1 = (ele_Beam1.Location as LocationCurve).Curve as Line;
                    XYZ line_dir1 = PlugInCommonTool.LetPointForm3Dto2D(beam_line1.GetEndPoint(1)) - PlugInCommonTool.LetPointForm3Dto2D(beam_line1.GetEndPoint(0));

                    // 如果两个梁不平行则跳过
                    if (!line_dir1.Normalize().IsAlmostEqualTo(line_dir0.Normalize()) && !line_dir1.Normalize().IsAlmostEqualTo(-line_dir0.Normalize()))
                        continue;

                    // 如果两个梁的中心距离大于它们长度的一半则跳过
                    XYZ temdp0 = PlugInCommonTool.LetPointForm3Dto2D(beam_line1.GetEndPoint(0));
                    XYZ temdp1 = PlugInCommonTool.LetPointForm3Dto2D(beam_line1.GetEndPoint(1));
                    XYZ temdpm = (temdp0 + temdp1) / 2;
                    // Example of the distance test: lengths 20 and 10 give a limit of 15 × 1.1 =
                    // 16.5. Centres 15 apart go on to the collinearity test, and centres 17 apart
                    // are skipped.
                    if (expm.DistanceTo(temdpm) > (beam_line0.Length + beam_line1.Length) / 2 * 1.1)
                        continue;

                    // 如果都通过上面的要求，则做进一步是否在同一条2D直线上的判定
                    if (PlugInCommonTool.IsTwoLineAtSame2DLine(beam_line0, beam_line1))
                    {
                        // Only beams that are parallel, near and on the same 2D line as a located
                        // beam take on its status.
                        if (!locatedBeamIds.Contains(ele_Beam1.Id.IntegerValue))
                            locatedBeamIds.Add(ele_Beam1.Id.IntegerValue);
                        unlocatedBeamIds.Remove(ele_Beam1.Id.IntegerValue);
                    }
                }
            }
            // The beams still unlocated after every stage are the ones that get clouds. Their ids
            // are turned back into elements.
            List<Element> handle_List = new List<Element>();
            foreach (int item in unlocatedBeamIds)
            {
                handle_List.Add(doc.GetElement(new ElementId(item)));
            }
            List<List<Element>> same_Line_List = new List<List<Element>>();
            // The backward loop lets items be removed while indexes below are still valid. Each
            // arc beam becomes a group of its own.
            for (int i = handle_List.Count - 1; i >= 0; i--)
            {
                if ((handle_List[i].Location as LocationCurve).Curve is Arc)
                {
                    same_Line_List.Add(new List<Element>() { handle_List[i] });
                    handle_List.Remove(handle_List[i]);
                }
            }
            // The remaining straight beams are grouped by shared 2D line. The last beam seeds a
            // group and pulls in every other beam on its line, and this repeats until the list is
            // empty. Example: for [A, B, C] where only A and B are collinear, the groups come out
            // as {C} and then {B, A}.
            while (handle_List.Count > 0)
            {
                int last_index = handle_List.Count - 1;
                List<Element> temEleList = new List<Element>() { handle_List[last_index] };
                Line temLine = (handle_List[last_index].Location as LocationCurve).Curve as Line;
                handle_List.Remove(handle_List[last_index]);
                // After the seed is removed, indexes 0..last_index-1 hold exactly the unvisited
                // beams. Walking downward means removing item j does not move any index still to
                // be read.
                for (int j = last_index - 1; j >= 0; j--)
                {
                    Line line_1 = (handle_List[j].Location as LocationCurve).Curve as Line;
                    if (PlugInCommonTool.IsTwoLineAtSame2DLine(temLine, line_1))
                    {
                        temEleList.Add(handle_List[j]);
                        handle_List.Remove(handle_List[j]);
                    }
                }
                same_Line_List.Add(temEleList);
            }

            // 然后创建修订
            Revision newRevision = Revision.Create(doc);

            // 然后在文件里面创建云线
            foreach (List<Element> item in same_Line_List)
            {
                // Each group produces one cloud in the view under the new revision. A group of one
                // beam, which includes every arc beam, gets an axis-aligned rectangle around its
                // bounding box in the view.
                if (item.Count == 1)
                {
                    BoundingBoxXYZ boundingbox = item[0].get_BoundingBox(view);
                    // The box is grown by 1 internal unit in x and y on each side. Example: min
                    // (0,0,z) and max (10,2,z) give the corners (-1,-1) and (11,3).
                    XYZ p0 = PlugInCommonTool.LetPointForm3Dto2D(boundingbox.Min - new XYZ(1, 1, 0));
                    XYZ p1 = PlugInCommonTool.LetPointForm3Dto2D(boundingbox.Max + new XYZ(1, 1, 0));
                    XYZ c00 = p0;
                    // The two mixed corners are built with z set to 0.
                    XYZ c10 = new XYZ(p1.X, p0.Y, 0);
                    XYZ c11 = p1;
                    XYZ c01 = new XYZ(p0.X, p1.Y, 0);

                    Line bottom_line = Line.CreateBound(c10, c00);
                    Line right_line = Line.CreateBound(c11, c10);
                    Line top_line = Line.CreateBound(c01, c11);
                    Line left_line = Line.CreateBound(c00, c01);

                    // The four lines run end to start around the rectangle, so together they form
                    // one closed loop for the cloud.
                    RevisionCloud.Create(doc, view, newRevision.Id, new List<Curve>() { top_line, right_line, bottom_line, left_line });

                }
                else
                {
                    // 由于根据筛选，只能标记1个点或2个点，所以直接使用下面方法即可
                    List<XYZ> ptlist = new List<XYZ>();
                    foreach (Element ele in item)
                    {
                        // For a run of several beams, all their endpoints are gathered in plan,
                        // and the farthest pair spans the whole run.
                        ptlist.Add(PlugInCommonTool.LetPointForm3Dto2D((ele.Location as LocationCurve).Curve.GetEndPoint(0)));
                        ptlist.Add(PlugInCommonTool.LetPointForm3Dto2D((ele.Location as LocationCurve).Curve.GetEndPoint(1)));
                    }
                    List<XYZ> fProList = PlugInCommonTool.GetFarestTwoPoint(ptlist);
                    XYZ dir = (fProList[1] - fProList[0]).Normalize();
                    // vec is a unit vector perpendicular to the run, taken from GetVerticalDir.
                    XYZ vec = PlugInCommonTool.GetVerticalDir(dir, 1).Normalize();
                    // The corners form a band 2 units wide centred on the run, with no extension
                    // past its ends. Example: ends (0,0) and (10,0) with vec (0,1) give (0,-1),
                    // (10,-1), (10,1), (0,1).
                    XYZ l_p00 = PlugInCommonTool.LetPointForm3Dto2D(fProList[0] + vec);
                    XYZ l_p01 = PlugInCommonTool.LetPointForm3Dto2D(fProList[1] - vec);
                    XYZ l_p0 = l_p00 - 2 * vec;
                    XYZ l_p1 = l_p01;
                    XYZ l_p2 = l_p01 + 2 * vec;
                    XYZ l_p3 = l_p00;

                    // The lines go l_p1 to l_p0, l_p2 to l_p1, l_p3 to l_p2 and l_p0 to l_p3,
                    // which closes the loop. They are then passed to RevisionCloud.Create starting
                    // from c_l_2.
                    Line c_l_0 = Line.CreateBound(l_p1, l_p0);
                    Line c_l_1 = Line.CreateBound(l_p2, l_p1);
                    Line c_l_2 = Line.CreateBound(l_p3, l_p2);
                    Line c_l_3 = Line.CreateBound(l_p0, l_p3);

                    RevisionCloud.Create(doc, view, newRevision.Id, new List<Curve>() { c_l_2, c_l_1, c_l_0, c_l_3 });
                }
            }
        }
    }
}

/*
 * Moves columns and walls sideways so that their nearest edge parallel to a chosen line lands on
 * that line. Both methods follow the same pattern. They take the horizontal faces of each
 * element's solid geometry and scan the edges of the first loop that run parallel to the line.
 * They keep the edge at the smallest distance and move the element by that distance, perpendicular
 * to the line and toward its centre side. Elements with no qualifying edge stay in place, and
 * since Location.Move edits the model, callers must run these methods inside an open transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Structure;
using System.Windows;
using Autodesk.Revit.UI.Selection;
using ProjectPub_Rev;
using System.Windows.Media;
using System.Windows.Forms;

namespace PlugIn_Rev
{
    public partial class PlugInMethod
    {



        /// <summary>
        /// Each column in selectedcolList is handled on its own. A column that is skipped or has no
        /// matching edge does not affect the others.
        /// </summary>
        public void AlignColumToLine_Rev(Document doc, List<Element> selectedcolList, Line alignline)
        {
            // References are not needed because only edge coordinates are read. Setting the view
            // makes geometry come out at the active view's detail level.
            Options op = new Options();
            op.ComputeReferences = false;
            op.View = doc.ActiveView;

            foreach (Element col in selectedcolList)
            {
                // A column located by a curve is skipped when its ends differ in X or Y by more
                // than 0.0001, which makes it slanted. Vertical curve-based columns and
                // point-located columns go on.
                Location loc = col.Location;
                if (loc is LocationCurve)
                {
                    XYZ pt0 = (loc as LocationCurve).Curve.GetEndPoint(0);
                    XYZ pt1 = (loc as LocationCurve).Curve.GetEndPoint(1);

                    if (Math.Abs(pt0.X - pt1.X) > 0.0001 || Math.Abs(pt0.Y - pt1.Y) > 0.0001)
                    {
                        continue;
                    }
                }



                // p1 and p2 feed every distance test below, and their midpoint later picks the
                // side to move toward.
                XYZ p1 = PlugInCommonTool.LetPointForm3Dto2D(alignline.GetEndPoint(0));
                XYZ p2 = PlugInCommonTool.LetPointForm3Dto2D(alignline.GetEndPoint(1));
                XYZ dir = alignline.Direction.Normalize();
                // 999999 serves as a sentinel. If it survives both scans, no parallel edge was
                // found and the column is left alone.
                double mindist = 999999;
                XYZ minpt = null;
                GeometryElement geo = col.get_Geometry(op);

                // Starts from the instance's own transform, then replaces it with the transform of
                // any GeometryInstance in the view geometry. When there are several, the last one
                // wins.
                Autodesk.Revit.DB.Transform transform = (col as FamilyInstance).GetTransform();//被连接或剪切的柱没有 GeometryInstance，取实例自身的变换
                foreach (GeometryObject geobj in geo)
                    if (geobj is GeometryInstance)
                        transform = (geobj as GeometryInstance).Transform;

               
                // The original family geometry has no placement, so applying the chosen transform
                // brings its solids to the column's position.
                geo = (col as FamilyInstance).GetOriginalGeometry(op).GetTransformed(transform);
                // flag turns 1 once a solid with positive volume is seen. If it stays 0, the
                // second pass below looks inside nested GeometryInstances instead.
                int flag = 0;
                foreach (GeometryObject geobj in geo)
                {

                    if (geobj is Solid solid)
                    {
                        if (solid == null) continue;
                        if (solid.Volume <= 0) continue;
                        flag = 1;
                        foreach (Face face in solid.Faces)
                        {
                            XYZ normal = face.ComputeNormal(new UV()).Normalize();

                            // Only top or bottom faces are used, because the edges of their first
                            // loop trace the column's outline in plan.
                            if (normal.IsAlmostEqualTo(new XYZ(0, 0, 1)) || normal.IsAlmostEqualTo(new XYZ(0, 0, -1)))
                            {
                                // A face qualifies only if its first loop has at least four edges.
                                // The break after the scan means only the first such horizontal
                                // face of each solid is measured.
                                if (face.GetEdgesAsCurveLoops().First().Count() >= 4)
                                {
                                    foreach (Curve c in face.GetEdgesAsCurveLoops().First())
                                    {
                                        XYZ pt1 = PlugInCommonTool.LetPointForm3Dto2D(c.GetEndPoint(0));
                                        XYZ pt2 = PlugInCommonTool.LetPointForm3Dto2D(c.GetEndPoint(1));
                                        XYZ dir2 = (pt2 - pt1).Normalize();
                                        // Edges running either way along the line count. Distance
                                        // is measured from the edge start pt1, and the edge
                                        // midpoint is kept as minpt. For example, if parallel
                                        // edges measure 3 and 5 from the line, the 3 edge wins and
                                        // the column later moves 3.
                                        if (dir2.IsAlmostEqualTo(dir) || dir2.IsAlmostEqualTo(-dir))
                                        {
                                            // The strict comparison means that, when two distances
                                            // are equal, the first edge found is kept.
                                            if (PlugInCommonTool.GetDistanceFromPointToLine(pt1, p1, p2) < mindist)
                                            {
                                                mindist = PlugInCommonTool.GetDistanceFromPointToLine(pt1, p1, p2);
                                                minpt = (pt1 + pt2) / 2;
                                            }
                                        }

                                    }
                                    break;
                                }
                            }
                        }
                    }
                }

                if (flag == 0)
                {
                    // This fallback handles columns whose solids sit only inside a
                    // GeometryInstance. It applies the same face and edge test to that instance's
                    // geometry.
                    foreach (GeometryObject geobj in geo)
                    {
                        if (geobj is GeometryInstance)
                        {
                            GeometryInstance gi = geobj as GeometryInstance;
                            transform = gi.Transform;
                            GeometryElement geo2 = gi.GetInstanceGeometry();
                            foreach (GeometryObject geobj2 in geo2)
                            {
                                if (geobj2 is Solid solid)
                                {
                                    if (solid == null) continue;
                                    if (solid.Volume <= 0) continue;
                                    foreach (Face face in solid.Faces)
                                    {
                                        XYZ normal = face.ComputeNormal(new UV()).Normalize();

                                        if (normal.IsAlmostEqualTo(new XYZ(0, 0, 1)) || normal.IsAlmostEqualTo(new XYZ(0, 0, -1)))
                                        {
                                            if (face.GetEdgesAsCurveLoops().First().Count() >= 4)
                                            {
                                                foreach (Curve c in face.GetEdgesAsCurveLoops().First())
                                                {
                                                    XYZ pt1 = PlugInCommonTool.LetPointForm3Dto2D(c.GetEndPoint(0));
                                                    XYZ pt2 = PlugInCommonTool.LetPointForm3Dto2D(c.GetEndPoint(1));
                                                    XYZ dir2 = (pt2 - pt1).Normalize();
                                                    if (dir2.IsAlmostEqualTo(alignline.Direction.Normalize()) || dir2.IsAlmostEqualTo(-alignline.Direction.Normalize()))
                                                    {
                                                        if (PlugInCommonTool.GetDistanceFromPointToLine(pt1, PlugInCommonTool.LetPointForm3Dto2D(alignline.GetEndPoint(0)), PlugInCommonTool.LetPointForm3Dto2D(alignline.GetEndPoint(1))) < mindist)
                                                        {
                                                            mindist = PlugInCommonTool.GetDistanceFromPointToLine(pt1, PlugInCommonTool.LetPointForm3Dto2D(alignline.GetEndPoint(0)), PlugInCommonTool.LetPointForm3Dto2D(alignline.GetEndPoint(1)));
                                                            minpt = (pt1 + pt2) / 2;
                                                            
                                                        }
                                                    }

                                                }
                                                break;
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
                //那么实际落差为mindist
                if (mindist == 999999)
                    continue;
                // offsetDir comes from GetVerticalDir on dir. It is flipped when DianCheng with
                // the vector from minpt to the line's midpoint is negative, so the move heads from
                // the chosen edge toward the line's side.
                XYZ offsetDir = PlugInCommonTool.GetVerticalDir(dir, 1.0).Normalize();
                XYZ selectedcenter = (p1 + p2) / 2;
                if (PlugInCommonTool.DianCheng(offsetDir, selectedcenter - minpt) < 0) offsetDir = -offsetDir;
                // Moving exactly mindist along offsetDir places the chosen edge on the line.
                col.Location.Move(offsetDir * mindist);
            }
        }



        /// <summary>
        /// Applies the same procedure to walls, limited to straight walls lying parallel to
        /// alignline.
        /// </summary>
        public void AlignWallToLine_Rev(Document doc, List<Element> selectedwallList, Line alignline)
        {
            // Geometry is read at the active view's detail level, the same as for columns.
            Options op = new Options();
            op.ComputeReferences = true;
            op.View = doc.ActiveView;

            foreach (Element wall in selectedwallList)
            {
                // Walls along arcs or other non-line curves are skipped.
                if (!((wall.Location as LocationCurve).Curve is Autodesk.Revit.DB.Line))
                    continue;
                // A straight wall whose direction is neither equal nor opposite to alignline's is
                // skipped too, because none of its long edges could line up with the line.
                if (!((wall.Location as LocationCurve).Curve as Autodesk.Revit.DB.Line).Direction.Normalize().IsAlmostEqualTo(alignline.Direction.Normalize()) && !((wall.Location as LocationCurve).Curve as Autodesk.Revit.DB.Line).Direction.Normalize().IsAlmostEqualTo(-alignline.Direction.Normalize()))
                    continue;
                XYZ p1 = PlugInCommonTool.LetPointForm3Dto2D((wall.Location as LocationCurve).Curve.GetEndPoint(0));
                XYZ p2 = PlugInCommonTool.LetPointForm3Dto2D((wall.Location as LocationCurve).Curve.GetEndPoint(1));
                Line dirline = Line.CreateBound(p1, p2);

                // As in the column method, 999999 marks that no parallel edge has been found yet.
                double mindist = 999999;
                XYZ minpt = null;
                // Only solids lying directly in the wall's geometry are scanned. Unlike the column
                // method, there is no transform step and no GeometryInstance fallback.
                GeometryElement geo = wall.get_Geometry(op);
                foreach (GeometryObject geobj in geo)
                {


                    if (geobj is Solid solid)
                    {
                        if (solid == null) continue;
                        if (solid.Volume <= 0) continue;
                        foreach (Face face in solid.Faces)
                        {
                            // Only planar faces are considered, so FaceNormal can be read without
                            // evaluating the surface.
                            if (!(face is Autodesk.Revit.DB.PlanarFace))
                                continue;
                            XYZ normal = (face as Autodesk.Revit.DB.PlanarFace).FaceNormal.Normalize();

                            if (normal.IsAlmostEqualTo(new XYZ(0, 0, 1)) || normal.IsAlmostEqualTo(new XYZ(0, 0, -1)))
                            {
                                // The horizontal face's first loop needs at least four edges. The
                                // break after its scan limits measurement to one such face per
                                // solid.
                                if (face.GetEdgesAsCurveLoops().First().Count() >= 4)
                                {
                                    foreach (Curve c in face.GetEdgesAsCurveLoops().First())
                                    {
                                        XYZ pt1 = PlugInCommonTool.LetPointForm3Dto2D(c.GetEndPoint(0));
                                        XYZ pt2 = PlugInCommonTool.LetPointForm3Dto2D(c.GetEndPoint(1));
                                        XYZ dir2 = (pt2 - pt1).Normalize();
                                        // Edges parallel to alignline in either sense are measured
                                        // from their start point. The closest one supplies
                                        // mindist, and its midpoint becomes minpt.
                                        if (dir2.IsAlmostEqualTo(alignline.Direction.Normalize()) || dir2.IsAlmostEqualTo(-alignline.Direction.Normalize()))
                                        {
                                            if (PlugInCommonTool.GetDistanceFromPointToLine(pt1, PlugInCommonTool.LetPointForm3Dto2D(alignline.GetEndPoint(0)), PlugInCommonTool.LetPointForm3Dto2D(alignline.GetEndPoint(1))) < mindist)
                                            {
                                                mindist = PlugInCommonTool.GetDistanceFromPointToLine(pt1, PlugInCommonTool.LetPointForm3Dto2D(alignline.GetEndPoint(0)), PlugInCommonTool.LetPointForm3Dto2D(alignline.GetEndPoint(1)));
                                                minpt = (pt1 + pt2) / 2;
                                            }
                                        }

                                    }
                                    break;
                                }
                            }
                        }
                    }
                }

                //那么实际落差为mindist
                if (mindist == 999999)
                    continue;
                // The direction comes straight from alignline, and the centre uses its raw 3D
                // endpoints. The column method uses the plan points p1 and p2 instead.
                XYZ offsetDir = PlugInCommonTool.GetVerticalDir(alignline.Direction, 1.0).Normalize();
                XYZ selectedcenter = (alignline.GetEndPoint(0) + alignline.GetEndPoint(1)) / 2;
                // Flipping on a negative DianCheng keeps the move pointing from the chosen edge
                // toward the line's side.
                if (PlugInCommonTool.DianCheng(offsetDir, selectedcenter - minpt) < 0) offsetDir = -offsetDir;
                // The wall's location curve is shifted by mindist, which brings the chosen face
                // edge onto alignline.
                wall.Location.Move(offsetDir * mindist);
            }

        }

    }

}

/*
 * Places section tags in a Revit view, one method for structural beams and one for structural
 * columns. Each method collects the elements from the view, may skip the type name that occurs
 * most often, and creates all tags inside a single transaction. The beam method offsets each tag
 * beside its beam, then slides it along the beam to clear beam and wall outlines and column tags.
 * The column method groups columns whose view boxes overlap, then tags each group according to its
 * size and names. GetColTagDimPoint_Rev supplies the tag point for every column tag.
 */
using Autodesk.Revit.DB;

using Autodesk.Revit.UI;

using Autodesk.Revit.UI.Selection;

using ProjectPub_Rev;

using System;

using System.Collections.Generic;


using System.Linq;

namespace PlugIn_Rev

{
    public partial class PlugInMethod

    {

        /// <summary>
        /// Tags beams in the view with the tagfs type and returns the skipped common type name, or
        /// an empty string when nothing was skipped. Column tags that the caller has just created
        /// can be passed in inputcoltagList, so new beam tags also avoid them.
        /// </summary>
        public string TagBeamSection_Rev(Document doc, View view, FamilySymbol tagfs, bool IsUseCommon, List<IndependentTag> inputcoltagList)

        {

            List<IndependentTag> inputtaglsit = new List<IndependentTag>();

            FilteredElementCollector col1 = new FilteredElementCollector(doc, view.Id);

            List<Element> beamlist = col1.OfCategory(BuiltInCategory.OST_StructuralFraming).OfClass(typeof(FamilyInstance)).ToList();

            List<string> beamnames = new List<string>();

            string commonname = "";

            foreach (Element item in beamlist) beamnames.Add(item.Name);

            // When IsUseCommon is set and there is not exactly one beam, beams of the most
            // frequent name are left untagged. For example, names [A, A, B] give commonname "A",
            // so only the B beam gets a tag.
            if (IsUseCommon && beamlist.Count() != 1)

            {

                // The groups come out in order of first appearance and the descending sort is
                // stable, so on a tie the name met first in the view wins.
                var result = from item in beamnames

                             group item by item into gro

                             orderby gro.Count() descending

                             select new { maxname = gro.Key, maxcount = gro.Count() };

                // With no beams, result is empty and commonname stays "", so the removal loop
                // below drops nothing.
                foreach (var item in result.Take(1)) commonname = item.maxname;

                // The loop runs backwards so that Remove does not shift the indexes still to be
                // visited.
                for (int i = beamlist.Count - 1; i >= 0; i--)

                {

                    if (beamlist[i].Name == commonname) beamlist.Remove(beamlist[i]);

                }

            }

            using (Transaction t = new Transaction(doc, "快速标注-梁截面"))

            {

                t.Start();

                // Existing column tags of one named type in this view are gathered as obstacles,
                // and matching tags from inputcoltagList are added to them.
                FilteredElementCollector exiscoltagfec = new FilteredElementCollector(doc, view.Id);

                exiscoltagfec.OfCategory(BuiltInCategory.OST_StructuralColumnTags).OfClass(typeof(IndependentTag));

                List<IndependentTag> colTaglist = new List<IndependentTag>();

                foreach (Element item in exiscoltagfec)

                {

                    if (item.Name == "S_柱类型标记") colTaglist.Add(item as IndependentTag);

                }

                foreach (Element item in inputcoltagList)

                {

                    if (item.Name == "S_柱类型标记") colTaglist.Add(item as IndependentTag);

                }

                for (int i = 0; i < beamlist.Count; i++)

                {

                    // Only the beam's location curve is used, flattened to the XY plane. The
                    // direction is taken from endpoint to endpoint, even for arcs.
                    Curve elemcur = (beamlist[i].Location as LocationCurve).Curve;

                    XYZ curP0 = PlugInCommonTool.LetPointForm3Dto2D(elemcur.GetEndPoint(0));

                    XYZ curP1 = PlugInCommonTool.LetPointForm3Dto2D(elemcur.GetEndPoint(1));

                    XYZ curdir = (curP1 - curP0).Normalize();

                    // propdir is a perpendicular to the beam in plan, and the tag is pushed along
                    // it to one side of the beam.
                    XYZ propdir = PlugInCommonTool.GetVerticalDir(curdir, 1).Normalize();

                    XYZ defaulttaglocation = null;

                    // A straight curve tessellates to its two endpoints, so the midpoint is used.
                    // A curved beam instead uses its middle tessellation point, flattened to 2D.
                    if (elemcur.Tessellate().Count == 2) defaulttaglocation = (curP0 + curP1) / 2;

                    else if (elemcur.Tessellate().Count > 2) defaulttaglocation = PlugInCommonTool.LetPointForm3Dto2D(elemcur.Tessellate()[elemcur.Tessellate().Count / 2]);

                    // propdir is flipped according to the sign of GetCosa against the X axis and
                    // the Z of ChaCheng(curdir, propdir), so that beams running either way put the
                    // tag on a consistent side.
                    double angle = PlugInCommonTool.GetCosa(curdir, new XYZ(1, 0, 0));

                    if (angle >= 0)

                    {

                        if (PlugInCommonTool.ChaCheng(curdir, propdir).Z > 0) propdir = -propdir;

                    }

                    else

                    {

                        if (PlugInCommonTool.ChaCheng(curdir, propdir).Z < 0) propdir = -propdir;

                    }

                    double elemnb = 0;

                    // The offset is the type's B value plus 0.08, in internal units. For example,
                    // B = 1.0 places the tag 1.08 off the beam line; a type with no B parameter
                    // uses 1.2.
                    if ((beamlist[i] as FamilyInstance).Symbol.GetParameters("B").Count != 0) elemnb = (beamlist[i] as FamilyInstance).Symbol.GetParameters("B").First().AsDouble() + 0.08;

                    else elemnb = 1.2;

                    defaulttaglocation = defaulttaglocation + elemnb * propdir;

                    // Obstacle segments are collected here, and a tag position is accepted only if
                    // its label line crosses none of them.
                    List<Line> filteredlinelist = new List<Line>();

                    FilteredElementCollector fec = new FilteredElementCollector(doc, view.Id);

                    List<Element> otherbeamlist = fec.OfCategory(BuiltInCategory.OST_StructuralFraming).OfClass(typeof(FamilyInstance)).ToList();

                    var ele_bb = beamlist[i].get_BoundingBox(view);

                    // The query box is this beam's bounding box in the view, so only framing and
                    // walls near this beam become obstacles.
                    BoundingBoxIntersectsFilter bb_filter = new BoundingBoxIntersectsFilter(new Outline(ele_bb.Min, ele_bb.Max));

                    fec.WherePasses(bb_filter);

                    foreach (Element item in fec)

                    {

                        // Arcs, the beam being tagged and types without B are skipped. Each other
                        // beam contributes its two outline edges, offset by half of B on either
                        // side of its axis.
                        if ((item.Location as LocationCurve).Curve is Arc || beamlist[i].Id.IntegerValue == item.Id.IntegerValue || (item as FamilyInstance).Symbol.GetParameters("B").Count == 0) continue;

                        double width = (item as FamilyInstance).Symbol.GetParameters("B").First().AsDouble() / 2;

                        var p1 = PlugInCommonTool.LetPointForm3Dto2D((item.Location as LocationCurve).Curve.GetEndPoint(0));

                        var p2 = PlugInCommonTool.LetPointForm3Dto2D((item.Location as LocationCurve).Curve.GetEndPoint(1));

                        var dir = PlugInCommonTool.GetVerticalDir(p2 - p1, 1).Normalize();

                        filteredlinelist.Add(Line.CreateBound(p1 + width * dir, p2 + width * dir));

                        filteredlinelist.Add(Line.CreateBound(p1 - width * dir, p2 - width * dir));

                    }

                    // A fresh collector is needed here, because the earlier one has already been
                    // narrowed to framing.
                    fec = new FilteredElementCollector(doc, view.Id);

                    var wallist = fec.OfClass(typeof(Wall)).ToList();

                    fec.WherePasses(bb_filter);

                    foreach (Element item in fec)

                    {

                        Wall wall = item as Wall;

                        // Walls are treated like beams: each straight wall whose type has a width
                        // gives two edges, offset by half the width from its location line.
                        if ((wall.Location as LocationCurve).Curve is Arc || wall.WallType.get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM) == null) continue;

                        double width = wall.WallType.get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM).AsDouble() / 2;

                        var p1 = PlugInCommonTool.LetPointForm3Dto2D((wall.Location as LocationCurve).Curve.GetEndPoint(0));

                        var p2 = PlugInCommonTool.LetPointForm3Dto2D((wall.Location as LocationCurve).Curve.GetEndPoint(1));

                        var dir = PlugInCommonTool.GetVerticalDir(p2 - p1, 1).Normalize();

                        filteredlinelist.Add(Line.CreateBound(p1 + width * dir, p2 + width * dir));

                        filteredlinelist.Add(Line.CreateBound(p1 - width * dir, p2 - width * dir));

                    }

                    // Each column tag is modelled as two short segments placed relative to its
                    // head, with lengths scaled by the view scale divided by 100.
                    foreach (IndependentTag tag in colTaglist)

                    {

                        XYZ location = PlugInCommonTool.LetPointForm3Dto2D(tag.TagHeadPosition);

                        var tline = Line.CreateBound(location + new XYZ(0, 0.8858267716535433 * doc.ActiveView.Scale / 100, 0), location + new XYZ(3.1988188976377954 * doc.ActiveView.Scale / 100, 0.8858267716535433 * doc.ActiveView.Scale / 100, 0));

                        // Integer division is used here. For example, a 5-character tag text gives
                        // 5*120/2 = 300, which sets how far the upper segment extends either side
                        // of its centre.
                        var width = tag.TagText.Count() * 120 / 2;

                        var backline = Line.CreateBound(location + new XYZ((555 + width) / 304.8 * doc.ActiveView.Scale / 100, 1.8208661417322833 * doc.ActiveView.Scale / 100, 0), location + new XYZ((555 - width) / 304.8 * doc.ActiveView.Scale / 100, 1.8208661417322833 * doc.ActiveView.Scale / 100, 0));

                        filteredlinelist.Add(tline);

                        filteredlinelist.Add(backline);

                    }

                    // The label's half-length grows with the length of the type name and the view
                    // scale. A 10-character name at scale 100 gives 10*120/304.8/2, about 1.97.
                    var labelwidth = beamlist[i].Name.Count() * 120 / 304.8 / 2 * doc.ActiveView.Scale / 100;

                    XYZ labelP0 = defaulttaglocation + curdir * labelwidth;

                    XYZ labelP1 = defaulttaglocation + curdir * (-labelwidth);

                    Line labelline = Line.CreateBound(labelP0, labelP1);

                    // flag becomes 1 as soon as the label line at the default position crosses any
                    // obstacle segment.
                    int flag = 0;

                    foreach (var item in filteredlinelist)

                    {

                        if (PlugInCommonTool.IsSegmentCross(labelline, item))

                        {

                            flag = 1;

                            break;

                        }

                    }

                    // On a collision, the label is shifted along the beam in growing steps, trying
                    // forward and then backward at each step. The first clear position wins.
                    if (flag == 1)

                    {

                        double leftlenth = curP0.DistanceTo(curP1) / 2 - labelwidth;

                        // count is the number of steps that fit in the slack between half the beam
                        // length and the label half-length. If the label is longer than half the
                        // beam, count is zero or less and no shift is tried.
                        int count = (int)(leftlenth / (0.03937007874015748 * view.Scale / 100));

                        // Step j starts at 1, because j = 0 is the position already rejected. If
                        // no step is clear, the tag stays at the colliding default point.
                        for (int j = 1; j < count; j++)

                        {

                            XYZ labelP0j = defaulttaglocation + curdir * (labelwidth + j * 12 / 304.8 * view.Scale / 100);

                            XYZ labelP1j = defaulttaglocation + curdir * (-labelwidth + j * 12 / 304.8 * view.Scale / 100);

                            Line labelline_j = Line.CreateBound(labelP0j, labelP1j);

                            int flag_j = 0;

                            foreach (var item in filteredlinelist)

                            {

                                if (PlugInCommonTool.IsSegmentCross(labelline_j, item))

                                {

                                    flag_j = 1;

                                    break;

                                }

                            }

                            if (flag_j == 0)

                            {

                                // The accepted point is the midpoint of the clear label line,
                                // nudged a little further in the same direction it was shifted.
                                defaulttaglocation = (labelP0j + labelP1j) / 2 + curdir * (0.07874015748031496 * view.Scale / 100);

                                break;

                            }

                            // This is the mirror candidate, shifted the same distance in the
                            // opposite direction along curdir.
                            XYZ labelP00j = defaulttaglocation + curdir * (labelwidth - j * 12 / 304.8 * view.Scale / 100);

                            XYZ labelP11j = defaulttaglocation + curdir * (-labelwidth - j * 12 / 304.8 * view.Scale / 100);

                            Line labelline_j_0 = Line.CreateBound(labelP00j, labelP11j);

                            int flag_j_0 = 0;

                            foreach (var item in filteredlinelist)

                            {

                                if (PlugInCommonTool.IsSegmentCross(labelline_j_0, item))

                                {

                                    flag_j_0 = 1;

                                    break;

                                }

                            }

                            if (flag_j_0 == 0)

                            {

                                defaulttaglocation = (labelP00j + labelP11j) / 2 - curdir * (0.07874015748031496 * view.Scale / 100);

                                break;

                            }

                        }

                    }

                    // The tag is created at the computed point and then switched to tagfs. The
                    // head position is set again after the type change so the tag ends at that
                    // point.
                    IndependentTag tag1 = IndependentTag.Create(doc, view.Id, new Reference(beamlist[i]), false, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal, defaulttaglocation);

                    tag1.ChangeTypeId(tagfs.Id);

                    tag1.TagHeadPosition = defaulttaglocation;

                    inputtaglsit.Add(tag1);

                }

                t.Commit();

            }

            return commonname;

        }

        /// <summary>
        /// Tags columns in the view with coltagfs; noleadercoltagfs is used only for the second
        /// label on a two-column stack with different names. Returns the skipped common name, or
        /// "".
        /// </summary>
        public string TagColumnSection_Rev(Document doc, View view, FamilySymbol coltagfs, FamilySymbol noleadercoltagfs, bool IsUseCommon)

        {

            List<IndependentTag> inputtaglsit = new List<IndependentTag>();

            FilteredElementCollector col1 = new FilteredElementCollector(doc, view.Id);

            List<Element> colist = col1.OfCategory(BuiltInCategory.OST_StructuralColumns).OfClass(typeof(FamilyInstance)).ToList();

            List<string> colnames = new List<string>();

            string commonname = "";

            foreach (Element item in colist) colnames.Add(item.Name);

            // The same most-common-name skip as in the beam method; with IsUseCommon false,
            // commonname stays "".
            if (IsUseCommon && colist.Count() != 1)

            {

                var result = from item in colnames

                             group item by item into gro

                             orderby gro.Count() descending

                             select new { maxname = gro.Key, maxcount = gro.Count() };

                foreach (var item in result.Take(1)) commonname = item.maxname;

                for (int i = colist.Count - 1; i >= 0; i--)

                {

                    if (colist[i].Name == commonname) colist.Remove(colist[i]);

                }

            }

            // Outside plan views this very low cut-off keeps every geometry point. In a plan view
            // it becomes the level elevation plus the bottom clip offset, so only geometry at or
            // above the view bottom counts.
            double levelheight = -99999999999999;

            if (view is ViewPlan)

            {

                var vr = (view as ViewPlan).GetViewRange();

                double viewgenlevel = view.GenLevel.Elevation;

                double viewbottom = vr.GetOffset(PlanViewPlane.BottomClipPlane);

                levelheight = viewgenlevel + viewbottom;

            }

            // Columns are grouped into stacks. Each pass seeds a group with the last remaining
            // column and adds every remaining column whose view box meets the seed's box, which is
            // widened by 0.05 in Z so that columns touching end to end match. Only overlap with
            // the seed counts, not with later members.
            List<List<Element>> samecols = new List<List<Element>>();

            while (colist.Count > 0)

            {

                // Each pass removes at least the seed, so the while loop always ends.
                var index = colist.Count - 1;

                List<Element> samecols_new = new List<Element>() { colist[index] };

                List<ElementId> antherids = new List<ElementId>();

                foreach (Element item in colist) antherids.Add(item.Id);

                FilteredElementCollector col2 = new FilteredElementCollector(doc, antherids);

                col2.OfClass(typeof(FamilyInstance));

                var bb1 = colist[index].get_BoundingBox(view);

                BoundingBoxIntersectsFilter bbf = new BoundingBoxIntersectsFilter(new Outline(bb1.Min - new XYZ(0, 0, 0.05), bb1.Max + new XYZ(0, 0, 0.05)));

                col2.WherePasses(bbf);

                // The seed is removed before the matching step, so when the collector returns the
                // seed itself it is not added to the group twice.
                colist.Remove(colist[index]);

                foreach (Element item in col2)

                {

                    for (int i = colist.Count - 1; i >= 0; i--)

                    {

                        if (colist[i].Id.IntegerValue == item.Id.IntegerValue) { samecols_new.Add(colist[i]); colist.Remove(colist[i]); }

                    }

                }

                samecols.Add(samecols_new);

            }

            using (Transaction t = new Transaction(doc, "快速标注-柱截面"))

            {

                t.Start();

                // Column geometry is read as it appears in this view, without references, for
                // GetColTagDimPoint_Rev.
                Options col_opt = new Options();

                col_opt.ComputeReferences = false;

                col_opt.View = view;

                for (int i = 0; i < samecols.Count; i++)

                {

                    // A single column gets one tag, and only when a tag point was found.
                    if (samecols[i].Count == 1)

                    {

                        var defaultpoint = GetColTagDimPoint_Rev(samecols[i][0], levelheight, col_opt);

                        if (defaultpoint != null)

                        {

                            IndependentTag tag0 = IndependentTag.Create(doc, view.Id, new Reference(samecols[i][0]), false, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal, defaultpoint);

                            tag0.ChangeTypeId(coltagfs.Id);

                            tag0.TagHeadPosition = defaultpoint;

                            inputtaglsit.Add(tag0);

                        }

                    }

                    else if (samecols[i].Count == 2)

                    {

                        // Members are sorted by the top of their view box, lowest first, so index
                        // 1 is the upper column.
                        samecols[i].Sort((a, b) =>

                        {

                            return a.get_BoundingBox(view).Max.Z.CompareTo(b.get_BoundingBox(view).Max.Z);

                        });

                        var defaultpoint = GetColTagDimPoint_Rev(samecols[i][1], levelheight, col_opt);

                        if (defaultpoint != null)

                        {

                            IndependentTag tag0 = IndependentTag.Create(doc, view.Id, new Reference(samecols[i][1]), false, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal, defaultpoint);

                            tag0.ChangeTypeId(coltagfs.Id);

                            tag0.TagHeadPosition = defaultpoint;

                            inputtaglsit.Add(tag0);

                        }

                        // When the two stacked columns have different type names, the lower one
                        // also gets a label, using the no-leader type at a fixed offset from the
                        // upper tag's point. When the names match, one tag covers both.
                        if (defaultpoint != null && samecols[i][0].Name != samecols[i][1].Name)

                        {

                            XYZ labelp0 = null;

                            labelp0 = defaultpoint + new XYZ(1.8700787401574803 * doc.ActiveView.Scale / 100, 0.32808398950131235 * doc.ActiveView.Scale / 100, 0);

                            IndependentTag tag1 = IndependentTag.Create(doc, view.Id, new Reference(samecols[i][0]), false, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal, labelp0);

                            tag1.ChangeTypeId(noleadercoltagfs.Id);

                            tag1.TagHeadPosition = labelp0;

                            inputtaglsit.Add(tag1);

                        }

                    }

                    else if (samecols[i].Count > 2)

                    {

                        samecols[i].Sort((a, b) =>

                        {

                            return a.get_BoundingBox(view).Max.Z.CompareTo(b.get_BoundingBox(view).Max.Z);

                        });

                        // With more than two columns, flag stays 1 only if every member has the
                        // same name as the lowest one.
                        int flag = 1;

                        string name0 = samecols[i][0].Name;

                        foreach (Element item in samecols[i])

                            if (item.Name != name0)

                            { flag = 0; break; }

                        // A uniform stack gets a single tag on its lowest column.
                        if (flag == 1)

                        {

                            var defaultpoint = GetColTagDimPoint_Rev(samecols[i][0], levelheight, col_opt);

                            if (defaultpoint != null)

                            {

                                IndependentTag tag0 = IndependentTag.Create(doc, view.Id, new Reference(samecols[i][0]), false, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal, defaultpoint);

                                tag0.ChangeTypeId(coltagfs.Id);

                                tag0.TagHeadPosition = defaultpoint;

                                inputtaglsit.Add(tag0);

                            }

                        }

                        else

                        {

                            // A mixed stack gets a tag on every column that yields a tag point, so
                            // several tags may share the same location.
                            foreach (Element item in samecols[i])

                            {

                                var defaultpoint = GetColTagDimPoint_Rev(item, levelheight, col_opt);

                                if (defaultpoint != null)

                                {

                                    IndependentTag tag0 = IndependentTag.Create(doc, view.Id, new Reference(item), false, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal, defaultpoint);

                                    tag0.ChangeTypeId(coltagfs.Id);

                                    tag0.TagHeadPosition = defaultpoint;

                                    inputtaglsit.Add(tag0);

                                }

                            }

                        }

                    }

                }

                t.Commit();

            }

            return commonname;

        }

        //得到一个结构柱的标注点

        private XYZ GetColTagDimPoint_Rev(Element colelem, double viewbottomvalue, Options opt)

        {

            // Returns the top-right corner of the column's plan outline, flattened to 2D. Returns
            // null when no solid geometry lies at or above viewbottomvalue.
            XYZ result = null;

            List<XYZ> allpointlist = new List<XYZ>();

            // isSolid records whether the element itself had a solid of positive volume. It is set
            // even if that solid has no points above the cut-off, and then the instance geometry
            // is not searched.
            int isSolid = 0;

            GeometryElement element_geoele = colelem.get_Geometry(opt);

            foreach (GeometryObject go in element_geoele)

            {

                Solid so = go as Solid;

                if (so == null) continue;

                // Solids with zero volume are skipped, so only real volumes supply points.
                if (so.Volume <= 0) { continue; }

                isSolid = 1;

                foreach (Edge edge in so.Edges)

                {

                    Curve curve = edge.AsCurve();

                    // Edges are tessellated so that both straight and curved edges give sample
                    // points. Points below the view bottom are dropped.
                    foreach (XYZ point in curve.Tessellate())

                        if (point.Z >= viewbottomvalue) allpointlist.Add(point);

                }

            }

            // Family columns often keep their solids inside a GeometryInstance.
            // GetInstanceGeometry returns them already placed in model coordinates.
            if (isSolid == 0)

            {

                foreach (GeometryObject go in element_geoele)

                {

                    if (go is GeometryInstance)

                    {

                        GeometryInstance geoinstance = go as GeometryInstance;

                        var trans = geoinstance.Transform;

                        var element_geoele2 = geoinstance.GetInstanceGeometry();

                        foreach (GeometryObject go2 in element_geoele2)

                        {

                            Solid so = go2 as Solid;

                            if (so == null) continue;

                            if (so.Volume <= 0) { continue; }

                            foreach (Edge edge in so.Edges)

                            {

                                Curve curve = edge.AsCurve();

                                foreach (XYZ point in curve.Tessellate())

                                    if (point.Z >= viewbottomvalue) allpointlist.Add(point);

                            }

                        }

                    }

                }

            }

            // An empty point list means there is nothing to tag, and callers then skip this
            // column.
            if (allpointlist.Count() == 0) return null;

            else

            {

                // After sorting by Y, the last point has the largest Y. Points within 1e-6 of that
                // Y form the top edge.
                allpointlist.Sort((a, b) =>

                {

                    return a.Y.CompareTo(b.Y);

                });

                List<XYZ> ordedxyzlist = new List<XYZ>();

                // For example, corners (0,0), (1,0), (0,1) and (1,1) keep (0,1) and (1,1), and the
                // X sort then picks (1,1).
                foreach (XYZ xyzitem in allpointlist) if (Math.Abs(xyzitem.Y - allpointlist.Last().Y) < 0.000001) ordedxyzlist.Add(xyzitem);

                ordedxyzlist.Sort((a, b) =>

                {

                    return a.X.CompareTo(b.X);

                });

                // The Z is flattened so the tag head lies in the view plane, like the beam tag
                // points.
                result = PlugInCommonTool.LetPointForm3Dto2D(ordedxyzlist.Last());

            }

            return result;

        }

    }

}

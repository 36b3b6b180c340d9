/*
 * Places type tags in a Revit view for walls and for floors, optionally skipping every element
 * that carries the most frequent type name, and returns that name. For walls, each tag starts at
 * the middle of the wall's location curve, pushed sideways off the wall. It is then slid along the
 * wall in small steps until a name-length segment through it crosses none of the edge lines built
 * from nearby framing, nearby walls and the column tags named S_柱类型标记. Floors get a tag at the
 * centre of their view bounding box, placed at the view level's elevation. Each method creates all
 * its tags inside one transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlugIn_Rev
{
    public partial class PlugInMethod
    {
        /// <summary>
        /// 自动标注墙
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="view"></param>
        /// <param name="tagfs"></param>
        /// <param name="IsUseCommon"></param>
        /// <returns></returns>
        public string TagWallSection_Rev(Document doc, View view, FamilySymbol tagfs, bool IsUseCommon, List<IndependentTag> inputcoltagList)
        {
            List<IndependentTag> intags_l = new List<IndependentTag>();

            FilteredElementCollector collector = new FilteredElementCollector(doc, view.Id);
            // The walls are copied into a list so the common-type pass below can remove items from
            // it.
            List<Element> els = collector.OfClass(typeof(Wall)).ToList<Element>();

            List<string> names = new List<string>();
            string maxelName = "";
            foreach (Element item in els)
                names.Add(item.Name);



            // Example: names [A, A, B] group to A:2 and B:1, so every A wall is dropped, only the
            // B wall is tagged, and "A" is returned. With exactly one wall nothing is dropped.
            // With no walls the query is empty and "" is returned.
            if (IsUseCommon && els.Count() != 1)
            {
                var s = from item in names
                        group item by item into gro
                        orderby gro.Count() descending
                        select new { maxname = gro.Key, count = gro.Count() };

                // On a tie, the name seen first wins, because GroupBy keeps first-appearance order
                // and OrderByDescending is a stable sort.
                foreach (var item in s.Take(1))
                    maxelName = item.maxname;

                // Removing from the end keeps the lower indices valid while items are deleted.
                for (int i = els.Count - 1; i >= 0; i--)
                {
                    if (els[i].Name == maxelName)
                        els.Remove(els[i]);
                }
            }




            // Tag creation changes the document, so the whole loop runs inside this one
            // transaction and is committed once at the end.
            using (Transaction tran = new Transaction(doc, "快速标注-墙类型"))
            {
                tran.Start();


                FilteredElementCollector collector_filter = new FilteredElementCollector(doc, view.Id);
                // Only existing tags of this category whose name is S_柱类型标记 become obstacles for
                // wall tag placement.
                collector_filter.OfCategory(BuiltInCategory.OST_StructuralColumnTags).OfClass(typeof(IndependentTag));
                List<IndependentTag> IndependentTagList = new List<IndependentTag>();
                foreach (Element item in collector_filter)
                {
                    if (item.Name == "S_柱类型标记")
                        IndependentTagList.Add(item as IndependentTag);
                }
                // Tags passed in by the caller are added under the same name rule. A tag that is
                // both in the view and in this list is added twice, which only duplicates its
                // obstacle lines.
                foreach (IndependentTag item in inputcoltagList)
                {
                    if (item.Name == "S_柱类型标记")
                        IndependentTagList.Add(item);
                }

                for (int i = 0; i < els.Count; i++)//墙
                {
                    // This cast requires every tagged wall to have a LocationCurve.
                    Curve curve = (els[i].Location as LocationCurve).Curve;
                    XYZ source = PlugInCommonTool.LetPointForm3Dto2D(curve.GetEndPoint(0));
                    XYZ target = PlugInCommonTool.LetPointForm3Dto2D(curve.GetEndPoint(1));
                    XYZ wallDir = (target - source).Normalize();
                    XYZ verDir = PlugInCommonTool.GetVerticalDir(wallDir, 1).Normalize();

                    XYZ tagheadPos = null;
                    // A straight wall tessellates to 2 points and uses their midpoint. A curved
                    // wall uses the middle tessellated vertex, e.g. index 4 of 9 points.
                    if (curve.Tessellate().Count() == 2)
                        tagheadPos = (curve.GetEndPoint(0) + curve.GetEndPoint(1)) / 2;
                    else if (curve.Tessellate().Count() > 2)
                        tagheadPos = curve.Tessellate()[curve.Tessellate().Count() / 2];
                    double cosa = PlugInCommonTool.GetCosa(wallDir, new XYZ(1, 0, 0));
                    // Which of the two perpendiculars is used depends on the sign of GetCosa
                    // against the X axis and on the Z of ChaCheng(wallDir, verDir). Walls drawn in
                    // opposite directions therefore follow this rule instead of simply taking the
                    // raw perpendicular.
                    if (cosa >= 0)
                    {

                        if (PlugInCommonTool.ChaCheng(wallDir, verDir).Z > 0)
                            verDir = -verDir;
                    }
                    else
                    {
                        if (PlugInCommonTool.ChaCheng(wallDir, verDir).Z < 0)
                            verDir = -verDir;
                    }

                    double tagOffset = 0;
                    // The tag is pushed off the wall by the type's width plus 0.27. When the type
                    // has no width parameter, a fixed 1.2 is used.
                    if ((els[i] as Wall).WallType.get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM) != null)
                        tagOffset = (els[i] as Wall).WallType.get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM).AsDouble() + 0.27;
                    else
                        tagOffset = 1.2;

                    tagheadPos += tagOffset * verDir;



                    ///避免重叠

                    //梁、构建实例行距
                    collector = new FilteredElementCollector(doc, view.Id);
                    List<Element> famIns
                    = collector.OfCategory(BuiltInCategory.OST_StructuralFraming).OfClass(typeof(FamilyInstance)).ToList<Element>();


                    // After the ToList above, WherePasses narrows the same collector, so the loop
                    // below sees only framing whose box intersects this wall's box in the view.
                    BoundingBoxXYZ boundingBox = els[i].get_BoundingBox(view);
                    Outline outline = new Outline(boundingBox.Min, boundingBox.Max);
                    BoundingBoxIntersectsFilter BoundingIntersectsfilter = new BoundingBoxIntersectsFilter(outline);
                    collector.WherePasses(BoundingIntersectsfilter);

                    List<Line> linelist = new List<Line>();
                    foreach (Element item in collector)
                    {
                        // Arc framing and framing whose type lacks a "B" parameter add no obstacle
                        // lines.
                        if ((item.Location as LocationCurve).Curve is Arc || (item as FamilyInstance).Symbol.GetParameters("B").Count == 0)
                            continue;
                        double bvalue = (item as FamilyInstance).Symbol.GetParameters("B").First().AsDouble() / 2;
                        XYZ t1 = PlugInCommonTool.LetPointForm3Dto2D((item.Location as LocationCurve).Curve.GetEndPoint(0));
                        XYZ t2 = PlugInCommonTool.LetPointForm3Dto2D((item.Location as LocationCurve).Curve.GetEndPoint(1));
                        XYZ hDir = PlugInCommonTool.GetVerticalDir(t2 - t1, 1).Normalize();

                        // Each beam contributes two lines, offset by half of B on either side of
                        // its axis.
                        linelist.Add(Line.CreateBound(t1 + hDir * bvalue, t2 + hDir * bvalue));
                        linelist.Add(Line.CreateBound(t1 - hDir * bvalue, t2 - hDir * bvalue));
                    }


                    //墙、构建实例行距
                    collector = new FilteredElementCollector(doc, view.Id);
                    List<Element> famIns2 = collector.OfClass(typeof(Wall)).ToList<Element>();

                    BoundingIntersectsfilter = new BoundingBoxIntersectsFilter(outline);
                    collector.WherePasses(BoundingIntersectsfilter);
                    // These walls include the wall being tagged, so its own two face lines are
                    // obstacles too.
                    foreach (Element item in collector)
                    {
                        Wall wall = item as Wall;
                        if ((wall.Location as LocationCurve).Curve is Arc || wall.WallType.get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM) == null)
                            continue;
                        double halfWidth = wall.WallType.get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM).AsDouble() / 2;
                        XYZ t1 = PlugInCommonTool.LetPointForm3Dto2D((wall.Location as LocationCurve).Curve.GetEndPoint(0));
                        XYZ t2 = PlugInCommonTool.LetPointForm3Dto2D((wall.Location as LocationCurve).Curve.GetEndPoint(1));
                        XYZ hDir = PlugInCommonTool.GetVerticalDir(t2 - t1, 1).Normalize();

                        linelist.Add(Line.CreateBound(t1 + halfWidth * hDir, t2 + halfWidth * hDir));
                        linelist.Add(Line.CreateBound(t1 - halfWidth * hDir, t2 - halfWidth * hDir));
                    }

                    //标记本身
                    foreach (IndependentTag item in IndependentTagList)
                    {
                        XYZ taghead = PlugInCommonTool.LetPointForm3Dto2D(item.TagHeadPosition);
                        // Sizes are given in millimetres, divided by 304.8 to get feet and
                        // multiplied by Scale/100. At scale 50, 270 becomes 270/304.8*0.5 ≈ 0.443
                        // ft.
                        Line tmp1 = Line.CreateBound(taghead + new XYZ(0, 270 / 304.8 * doc.ActiveView.Scale / 100, 0),
                            taghead + new XYZ(975 / 304.8 * doc.ActiveView.Scale / 100, 270 / 304.8 * doc.ActiveView.Scale / 100, 0));
                        // This is integer arithmetic: 5 characters give 5*120/2 = 300, which
                        // widens the second box line around its centre at x 555.
                        double textLenth = item.TagText.Count() * 120 / 2;

                        Line tmp2 = Line.CreateBound(taghead + new XYZ((555 + textLenth + 128) / 304.8 * doc.ActiveView.Scale / 100, 555 / 304.8 * doc.ActiveView.Scale / 100, 0),
                            taghead + new XYZ((555 - textLenth - 128) / 304.8 * doc.ActiveView.Scale / 100, 555 / 304.8 * doc.ActiveView.Scale / 100, 0));
                        linelist.Add(tmp1);
                        linelist.Add(tmp2);
                    }



                    // The half-length of the wall tag's test segment is 120 per name character. A
                    // 10-character name at scale 100 gives 1200/304.8/2 ≈ 1.97 ft.
                    double textlenth = (els[i].Name.Count() * 120) / 304.8 / 2 * doc.ActiveView.Scale / 100;

                    XYZ p1 = tagheadPos + wallDir * textlenth;
                    XYZ p2 = tagheadPos + wallDir * -textlenth;

                    Line line1 = Line.CreateBound(p1, p2);
                    // n becomes 1 as soon as the centred segment crosses any obstacle line, which
                    // triggers the sliding search below.
                    int n = 0;
                    foreach (Line line in linelist)
                    {
                        if (PlugInCommonTool.IsSegmentCross(line1, line))
                        {
                            n = 1;
                            break;
                        }
                    }
                    if (n == 1)
                    {
                        // The search range is half the wall length minus the half-length, in 12 mm
                        // steps scaled like above. A 10 ft wall with a half-length of 1.97 at
                        // scale 100 gives 3.03/0.0394 ≈ 77, so j runs 1 to 76. If num is 1 or
                        // less, or no clear position is found, the tag stays at its original
                        // position.
                        double pp = (source.DistanceTo(target) / 2 - textlenth);
                        int num = (int)(pp / (12 / 304.8 * view.Scale / 100));


                        //双线循环
                        for (int j = 1; j < num; j++)
                        {
                            // First the segment is shifted j steps forward along wallDir.
                            // tagheadPos itself does not change until a clear position is found.
                            XYZ hframe1 = tagheadPos + wallDir * (textlenth + (j * 12) / 304.8 * view.Scale / 100);
                            XYZ hframe2 = tagheadPos + wallDir * (-textlenth + (j * 12) / 304.8 * view.Scale / 100);
                            Line line1p = Line.CreateBound(hframe1, hframe2);
                            int num1 = 0;
                            foreach (Line line2 in linelist)
                            {
                                if (PlugInCommonTool.IsSegmentCross(line1p, line2))
                                {
                                    num1 = 1;
                                    break;
                                }
                            }
                            if (num1 == 0)
                            {
                                // The new head is the shifted segment's centre plus an extra 24 mm
                                // (scaled) in the same direction.
                                tagheadPos = (hframe1 + hframe2) / 2 + wallDir * (24 / 304.8 * view.Scale / 100);
                                break;
                            }

                            // If the forward shift is blocked, the same shift is tried backward
                            // before j grows, so nearer positions on both sides are tried before
                            // farther ones.
                            XYZ hframe1n = tagheadPos + wallDir * (textlenth - (j * 12) / 304.8 * view.Scale / 100);
                            XYZ hframe2n = tagheadPos + wallDir * (-textlenth - (j * 12) / 304.8 * view.Scale / 100);
                            Line line1n = Line.CreateBound(hframe1n, hframe2n);
                            int num1n = 0;
                            foreach (Line line2n in linelist)
                            {
                                if (PlugInCommonTool.IsSegmentCross(line1n, line2n))
                                {
                                    num1n = 1;
                                    break;
                                }
                            }
                            if (num1n == 0)
                            {
                                // The backward result gets the matching extra 24 mm pushed
                                // backward.
                                tagheadPos = (hframe1n + hframe2n) / 2 - wallDir * (24 / 304.8 * view.Scale / 100);
                                break;
                            }
                        }

                    }












                    ///避免重叠结束



                    IndependentTag tag = IndependentTag.Create(doc, view.Id, new Reference(els[i]), false,
                        TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal, tagheadPos);

                    // The tag is created by category, then switched to the requested tag type, and
                    // its head position is set again to tagheadPos.
                    tag.ChangeTypeId(tagfs.Id);
                    tag.TagHeadPosition = tagheadPos;
                    intags_l.Add(tag);
                }


                tran.Commit();
            }
            // Returns the removed common type name, or "" when the common-type option was off,
            // when there was exactly one wall, or when there were no walls.
            return maxelName;



        }
        /// <summary>
        /// 自动标注板
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="view"></param>
        /// <param name="tagfs"></param>
        /// <param name="IsUseCommon"></param>
        /// <returns></returns>
        public string TagFloorSection_Rev(Document doc, View view, FamilySymbol tagfs, bool IsUseCommon)
        {
            List<IndependentTag> intags_l = new List<IndependentTag>();
            FilteredElementCollector collector = new FilteredElementCollector(doc, view.Id);
            List<Element> els = collector.OfClass(typeof(Floor)).ToList<Element>();

            List<string> names = new List<string>();
            string maxelName = "";
            foreach (Element item in els)
                names.Add(item.Name);


            // Same common-name rule as for walls: the most frequent floor type name is skipped and
            // returned.
            if (IsUseCommon && els.Count() != 1)
            {
                var s = from item in names
                        group item by item into gro
                        orderby gro.Count() descending
                        select new { maxname = gro.Key, count = gro.Count() };

                foreach (var item in s.Take(1))
                    maxelName = item.maxname;

                for (int i = els.Count - 1; i >= 0; i--)
                {
                    if (els[i].Name == maxelName)
                        els.Remove(els[i]);
                }
            }


            using (Transaction tran = new Transaction(doc, "快速标注-板类型"))
            {
                tran.Start();


                for (int i = 0; i < els.Count; i++)//板
                {
                    BoundingBoxXYZ boundingBox = els[i].get_BoundingBox(view);
                    // The head is the centre of the floor's bounding box in this view.
                    XYZ tagheadPos = (boundingBox.Max + boundingBox.Min) / 2;
                    // Z is replaced by the elevation of the view's associated level, so the tag
                    // sits on that level rather than at the slab's mid-height.
                    tagheadPos = new XYZ(tagheadPos.X, tagheadPos.Y, view.GenLevel.Elevation);
                    IndependentTag tag = IndependentTag.Create(doc, view.Id, new Reference(els[i]), false,
                        TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal, tagheadPos);

                    tag.ChangeTypeId(tagfs.Id);
                    tag.TagHeadPosition = tagheadPos;
                    intags_l.Add(tag);
                }


                tran.Commit();
            }
            // Returns the skipped floor type name, or "" when no name was chosen.
            return maxelName;



        }


    }
}

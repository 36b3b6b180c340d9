/*
 * Lets the user draft annotations in the active Revit view by picking points or a box, and sets up
 * geometry joins and cut order between lists of beams, walls and floors. Each drafting method
 * loops until a pick is cancelled, which the Selection call reports by throwing; the catch closes
 * any preview form and leaves the loop. While a later point is awaited, a transparent form covers
 * the view rectangle, holding the earlier points converted to screen coordinates.
 * SetActiveWindow(active) is called before the next pick. Each finished set of picks is written
 * inside one reused Transaction that is started and committed once per loop pass. The join methods
 * open no transaction, so their caller must have one open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ProjectPub_Rev;
using Autodesk.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Structure;
 

namespace PlugIn_Rev
{
    public partial class PlugInMethod
    {
        /// <summary>
        /// 洞口线
        /// </summary>
        public void MakePlateHoleLine_Rev(Document doc, UIView uiview, FamilySymbol fs, Selection sel)
        {
            // Stores the Revit main window in the shared active field, which
            // SetActiveWindow(active) reads back after the overlay form is shown.
            active = ComponentManager.ApplicationWindow;
            // One Transaction object serves every pass: it is started only after all three picks
            // succeed and is committed at the end of the pass, so a cancelled pick leaves nothing
            // open.
            Transaction t = new Transaction(doc, "标注-板洞线");
            while (true)
            {
                XYZ revitpoint0 = null;
                XYZ revitpoint1 = null;
                XYZ revitpoint2 = null;
                PlugInWindows.FloorholeTransparentForm form = null;
                try
                {
                    // Points 1 and 2 set the edge along which the family is placed; point 3
                    // becomes the common end of the two side lines built below.
                    revitpoint0 = sel.PickPoint("点1");
                    revitpoint1 = sel.PickPoint("点2");
                    Autodesk.Revit.DB.Line revitline01 = Autodesk.Revit.DB.Line.CreateBound(revitpoint0, revitpoint1);
                    // The form gets both picked points and their screen positions from
                    // RevitPointToScreenPoint, computed from the view's window rectangle and its
                    // two zoom corners, and is then sized to cover exactly that rectangle.
                    form = new PlugInWindows.FloorholeTransparentForm(uiview, revitpoint0, revitpoint1);      
                    form.revitpoint0 = revitpoint0;
                    form.revitpoint1 = revitpoint1;
                    form.rect = uiview.GetWindowRectangle();
                    form.conerpList = uiview.GetZoomCorners();
                    form.screenpoint0 = PlugInCommonTool.RevitPointToScreenPoint(form.revitpoint0, uiview.GetWindowRectangle(),
                        form.conerpList[0], form.conerpList[1]);
                    form.screenpoint1 = PlugInCommonTool.RevitPointToScreenPoint(form.revitpoint1, uiview.GetWindowRectangle(),
                        form.conerpList[0], form.conerpList[1]);
                    form.Show();
                    form.Width = form.rect.Right - form.rect.Left;
                    form.Height = form.rect.Bottom - form.rect.Top;
                    form.Top = form.rect.Top;
                    form.Left = form.rect.Left;
                    // Called after the overlay is shown and before point 3 is picked, handing
                    // activation back to the window stored in active.
                    SetActiveWindow(active);
                    form.Show();
                    // Escape or any other failure of this pick throws, and the catch closes the
                    // form and ends the command.
                    revitpoint2 = sel.PickPoint("点3");
                    form.Close();
                    form.Dispose();
                }
                catch
                {
                    if (form != null)
                    {
                        form.Close();
                        form.Dispose();
                    }
                    break;
                }
                t.Start();
                // From here the math is 2D: Z is dropped from all three points before the azimuth
                // and distance calculations.
                MyClass.CMyPoint point0 = new MyClass.CMyPoint(revitpoint0.X, revitpoint0.Y, 0);
                MyClass.CMyPoint point1 = new MyClass.CMyPoint(revitpoint1.X, revitpoint1.Y, 0);
                MyClass.CMyPoint point2 = new MyClass.CMyPoint(revitpoint2.X, revitpoint2.Y, 0);
                double az01 = MyMath.MathCal.GetAzimuth(new MyClass.CMyLine(point0, point1), point0);
                double az02 = MyMath.MathCal.GetAzimuth(new MyClass.CMyLine(point0, point2), point0);
                // Orders points 0 and 1 by comparing the azimuth of point 2 with that of point 1,
                // both seen from point 0. The two extra clauses handle the wrap at 0/360: az01 =
                // 10 and az02 = 350 swaps, az01 = 350 and az02 = 10 keeps the order, and az01 =
                // 120 and az02 = 100 swaps.
                if (((az02 < az01) && !(((az01 > 270) && (az01 < 360)) && ((az02 >= 0) && (az02 < 90)))) ||
                        (((az02 > 270) && (az02 < 360)) && ((az01 >= 0) && (az01 < 90))))
                {
                    // The CMyPoint and XYZ copies are swapped together because the family line is
                    // built from the XYZ points while its parameters come from the CMyPoint ones.
                    MyClass.CMyPoint temppoint = point1;
                    point1 = point0;
                    point0 = temppoint;
                    XYZ temprevitpoint = revitpoint1;
                    revitpoint1 = revitpoint0;
                    revitpoint0 = temprevitpoint;
                }
                MyClass.CMyLine line0 = new MyClass.CMyLine(point0, point2);
                MyClass.CMyLine line1 = new MyClass.CMyLine(point1, point2);
                MyClass.CMyPoint point3 = new MyClass.CMyPoint();
                MyClass.CMyPoint point4 = new MyClass.CMyPoint();
                // The shorter side line sets the offset. Dividing by 304.8 turns millimetres into
                // Revit's internal feet, so the bands are below 750, 1500 and 2400 mm, and above.
                // A 4 ft side (about 1219 mm) falls in the second band and passes 4/2.3 ≈ 1.74 ft
                // to GetPointOnLine.
                double gongmudao = Math.Min(line0.GetLineLong(), line1.GetLineLong());
                // Larger sides use larger divisors, so the offset grows more slowly than the side:
                // 2 ft gives 1.0, 6 ft gives 2.0 and 10 ft gives about 2.7.
                if (gongmudao<750*1.0/304.8)          
                {
                    point3 = MyMath.MathCal.GetPointOnLine(line0, false, gongmudao / 2);
                    point4 = MyMath.MathCal.GetPointOnLine(line1, false, gongmudao / 2);
                }
                else if (gongmudao < 1500 * 1.0 / 304.8)
                {
                    point3 = MyMath.MathCal.GetPointOnLine(line0, false, gongmudao /2.3);
                    point4 = MyMath.MathCal.GetPointOnLine(line1, false, gongmudao / 2.3);
                }
                else if (gongmudao < 2400 * 1.0 / 304.8)
                {
                    point3 = MyMath.MathCal.GetPointOnLine(line0, false, gongmudao / 3);
                    point4 = MyMath.MathCal.GetPointOnLine(line1, false, gongmudao / 3);
                }
                else
                {
                    point3 = MyMath.MathCal.GetPointOnLine(line0, false, gongmudao / 3.7);
                    point4 = MyMath.MathCal.GetPointOnLine(line1, false, gongmudao / 3.7);
                }              
                // Point 5 is where the line from point 0 to point 4 meets the line from point 1 to
                // point 3, found by GetLineCross with tolerance 0.01.
                MyClass.CMyPoint point5 = MyMath.MathCal.GetLineCross(new MyClass.CMyLine(point0, point4),
                               new MyClass.CMyLine(point1, point3),
                               0.01);
                // The line-based family is placed in the active view along points 0 and 1, after
                // any swap, with both ends moved to the elevation of the view's level.
                FamilyInstance fi = doc.Create.NewFamilyInstance(Autodesk.Revit.DB.Line.CreateBound(new XYZ(revitpoint0.X, revitpoint0.Y, doc.ActiveView.GenLevel.Elevation),
                     new XYZ(revitpoint1.X, revitpoint1.Y, doc.ActiveView.GenLevel.Elevation)), fs, doc.ActiveView);
                // Parameters a and b locate point 5 against the placed edge: point 6 is the
                // Calfoot result for point 5 on the edge from point 0 to point 1, a is the
                // distance from point 0 to point 6, and b is the distance from point 5 to point 6.
                MyClass.CMyPoint point6 = MyMath.MathCal.Calfoot(new MyClass.CMyLine(point0, point1), point5, 0.001);
                double dist6 = MyMath.MathCal.CalDist(point0, point6);
                double dist7 = MyMath.MathCal.CalDist(point5, point6);
                fi.GetParameters("a").First().Set(dist6);
                fi.GetParameters("b").First().Set(dist7);
                // A and B repeat the same measurement for point 2 itself, in the same internal
                // feet.
                MyClass.CMyPoint point8 = MyMath.MathCal.Calfoot(new MyClass.CMyLine(point0, point1), point2, 0.001);
                double dist8 = MyMath.MathCal.CalDist(point0, point8);
                double dist9 = MyMath.MathCal.CalDist(point2, point8);
                fi.GetParameters("A").First().Set(dist8);
                fi.GetParameters("B").First().Set(dist9);
                fi.GetParameters("边框可见").First().Set(0);
                t.Commit();
            }
        }
        /// <summary>
        /// Draws a line-based annotation family between two picked points and writes text typed
        /// into a dialog into it; rect is used only to position that dialog.
        /// </summary>
        public void MakeTagNoteLine_Rev(Document doc, UIView uiview, Selection sel, FamilySymbol fs, Rectangle rect)
        {
            active=Autodesk.Windows.ComponentManager.ApplicationWindow;
            Transaction t = new Transaction(doc, "标注-注释线");
            // The overlay form and the text window are created once and reused on every pass;
            // after each second pick the form is hidden with Visible = false rather than closed.
            PlugInWindows.DashTransparentForm form = new PlugInWindows.DashTransparentForm(uiview);
            PlugInWindows.WriteTextWindow win = new PlugInWindows.WriteTextWindow();
            while (true)
            {
                XYZ revitpoint0 = null;
                XYZ revitpoint1 = null;
                try
                {
                    // Only revitpoint0 and its screen position are handed to the overlay before it
                    // is shown.
                    revitpoint0 = sel.PickPoint("点1");
                    form.revitpoint0 = revitpoint0;
                    form.rect = uiview.GetWindowRectangle();
                    form.conerpList = uiview.GetZoomCorners();
                    form.screenpoint0 = PlugInCommonTool.RevitPointToScreenPoint(form.revitpoint0, uiview.GetWindowRectangle(),
                        form.conerpList[0], form.conerpList[1]);
                    System.Threading.Thread.Sleep(20);
                    form.Show();
                    form.Width = form.rect.Right - form.rect.Left;
                    form.Height = form.rect.Bottom - form.rect.Top;
                    form.Top = form.rect.Top;
                    form.Left = form.rect.Left;
                    SetActiveWindow(active);
                    revitpoint1 = sel.PickPoint("点2");
                    form.Visible = false;
                }
                catch
                {
                    if (form != null)
                    {
                        form.Close();
                        form.Dispose();
                    }
                    break;
                }
                // Points closer than 0.0001 ft are rejected with a warning, and the loop asks for
                // two new points without starting the transaction.
                if (revitpoint0.DistanceTo(revitpoint1) < 0.0001)
                {
                    TaskDialog.Show("提示", "给定线太短");
                    continue;
                }
                win.Left = (rect.Left + rect.Right) / 2 - win.Width / 1.8;
                win.Top = (rect.Top + rect.Bottom) / 2 - win.Height / 1.8;
                // These last two assignments decide the position: the dialog sits left of and
                // above the centre of rect by its own width and height divided by 1.4. With rect
                // spanning 0 to 1000 and a 280-wide window, Left = 500 − 200 = 300.
                win.Left = (rect.Left + rect.Right) / 2 - win.Width / 1.4;
                win.Top = (rect.Top + rect.Bottom) / 2 - win.Height / 1.4;
                win.ShowDialog();
                // A flag of 0 from the dialog ends the whole command and closes the overlay; any
                // other value goes on to create the instance.
                if (win.flag == 0)                
                {
                    form.Close();
                    form.Dispose();
                    break;
                }
                t.Start();
                // The picked points are used as they are, Z included, whereas the break-line
                // method below moves its points to the level elevation.
                FamilyInstance fi = doc.Create.NewFamilyInstance(Autodesk.Revit.DB.Line.CreateBound(revitpoint0, revitpoint1), fs, doc.ActiveView);
                fi.GetParameters("注释内容").First().Set(win.textBox.Text);
                // 文字定位 receives half the distance between the two points, as returned by CalDist
                // with its third argument set to true.
                fi.GetParameters("文字定位").First().Set(MyMath.MathCal.CalDist(revitpoint0, revitpoint1, true) / 2);
                t.Commit();
            }
            // win stays open across passes and is closed only here; the form is closed on each
            // exit path inside the loop.
            win.Close();         
        }
        /// <summary>
        /// Draws a rectangular revision cloud from a picked box, asks for its description and tags
        /// it; each pass creates its own Revision.
        /// </summary>
        public void MakeCloudLineAndTag_Rev(Document doc, UIView uiview, Selection sel, FamilySymbol fs, Rectangle rect)
        {
            active = Autodesk.Windows.ComponentManager.ApplicationWindow;
            Autodesk.Revit.DB.Transaction t = new Autodesk.Revit.DB.Transaction(doc, "标注-云线审批");
            PlugInWindows.WriteTextWindow win = new PlugInWindows.WriteTextWindow();
            // twin is a progress window owned by Revit's main window through a WindowWrapper
            // around the process's main handle, and ProSet updates its progress and prompt between
            // steps.
            MyWindows.TheWindows twin = new MyWindows.TheWindows(rect);          
            IntPtr mainHandle = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
            MyClass.WindowWrapper myWindows = new MyClass.WindowWrapper(mainHandle);//调用父窗体                    
            twin.Show(myWindows);
            twin.ProSet(0, 100);        
            while (true)
            {
                List<Autodesk.Revit.DB.Curve> lines = new List<Autodesk.Revit.DB.Curve>();
                // The transaction is started before the pick because the Revision is created
                // first, so every exit without a commit must roll it back.
                t.Start();
                Revision revision = Autodesk.Revit.DB.Revision.Create(doc);
                XYZ tag_point = null;
                RevisionCloud cloud = null;
                IndependentTag tag;
                try
                {
                    twin.ProSet(0, true, "请按住鼠标，拖动框选云线范围......");
                    SetActiveWindow(active);
                    PickedBox box = sel.PickBox(PickBoxStyle.Directional, "请按住鼠标，拖动框选云线范围");
                    // The four edges run Min → (Max.X, Min.Y) → Max → (Min.X, Max.Y) → Min, so the
                    // loop closes for any drag direction, even when x_distance is negative. For
                    // example, Min (0,0) and Max (10,4) give corners at (10,0) and (0,4).
                    double x_distance = box.Max.X - box.Min.X; double y_distance = box.Max.Y - box.Min.Y;
                    // The tag anchor sits one box height above Max in +Y, whatever the drag
                    // direction; with the box above, tag_point is (10,8) and the tag head lands at
                    // (14,13).
                    tag_point = box.Max + new XYZ(0, Math.Abs(y_distance), 0);
                    lines.Add(Autodesk.Revit.DB.Line.CreateBound(box.Min, box.Min + new XYZ(x_distance, 0, 0)));
                    lines.Add(Autodesk.Revit.DB.Line.CreateBound(box.Min + new XYZ(x_distance, 0, 0), box.Max));
                    lines.Add(Autodesk.Revit.DB.Line.CreateBound(box.Max, box.Max + new XYZ(-x_distance, 0, 0)));
                    lines.Add(Autodesk.Revit.DB.Line.CreateBound(box.Max + new XYZ(-x_distance, 0, 0), box.Min));
                    cloud = RevisionCloud.Create(doc, doc.ActiveView, revision.Id, lines);
                    doc.Regenerate();
                }
                catch
                {
                    twin.Close();
                    twin.Dispose();
                    t.RollBack();//本次新建的修订没有云线，不保留
                    break;
                }
                win.Left = (rect.Left + rect.Right) / 2 - win.Width / 1.8;
                win.Top = (rect.Top + rect.Bottom) / 2 - win.Height / 1.8;
                win.Left = (rect.Left + rect.Right) / 2 - win.Width / 1.4;
                win.Top = (rect.Top + rect.Bottom) / 2 - win.Height / 1.4;
                twin.ProSet(100, true, "请输入注释内容......");
                win.ShowDialog();
                // A flag of 0 leaves the loop; twin and win are then closed after it.
                if (win.flag == 0)
                {
                    t.RollBack();//取消输入：撤销本次的修订与云线
                    break;
                }
                // Sets the cloud's 修订 parameter to an empty string, then writes the typed text to
                // the built-in revision description.
                cloud.GetParameters("修订").First().Set("");
                cloud.get_Parameter(BuiltInParameter.REVISION_CLOUD_REVISION_DESC).Set(win.textBox.Text);
                // The tag is created by category on the cloud, horizontal and with a leader, at
                // tag_point offset by (4, 5, 0) feet; TagHeadPosition is then set to the same
                // point.
                tag = IndependentTag.Create(doc, doc.ActiveView.Id, new Reference(cloud), true, TagMode.TM_ADDBY_CATEGORY,
                    TagOrientation.Horizontal, tag_point + new XYZ(4, 5, 0));
                tag.TagHeadPosition = tag_point + new XYZ(4, 5, 0);
                t.Commit();
            }         
            twin.Close();
            twin.Dispose();
            win.Close();
        }      
        /// <summary>
        /// Places a point-based break-line family between two picked points. The end is snapped to
        /// horizontal or vertical when close, the length is set in paper units, and the instance is
        /// rotated to the picked direction.
        /// </summary>
        public void MakeTagSectionLine_Rev(Document doc, UIView uiview, Selection sel, FamilySymbol fs)
        {
            active=Autodesk.Windows.ComponentManager.ApplicationWindow;
            Transaction t = new Transaction(doc, "标注-折断线");
            PlugInWindows.TransparentForm form = new PlugInWindows.TransparentForm(uiview);
            while (true)
            {
                XYZ revitpoint1 = null; 
                XYZ revitpoint2 = null;
                try
                {
                    revitpoint1 = sel.PickPoint("点1");      
                    // Both points are moved to the elevation of the active view's level, so the
                    // distance and direction below are measured in that plane.
                    revitpoint1 = new XYZ(revitpoint1.X, revitpoint1.Y, doc.ActiveView.GenLevel.Elevation);
                    form.revitpoint0 = revitpoint1;
                    form.rect = uiview.GetWindowRectangle();
                    form.conerpList = uiview.GetZoomCorners();
                    form.screenpoint0 = PlugInCommonTool.RevitPointToScreenPoint(form.revitpoint0, uiview.GetWindowRectangle(),
                        form.conerpList[0], form.conerpList[1]);
                    System.Threading.Thread.Sleep(20);
                    form.Show();
                    form.Width = form.rect.Right - form.rect.Left;
                    form.Height = form.rect.Bottom - form.rect.Top;
                    form.Top = form.rect.Top;
                    form.Left = form.rect.Left;
                    SetActiveWindow(active);
                    revitpoint2 = sel.PickPoint("点2");    
                    revitpoint2 = new XYZ(revitpoint2.X, revitpoint2.Y, doc.ActiveView.GenLevel.Elevation);
                    form.Visible = false;
                }
                catch
                {
                    if (form != null)
                    {
                        form.Close();
                        form.Dispose();
                    }
                    break;
                }
                if (revitpoint1.DistanceTo(revitpoint2) < 0.0001)
                {
                    TaskDialog.Show("提示", "给定线太短");
                    continue;
                }             
                // cosa is the cosine between the picked direction and +X; xsub and ysub hold the
                // absolute spans used for snapping.
                double cosa = PlugInCommonTool.GetCosa(revitpoint2 - revitpoint1, new XYZ(1, 0, 0));
                double xsub = Math.Abs(revitpoint2.X - revitpoint1.X);
                double ysub = Math.Abs(revitpoint2.Y - revitpoint1.Y);
                double angle = 0;
                // Within about 4° of +X (cos > 0.9975), or of −X, the end snaps onto the
                // horizontal through point 1 and angle stays 0, so the −X case is also placed
                // unrotated.
                if (cosa > 0.9975)
                    revitpoint2 = revitpoint1 + new XYZ(xsub, 0, 0);
                else if (cosa < -0.9975)
                    revitpoint2 = revitpoint1 + new XYZ(-xsub, 0, 0);
                else if ((cosa < 0.085) && (cosa > -0.085) && (Math.Abs(cosa) > 0.000000000001))
                {
                    // Within about 5° of vertical (|cos| < 0.085, since cos 85° ≈ 0.087) the end
                    // snaps to whichever of +Y or −Y it is nearer, and angle becomes π/2 in both
                    // cases. A direction with cos exactly 0 skips this branch and reaches the
                    // else.
                    if (revitpoint2.DistanceTo(revitpoint1 + new XYZ(0, 1, 0)) > revitpoint2.DistanceTo(revitpoint1 + new XYZ(0, -1, 0)))
                        revitpoint2 = revitpoint1 + new XYZ(0, -ysub, 0);
                    else revitpoint2 = revitpoint1 + new XYZ(0, ysub, 0);
                    angle = Math.Acos(0);
                }
                else
                {
                    // Otherwise the sign of the Z of ChaCheng(direction, +X) chooses between
                    // acos(cosa) and 2π − acos(cosa); a direction of (1,1) gives π/4 or 7π/4. If
                    // that Z is 0, angle stays 0.
                    if ((PlugInCommonTool.ChaCheng(revitpoint2 - revitpoint1, new XYZ(1, 0, 0)).Z) < 0)
                        angle = Math.Acos(cosa);
                    else if (PlugInCommonTool.ChaCheng(revitpoint2 - revitpoint1, new XYZ(1, 0, 0)).Z > 0)
                        angle = 2 * Math.PI - Math.Acos(cosa);
                }
                t.Start();
                // The length is the model distance divided by the view scale, so 20 ft at a scale
                // of 100 gives 0.2.
                FamilyInstance fi = doc.Create.NewFamilyInstance((revitpoint1 + revitpoint2) / 2, fs, doc.ActiveView);
                fi.GetParameters("长度").First().Set(revitpoint1.DistanceTo(revitpoint2) / doc.ActiveView.Scale); 
                // Regenerates so the new instance's LocationPoint can be read before the rotation
                // axis is built from it.
                doc.Regenerate();
                Autodesk.Revit.DB.XYZ p1 = new Autodesk.Revit.DB.XYZ((fi.Location as LocationPoint).Point.X, (fi.Location as LocationPoint).Point.Y, 0);
                Autodesk.Revit.DB.XYZ p2 = new Autodesk.Revit.DB.XYZ((fi.Location as LocationPoint).Point.X, (fi.Location as LocationPoint).Point.Y, 1);
                // Rotates by angle, in radians, about a vertical axis through the instance's
                // placement point.
                Autodesk.Revit.DB.ElementTransformUtils.RotateElement(doc, fi.Id, Autodesk.Revit.DB.Line.CreateBound(p1, p2), angle);
                t.Commit();
            }
            form.Close();
            form.Dispose();
        }  
        /// <summary>
        /// Joins selected beams that overlap one another and makes the beam whose type has the
        /// larger H cut the other; beams whose type lacks H are skipped as the outer element.
        /// </summary>
        public void LetBeamJoinBeamBySelected_Rev(Document doc, List<Element> BeamList, Options opt)
        {
            ICollection<ElementId> list = new List<ElementId>();
            // list limits every collector to the selected beams; an empty selection returns at
            // once.
            foreach (Element elem in BeamList) list.Add(elem.Id);
            if (list.Count == 0) return;
            foreach (Element elem in BeamList)
            {
                if ((elem as FamilyInstance).Symbol.GetParameters("H").Count == 0) { continue; }
                double h1 = (elem as FamilyInstance).Symbol.GetParameters("H").First().AsDouble();
                // A fresh collector is built for each beam because WherePasses narrows the
                // collector it is called on.
                FilteredElementCollector collector = new FilteredElementCollector(doc, list);
                BoundingBoxXYZ bb = elem.get_BoundingBox(doc.ActiveView);
                // Candidates are selected beams whose bounding boxes, in the active view,
                // intersect this beam's box. This is only a box test, so when a join fails the
                // catch moves on to the next candidate.
                BoundingBoxIntersectsFilter bbfilter = new BoundingBoxIntersectsFilter(new Outline(bb.Min, bb.Max));
                collector.WherePasses(bbfilter);
                foreach (Element el in collector)
                {
                    if (elem.Id.IntegerValue == el.Id.IntegerValue) { continue; }
                    try
                    {
                        if (!JoinGeometryUtils.AreElementsJoined(doc, elem, el))
                            JoinGeometryUtils.JoinGeometry(doc, elem, el);
                    }
                    catch { continue; }
                    // The join order is adjusted only when the other beam's type also has H.
                    if ((el as FamilyInstance).Symbol.GetParameters("H").Count == 0)
                    { continue; }
                    double h2 = (el as FamilyInstance).Symbol.GetParameters("H").First().AsDouble();
                    try
                    {
                        // Each pair is visited twice, once from each side, and both visits aim at
                        // the same order, so the second visit finds nothing to switch. With equal
                        // H the order is left as Revit set it, and errors from the order calls are
                        // ignored.
                        if (h1 > h2)
                        {
                            if (!JoinGeometryUtils.IsCuttingElementInJoin(doc, elem, el))
                                JoinGeometryUtils.SwitchJoinOrder(doc, elem, el);
                        }
                        else if (h1 < h2)
                            if (!JoinGeometryUtils.IsCuttingElementInJoin(doc, el, elem))
                                JoinGeometryUtils.SwitchJoinOrder(doc, elem, el);
                    }
                    catch { }
                }
            }
        }
        /// <summary>
        /// Joins each element of AList with every BList element whose bounding box meets its own in
        /// the active view, leaving the join order as Revit sets it and skipping joins that fail.
        /// </summary>
        public void LetElementAJoinElementB_Rev(Document doc, List<Element> AList, List<Element> BList, Options opt)
        {        
            ICollection<ElementId> list = new List<ElementId>();
            foreach (Element elem in BList) list.Add(elem.Id);
            if (list.Count == 0) return;
            foreach (Element elem in AList)
            {
                FilteredElementCollector collector = new FilteredElementCollector(doc, list);
                BoundingBoxXYZ bb = elem.get_BoundingBox(doc.ActiveView);
                BoundingBoxIntersectsFilter bbfilter = new BoundingBoxIntersectsFilter(new Outline(bb.Min, bb.Max));
                collector.WherePasses(bbfilter);
                foreach (Element el in collector)
                {
                    if (elem.Id.IntegerValue == el.Id.IntegerValue) { continue; }
                    try
                    {
                        if (!JoinGeometryUtils.AreElementsJoined(doc, elem, el))
                            JoinGeometryUtils.JoinGeometry(doc, elem, el);
                    }
                    catch { }                   
                }
            }
        }     
        /// <summary>
        /// For each wall, joins the overlapping selected beams and switches the order where needed
        /// so the beam cuts the wall; the beams get no category filter.
        /// </summary>
        public void LetBeamCutWallBySelected_Rev(Document doc, List<Element> BeamList, List<Element> WallList, Options opt)
        {
            ICollection<ElementId> list = new List<ElementId>();
            foreach (Element elem in BeamList) list.Add(elem.Id);
            if (list.Count == 0) return;
            foreach (Element elem in WallList)
            {
                FilteredElementCollector collector = new FilteredElementCollector(doc, list);
                BoundingBoxXYZ bb = elem.get_BoundingBox(doc.ActiveView);
                BoundingBoxIntersectsFilter bbfilter = new BoundingBoxIntersectsFilter(new Outline(bb.Min, bb.Max));
                collector.WherePasses(bbfilter);
                foreach (Element el in collector)
                {
                    try
                    {
                        if (!JoinGeometryUtils.AreElementsJoined(doc, elem, el))
                            JoinGeometryUtils.JoinGeometry(doc, elem, el);
                        // IsCuttingElementInJoin(doc, el, elem) asks whether the beam cuts the
                        // wall, and SwitchJoinOrder runs only when it does not.
                        if (!JoinGeometryUtils.IsCuttingElementInJoin(doc, el, elem))
                            JoinGeometryUtils.SwitchJoinOrder(doc, elem, el);
                    }
                    catch { }
                }
            }
        }
        /// <summary>
        /// Mirror of the method above: each overlapping beam ends up cut by the wall, and
        /// candidates are further limited to structural framing family instances.
        /// </summary>
        public void LetWallCutBeamBySelected_Rev(Document doc, List<Element> WallList, List<Element> BeamList, Options opt)
        {
            ICollection<ElementId> list = new List<ElementId>();
            foreach (Element elem in BeamList) list.Add(elem.Id);
            if (list.Count == 0) return;
            foreach (Element elem in WallList)
            {
                FilteredElementCollector collector = new FilteredElementCollector(doc, list);
                collector.OfCategory(BuiltInCategory.OST_StructuralFraming).OfClass(typeof(FamilyInstance));
                BoundingBoxXYZ bb = elem.get_BoundingBox(doc.ActiveView);
                BoundingBoxIntersectsFilter bbfilter = new BoundingBoxIntersectsFilter(new Outline(bb.Min, bb.Max));
                collector.WherePasses(bbfilter);
                foreach (Element el in collector)
                {
                    try
                    {
                        if (!JoinGeometryUtils.AreElementsJoined(doc, elem, el))
                            JoinGeometryUtils.JoinGeometry(doc, elem, el);
                        if (!JoinGeometryUtils.IsCuttingElementInJoin(doc, elem, el))
                            JoinGeometryUtils.SwitchJoinOrder(doc, elem, el);
                    }
                    catch { }
                }
            }
        }
        /// <summary>
        /// Same pattern for floors: each overlapping structural framing instance from BeamList is
        /// joined to the floor and made to cut it.
        /// </summary>
        public void LetBeamCutFloorBySelected_Rev(Document doc, List<Element> BeamList, List<Element> FloorList, Options opt)
        {
            ICollection<ElementId> list = new List<ElementId>();
            foreach (Element elem in BeamList) list.Add(elem.Id);
            if (list.Count == 0) return;
            foreach (Element elem in FloorList)
            {
                FilteredElementCollector collector = new FilteredElementCollector(doc, list);
                collector.OfCategory(BuiltInCategory.OST_StructuralFraming).OfClass(typeof(FamilyInstance));
                BoundingBoxXYZ bb = elem.get_BoundingBox(doc.ActiveView);
                BoundingBoxIntersectsFilter bbfilter = new BoundingBoxIntersectsFilter(new Outline(bb.Min, bb.Max));
                collector.WherePasses(bbfilter);
                foreach (Element el in collector)
                {
                    try
                    {
                        if (!JoinGeometryUtils.AreElementsJoined(doc, elem, el))
                            JoinGeometryUtils.JoinGeometry(doc, elem, el);
                        if (!JoinGeometryUtils.IsCuttingElementInJoin(doc, el, elem))
                            JoinGeometryUtils.SwitchJoinOrder(doc, elem, el);
                    }
                    catch { }
                }
            }
        }      
    }
}

/*
 * Stretches shapes drawn as view-specific detail-component families in Revit's active view, using
 * a box selection and a drag. Execute docks a one-line prompt window under the active view. It
 * then collects an enclosing pick box, a start point and an end point, plus an optional distance
 * from the prompt window's moved text, and passes them to WallMemberStretch. That method rebuilds
 * each nearby candidate's edges in millimetres from its B and H parameters, keeps the edges lying
 * wholly inside the box, and turns the drag into a signed change per edge. It adds those changes
 * to the matching parameters and moves the insertion point, in one transaction per changed
 * element.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MyClass;
using MyMath;
using PlugIn_Rev.PlugInWindows;

namespace PlugIn_Rev
{
    /// <summary>
    /// Manual transaction mode means Revit opens no transaction around the command, so
    /// WallMemberStretch starts and commits its own Transaction before it writes locations or
    /// parameters.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class WallMember_Stretch : IExternalCommand
    {
        /// <summary>
        /// Win32 import that returns the handle of the active window attached to the calling
        /// thread's message queue.
        /// </summary>
        [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
        public static extern IntPtr GetActiveWindow();

        /// <summary>
        /// Win32 import that activates a given top-level window. Execute calls it with the Revit
        /// main window handle after showing each of its own windows, so that Revit again has input
        /// for the picks that follow.
        /// </summary>
        [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
        public static extern IntPtr SetActiveWindow(IntPtr hwnd);

        /// <summary>
        /// Handle of the Revit main window. Each Execute call captures it first and reuses it
        /// whenever a helper window has just been shown; until Execute runs it holds IntPtr.Zero.
        /// </summary>
        private IntPtr active = IntPtr.Zero;

        /// <summary>
        /// Runs the interactive part of the command. It finds the UIView of the active view, docks
        /// a status window under it, then asks in turn for an enclosing box, a start point and an
        /// end point, rewriting the status text before each step. A failed or cancelled pick closes
        /// whatever windows are open at that moment and returns Cancelled. After the end point, a
        /// non-empty moved string from the status window supplies a typed distance, and
        /// WallMemberStretch does the model work before Succeeded is returned.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Captured before any window of this command exists, so the handle refers to Revit
            // itself and can be reactivated later.
            active = Autodesk.Windows.ComponentManager.ApplicationWindow;
            //获取application、document、selection
            UIApplication uiapp = commandData.Application;
            Autodesk.Revit.ApplicationServices.Application app = uiapp.Application;
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document doc = uidoc.Document;
            Selection sel = uidoc.Selection;
            // The active view's id is the key for finding its UIView below. The same view, as
            // Doc.ActiveView, later decides which detail components are candidates.
            View vBef = doc.ActiveView;
            UIView uiView = null;
            // GetOpenUIViews lists the open view windows of this document, and the loop keeps the
            // first whose ViewId equals the active view's id. Its window rectangle is what every
            // helper window is sized and placed against.
            IList<UIView> uiViews = uidoc.GetOpenUIViews();
            foreach (UIView uv in uiViews)
            {
                if (uv.ViewId.Equals(vBef.Id))
                {
                    uiView = uv;
                    break;
                }
            }
            // Without a matching UIView the command ends before any window is created, so nothing
            // needs closing.
            if (uiView == null)
            {
                TaskDialog.Show("消息提醒", "请点击到视图中再执行操作。");
                return Result.Cancelled;
            }

            // Screen-pixel rectangle of the view window. Widths below are Right minus Left, so a
            // view from x 100 to x 1300 gives the docked windows a width of 1200.
            Autodesk.Revit.DB.Rectangle rect = uiView.GetWindowRectangle();
            int barHeight = 20;
            // The status window is pinned to exactly the view width and a 20-pixel height by
            // setting size, maximum and minimum to the same values, so it cannot be resized out of
            // line with the view.
            FunctiondataShowWithhookWindow funcwind = new FunctiondataShowWithhookWindow();
            funcwind.Width = rect.Right - rect.Left;
            funcwind.MaxWidth = rect.Right - rect.Left;
            funcwind.MinWidth = rect.Right - rect.Left;
            funcwind.Height = barHeight;
            funcwind.MaxHeight = barHeight;
            funcwind.MinHeight = barHeight;
            funcwind.Left = rect.Left;
            // Top is the view's bottom edge, so the bar sits just below the drawing area instead
            // of covering it.
            funcwind.Top = rect.Bottom;
            funcwind.listBox.Width = rect.Right - rect.Left;
            funcwind.listBox.Height = barHeight;
            // Shown modeless so the picks can run while it stays visible. Showing it makes it the
            // active window, which is why the Revit window is reactivated right after.
            funcwind.Show();
            SetActiveWindow(active);
            // This becomes item 0, the only line of the list box. Later steps overwrite index 0
            // rather than adding items, so the bar always shows a single prompt.
            funcwind.listBox.Items.Add("按住鼠标并拖拽框选需要拉升的区域[Esc退出]");
            // DoEvents pumps the message queue once so the new text is painted before the blocking
            // pick call starts.
            System.Windows.Forms.Application.DoEvents();
            PickedBox box = null;
            try
            {
                // Only the returned Min and Max corners are used later. The inside test on each
                // edge is done by WallMemberStretch itself, not by the box style.
                box = sel.PickBox(PickBoxStyle.Enclosing, "");
            }
            catch
            {
                // Esc or any failure during the pick raises an exception that lands here. Only the
                // status window exists at this point, so closing it is the whole cleanup.
                funcwind.Close();
                return Result.Cancelled;
            }
            // SpeedUpForm is placed over the last 20 pixels of the view, directly above the status
            // bar, with the view's full width.
            SpeedUpForm speedUpForm = new SpeedUpForm();
            speedUpForm.Width = rect.Right - rect.Left;
            speedUpForm.Height = barHeight;
            speedUpForm.Left = rect.Left;
            speedUpForm.Top = rect.Bottom - barHeight;
            // ShowDialog is modal, so the first point pick does not start until this form has
            // closed.
            speedUpForm.ShowDialog();


            funcwind.listBox.Items[0] = "点选指定拉伸的第一点......";
            System.Windows.Forms.Application.DoEvents();

            Autodesk.Revit.DB.XYZ point = null;
            try
            {
                // The prompt string is empty because the instruction is already shown in the
                // status bar. Cancelling here again closes only the status window.
                point = sel.PickPoint("");
            }
            catch
            {
                funcwind.Close();
                return Result.Cancelled;
            }
            // The prompt offers two ways to finish: pick a second point, or give a distance, which
            // is read from funcwind.moved once the pick returns.
            funcwind.listBox.Items[0] = "点选指定拉伸的第二点或输入移动距离(mm) :";
            System.Windows.Forms.Application.DoEvents();

            // TransparentForm is built for the view and given the first point in model
            // coordinates. It also receives the view rectangle and zoom corners that are used to
            // map that point to screen pixels.
            TransparentForm transparentForm = new TransparentForm(uiView);
            transparentForm.revitpoint0 = point;
            transparentForm.rect = rect;
            // GetZoomCorners returns the two model-space corners of the visible area. Items 0 and
            // 1 are passed as the corner pair for the model-to-pixel mapping.
            transparentForm.conerpList = uiView.GetZoomCorners();
            // The start point in screen pixels, computed by
            // PlugInCommonTool.RevitPointToScreenPoint from the model point, the pixel rectangle
            // and the two zoom corners.
            transparentForm.screenpoint0 = PlugInCommonTool.RevitPointToScreenPoint(transparentForm.revitpoint0, rect, transparentForm.conerpList[0], transparentForm.conerpList[1]);
            // Size and position are set after Show, to the full view rectangle, so the form covers
            // the whole drawing area. Revit is then reactivated so the second pick receives input.
            transparentForm.Show();
            transparentForm.Width = rect.Right - rect.Left;
            transparentForm.Height = rect.Bottom - rect.Top;
            transparentForm.Top = rect.Top;
            transparentForm.Left = rect.Left;
            SetActiveWindow(active);
            Autodesk.Revit.DB.XYZ point1 = null;
            try
            {
                point1 = sel.PickPoint("");
            }
            catch
            {
                // Both helper windows are open at this point, so cancelling closes the status
                // window and also closes and disposes the overlay.
                funcwind.Close();
                transparentForm.Close();
                transparentForm.Dispose();
                return Result.Cancelled;
            }
            // The overlay is released as soon as the second point exists. The status window stays
            // open for the processing message.
            transparentForm.Close();
            transparentForm.Dispose();
            // Non-positive sentinel. WallMemberStretch uses a given distance only when it is
            // greater than zero, so -2 means each edge shift is derived from the two picked points
            // instead.
            double StretchDist = -2;
            // An empty moved string keeps the sentinel. Otherwise the text is parsed, so 150 gives
            // 150 mm for every boxed edge, while a value of 0 or below acts like the sentinel and
            // the picked points decide.
            if (funcwind.moved != "")
            {
                StretchDist = double.Parse(funcwind.moved);
            }

            funcwind.listBox.Items[0] = "正在处理数据......";
            System.Windows.Forms.Application.DoEvents();
            // By this point every failed pick has already returned, so all three inputs are
            // normally set. The status window is closed afterwards whether or not any element
            // changed.
            if (box != null && point != null && point1 != null)
            {
                WallMemberStretch(doc, box, point, point1, StretchDist);
            }
            // The status window stays open through the processing step and is closed only after
            // the model work is done.
            funcwind.Close();
            return Result.Succeeded;
        }

        /// <summary>
        /// Stretches every detail-component family instance owned by the active view whose type
        /// name matches a supported shape and whose insertion point lies within 20000 mm of the box
        /// centre. For each, it rebuilds the shape in millimetres as a horizontal and a vertical
        /// reference line through the insertion point plus a list of tagged edges. Edges with both
        /// ends in the box receive a signed shift, taken from Stretchdist when that is positive and
        /// from the drag Pt0 to Pt1 otherwise. The shifts are added to B and H values and folded
        /// into changes of the reference lines, and a transaction writes the new location and
        /// parameters.
        /// </summary>
        public void WallMemberStretch(Autodesk.Revit.DB.Document Doc, Autodesk.Revit.UI.Selection.PickedBox Box, Autodesk.Revit.DB.XYZ Pt0, Autodesk.Revit.DB.XYZ Pt1, double Stretchdist)
        {
            // A class filter and a category filter are combined with a logical AND, so only
            // FamilyInstance elements in the detail-component category come back. That is why each
            // element can be cast to FamilyInstance below without a check.
            FilteredElementCollector collector = new FilteredElementCollector(Doc);
            ElementClassFilter filter1 = new ElementClassFilter(typeof(FamilyInstance));
            ElementCategoryFilter filter2 = new ElementCategoryFilter(BuiltInCategory.OST_DetailComponents);
            LogicalAndFilter filter = new LogicalAndFilter(filter1, filter2);
            IList<Element> eles = collector.WherePasses(filter).ToElements();
            foreach (Element ele in eles)
            {
                FamilyInstance fminst = ele as FamilyInstance;
                // Detail components are view-specific. Only those whose owner view is the current
                // active view are considered, so the same families placed in other views are left
                // alone.
                if (fminst.OwnerViewId == Doc.ActiveView.Id)
                {
                    // This loose substring test on the name admits candidate families, and the
                    // exact comparisons further down choose the geometry. A name that passes here
                    // but matches none of the exact names builds no edges, so that instance is
                    // left unchanged.
                    if (fminst.Name.Contains("字形_平面") || fminst.Name.Contains("端柱_平面") || fminst.Name.Contains("字形_详图_边缘构件") || fminst.Name.Contains("端柱_详图_边缘构件") || fminst.Name.Contains("详图_图框"))
                    {
                        // Insertion point and rotation come from the LocationPoint. Coordinates
                        // are multiplied by 304.8 to turn Revit's internal feet into millimetres,
                        // the unit of every length in this method, and Z is dropped because all
                        // geometry is treated in plan.
                        LocationPoint lpt = fminst.Location as LocationPoint;
                        CMyPoint cpt = new CMyPoint(lpt.Point.X * 304.8, lpt.Point.Y * 304.8, 0);
                        double rotang = lpt.Rotation;
                        // The pick box is rebuilt as a four-corner CMyRectangle in millimetres
                        // from Box.Min and Box.Max, with Z at 0, matching the units of the edge
                        // points tested against it.
                        CMyRectangle rect = new CMyRectangle();
                        rect.bottomPt_L = new CMyPoint(Box.Min.X * 304.8, Box.Min.Y * 304.8, 0);
                        rect.topPt_L = new CMyPoint(Box.Min.X * 304.8, Box.Max.Y * 304.8, 0);
                        rect.bottomPt_R = new CMyPoint(Box.Max.X * 304.8, Box.Min.Y * 304.8, 0);
                        rect.topPt_R = new CMyPoint(Box.Max.X * 304.8, Box.Max.Y * 304.8, 0);
                        // Centre of the box is the midpoint of the top-left and bottom-right
                        // corners. For a box from (0,0) to (4000,2000) mm it is (2000,1000).
                        CMyPoint rectCent = new CMyPoint((rect.topPt_L.x + rect.bottomPt_R.x) / 2, (rect.topPt_L.y + rect.bottomPt_R.y) / 2, 0);
                        // A proximity cut: only instances whose insertion point is closer than
                        // 20000 mm to the box centre go on to the edge test. An instance at
                        // (25000,1000) is 23000 mm from the centre above and is skipped.
                        if (MathCal.CalDist(cpt, rectCent) < 20000)
                        {
                            // Drag line from the first to the second picked point, in millimetres.
                            // Its azimuth at the start point gives the drag direction used for
                            // signs, its angle the orientation used for the perpendicular
                            // component, and its length the raw drag distance.
                            CMyLine line = new CMyLine(new CMyPoint(Pt0.X * 304.8, Pt0.Y * 304.8, 0), new CMyPoint(Pt1.X * 304.8, Pt1.Y * 304.8, 0));
                            double lineaz = MathCal.GetAzimuth(line, line.GetPoint(true));
                            double lineang = MathCal.GetAng(line);
                            double linelong = line.GetLineLong();
                            // Dimensions start at zero, so a parameter the family lacks stays 0
                            // through the arithmetic. It is never written back, because the write
                            // loop only visits parameters that exist.
                            double B = 0, B1 = 0, B2 = 0, B3 = 0, B4 = 0;
                            double H = 0, H1 = 0, H2 = 0, H3 = 0, H4 = 0, H5 = 0;
                            // Reads each named length parameter by its definition name and
                            // converts feet to millimetres. If a name appeared twice, the last
                            // value read would win.
                            foreach (Parameter para in fminst.Parameters)
                            {
                                if (para.Definition.Name == "B")
                                {
                                    B = para.AsDouble() * 304.8;
                                }
                                else if (para.Definition.Name == "B1")
                                {
                                    B1 = para.AsDouble() * 304.8;
                                }
                                else if (para.Definition.Name == "B2")
                                {
                                    B2 = para.AsDouble() * 304.8;
                                }
                                else if (para.Definition.Name == "B3")
                                {
                                    B3 = para.AsDouble() * 304.8;
                                }
                                else if (para.Definition.Name == "B4")
                                {
                                    B4 = para.AsDouble() * 304.8;
                                }
                                else if (para.Definition.Name == "H")
                                {
                                    H = para.AsDouble() * 304.8;
                                }
                                else if (para.Definition.Name == "H1")
                                {
                                    H1 = para.AsDouble() * 304.8;
                                }
                                else if (para.Definition.Name == "H2")
                                {
                                    H2 = para.AsDouble() * 304.8;
                                }
                                else if (para.Definition.Name == "H3")
                                {
                                    H3 = para.AsDouble() * 304.8;
                                }
                                else if (para.Definition.Name == "H4")
                                {
                                    H4 = para.AsDouble() * 304.8;
                                }
                                else if (para.Definition.Name == "H5")
                                {
                                    H5 = para.AsDouble() * 304.8;
                                }
                            }
                            // memlinelist collects the shape's edges, each given a dimension tag
                            // and two integers that the summing loop further down reads back
                            // through exStr. linehori and linevert are the reference lines whose
                            // adjusted crossing becomes the new location. Both stay null when no
                            // shape branch matches, but then the list is empty, isin stays false
                            // and they are never used.
                            List<MemLine> memlinelist = new List<MemLine>();
                            CMyLine linehori = null;
                            CMyLine linevert = null;
                            // In every branch, offsets are laid out in the unrotated frame around
                            // cpt and each point is then passed with rotang to MathCal.Getpoint.
                            // This shape uses H1 and H2 along local x and B1 and B2 along local y.
                            if (fminst.Name == "L字形_平面" || fminst.Name == "L字形_详图_边缘构件")
                            {
                                //横线
                                CMyPoint tmpPt = new CMyPoint(cpt.x, cpt.y, 0);
                                // The horizontal reference line runs from cpt to H1/2 + H2 along
                                // local x. With H1 = 200 and H2 = 300 it is 100 + 300 = 400 mm
                                // long.
                                CMyPoint tmpPt0 = new CMyPoint(cpt.x + (H1 / 2 + H2), cpt.y, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                linehori = new CMyLine(tmpPt, tmpPt0);

                                //竖线
                                tmpPt = new CMyPoint(cpt.x, cpt.y, 0);
                                // The vertical reference line runs from B1/2 + B2 below cpt up to
                                // cpt, with its bottom end listed first. With B1 = 200 and B2 =
                                // 400 it starts 500 mm below.
                                tmpPt0 = new CMyPoint(cpt.x, cpt.y - B1 / 2 - B2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                linevert = new CMyLine(tmpPt0, tmpPt);

                                // Top edge at y + B1/2, spanning the whole local x extent from
                                // -H1/2 to H1/2 + H2. It is tagged B1 with the integers 1 and 1,
                                // so in the summing loop it feeds horistretch with full weight.
                                tmpPt = new CMyPoint(cpt.x - H1 / 2, cpt.y + B1 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + (H1 / 2 + H2), cpt.y + B1 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "B1", 1, 1));

                                tmpPt = new CMyPoint(cpt.x + H1 / 2, cpt.y - B1 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H1 / 2 + H2, cpt.y - B1 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                // The inner edge at y - B1/2 is added twice with its end points
                                // swapped: once as B2 with weight 1 and once as B1 with weight 0.
                                // The order of end points decides where the sign step takes its
                                // azimuth, and the zero weight keeps the second entry out of the
                                // reference-line sum, so the shared edge counts there only once.
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "B2", 1, 1));
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "B1", 1, 0));

                                tmpPt = new CMyPoint(cpt.x - H1 / 2, cpt.y - B1 / 2 - B2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H1 / 2, cpt.y - B1 / 2 - B2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                // End of the vertical arm at y - B1/2 - B2, listed right to left
                                // and tagged B2 with a first integer of 0. That value matches
                                // neither 1 nor 2 in the summing loop, so moving this edge changes
                                // B2 but neither reference line.
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "B2", 0, 1));

                                tmpPt = new CMyPoint(cpt.x - H1 / 2, cpt.y - B1 / 2 - B2, 0);
                                tmpPt0 = new CMyPoint(cpt.x - H1 / 2, cpt.y + B1 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                // Left edge from the bottom of the arm to the top edge, tagged H1
                                // with 2 and 1, so its shift is counted in vertstretch.
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H1", 2, 1));

                                tmpPt = new CMyPoint(cpt.x + H1 / 2, cpt.y - B1 / 2 - B2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H1 / 2, cpt.y - B1 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                // The inner vertical edge at x + H1/2 is listed twice, as H2 with
                                // weight 1 and reversed as H1 with weight 0. This is the same
                                // shared-edge pattern as the B2/B1 pair above.
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H2", 2, 1));
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H1", 2, 0));

                                tmpPt = new CMyPoint(cpt.x + H1 / 2 + H2, cpt.y + B1 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H1 / 2 + H2, cpt.y - B1 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                // Far end of the horizontal arm at x + H1/2 + H2, tagged H2 with 0
                                // and 1, so moving it changes only H2.
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H2", 0, 1));
                            }
                            else if (fminst.Name == "F字形_平面" || fminst.Name == "F字形_详图_边缘构件")
                            {
                                //横线
                                CMyPoint tmpPt = new CMyPoint(cpt.x, cpt.y, 0);
                                // In this shape H1 to H4 lie along local x with H2 centred on cpt,
                                // and B1 to B3 lie along local y. The horizontal reference line
                                // spans H2/2 + H3, which is 400 mm for H2 = 200 and H3 = 300; the
                                // vertical one spans B1/2 + B2 downward.
                                CMyPoint tmpPt0 = new CMyPoint(cpt.x + (H2 / 2 + H3), cpt.y, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                linehori = new CMyLine(tmpPt, tmpPt0);

                                //竖线
                                tmpPt = new CMyPoint(cpt.x, cpt.y, 0);
                                tmpPt0 = new CMyPoint(cpt.x, cpt.y - B1 / 2 - B2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                linevert = new CMyLine(tmpPt0, tmpPt);

                                tmpPt = new CMyPoint(cpt.x - H2 / 2 - H1, cpt.y + B1 / 2, 0);
                                // The top edge covers the whole width, from -H2/2 - H1 to H2/2 +
                                // H3 + H4.
                                tmpPt0 = new CMyPoint(cpt.x + (H2 / 2 + H3 + H4), cpt.y + B1 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "B1", 1, 1));

                                tmpPt = new CMyPoint(cpt.x - H2 / 2 - H1, cpt.y - B1 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2 + H3, cpt.y - B1 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                // The edge at y - B1/2 carries three tags. B1 is reversed with
                                // weight 0, B2 has weight 1 and B3 has weight 0, so one drag
                                // alters all three dimensions but counts only once toward
                                // horistretch.
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "B1", 1, 0));
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "B2", 1, 1));
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "B3", 1, 0));

                                tmpPt = new CMyPoint(cpt.x - H2 / 2, cpt.y - B1 / 2 - B2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2, cpt.y - B1 / 2 - B2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                // Bottom of the central arm under H2, tagged B2 with 0 and 1.
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "B2", 0, 1));

                                tmpPt = new CMyPoint(cpt.x + H2 / 2 + H3, cpt.y - B1 / 2 - B3, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2 + H3 + H4, cpt.y - B1 / 2 - B3, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                // Bottom of the right arm under H4, tagged B3 with 0 and 1.
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "B3", 0, 1));

                                tmpPt = new CMyPoint(cpt.x - H2 / 2 - H1, cpt.y + B1 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x - H2 / 2 - H1, cpt.y - B1 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                // Far left end at -H2/2 - H1, from y - B1/2 up to the top edge; it
                                // changes only H1.
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H1", 0, 1));

                                tmpPt = new CMyPoint(cpt.x - H2 / 2, cpt.y - B1 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x - H2 / 2, cpt.y - B1 / 2 - B2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                // Left side of the central arm, shared by H2 with selector 2 and
                                // weight 1 and by a reversed H1 entry with weight 0.
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H2", 2, 1));
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H1", 2, 0));

                                tmpPt = new CMyPoint(cpt.x + H2 / 2, cpt.y - B1 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2, cpt.y - B1 / 2 - B2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                // Right side of the central arm, shared by H2 with weight 0 and H3
                                // with weight 1. Here the weighted entry is the one listed bottom
                                // first, the opposite of the left side.
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H2", 2, 0));
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H3", 2, 1));

                                tmpPt = new CMyPoint(cpt.x + H2 / 2 + H3, cpt.y - B1 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2 + H3, cpt.y - B1 / 2 - B3, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H3", 0, 1));
                                // Left side of the right arm, shared by H3 and H4, both with
                                // selector 0, so neither moves a reference line.
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H4", 0, 1));

                                tmpPt = new CMyPoint(cpt.x + H2 / 2 + H3 + H4, cpt.y + B1 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2 + H3 + H4, cpt.y - B1 / 2 - B3, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                // Far right end at H2/2 + H3 + H4; it changes only H4.
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H4", 0, 1));
                            }
                            else if (fminst.Name == "F字形_平面(镜像)" || fminst.Name == "F字形_详图_边缘构件(镜像)")
                            {
                                //横线
                                CMyPoint tmpPt = new CMyPoint(cpt.x, cpt.y, 0);
                                // In this shape the y offsets of the edges have the opposite sign
                                // from the previous one, so the central arm rises above cpt.
                                // Several edges are also listed with their end points swapped
                                // relative to it, which changes the start point the sign step
                                // uses.
                                CMyPoint tmpPt0 = new CMyPoint(cpt.x + (H2 / 2 + H3), cpt.y, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                // Here the horizontal reference line is listed from its far end
                                // back to cpt, unlike the previous shape.
                                linehori = new CMyLine(tmpPt0, tmpPt);

                                //竖线
                                tmpPt = new CMyPoint(cpt.x, cpt.y, 0);
                                // The vertical reference line runs upward from cpt by B1/2 + B2.
                                tmpPt0 = new CMyPoint(cpt.x, cpt.y + B1 / 2 + B2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                linevert = new CMyLine(tmpPt, tmpPt0);

                                tmpPt = new CMyPoint(cpt.x - H2 / 2 - H1, cpt.y - B1 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + (H2 / 2 + H3 + H4), cpt.y - B1 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "B1", 1, 1));

                                tmpPt = new CMyPoint(cpt.x - H2 / 2 - H1, cpt.y + B1 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2 + H3, cpt.y + B1 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "B1", 1, 0));
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "B2", 1, 1));
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "B3", 1, 0));

                                tmpPt = new CMyPoint(cpt.x - H2 / 2, cpt.y + B1 / 2 + B2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2, cpt.y + B1 / 2 + B2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "B2", 0, 1));

                                tmpPt = new CMyPoint(cpt.x + H2 / 2 + H3, cpt.y + B1 / 2 + B3, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2 + H3 + H4, cpt.y + B1 / 2 + B3, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "B3", 0, 1));

                                tmpPt = new CMyPoint(cpt.x - H2 / 2 - H1, cpt.y + B1 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x - H2 / 2 - H1, cpt.y - B1 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H1", 0, 1));

                                tmpPt = new CMyPoint(cpt.x - H2 / 2, cpt.y + B1 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x - H2 / 2, cpt.y + B1 / 2 + B2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H2", 2, 1));
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H1", 2, 0));

                                tmpPt = new CMyPoint(cpt.x + H2 / 2, cpt.y + B1 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2, cpt.y + B1 / 2 + B2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H2", 2, 0));
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H3", 2, 1));

                                tmpPt = new CMyPoint(cpt.x + H2 / 2 + H3, cpt.y + B1 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2 + H3, cpt.y + B1 / 2 + B3, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H3", 0, 1));
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H4", 0, 1));

                                tmpPt = new CMyPoint(cpt.x + H2 / 2 + H3 + H4, cpt.y - B1 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2 + H3 + H4, cpt.y + B1 / 2 + B3, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H4", 0, 1));
                            }
                            else if (fminst.Name == "T字形_平面" || fminst.Name == "T字形_详图_边缘构件")
                            {
                                //横线
                                CMyPoint tmpPt = new CMyPoint(cpt.x, cpt.y, 0);
                                // In this shape H1 to H3 lie along local x with H2 centred, and B1
                                // and B2 lie along local y. Its reference lines are built as in
                                // the four-part shape above, H2/2 + H3 to the right and B1/2 + B2
                                // down.
                                CMyPoint tmpPt0 = new CMyPoint(cpt.x + (H2 / 2 + H3), cpt.y, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                linehori = new CMyLine(tmpPt, tmpPt0);

                                //竖线
                                tmpPt = new CMyPoint(cpt.x, cpt.y, 0);
                                tmpPt0 = new CMyPoint(cpt.x, cpt.y - B1 / 2 - B2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                linevert = new CMyLine(tmpPt0, tmpPt);

                                tmpPt = new CMyPoint(cpt.x - H2 / 2 - H1, cpt.y + B1 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2 + H3, cpt.y + B1 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "B1", 1, 1));

                                tmpPt = new CMyPoint(cpt.x - H2 / 2 - H1, cpt.y - B1 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2 + H3, cpt.y - B1 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                // The edge at y - B1/2 is shared by B1, reversed with weight 0,
                                // and B2 with weight 1.
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "B1", 1, 0));
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "B2", 1, 1));

                                tmpPt = new CMyPoint(cpt.x - H2 / 2, cpt.y - B1 / 2 - B2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2, cpt.y - B1 / 2 - B2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "B2", 0, 1));

                                tmpPt = new CMyPoint(cpt.x - H2 / 2 - H1, cpt.y + B1 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x - H2 / 2 - H1, cpt.y - B1 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H1", 0, 1));

                                tmpPt = new CMyPoint(cpt.x - H2 / 2, cpt.y - B1 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x - H2 / 2, cpt.y - B1 / 2 - B2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H2", 2, 1));
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H1", 2, 0));

                                tmpPt = new CMyPoint(cpt.x + H2 / 2, cpt.y - B1 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2, cpt.y - B1 / 2 - B2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H2", 2, 0));
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H3", 2, 1));

                                tmpPt = new CMyPoint(cpt.x + H2 / 2 + H3, cpt.y + B1 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2 + H3, cpt.y - B1 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                // Right end at H2/2 + H3, tagged H3 with 0 and 1.
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H3", 0, 1));
                            }
                            else if (fminst.Name == "T字形+端柱_平面" || fminst.Name == "T字形+端柱_详图_边缘构件")
                            {
                                //横线
                                CMyPoint tmpPt = new CMyPoint(cpt.x, cpt.y, 0);
                                // In this shape five lengths H1 to H5 lie along local x with H3
                                // centred, and four widths B1 to B4 lie along local y with B2
                                // centred. The horizontal reference line spans H3/2 + H4, which is
                                // 400 mm for H3 = 200 and H4 = 300; the vertical one spans B2/2 +
                                // B3 downward.
                                CMyPoint tmpPt0 = new CMyPoint(cpt.x + (H3 / 2 + H4), cpt.y, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                linehori = new CMyLine(tmpPt, tmpPt0);

                                //竖线
                                tmpPt = new CMyPoint(cpt.x, cpt.y, 0);
                                tmpPt0 = new CMyPoint(cpt.x, cpt.y - B2 / 2 - B3, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                linevert = new CMyLine(tmpPt0, tmpPt);
                                tmpPt = new CMyPoint(cpt.x - H3 / 2 - H2, cpt.y + B2 / 2 + B1, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H3 / 2 + H4, cpt.y + B2 / 2 + B1, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                // Top edge of the upper part between -H3/2 - H2 and H3/2 + H4,
                                // tagged B1 with selector 0, so moving it changes B1 without
                                // moving a reference line.
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "B1", 0, 1));

                                // Top of the widest band, from -H3/2 - H2 - H1 to H3/2 + H4 + H5,
                                // shared by a reversed B1 with weight 0 and by B2 with weight 1.
                                tmpPt = new CMyPoint(cpt.x - H3 / 2 - H2 - H1, cpt.y + B2 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H3 / 2 + H4 + H5, cpt.y + B2 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "B1", 1, 0));
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "B2", 1, 1));

                                // Bottom of the widest band, shared by a reversed B2 with weight 0
                                // and by B3 with weight 1.
                                tmpPt = new CMyPoint(cpt.x - H3 / 2 - H2 - H1, cpt.y - B2 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H3 / 2 + H4 + H5, cpt.y - B2 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "B2", 1, 0));
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "B3", 1, 1));

                                // Bottom of the part below the band, shared by B3 and B4, both
                                // with selector 0.
                                tmpPt = new CMyPoint(cpt.x - H3 / 2 - H2, cpt.y - B2 / 2 - B3, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H3 / 2 + H4, cpt.y - B2 / 2 - B3, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "B3", 0, 1));
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "B4", 0, 1));

                                // Bottom of the central stem under H3; it changes only B4.
                                tmpPt = new CMyPoint(cpt.x - H3 / 2, cpt.y - B2 / 2 - B3 - B4, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H3 / 2, cpt.y - B2 / 2 - B3 - B4, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "B4", 0, 1));

                                tmpPt = new CMyPoint(cpt.x - H3 / 2 - H2 - H1, cpt.y + B2 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x - H3 / 2 - H2 - H1, cpt.y - B2 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H1", 0, 1));

                                // Edge at x - H3/2 - H2, shared by H2 and H1, both with selector 0
                                // and weight 1. Neither entry feeds a reference line.
                                tmpPt = new CMyPoint(cpt.x - H3 / 2 - H2, cpt.y + B2 / 2 + B1, 0);
                                tmpPt0 = new CMyPoint(cpt.x - H3 / 2 - H2, cpt.y - B2 / 2 - B3, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H2", 0, 1));
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H1", 0, 1));

                                // The stem's left side shares H2 (weight 0) with H3 (weight 1),
                                // and the right side below shares H3 (weight 0) with H4 (weight
                                // 1), all with selector 2.
                                tmpPt = new CMyPoint(cpt.x - H3 / 2, cpt.y - B2 / 2 - B3, 0);
                                tmpPt0 = new CMyPoint(cpt.x - H3 / 2, cpt.y - B2 / 2 - B3 - B4, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H2", 2, 0));
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H3", 2, 1));

                                tmpPt = new CMyPoint(cpt.x + H3 / 2, cpt.y - B2 / 2 - B3, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H3 / 2, cpt.y - B2 / 2 - B3 - B4, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H3", 2, 0));
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H4", 2, 1));

                                // Edge at H3/2 + H4, shared by H4 and H5 with selector 0.
                                tmpPt = new CMyPoint(cpt.x + H3 / 2 + H4, cpt.y + B2 / 2 + B1, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H3 / 2 + H4, cpt.y - B2 / 2 - B3, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H4", 0, 1));
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H5", 0, 1));

                                // Far right end at H3/2 + H4 + H5; it changes only H5.
                                tmpPt = new CMyPoint(cpt.x + H3 / 2 + H4 + H5, cpt.y + B2 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H3 / 2 + H4 + H5, cpt.y - B2 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H5", 0, 1));
                            }
                            // This shape has H1 to H3 along local x and B1 to B3 along local y,
                            // with the top arm running right and the bottom arm running left. The
                            // test starts a new if chain, but the exact names compared are all
                            // different, so at most one shape branch runs for any instance.
                            if (fminst.Name == "Z字形_平面" || fminst.Name == "Z字形_详图_边缘构件")
                            {
                                //横线
                                CMyPoint tmpPt = new CMyPoint(cpt.x, cpt.y, 0);
                                CMyPoint tmpPt0 = new CMyPoint(cpt.x + (H2 / 2 + H3), cpt.y, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                linehori = new CMyLine(tmpPt, tmpPt0);

                                //竖线
                                tmpPt = new CMyPoint(cpt.x, cpt.y, 0);
                                tmpPt0 = new CMyPoint(cpt.x, cpt.y - B1 / 2 - B2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                linevert = new CMyLine(tmpPt0, tmpPt);

                                // Top edge from -H2/2 to H2/2 + H3, tagged B1 with 1 and 1.
                                tmpPt = new CMyPoint(cpt.x - H2 / 2, cpt.y + B1 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + (H2 / 2 + H3), cpt.y + B1 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "B1", 1, 1));

                                // Underside of the top arm at y - B1/2, shared by B2 with weight 1
                                // and a reversed B1 with weight 0.
                                tmpPt = new CMyPoint(cpt.x + H2 / 2, cpt.y - B1 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2 + H3, cpt.y - B1 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "B2", 1, 1));
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "B1", 1, 0));

                                // Top of the bottom arm at y - B1/2 - B2, from -H2/2 - H1 to
                                // -H2/2, shared by B3 and B2, both with selector 0.
                                tmpPt = new CMyPoint(cpt.x - H2 / 2 - H1, cpt.y - B1 / 2 - B2, 0);
                                tmpPt0 = new CMyPoint(cpt.x - H2 / 2, cpt.y - B1 / 2 - B2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "B3", 0, 1));
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "B2", 0, 1));

                                // Bottom edge at y - B1/2 - B2 - B3; it changes only B3.
                                tmpPt = new CMyPoint(cpt.x - H2 / 2 - H1, cpt.y - B1 / 2 - B2 - B3, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2, cpt.y - B1 / 2 - B2 - B3, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "B3", 0, 1));

                                // Left end at -H2/2 - H1, tagged H1 with 0 and 1.
                                tmpPt = new CMyPoint(cpt.x - H2 / 2 - H1, cpt.y - B1 / 2 - B2, 0);
                                tmpPt0 = new CMyPoint(cpt.x - H2 / 2 - H1, cpt.y - B1 / 2 - B2 - B3, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H1", 0, 1));

                                // Left side of the central part, shared by H2 with selector 2 and
                                // weight 1 and by H1 with weight 0.
                                tmpPt = new CMyPoint(cpt.x - H2 / 2, cpt.y + B1 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x - H2 / 2, cpt.y - B1 / 2 - B2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H2", 2, 1));
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H1", 2, 0));

                                // Right side of the central part, shared by H3 with weight 1 and
                                // H2 with weight 0, both with selector 2.
                                tmpPt = new CMyPoint(cpt.x + H2 / 2, cpt.y - B1 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2, cpt.y - B1 / 2 - B2 - B3, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H3", 2, 1));
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H2", 2, 0));

                                // Right end of the top arm at H2/2 + H3; it changes only H3.
                                tmpPt = new CMyPoint(cpt.x + H2 / 2 + H3, cpt.y + B1 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2 + H3, cpt.y - B1 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H3", 0, 1));
                            }
                            if (fminst.Name == "Z字形_平面(镜像)" || fminst.Name == "Z字形_详图_边缘构件(镜像)")
                            {
                                //横线
                                CMyPoint tmpPt = new CMyPoint(cpt.x, cpt.y, 0);
                                // The x offsets here have the opposite sign from the previous
                                // shape, so the top arm runs left and the bottom arm right. The
                                // horizontal reference line spans only H2/2 from cpt, so for H2 =
                                // 200 it is 100 mm long, whereas the previous shape uses H2/2 +
                                // H3.
                                CMyPoint tmpPt0 = new CMyPoint(cpt.x + H2 / 2, cpt.y, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                linehori = new CMyLine(tmpPt, tmpPt0);

                                //竖线
                                tmpPt = new CMyPoint(cpt.x, cpt.y, 0);
                                tmpPt0 = new CMyPoint(cpt.x, cpt.y - B1 / 2 - B2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                linevert = new CMyLine(tmpPt0, tmpPt);

                                tmpPt = new CMyPoint(cpt.x + H2 / 2, cpt.y + B1 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x - (H2 / 2 + H3), cpt.y + B1 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "B1", 1, 1));

                                tmpPt = new CMyPoint(cpt.x - H2 / 2, cpt.y - B1 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x - H2 / 2 - H3, cpt.y - B1 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "B2", 1, 1));
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "B1", 1, 0));

                                tmpPt = new CMyPoint(cpt.x + H2 / 2 + H1, cpt.y - B1 / 2 - B2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2, cpt.y - B1 / 2 - B2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "B3", 0, 1));
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "B2", 0, 1));

                                tmpPt = new CMyPoint(cpt.x + H2 / 2 + H1, cpt.y - B1 / 2 - B2 - B3, 0);
                                tmpPt0 = new CMyPoint(cpt.x - H2 / 2, cpt.y - B1 / 2 - B2 - B3, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "B3", 0, 1));

                                tmpPt = new CMyPoint(cpt.x + H2 / 2 + H1, cpt.y - B1 / 2 - B2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2 + H1, cpt.y - B1 / 2 - B2 - B3, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H1", 0, 1));

                                tmpPt = new CMyPoint(cpt.x + H2 / 2, cpt.y + B1 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2, cpt.y - B1 / 2 - B2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H2", 2, 0));
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H1", 2, 1));

                                tmpPt = new CMyPoint(cpt.x - H2 / 2, cpt.y - B1 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x - H2 / 2, cpt.y - B1 / 2 - B2 - B3, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H3", 2, 0));
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H2", 2, 1));

                                tmpPt = new CMyPoint(cpt.x - H2 / 2 - H3, cpt.y + B1 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x - H2 / 2 - H3, cpt.y - B1 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H3", 0, 1));
                            }
                            else if (fminst.Name == "类F字形_平面" || fminst.Name == "类F字形_详图_边缘构件")
                            {
                                //横线
                                CMyPoint tmpPt = new CMyPoint(cpt.x, cpt.y, 0);
                                // In this shape a tab over H2 sits above a band, with H1 to H4
                                // along local x (H2 centred) and B1 to B3 along local y (B2
                                // centred). The vertical reference line runs upward from cpt by
                                // B2/2 + B1, and the horizontal one runs right by H2/2 + H3.
                                CMyPoint tmpPt0 = new CMyPoint(cpt.x + (H2 / 2 + H3), cpt.y, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                linehori = new CMyLine(tmpPt, tmpPt0);

                                //竖线
                                tmpPt = new CMyPoint(cpt.x, cpt.y, 0);
                                tmpPt0 = new CMyPoint(cpt.x, cpt.y + B2 / 2 + B1, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                linevert = new CMyLine(tmpPt, tmpPt0);

                                // Top of the tab over H2, tagged B1 with selector 0.
                                tmpPt = new CMyPoint(cpt.x - H2 / 2, cpt.y + B2 / 2 + B1, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2, cpt.y + B2 / 2 + B1, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "B1", 0, 1));

                                // Top of the band, shared by a reversed B1 with weight 0 and by B2
                                // with weight 1.
                                tmpPt = new CMyPoint(cpt.x - H2 / 2 - H1, cpt.y + B2 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2 + H3 + H4, cpt.y + B2 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "B1", 1, 0));
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "B2", 1, 1));

                                // Bottom of the band, shared by a reversed B2 with weight 0 and by
                                // B3 with weight 1.
                                tmpPt = new CMyPoint(cpt.x - H2 / 2 - H1, cpt.y - B2 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2 + H3, cpt.y - B2 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "B2", 1, 0));
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "B3", 1, 1));

                                // Bottom of the lower right arm; it changes only B3.
                                tmpPt = new CMyPoint(cpt.x + H2 / 2 + H3, cpt.y - B2 / 2 - B3, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2 + H3 + H4, cpt.y - B2 / 2 - B3, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "B3", 0, 1));

                                tmpPt = new CMyPoint(cpt.x - H2 / 2 - H1, cpt.y + B2 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x - H2 / 2 - H1, cpt.y - B2 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H1", 0, 1));

                                // Left side of the tab, shared by H2 with selector 2 and weight 1
                                // and by H1 with weight 0.
                                tmpPt = new CMyPoint(cpt.x - H2 / 2, cpt.y + B2 / 2 + B1, 0);
                                tmpPt0 = new CMyPoint(cpt.x - H2 / 2, cpt.y + B2 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H2", 2, 1));
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H1", 2, 0));

                                // Right side of the tab, shared by H2 with weight 0 and H3 with
                                // weight 1.
                                tmpPt = new CMyPoint(cpt.x + H2 / 2, cpt.y + B2 / 2 + B1, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2, cpt.y + B2 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H2", 2, 0));
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H3", 2, 1));

                                // Left side of the lower arm, shared by H3 and H4, both with
                                // selector 0.
                                tmpPt = new CMyPoint(cpt.x + H2 / 2 + H3, cpt.y - B2 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2 + H3, cpt.y - B2 / 2 - B3, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H3", 0, 1));
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H4", 0, 1));

                                // Far right end at H2/2 + H3 + H4; it changes only H4.
                                tmpPt = new CMyPoint(cpt.x + H2 / 2 + H3 + H4, cpt.y + B2 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2 + H3 + H4, cpt.y - B2 / 2 - B3, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H4", 0, 1));
                            }
                            else if (fminst.Name == "类F字形_平面(镜像)" || fminst.Name == "类F字形_详图_边缘构件(镜像)")
                            {
                                //横线
                                CMyPoint tmpPt = new CMyPoint(cpt.x, cpt.y, 0);
                                // The edge y offsets here have the opposite sign from the previous
                                // shape, so the tab hangs below cpt. Both reference lines point
                                // the other way: left by H2/2 + H3 and down by B2/2 + B1.
                                CMyPoint tmpPt0 = new CMyPoint(cpt.x - (H2 / 2 + H3), cpt.y, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                linehori = new CMyLine(tmpPt, tmpPt0);

                                //竖线
                                tmpPt = new CMyPoint(cpt.x, cpt.y, 0);
                                tmpPt0 = new CMyPoint(cpt.x, cpt.y - B2 / 2 - B1, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                linevert = new CMyLine(tmpPt, tmpPt0);

                                tmpPt = new CMyPoint(cpt.x - H2 / 2, cpt.y - B2 / 2 - B1, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2, cpt.y - B2 / 2 - B1, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "B1", 0, 1));

                                tmpPt = new CMyPoint(cpt.x - H2 / 2 - H1, cpt.y - B2 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2 + H3 + H4, cpt.y - B2 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "B1", 1, 0));
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "B2", 1, 1));

                                tmpPt = new CMyPoint(cpt.x - H2 / 2 - H1, cpt.y + B2 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2 + H3, cpt.y + B2 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "B2", 1, 0));
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "B3", 1, 1));

                                tmpPt = new CMyPoint(cpt.x + H2 / 2 + H3, cpt.y + B2 / 2 + B3, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2 + H3 + H4, cpt.y + B2 / 2 + B3, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "B3", 0, 1));

                                tmpPt = new CMyPoint(cpt.x - H2 / 2 - H1, cpt.y + B2 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x - H2 / 2 - H1, cpt.y - B2 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H1", 0, 1));

                                tmpPt = new CMyPoint(cpt.x - H2 / 2, cpt.y - B2 / 2 - B1, 0);
                                tmpPt0 = new CMyPoint(cpt.x - H2 / 2, cpt.y - B2 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H2", 2, 0));
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H1", 2, 1));

                                tmpPt = new CMyPoint(cpt.x + H2 / 2, cpt.y - B2 / 2 - B1, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2, cpt.y - B2 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                // On this side of the tab H2 gets weight 1 and H3 weight 0, the
                                // reverse of the previous shape.
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H2", 2, 1));
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H3", 2, 0));

                                tmpPt = new CMyPoint(cpt.x + H2 / 2 + H3, cpt.y + B2 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2 + H3, cpt.y + B2 / 2 + B3, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H3", 0, 1));
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H4", 0, 1));

                                tmpPt = new CMyPoint(cpt.x + H2 / 2 + H3 + H4, cpt.y - B2 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2 + H3 + H4, cpt.y + B2 / 2 + B3, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H4", 0, 1));
                            }
                            else if (fminst.Name == "十字形_平面" || fminst.Name == "十字形_详图_边缘构件")
                            {
                                //横线
                                CMyPoint tmpPt = new CMyPoint(cpt.x, cpt.y, 0);
                                // In this shape H1 to H3 lie along local x and B1 to B3 along
                                // local y, each with its middle value centred on cpt. The
                                // horizontal reference line runs right by H2/2 + H3 and the
                                // vertical one up by B2/2 + B1.
                                CMyPoint tmpPt0 = new CMyPoint(cpt.x + (H2 / 2 + H3), cpt.y, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                linehori = new CMyLine(tmpPt, tmpPt0);

                                //竖线
                                tmpPt = new CMyPoint(cpt.x, cpt.y, 0);
                                tmpPt0 = new CMyPoint(cpt.x, cpt.y + B2 / 2 + B1, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                linevert = new CMyLine(tmpPt, tmpPt0);

                                // Top of the upper arm, tagged B1 with selector 0.
                                tmpPt = new CMyPoint(cpt.x - H2 / 2, cpt.y + B2 / 2 + B1, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2, cpt.y + B2 / 2 + B1, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "B1", 0, 1));

                                // Top of the horizontal band, shared by a reversed B1 with weight
                                // 0 and by B2 with weight 1.
                                tmpPt = new CMyPoint(cpt.x - H2 / 2 - H1, cpt.y + B2 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2 + H3, cpt.y + B2 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "B1", 1, 0));
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "B2", 1, 1));

                                // Bottom of the horizontal band, shared by a reversed B2 with
                                // weight 0 and by B3 with weight 1.
                                tmpPt = new CMyPoint(cpt.x - H2 / 2 - H1, cpt.y - B2 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2 + H3, cpt.y - B2 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "B2", 1, 0));
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "B3", 1, 1));

                                // Bottom of the lower arm; it changes only B3.
                                tmpPt = new CMyPoint(cpt.x - H2 / 2, cpt.y - B2 / 2 - B3, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2, cpt.y - B2 / 2 - B3, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "B3", 0, 1));

                                tmpPt = new CMyPoint(cpt.x - H2 / 2 - H1, cpt.y + B2 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x - H2 / 2 - H1, cpt.y - B2 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H1", 0, 1));

                                // Left side of the vertical arm over its full height, shared by H2
                                // with weight 1 and H1 with weight 0, both with selector 2.
                                tmpPt = new CMyPoint(cpt.x - H2 / 2, cpt.y + B2 / 2 + B1, 0);
                                tmpPt0 = new CMyPoint(cpt.x - H2 / 2, cpt.y - B2 / 2 - B3, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H2", 2, 1));
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H1", 2, 0));

                                // Right side of the vertical arm, shared by H2 with weight 0 and
                                // H3 with weight 1.
                                tmpPt = new CMyPoint(cpt.x + H2 / 2, cpt.y + B2 / 2 + B1, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2, cpt.y - B2 / 2 - B3, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H2", 2, 0));
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H3", 2, 1));

                                // Far right end at H2/2 + H3; it changes only H3.
                                tmpPt = new CMyPoint(cpt.x + H2 / 2 + H3, cpt.y + B2 / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H2 / 2 + H3, cpt.y - B2 / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H3", 0, 1));
                            }
                            else if (fminst.Name == "一字形_平面" || fminst.Name == "一字形_详图_边缘构件")
                            {
                                //横线
                                CMyPoint tmpPt = new CMyPoint(cpt.x, cpt.y, 0);
                                // In this shape length H runs along local x from cpt and width B
                                // is centred on it. The horizontal reference line is the full
                                // length and the vertical one rises B/2, so for H = 1000 and B =
                                // 200 they are 1000 and 100 mm long.
                                CMyPoint tmpPt0 = new CMyPoint(cpt.x + H, cpt.y, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                linehori = new CMyLine(tmpPt, tmpPt0);

                                //竖线
                                tmpPt = new CMyPoint(cpt.x, cpt.y, 0);
                                tmpPt0 = new CMyPoint(cpt.x, cpt.y + B / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                linevert = new CMyLine(tmpPt, tmpPt0);

                                tmpPt = new CMyPoint(cpt.x, cpt.y + B / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H, cpt.y + B / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                // Top edge tagged B with 1 and 1: a shift d adds d/2 to
                                // horistretch.
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "B", 1, 1));

                                tmpPt = new CMyPoint(cpt.x, cpt.y - B / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H, cpt.y - B / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                // Bottom edge, reversed, tagged B with 1 and -1: a shift d
                                // subtracts d/2 from horistretch. If both B entries receive +100,
                                // B rises by 200 and the two halves cancel, leaving horistretch at
                                // 0.
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "B", 1, -1));

                                tmpPt = new CMyPoint(cpt.x, cpt.y - B / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x, cpt.y + B / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                // Start edge at cpt.x tagged H with 2 and 2: a shift d adds the
                                // full d to vertstretch, since 2 × d / 2 = d.
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H", 2, 2));

                                tmpPt = new CMyPoint(cpt.x + H, cpt.y - B / 2, 0);
                                tmpPt0 = new CMyPoint(cpt.x + H, cpt.y + B / 2, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                // Far end at x + H, tagged H with selector 0; it changes only H.
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H", 0, 1));
                            }
                            else if (fminst.Name == "详图_图框")
                            {
                                //横线
                                CMyPoint tmpPt = new CMyPoint(cpt.x, cpt.y, 0);
                                // In this shape width B runs along local x and height H runs
                                // downward from cpt, so cpt is the local top-left corner. The
                                // reference lines are the top side, length B, and the left side,
                                // length H.
                                CMyPoint tmpPt0 = new CMyPoint(cpt.x + B, cpt.y, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                linehori = new CMyLine(tmpPt, tmpPt0);

                                //竖线
                                tmpPt = new CMyPoint(cpt.x, cpt.y, 0);
                                tmpPt0 = new CMyPoint(cpt.x, cpt.y - H, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                linevert = new CMyLine(tmpPt, tmpPt0);

                                // Top side tagged H with 1 and 2, so a shift d adds the full d to
                                // horistretch.
                                tmpPt = new CMyPoint(cpt.x, cpt.y, 0);
                                tmpPt0 = new CMyPoint(cpt.x + B, cpt.y, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "H", 1, 2));

                                // Bottom side, reversed, tagged H with selector 0; it changes only
                                // H.
                                tmpPt = new CMyPoint(cpt.x, cpt.y - H, 0);
                                tmpPt0 = new CMyPoint(cpt.x + B, cpt.y - H, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "H", 0, 1));

                                // Left side, reversed, tagged B with 2 and -2, so a shift d
                                // subtracts the full d from vertstretch.
                                tmpPt = new CMyPoint(cpt.x, cpt.y, 0);
                                tmpPt0 = new CMyPoint(cpt.x, cpt.y - H, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt0, tmpPt, "B", 2, -2));

                                // Right side tagged B with selector 0; it changes only B.
                                tmpPt = new CMyPoint(cpt.x + B, cpt.y, 0);
                                tmpPt0 = new CMyPoint(cpt.x + B, cpt.y - H, 0);
                                tmpPt = MathCal.Getpoint(cpt, tmpPt, rotang);
                                tmpPt0 = MathCal.Getpoint(cpt, tmpPt0, rotang);
                                memlinelist.Add(new MemLine(tmpPt, tmpPt0, "B", 0, 1));
                            }
                            // isin records whether at least one edge of this instance lies wholly
                            // inside the box. Only then are dimensions, location and a transaction
                            // touched.
                            bool isin = false;
                            for (int i = 0; i < memlinelist.Count; i++)
                            {
                                // An edge counts only when both of its end points pass
                                // MathCal.IfIn against the box with tolerance 0.01 mm, so edges
                                // crossing the box boundary are ignored. Duplicate entries for a
                                // shared edge have the same end points, so they pass or fail
                                // together.
                                if (MathCal.IfIn(rect, memlinelist[i].GetPoint(true), 0.01) && MathCal.IfIn(rect, memlinelist[i].GetPoint(false), 0.01))
                                {
                                    isin = true;
                                    double stretchdist = 0;
                                    // A positive given distance is used as the magnitude for every
                                    // boxed edge, whatever the drag length or angle. The drag then
                                    // decides only the sign.
                                    if (Stretchdist > 0)
                                    {
                                        stretchdist = Stretchdist;
                                    }
                                    else
                                    {
                                        // Otherwise the magnitude is the part of the drag
                                        // perpendicular to the edge. Angles are treated as degrees
                                        // and folded to the acute difference between the two
                                        // lines: a 500 mm drag at 30° against an edge at 0° gives
                                        // tmpang 30 and a shift of 500 × sin 30° = 250 mm. A drag
                                        // along the edge gives 0, and one square to it gives the
                                        // full 500.
                                        double tlineang = MathCal.GetAng(memlinelist[i]);
                                        double tmpang = Math.Min(Math.Abs(lineang - tlineang), 180 - Math.Abs(lineang - tlineang));
                                        stretchdist = linelong * Math.Sin(Math.PI * tmpang / 180);
                                    }
                                    // Azimuth of the edge taken at its start point. The side test
                                    // below compares the drag azimuth with it, so the order of end
                                    // points given for each entry matters.
                                    double taz = MathCal.GetAzimuth(memlinelist[i], memlinelist[i].GetPoint(true));
                                    // For an edge azimuth in [0, 180), the shift is positive when
                                    // the drag azimuth lies in the half-turn after it, strictly
                                    // between taz and taz + 180. With taz = 90, a drag azimuth of
                                    // 120 gives +d, while 30 or 300 gives -d.
                                    if (taz >= 0 && taz < 180)
                                    {
                                        if (lineaz > taz && lineaz - taz < 180)
                                        {
                                            memlinelist[i].exStr.dou_num0 = stretchdist;
                                        }
                                        else
                                        {
                                            memlinelist[i].exStr.dou_num0 = -1 * stretchdist;
                                        }
                                    }
                                    else if (taz >= 180)
                                    {
                                        // For taz of 180 or more the same half-turn wraps past
                                        // 360: a drag azimuth above taz, or below taz - 180,
                                        // counts as positive. With taz = 270, drag azimuths of 300
                                        // or 50 give +d and 200 gives -d. An edge azimuth below 0
                                        // matches neither branch and leaves dou_num0 as it was.
                                        if (lineaz > taz || lineaz < taz - 180)
                                        {
                                            memlinelist[i].exStr.dou_num0 = stretchdist;
                                        }
                                        else
                                        {
                                            memlinelist[i].exStr.dou_num0 = -1 * stretchdist;
                                        }
                                    }
                                }
                            }
                            // With no edge inside the box the instance is skipped entirely: no
                            // parameter, location or transaction is touched.
                            if (isin)
                            {
                                //横向重定义
                                double horistretch = 0;
                                double vertstretch = 0;
                                // One pass folds the signed shifts into the reference-line
                                // changes. Entries with selector 1 add weight × shift / 2 to
                                // horistretch, entries with selector 2 add it to vertstretch, and
                                // any other selector adds nothing. For example, a top edge (B1, 1,
                                // 1) shifted +100 and a left edge (H1, 2, 1) shifted -60 give
                                // horistretch 50 and vertstretch -30.
                                for (int i = 0; i < memlinelist.Count; i++)
                                {
                                    if (memlinelist[i].exStr.int_Num0 == 1)
                                    {
                                        horistretch = horistretch + memlinelist[i].exStr.int_Num1 * memlinelist[i].exStr.dou_num0 / 2;
                                    }
                                    else if (memlinelist[i].exStr.int_Num0 == 2)
                                    {
                                        vertstretch = vertstretch + memlinelist[i].exStr.int_Num1 * memlinelist[i].exStr.dou_num0 / 2;
                                    }
                                    // The same pass adds each entry's shift to the dimension named
                                    // by its tag, so a shared edge listed twice changes both
                                    // dimensions. A pair that receives B2 +40 and B1 -40 makes B2
                                    // 40 mm longer and B1 40 mm shorter.
                                    if (memlinelist[i].exStr.Str == "B")
                                    {
                                        B = B + memlinelist[i].exStr.dou_num0;
                                    }
                                    else if (memlinelist[i].exStr.Str == "B1")
                                    {
                                        B1 = B1 + memlinelist[i].exStr.dou_num0;
                                    }
                                    else if (memlinelist[i].exStr.Str == "B2")
                                    {
                                        B2 = B2 + memlinelist[i].exStr.dou_num0;
                                    }
                                    else if (memlinelist[i].exStr.Str == "B3")
                                    {
                                        B3 = B3 + memlinelist[i].exStr.dou_num0;
                                    }
                                    else if (memlinelist[i].exStr.Str == "B4")
                                    {
                                        B4 = B4 + memlinelist[i].exStr.dou_num0;
                                    }
                                    else if (memlinelist[i].exStr.Str == "H")
                                    {
                                        H = H + memlinelist[i].exStr.dou_num0;
                                    }
                                    else if (memlinelist[i].exStr.Str == "H1")
                                    {
                                        H1 = H1 + memlinelist[i].exStr.dou_num0;
                                    }
                                    else if (memlinelist[i].exStr.Str == "H2")
                                    {
                                        H2 = H2 + memlinelist[i].exStr.dou_num0;
                                    }
                                    else if (memlinelist[i].exStr.Str == "H3")
                                    {
                                        H3 = H3 + memlinelist[i].exStr.dou_num0;
                                    }
                                    else if (memlinelist[i].exStr.Str == "H4")
                                    {
                                        H4 = H4 + memlinelist[i].exStr.dou_num0;
                                    }
                                    else if (memlinelist[i].exStr.Str == "H5")
                                    {
                                        H5 = H5 + memlinelist[i].exStr.dou_num0;
                                    }
                                }
                                // A positive sum is passed to MathCal.GetTheLine for linehori from
                                // its start point with flag 0, and a negative one as its magnitude
                                // with flag 1. A sum of zero leaves the line unchanged.
                                if (horistretch > 0)//增长
                                {
                                    linehori = MathCal.GetTheLine(linehori, linehori.GetPoint(true), horistretch, 0);
                                }
                                else if (horistretch < 0)//缩短
                                {
                                    linehori = MathCal.GetTheLine(linehori, linehori.GetPoint(true), -1 * horistretch, 1);
                                }
                                // The same rule is applied to the vertical reference line with
                                // vertstretch.
                                if (vertstretch > 0)
                                {
                                    linevert = MathCal.GetTheLine(linevert, linevert.GetPoint(true), vertstretch, 0);
                                }
                                else if (vertstretch < 0)
                                {
                                    linevert = MathCal.GetTheLine(linevert, linevert.GetPoint(true), -1 * vertstretch, 1);
                                }
                                // One transaction per changed instance, opened only after all the
                                // arithmetic, so an instance with no boxed edge never starts one.
                                Transaction trans = new Transaction(Doc, "构件拉升");
                                trans.Start();
                                // The new insertion point is what MathCal.GetLineCross returns for
                                // the two adjusted reference lines with tolerance 0.01. It is
                                // converted with ToXYZ and assigned to the instance's
                                // LocationPoint.
                                CMyPoint newloc = MathCal.GetLineCross(linehori, linevert, 0.01);
                                (fminst.Location as LocationPoint).Point = newloc.ToXYZ();
                                // Every named dimension is written back divided by 304.8, turning
                                // millimetres into internal feet. Unchanged dimensions are
                                // rewritten with their original value, so B1 = 200 mm goes back as
                                // about 0.656.
                                foreach (Parameter para in fminst.Parameters)
                                {
                                    if (para.Definition.Name == "B")
                                    {
                                        para.Set(B / 304.8);
                                    }
                                    else if (para.Definition.Name == "B1")
                                    {
                                        para.Set(B1 / 304.8);
                                    }
                                    else if (para.Definition.Name == "B2")
                                    {
                                        para.Set(B2 / 304.8);
                                    }
                                    else if (para.Definition.Name == "B3")
                                    {
                                        para.Set(B3 / 304.8);
                                    }
                                    else if (para.Definition.Name == "B4")
                                    {
                                        para.Set(B4 / 304.8);
                                    }
                                    else if (para.Definition.Name == "H")
                                    {
                                        para.Set(H / 304.8);
                                    }
                                    else if (para.Definition.Name == "H1")
                                    {
                                        para.Set(H1 / 304.8);
                                    }
                                    else if (para.Definition.Name == "H2")
                                    {
                                        para.Set(H2 / 304.8);
                                    }
                                    else if (para.Definition.Name == "H3")
                                    {
                                        para.Set(H3 / 304.8);
                                    }
                                    else if (para.Definition.Name == "H4")
                                    {
                                        para.Set(H4 / 304.8);
                                    }
                                    else if (para.Definition.Name == "H5")
                                    {
                                        para.Set(H5 / 304.8);
                                    }
                                }
                                // Commit applies the location change and all parameter writes
                                // together as one step named by the transaction.
                                trans.Commit();
                            }
                        }
                    }
                }
            }
        }

    }
}

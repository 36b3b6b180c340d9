/*
 * Runs an interactive Revit command that repeatedly lets the user box-select beams, columns and
 * walls on the stored levels and move them, either by two picked points or by a typed distance in
 * millimetres. Execute reads the settings through PlugIn001001LoadComInfo and docks a status strip
 * along the bottom of the active view. It then loops: pick a box, gather elements by type marker
 * and level name, and highlight them inside a reused transaction. Next it picks start and end
 * points over a transparent overlay, restores the colours, moves the elements and commits. A
 * cancelled pick ends the loop.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using WinForms = System.Windows.Forms;

using PlugIn_Rev.PlugInWindows;
#endregion

namespace PlugIn_Rev
{
    /// <summary>
    /// Manual transaction mode is required because Execute itself starts and commits one
    /// Transaction object on each pass of its loop.
    /// </summary>
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class MoveElement_2016 : IExternalCommand
    {
        //鼠标键盘事件-----------
        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall, ExactSpelling = false)]
        public static extern IntPtr GetActiveWindow();//表示获取当前应用程序（这里指Revit）.活动窗口的句柄
        [DllImport("user32.dll")]
        public static extern IntPtr SetActiveWindow(IntPtr hwnd);
        //-------------------------

        IntPtr active = IntPtr.Zero;//建立活动窗口对象
        /// <summary>
        /// Returns Failed in three cases: saving is declined, no open UI view matches the active
        /// view, or the view has no generated level. Returns Succeeded when the user jumps to the
        /// level settings window, or after a cancelled pick ends the loop.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // The handle is read before any plug-in window opens, so it is the Revit main window
            // that SetActiveWindow hands focus back to later.
            this.active = Autodesk.Windows.ComponentManager.ApplicationWindow;
            UIApplication uIApp = commandData.Application;
            Autodesk.Revit.ApplicationServices.Application app = uIApp.Application;
            Document doc = uIApp.ActiveUIDocument.Document;
            Selection sel = uIApp.ActiveUIDocument.Selection;
            UIDocument uIDoc = uIApp.ActiveUIDocument;
            // One transaction object serves every pass. It starts only after elements are found
            // and is committed before the next box pick, so each move becomes its own undo step.
            Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(doc, "层间编辑-构件移动");
            FailureHandlingOptions failureHandlingOptions = transaction.GetFailureHandlingOptions();
            MyFailuresPreProcessor myFailuresPreProcessor = new MyFailuresPreProcessor();
            // The preprocessor is attached to this options object here; the options are applied to
            // the transaction at the top of every loop pass.
            failureHandlingOptions.SetFailuresPreprocessor(myFailuresPreProcessor);
            //先进行判断，是否存在未保存的模型和视图，有则提示保存
            if (!PlugInCommonTool.TipForSaveAs(doc, uIApp)) return Result.Failed;//是否需要保存
            else
            {
                Autodesk.Revit.DB.View view = doc.ActiveView;
                Autodesk.Revit.UI.UIView uiView = null;//存储为当前视图
                // The UIView that matches the active view supplies the window rectangle and zoom
                // corners. These place the status strip and map model points to screen pixels.
                IList<UIView> openViews = uIDoc.GetOpenUIViews();
                foreach (UIView uiv in openViews)
                {
                    if (uiv.ViewId.Equals(view.Id))
                    {
                        uiView = uiv;
                        break;
                    }
                }
                if (uiView == null)
                {
                    TaskDialog.Show("消息提醒", "请点击到视图中再执行操作。");
                    return Result.Failed;
                }
                // GenLevel is null for views that have no associated level, such as 3D views. The
                // level name is needed as the fallback level filter.
                if (doc.ActiveView.GenLevel == null)
                {
                    TaskDialog.Show("提示", "本视图没有对应标高，无法在本视图进行此项操作");
                    return Result.Failed;
                }
                Rectangle rect = uiView.GetWindowRectangle();
                PlugInMethod shareMethod = new PlugInMethod();
                // Layout of strList: indices 0 to 2 hold the beam, column and wall markers or
                // empty strings. Index 3 is always empty, index 4 holds the stored count line or
                // is empty, and indices 5 onward hold the stored level names.
                List<string> strList = PlugIn001001LoadComInfo(doc);//加载组件信息 012 及适用标高
                List<string> levelNamesList = new List<string>();//存储组件信息的标高的列表
                string typeInfor = "#操作类型(";
                string levelInfor = "#操作标高: ";
                //用于进入此功能这个层间编辑时，如果没有存储情况（8位No的情况），将当前标高存入组件信息中
                if (strList[4] == "")
                {
                    // An empty index 4 means no level range is stored (no data file, or a zero
                    // count line), so only the current view's level is used.
                    levelNamesList.Add(doc.ActiveView.GenLevel.Name);
                    levelInfor += "当前视图对应标高(" + doc.ActiveView.GenLevel.Name + ")";
                    typeInfor += strList[0] + strList[1] + strList[2] + ")  ";
                }
                else//进行当前标高所属判断，非本标高，则进行提示
                {
                    // Contains searches the whole list, markers and count line included, so any
                    // exact match passes. Choosing continue, or dismissing the dialog, falls
                    // through and still uses the stored levels rather than the current one.
                    if (!strList.Contains(doc.ActiveView.GenLevel.Name))
                    {
                        TaskDialog taskDialog = new TaskDialog("消息提醒");
                        taskDialog.MainContent = "多层编辑适用范围未包含本层标高。";
                        taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, "【继续操作】");
                        taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, "【进入多层编辑设置】");
                        TaskDialogResult resulttaskDialog = taskDialog.Show();
                        if (resulttaskDialog == TaskDialogResult.CommandLink2)
                        {
                            LevelShowWindow levelShowWindow = new LevelShowWindow(doc);
                            List<Level> allLevList = PlugInCommonTool.GetSortedLevel(doc);
                            levelShowWindow.levList = allLevList;
                            // Centres the settings window on the view. For example, a view
                            // spanning 100 to 1100 px with a 400 px wide window gives Left = 600 -
                            // 200 = 400.
                            levelShowWindow.Left = (rect.Left + rect.Right) / 2 - levelShowWindow.Width / 2;
                            levelShowWindow.Top = (rect.Top + rect.Bottom) / 2 - levelShowWindow.Height / 2;
                            levelShowWindow.ShowDialog();
                            return Result.Succeeded;
                        }
                    }
                    // Level names start at index 5 because the first five entries are the markers,
                    // the empty slot and the count line. Each name is also appended to the caption
                    // with a trailing separator.
                    for (int i = 5; i < strList.Count; i++)
                    {
                        levelNamesList.Add(strList[i]);
                        levelInfor += (strList[i] + "，");
                    }
                    typeInfor += strList[0] + strList[1] + strList[2] + ")  ";
                }
                IList<XYZ> corners = uiView.GetZoomCorners();//获取视图的四个角3维点坐标，是Revit里面的视图的四个角
                PlugInWindows.FunctiondataShowWithhookWindow functiondataForm = new PlugInWindows.FunctiondataShowWithhookWindow();
                // The status window is pinned to the exact view width and a fixed 35 px height. It
                // sits on the bottom edge of the view rectangle.
                functiondataForm.Width = rect.Right - rect.Left;
                functiondataForm.MaxWidth = rect.Right - rect.Left;
                functiondataForm.MinWidth = rect.Right - rect.Left;
                functiondataForm.Height = 35;
                functiondataForm.MaxHeight = 35;
                functiondataForm.MinHeight = 35;
                functiondataForm.Left = rect.Left;
                functiondataForm.Top = rect.Bottom - 35;
                functiondataForm.listBox.Width = rect.Right - rect.Left;
                functiondataForm.listBox.Height = 35;
                functiondataForm.listBox.Items.Add(levelInfor);
                functiondataForm.listBox.Items.Add(typeInfor);
                functiondataForm.Show();
                SetActiveWindow(active);//程序激活Revit进程，下面选择操作才不用激活Revit
                int count = 0;
                while (true)//循环操作，直到按ESC键退出
                {
                    // Reapplied before the reused transaction can start again, so the preprocessor
                    // covers each pass.
                    transaction.SetFailureHandlingOptions(failureHandlingOptions);
                    //建立着色存储列表
                    List<ElementId> hide_element = new List<ElementId>();
                    List<ElementId> ishow_element = new List<ElementId>();
                    List<Autodesk.Revit.DB.Color> hide_color = new List<Autodesk.Revit.DB.Color>();
                    List<Autodesk.Revit.DB.Color> hide_backcolor = new List<Autodesk.Revit.DB.Color>();
                    List<Autodesk.Revit.DB.Color> title_color = new List<Autodesk.Revit.DB.Color>();
                    List<Autodesk.Revit.DB.Color> title_backcolor = new List<Autodesk.Revit.DB.Color>();
                    count++;                 
                    //鼠标选择范围
                    Autodesk.Revit.UI.Selection.PickedBox selectionPickedBox = null;
                    // A cancelled box pick throws and closes the status window before leaving the
                    // loop. The other two exits are the cancelled point picks further down.
                    try
                    {
                        selectionPickedBox = sel.PickBox(Autodesk.Revit.UI.Selection.PickBoxStyle.Enclosing, "拖拽鼠标框选范围选择构件，之后进行移动操作");
                    }
                    catch
                    {
                        functiondataForm.Close();
                        break;
                    }
                    // The SpeedUpForm is shown modally across the bottom strip, and execution
                    // waits here until it closes before any selection runs.
                    SpeedUpForm speedUpForm = new SpeedUpForm();
                    speedUpForm.Width = rect.Right - rect.Left;
                    speedUpForm.Height = 35;
                    speedUpForm.Left = rect.Left;
                    speedUpForm.Top = rect.Bottom - 35;
                    speedUpForm.ShowDialog();
                    XYZ boxMin = selectionPickedBox.Min;
                    XYZ boxMax = selectionPickedBox.Max;
                    // Coinciding corners mean a click without a drag. Nothing is selected, and the
                    // loop asks for a new box.
                    if (boxMin.IsAlmostEqualTo(boxMax))
                    {
                        functiondataForm.listBox.Items.Clear();
                        functiondataForm.listBox.Items.Add("移动操作未选中任何构件，继续操作选择构件进行移动或按ESC退出......");
                    }
                    else
                    {
                        List<Element> elementsList = new List<Element>();//存储最终需要操作的构件
                        //按选择的多层标高范围的情况--------------------------------------
                        List<Element> beamList = new List<Element>();
                        // Each type is searched only when its marker is set, inside the picked box
                        // and restricted to levelNamesList. The per-type lists are kept for the
                        // count message.
                        if (strList[0] == "梁/")//按这个层间编辑相应的种类选择构件，如果已存储，能读取出来进行“梁/柱/墙/”3种标记的判断
                        {
                            beamList = shareMethod.SelectBeamByRect_Rev(doc, boxMin, boxMax, levelNamesList, sel);
                            foreach (Element element in beamList) { elementsList.Add(element); }//先存储最终需要操作的构件
                        }
                        //
                        List<Element> columnList = new List<Element>();
                        if (strList[1] == "柱/")
                        {
                            columnList = shareMethod.SelectColumnByRect_Rev(doc, boxMin, boxMax, levelNamesList, sel);
                            foreach (Element element in columnList) { elementsList.Add(element); }
                        }
                        //
                        List<Element> wallList = new List<Element>();
                        if (strList[2] == "墙/")
                        {
                            wallList = shareMethod.SelectWallByRect_Rev(doc, boxMin, boxMax, levelNamesList, sel);
                            foreach (Element element in wallList) { elementsList.Add(element); }
                        }
                        if (elementsList.Count==0)
                        {
                            functiondataForm.listBox.Items.Clear();
                            functiondataForm.listBox.Items.Add("移动操作未选中任何构件，继续操作选择构件进行移动或按ESC退出......");
                        }
                        else
                        {
                            // The newest message is scrolled into view and selected so it stays
                            // visible in the 35 px list.
                            functiondataForm.listBox.Items.Add("本次选中构件数量：梁" + beamList.Count.ToString() + ";柱" + columnList.Count.ToString() + ";墙" + wallList.Count.ToString());
                            functiondataForm.listBox.ScrollIntoView(functiondataForm.listBox.Items[functiondataForm.listBox.Items.Count - 1]);
                            functiondataForm.listBox.SelectedIndex = functiondataForm.listBox.Items.Count - 1;
                            // The transaction must be open first because
                            // ChangeElementColorAsSelection edits the document. The ref lists
                            // receive what ChangeElementColorOutofSelection needs to undo the
                            // highlight.
                            transaction.Start();
                            PlugInCommonTool.ChangeElementColorAsSelection(doc, elementsList, ref hide_element, ref ishow_element, ref hide_color, ref hide_backcolor, ref title_color, ref title_backcolor);
                            // Regenerating shows the highlight before the start-point prompt
                            // appears.
                            doc.Regenerate();

                            XYZ firstPoint = null;//存储移动第一个点
                            try
                            {
                                // Cancelling here restores the original colours and commits, so
                                // the transaction is not left open, then leaves the loop.
                                firstPoint = sel.PickPoint("点选移动起点");
                            }
                            catch
                            {
                                functiondataForm.Close();
                                PlugInCommonTool.ChangeElementColorOutofSelection(doc, elementsList, hide_element, ishow_element, hide_color, hide_backcolor, title_color, title_backcolor);
                                transaction.Commit();
                                break;
                            }
                            functiondataForm.listBox.Items.Add("移动-指定第二点或使用键盘输入移动距离(mm) : ");
                            functiondataForm.listBox.ScrollIntoView(functiondataForm.listBox.Items[functiondataForm.listBox.Items.Count - 1]);
                            functiondataForm.listBox.SelectedIndex = functiondataForm.listBox.Items.Count - 1;
                            //打开一个透明窗体
                            PlugInWindows.TransparentForm transparentForm = new PlugInWindows.TransparentForm(uiView);
                            transparentForm.revitpoint0 = firstPoint;//revit中点
                            transparentForm.rect = rect;
                            transparentForm.conerpList = uiView.GetZoomCorners();//视图四个角坐标（3D）
                            transparentForm.screenpoint0 = PlugInCommonTool.RevitPointToScreenPoint(transparentForm.revitpoint0, rect, transparentForm.conerpList[0], transparentForm.conerpList[1]);
                            transparentForm.Show();
                            transparentForm.Width = rect.Right - rect.Left;
                            transparentForm.Height = rect.Bottom - rect.Top;
                            transparentForm.Top = rect.Top;
                            transparentForm.Left = rect.Left;
                            // Focus returns to Revit after the overlay is shown so the end-point
                            // pick receives input.
                            SetActiveWindow(active);
                            XYZ revit_end = null;
                            try
                            {
                                // Cancelling the end point works like cancelling the start point,
                                // and also closes and disposes the overlay.
                                revit_end = sel.PickPoint("点选移动终点");
                            }
                            catch
                            {
                                functiondataForm.Close();
                                transparentForm.Close();
                                transparentForm.Dispose();
                                PlugInCommonTool.ChangeElementColorOutofSelection(doc, elementsList, hide_element, ishow_element, hide_color, hide_backcolor, title_color, title_backcolor);
                                transaction.Commit();
                                break;
                            }
                            transparentForm.Close();
                            transparentForm.Dispose();
                            // Colours are restored inside the same transaction before the move, so
                            // the committed state keeps the elements' original colours.
                            PlugInCommonTool.ChangeElementColorOutofSelection(doc, elementsList, hide_element, ishow_element, hide_color, hide_backcolor, title_color, title_backcolor);
                            doc.Regenerate();
                            //设定移动方式
                            //如果是自动移动
                            if (functiondataForm.moved == "")
                            {
                                // With moved empty, each element moves by the full vector from the
                                // start point to the end point.
                                foreach (Element element in elementsList)
                                {
                                    element.Location.Move(revit_end - firstPoint);//相对移动
                                }
                            }
                            else//相对指定方向移动距离
                            {
                                // Otherwise the picked points supply only a direction and moved
                                // supplies the length. The direction snaps to the X axis when its
                                // cosine with +X exceeds 0.9975 in magnitude (within about 4
                                // degrees). It snaps to the Y axis when the cosine magnitude is
                                // under 0.085 (within about 5 degrees of perpendicular). In all
                                // other cases it follows the picked vector, normalised.
                                XYZ dir = null;
                                XYZ normalDir = new XYZ(1, 0, 0);
                                double cosa = PlugInCommonTool.GetCosa(revit_end - firstPoint, normalDir);
                                if (cosa > 0.9975)
                                {
                                    dir = new XYZ(1, 0, 0);
                                }
                                else if (cosa < -0.9975)
                                {
                                    dir = new XYZ(-1, 0, 0);
                                }
                                else if (cosa < 0.085 && cosa > -0.085)
                                {
                                    // Chooses the Y sign by which unit offset from the start lies
                                    // nearer the end point. For start (0,0,0) and end (0.1,3,0),
                                    // the distance to (0,1,0) is about 2.00 and to (0,-1,0) about
                                    // 4.00, so dir is +Y. A tie gives -Y.
                                    if (revit_end.DistanceTo(firstPoint + new XYZ(0, 1, 0)) >= revit_end.DistanceTo(firstPoint - new XYZ(0, 1, 0)))
                                    {
                                        dir = new XYZ(0, -1, 0);
                                    }
                                    else dir = new XYZ(0, 1, 0);
                                }
                                else
                                {
                                    dir = (revit_end - firstPoint).Normalize();
                                }
                                //通过提示对话框输入的数字，进行相对移动
                                try
                                {
                                    // The typed text is parsed as millimetres and converted to
                                    // feet. For example, 500 becomes about 1.640 ft, so with dir
                                    // (1,0,0) each element moves by (1.640, 0, 0). If parsing
                                    // fails, a message appears and nothing moves, but the commit
                                    // below still runs.
                                    double moveDis = UnitUtils.Convert(double.Parse(functiondataForm.moved), DisplayUnitType.DUT_MILLIMETERS, DisplayUnitType.DUT_DECIMAL_FEET);
                                    foreach (Element element in elementsList)
                                    {
                                        element.Location.Move(dir * moveDis);//相对移动
                                    }
                                }
                                catch
                                {
                                    TaskDialog.Show("提示", "输入值有误，请重新输入.....");
                                }
                            }
                            // Committing ends this pass. Clearing moved makes the next pass
                            // default to point-to-point moves unless a new distance is entered.
                            transaction.Commit();
                            functiondataForm.moved = "";
                            functiondataForm.listBox.Items.Clear();
                            functiondataForm.listBox.Items.Add("移动操作完成，继续操作选择构件进行移动或按ESC退出......");
                        }
                    }
                }
                // Reached only through one of the cancel breaks, since the loop has no other exit.
                functiondataForm.Close();
                return Result.Succeeded;
            }
          
           
        }

        /// <summary>
        /// Reads the cross-level settings stored beside the model, in a folder named after the
        /// model title (without .rvt) followed by [ProData]. Without that file, all three types are
        /// enabled and no level range is stored.
        /// </summary>
        private List<string> PlugIn001001LoadComInfo(Document doc)
        {
            List<string> passInfoList = new List<string>();
            // The folder is everything before the last backslash of the model path.
            string dirName = doc.PathName.Remove(doc.PathName.LastIndexOf("\\"));//目录的文件夹路径
            string modelName = null;
            if (doc.Title.Contains(".rvt"))
            {
                // Cuts the title at the last .rvt, so a title Tower.rvt gives Tower.
                modelName = doc.Title.Remove(doc.Title.LastIndexOf(".rvt"));
            }
            else modelName = doc.Title;

            if (File.Exists(dirName + @"\" + modelName + @"[ProData]\PlugIn001001.dat"))
            {
  
                StreamReader Reader = new StreamReader(dirName + @"\" + modelName + @"[ProData]\PlugIn001001.dat", Encoding.Default);//创建应用时使用的"仅填充层"信息

                if (Reader.ReadLine() == "1") passInfoList.Add("梁/");
                else passInfoList.Add("");
                if (Reader.ReadLine() == "1") passInfoList.Add("柱/");
                else passInfoList.Add("");
                if (Reader.ReadLine() == "1") passInfoList.Add("墙/");
                else passInfoList.Add("");
                // Slot 3 is always empty here. The fourth line of the file is read next and
                // discarded, so the fifth line becomes floorNumLine.
                passInfoList.Add("");//板

                Reader.ReadLine();
                string floorNumLine = Reader.ReadLine();
                if (floorNumLine == "FloorNum[0]") passInfoList.Add("");
                else
                {
                    passInfoList.Add(floorNumLine);
                    string name = "";
                    // Reads until ReadLine returns null at the end of the stream; the final null
                    // is not added.
                    while (name != null)
                    {
                        name = Reader.ReadLine();
                        if (name != null)
                        {
                            passInfoList.Add(name);
                        }
                    }
                }
                Reader.Close();
                Reader.Dispose();
            }
            else
            {
                // Defaults: beams, columns and walls enabled, the slab slot empty and an empty
                // slot 4, which means the current level only.
                passInfoList.Add("梁/");
                passInfoList.Add("柱/");
                passInfoList.Add("墙/");
                passInfoList.Add("");
                passInfoList.Add("");
            }
            return passInfoList;
        }
    }
}

/*
 * Runs an interactive Revit command that repeatedly box-selects beams and floors on the stored
 * levels and applies a typed vertical offset to them. ThisPlugInLoadComInfo merges the cross-level
 * settings with three slab values from a second file. Execute shows a status window owned by the
 * Revit main window, then loops: pick a box, gather beams and floors, and mark them as the
 * selection. It then asks for the offset in a reused dialog and, in one transaction, writes beam
 * end elevations and floor height offsets. Floors are unjoined and rejoined around that change. A
 * cancelled box pick or offset dialog ends the loop.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;

using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.Attributes;
using MyClass;
using MyWindows;
using PlugIn_Rev.PlugInWindows;
#endregion

namespace PlugIn_Rev
{
    /// <summary>
    /// Manual transaction mode lets Execute start and commit one reused Transaction for each
    /// accepted offset.
    /// </summary>
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class SetElementOffset : IExternalCommand
    {
        //鼠标键盘事件-----------
        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall, ExactSpelling = false)]
        public static extern IntPtr GetActiveWindow();//表示获取当前应用程序（这里指Revit）.活动窗口的句柄
        [DllImport("user32.dll")]
        public static extern IntPtr SetActiveWindow(IntPtr hwnd);
        //-------------------------

        IntPtr active = IntPtr.Zero;//建立活动窗口对象
        /// <summary>
        /// Returns Failed when saving is declined, when no open UI view matches the active view, or
        /// when the view has no generated level. Otherwise it returns Succeeded, including after
        /// the jump to the level settings window.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Captured before any plug-in window opens, so SetActiveWindow later restores focus to
            // the Revit main window.
            this.active = Autodesk.Windows.ComponentManager.ApplicationWindow;
            UIApplication uIApp = commandData.Application;
            Autodesk.Revit.ApplicationServices.Application app = uIApp.Application;
            Document doc = uIApp.ActiveUIDocument.Document;//文档
            Selection sel = uIApp.ActiveUIDocument.Selection;//Selection选择类
            UIDocument uIDoc = uIApp.ActiveUIDocument;
            if (!PlugInCommonTool.TipForSaveAs(doc, uIApp)) return Result.Failed;
            else
            {
                //活动视图相关信息
                Autodesk.Revit.DB.View view = doc.ActiveView;
                Autodesk.Revit.UI.UIView uiView = null;
                //判断当前视图
                IList<UIView> openViews = uIDoc.GetOpenUIViews();
                foreach (UIView uiv in openViews)
                {
                    if (uiv.ViewId.Equals(view.Id))//判断打开的视图里有没有当前视图，有则记录
                    {
                        uiView = uiv;
                        break;
                    }
                }
                if (uiView == null)//当前视图无则提示
                {
                    TaskDialog.Show("消息提醒", "请点击到视图中再执行操作。");
                    return Result.Failed;
                }
                // A view without a generated level has no level name to use as the fallback
                // filter.
                if (doc.ActiveView.GenLevel == null)
                {
                    TaskDialog.Show("提示", "本视图没有对应标高，无法在本视图进行此项操作");
                    return Result.Failed;
                }
                //标记点位
                Rectangle rect = uiView.GetWindowRectangle();//窗体矩形
                PlugInMethod shareMethod = new PlugInMethod();
                // Layout of strList: index 0 holds the beam marker or is empty, and indices 1 and
                // 2 are always empty. Index 3 holds the slab marker or is empty, and index 4 holds
                // the count line or is empty. The level names follow, and the last three entries
                // are the slab values from the second file.
                List<string> strList = ThisPlugInLoadComInfo(doc);//加载组件信息 012 及适用标高
                List<string> levelNamesList = new List<string>();//存储组件信息的标高的列表
                string typeInfor = "#操作类型(";
                string levelInfor = "#操作标高: ";
                //用于进入此功能这个层间编辑时，如果没有存储情况（8位No的情况），将当前标高存入组件信息中
                if (strList[4] == "")
                {
                    // With no stored range, only the current level is used, and the caption notes
                    // that walls and columns are not part of this operation.
                    levelNamesList.Add(doc.ActiveView.GenLevel.Name);
                    levelInfor += "当前视图对应标高(" + doc.ActiveView.GenLevel.Name + ")";
                    typeInfor += strList[0] + strList[1] + strList[2] + strList[3]+"（本操作不含墙柱）)  ";
                }
                else//进行当前标高所属判断，非本标高，则进行提示
                {
                    // Contains scans the whole list, including the markers and the three trailing
                    // numbers, so any exact match passes. Continuing or closing the dialog keeps
                    // the stored levels.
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
                            levelShowWindow.Left = (rect.Left + rect.Right) / 2 - levelShowWindow.Width / 2;
                            levelShowWindow.Top = (rect.Top + rect.Bottom) / 2 - levelShowWindow.Height / 2;
                            levelShowWindow.ShowDialog();
                            return Result.Succeeded;
                        }
                    }
                    // The bound Count - 3 keeps the three trailing slab values out of the level
                    // names. For five header entries, two levels and three values (Count 10), it
                    // reads indices 5 and 6.
                    for (int i = 5; i < strList.Count - 3; i++)
                    {
                        levelNamesList.Add(strList[i]);
                        levelInfor += (strList[i] + "，");
                    }
                    typeInfor += strList[0] + strList[1] + strList[2] + strList[3] + ")  ";
                }
                // The single status message joins the type caption, the level caption and the
                // prompt.
                levelInfor = typeInfor + levelInfor + "  " + "#框选需要错层的构件，然后设置偏移值......";
                // The transaction and its failure preprocessor are created once. The options are
                // reapplied at the top of every pass before any Start.
                Transaction transaction = new Autodesk.Revit.DB.Transaction(doc, "层间编辑-构件错层");
                FailureHandlingOptions failureHandlingOptions = transaction.GetFailureHandlingOptions();
                MyFailuresPreProcessor myFailuresPreProcessor = new MyFailuresPreProcessor();
                failureHandlingOptions.SetFailuresPreprocessor(myFailuresPreProcessor);

                //反复操作开始-------------------
                TheWindows form = new TheWindows(rect);
                // The status window is shown modeless, with the Revit main window (wrapped from
                // the process's main window handle) as its owner.
                IntPtr mainWindowHandle = Process.GetCurrentProcess().MainWindowHandle;
                WindowWrapper revitWindow = new WindowWrapper(mainWindowHandle);
                form.Show(revitWindow);
                form.ProSet(0, 100);
                form.ProSet(0, true, levelInfor);
                // The offset dialog is built once and centred on the view. The same instance is
                // shown modally on every pass, so its flag and offset reflect the latest showing.
                PlugInWindows.WriteOffsetWindow writeOffsetForm = new PlugInWindows.WriteOffsetWindow();
                writeOffsetForm.Left = (rect.Left + rect.Right) / 2 - writeOffsetForm.Width / 2;
                writeOffsetForm.Top = (rect.Top + rect.Bottom) / 2 - writeOffsetForm.Height / 2;
                // Returns focus to Revit after the modeless window opens so the first box pick
                // receives input.
                SetActiveWindow(active);
                int count = 0;
                while (true)//循环操作直到点击取消 退出
                {
                    transaction.SetFailureHandlingOptions(failureHandlingOptions);
                    count++;
                    PickedBox mul_box = null;
                    try
                    {
                        // A cancelled box pick throws; the status window is closed and disposed,
                        // and the loop ends.
                        mul_box = sel.PickBox(PickBoxStyle.Enclosing, "拖拽鼠标框选多层编辑的范围");
                    }
                    catch
                    {
                        form.Close();
                        form.Dispose();
                        break;
                    }
                    XYZ mul_corner0 = mul_box.Min;
                    XYZ mul_corner1 = mul_box.Max;
                    // Coinciding corners mean a click without a drag. Nothing is selected, and the
                    // loop asks for a new box.
                    if (mul_corner0.IsAlmostEqualTo(mul_corner1))
                    {
                        form.ProSet(0, true, "错层操作未选中任何构件，继续框选错层构件或按ESC退出......");
                    }
                    else
                    {
                        ICollection<ElementId> CollectionIds = new List<ElementId>();//找到的构件id放入其中
                        //初始化库提示窗口
                        PlugInWindows.SpeedUpForm speedUpForm = new PlugInWindows.SpeedUpForm();
                        speedUpForm.Width = rect.Right - rect.Left;
                        speedUpForm.Height = 35;
                        speedUpForm.Left = rect.Left;
                        speedUpForm.Top = rect.Bottom - 35;
                        // Execution waits at this modal strip before the element search starts.
                        speedUpForm.ShowDialog();
                        List<Element> beamList = new List<Element>();//存储梁
                        // Beams are searched only when the beam marker is set. Columns and walls
                        // are never gathered here because their slots are always empty.
                        if (strList[0] == "梁/")//按这个层间编辑相应的种类选择构件，如果已存储，能读取出来进行“梁/柱/墙/”3种标记的判断
                        {
                            beamList = shareMethod.SelectBeamByRect_Rev(doc, mul_corner0, mul_corner1, levelNamesList, sel);
                            foreach (Element element in beamList) { CollectionIds.Add(element.Id); }
                        }
                        double upMove = UnitUtils.Convert(double.Parse(strList[strList.Count - 1]), DisplayUnitType.DUT_MILLIMETERS, DisplayUnitType.DUT_DECIMAL_FEET);//存储偏移高度
                        double downMove = UnitUtils.Convert(double.Parse(strList[strList.Count - 2]), DisplayUnitType.DUT_MILLIMETERS, DisplayUnitType.DUT_DECIMAL_FEET);
                        double tickness = UnitUtils.Convert(double.Parse(strList[strList.Count - 3]), DisplayUnitType.DUT_MILLIMETERS, DisplayUnitType.DUT_DECIMAL_FEET);
                        List<Element> floorList = new List<Element>();
                        if (strList[3] == "板/")//按这个层间编辑相应的种类选择构件，如果已存储，能读取出来进行“梁/柱/墙/”3种标记的判断
                        {
                            // Floors are searched only when the slab marker is set, and the search
                            // also receives the thickness, downMove and upMove values.
                            floorList = shareMethod.SelectFloorByRect_Rev(doc, mul_corner0, mul_corner1, levelNamesList, tickness, downMove, upMove, sel);
                            foreach (Element element in floorList)
                            {
                                CollectionIds.Add(element.Id);
                            }
                        }
                        if (beamList.Count + floorList.Count == 0)
                        {
                            form.ProSet(0, true, "错层操作未选中任何构件，继续框选错层构件或按ESC退出......");
                        }
                        else
                        {
                            // Setting the found ids as the selection highlights them while the
                            // offset dialog is open; the selection is cleared after the commit.
                            sel.SetElementIds(CollectionIds);
                            form.ProSet(0, true, "本次选中构件数量：梁" + beamList.Count.ToString() + ";板" + floorList.Count.ToString() + "      请输入错层量......");
                            //打开窗口，写入偏移量，或者暂停退出操作
                            writeOffsetForm.ShowDialog();//打开写偏移量的窗口
                            // A flag of 0 from the dialog ends the loop before the transaction
                            // starts, so no transaction is left open.
                            if (writeOffsetForm.flag == 0)
                            {
                                form.Close();
                                form.Dispose();
                                break;
                            }
                            //偏移操作
                            transaction.Start();
                            form.ProSet(44, true, "正在错层，请稍候......");

                            // Both beam end elevation parameters are set to the typed value rather
                            // than changed by it. Typing -300 puts each end at about -0.984 ft.
                            foreach (Element element in beamList)
                            {
                                Parameter parameter = element.get_Parameter(BuiltInParameter.STRUCTURAL_BEAM_END0_ELEVATION);
                                parameter.Set(UnitUtils.Convert(writeOffsetForm.offset, DisplayUnitType.DUT_MILLIMETERS, DisplayUnitType.DUT_DECIMAL_FEET));
                                parameter = element.get_Parameter(BuiltInParameter.STRUCTURAL_BEAM_END1_ELEVATION);
                                parameter.Set(UnitUtils.Convert(writeOffsetForm.offset, DisplayUnitType.DUT_MILLIMETERS, DisplayUnitType.DUT_DECIMAL_FEET));
                            }
                            foreach (Element element in floorList)
                            {
                                List<Element> joinedList = new List<Element>();
                                //被剪切构件取消与相碰构件的关系
                                ICollection<ElementId> ids = JoinGeometryUtils.GetJoinedElements(doc, element);
                                foreach (ElementId id in ids)
                                {
                                    try
                                    {
                                        Element element1 = doc.GetElement(id);
                                        joinedList.Add(element1);
                                        if (JoinGeometryUtils.AreElementsJoined(doc, element, element1))
                                        {
                                            JoinGeometryUtils.UnjoinGeometry(doc, element, element1);
                                        }
                                    }
                                    catch
                                    {

                                    }
                                }
                                //变更被剪切构件的高度
                                Parameter parameter = element.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM);
                                // The floor height offset is the typed offset plus upMove, both in
                                // feet. A typed 100 with upMove 50 mm gives 0.328 + 0.164, about
                                // 0.492 ft.
                                parameter.Set(UnitUtils.Convert(writeOffsetForm.offset, DisplayUnitType.DUT_MILLIMETERS, DisplayUnitType.DUT_DECIMAL_FEET) + upMove);
                                //恢复构件连接
                                foreach (Element element1 in joinedList)
                                {
                                    try//未连接的和引发报错
                                    {
                                        // Each recorded element is rejoined if needed. The
                                        // category check compares Category.Name text against the
                                        // three listed names. For those elements, the join order
                                        // is switched when the floor is the cutting element, so
                                        // they cut the floor. Any failure is skipped by the empty
                                        // catch.
                                        if (!JoinGeometryUtils.AreElementsJoined(doc, element, element1))
                                        {
                                            JoinGeometryUtils.JoinGeometry(doc, element, element1);
                                        }
                                        if (element1.Category.Name == "结构柱" || element1.Category.Name == "墙" || element1.Category.Name == "结构框架")
                                        {
                                            if (JoinGeometryUtils.IsCuttingElementInJoin(doc, element, element1))
                                            {
                                                JoinGeometryUtils.SwitchJoinOrder(doc, element, element1);
                                            }
                                        }
                                    }
                                    catch
                                    {

                                    }
                                }
                            }
                            form.ProSet(88, false, "正在错层，请稍候......");
                            // The commit holds every beam, floor and join change from this pass as
                            // one undo step.
                            transaction.Commit();

                            form.ProSet(100, true, "错层操作完成......");
                            form.ProSet(0, true, "继续框选错层构件或按ESC退出......");
                            // Clearing the selection and refocusing Revit prepare the next box
                            // pick.
                            sel.SetElementIds(new List<ElementId>());
                            SetActiveWindow(active);
                        }
                    }

                }
            }
            return Result.Succeeded;
        }
        
        private List<string> ThisPlugInLoadComInfo(Document doc)
        {
            List<string> passInfoList = new List<string>();
            string dirName = doc.PathName.Remove(doc.PathName.LastIndexOf("\\"));//目录的文件夹路径
            string modelName = null;
            if (doc.Title.Contains(".rvt"))
            {
                modelName = doc.Title.Remove(doc.Title.LastIndexOf(".rvt"));
            }
            else modelName = doc.Title;

            if (File.Exists(dirName + @"\" + modelName + @"[ProData]\PlugIn001001.dat"))
            {
                StreamReader Reader = new StreamReader(dirName + @"\" + modelName + @"[ProData]\PlugIn001001.dat", Encoding.Default);//创建应用时使用的"仅填充层"信息
                if (Reader.ReadLine() == "1") passInfoList.Add("梁/");
                else passInfoList.Add("");
                Reader.ReadLine();//柱
                passInfoList.Add("");
                Reader.ReadLine();//墙
                passInfoList.Add("");
                if (Reader.ReadLine() == "1") passInfoList.Add("板/");
                else passInfoList.Add("");
                string floorNumLine = Reader.ReadLine();
                if (floorNumLine == "FloorNum[0]") passInfoList.Add("");
                else
                {
                    passInfoList.Add(floorNumLine);
                    string name = "";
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
                // Without the settings file, beams and floors are enabled and no level range is
                // stored.
                passInfoList.Add("梁/");
                passInfoList.Add("");
                passInfoList.Add("");
                passInfoList.Add("板/");
                passInfoList.Add("");
            }
            // The second file's first three lines are appended in order, so they become the last
            // three entries that Execute reads by position. Without the file, all three are 0.
            if (File.Exists(dirName + @"\" + modelName + @"[ProData]\PlugIn006001.dat"))
            {
                StreamReader Reader = new StreamReader(dirName + @"\" + modelName + @"[ProData]\PlugIn006001.dat", Encoding.Default);//创建应用时使用的"仅填充层"信息
                passInfoList.Add(Reader.ReadLine());
                passInfoList.Add(Reader.ReadLine());
                passInfoList.Add(Reader.ReadLine());
                Reader.Close();
                Reader.Dispose();
            }
            else
            {
                passInfoList.Add("0");
                passInfoList.Add("0");
                passInfoList.Add("0");            
            }
            return passInfoList;
        }
    }
}

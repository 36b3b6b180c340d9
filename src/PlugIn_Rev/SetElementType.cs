/*
 * Runs a Revit command that changes the type of beams, columns, walls and floors picked through
 * repeated box selections. Setup matches the delete command: the active view must be open and have
 * a level, and ThisPlugInLoadComInfo supplies the type flags, level names and three elevations. A
 * ChangeTypeWindow is filled once with every framing, column, wall and floor type in the document.
 * For each box, the selected elements are highlighted, the window's rows are enabled by which
 * categories were found, and the chosen types are applied inside one transaction per box. Esc
 * during a pick, or a dialog result that leaves flag at 0, ends the command.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using PlugIn_Rev.PlugInWindows;
using MyWindows;
using MyClass;

namespace PlugIn_Rev
{
    /// <summary>
    /// 构件类型变更操作功能插件类
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class SetElementType : IExternalCommand
    {
        #region 窗口的切换
        /// <summary>
        /// Stores the Revit main window handle so that activation can be handed back to it before
        /// the first box pick.
        /// </summary>
        private IntPtr active = IntPtr.Zero;
        /// <summary>
        /// Win32 imports that read and set the active top-level window of the calling thread.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, ExactSpelling = true)]
        public static extern IntPtr GetActiveWindow();
        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, ExactSpelling = true)]
        public static extern IntPtr SetActiveWindow(IntPtr hwnd);
        #endregion
        /// <summary>
        /// Returns Cancelled when a precondition check fails. Returns Succeeded when the user opens
        /// the level settings window, presses Esc during a pick, or closes the type dialog with
        /// flag at 0.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            #region 窗口的切换
            active = Autodesk.Windows.ComponentManager.ApplicationWindow;
            #endregion

            #region 获取文档资源
            UIApplication uiApp = commandData.Application;
            Autodesk.Revit.ApplicationServices.Application app = uiApp.Application;
            Document doc = uiApp.ActiveUIDocument.Document;
            Autodesk.Revit.UI.Selection.Selection sel = uiApp.ActiveUIDocument.Selection;
            UIDocument uidoc = uiApp.ActiveUIDocument;
            #endregion

            #region 检测本功能运行的基本条件
            // Stops the command when TipForSaveAs returns false. This runs before
            // ThisPlugInLoadComInfo, which derives its paths from the document path.
            if (PlugInCommonTool.TipForSaveAs(doc, uiApp) == false) { return Autodesk.Revit.UI.Result.Cancelled; }

            #region ★★判断当前视图是否是本窗口下的活动视图
            View viewNow = doc.ActiveView;
            UIView uiViewNow = null;
            IList<UIView> uiviews;
            uiviews = uidoc.GetOpenUIViews();
            // Finds the open UI view for the active view. Its window rectangle places the progress
            // window, the type dialog and the bar form.
            foreach (UIView uiv in uiviews)
            {
                if (uiv.ViewId.Equals(viewNow.Id)) { uiViewNow = uiv; break; }//如果没有这个if判断，即正好点击到关闭按钮时，报错
            }
            if (uiViewNow == null)
            {
                TaskDialog.Show("消息提醒", "请点击到视图中再执行操作。");
                return Autodesk.Revit.UI.Result.Cancelled;
            }
            #endregion

            // The active view's level serves as the default level filter, so a view with no
            // associated level is refused.
            if (doc.ActiveView.GenLevel == null)
            {
                TaskDialog.Show("提示", "本视图没有对应标高，无法在本视图进行此项操作");
                return Autodesk.Revit.UI.Result.Cancelled;
            }
            //取得当前视图窗口大小和位置
            Autodesk.Revit.DB.Rectangle recCurrentView = uiViewNow.GetWindowRectangle();
            #endregion

            #region 预处理设置
            //构件选取方法集
            PlugInMethod PlugInMethodSet = new PlugInMethod();
            //载入本项功能的相关信息
            List<String> typewithLevel = ThisPlugInLoadComInfo(doc);

            List<String> typeCollection = new List<string>();
            string typePrompt = "#操作类型(";
            string levelPrompt = "#操作标高: ";
            // An empty slot 4 means only the active view's level is used. Otherwise slots 5 up to
            // Count-4 are the level names.
            if (typewithLevel[4] == "")
            {
                typeCollection.Add(doc.ActiveView.GenLevel.Name);
                levelPrompt += "当前视图对应标高(" + doc.ActiveView.GenLevel.Name + ")";
                typePrompt += typewithLevel[0] + typewithLevel[1] + typewithLevel[2] + typewithLevel[3] + ")  ";
            }
            else
            {
                // When the current level is not among the stored entries, the user may continue or
                // open the level settings window. Choosing the settings window ends the command
                // after it closes.
                if (typewithLevel.Contains(doc.ActiveView.GenLevel.Name) == false)
                {
                    TaskDialog mainDialog = new TaskDialog("消息提醒");
                    mainDialog.MainContent = "多层编辑适用范围未包含本层标高。";
                    //意思是：将两个按钮改为链接形式
                    mainDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, "【继续操作】");
                    mainDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, "【进入多层编辑设置】");
                    TaskDialogResult tResult = mainDialog.Show();
                    if (tResult == TaskDialogResult.CommandLink2)
                    {
                        LevelShowWindow levelShowWindow = new LevelShowWindow(doc);
                        List<Level> levelShowList = PlugInCommonTool.GetSortedLevel(doc);
                        levelShowWindow.levList = levelShowList;
                        // Centres the window on the view: with Top 50, Bottom 650 and a height of
                        // 200, Top = 350 − 100 = 250.
                        levelShowWindow.Left = (recCurrentView.Left + recCurrentView.Right) / 2 - levelShowWindow.Width / 2;
                        levelShowWindow.Top = (recCurrentView.Top + recCurrentView.Bottom) / 2 - levelShowWindow.Height / 2;
                        levelShowWindow.ShowDialog();
                        return Autodesk.Revit.UI.Result.Succeeded;
                    }
                }

                // Example: a list [梁/, 柱/, "", 板/, H, F1, F2, F3, a, b, c] has Count 11, so i runs
                // from 5 to 7 and takes F1 to F3.
                for (int i = 5; i < typewithLevel.Count - 3; i++)
                {
                    typeCollection.Add(typewithLevel[i]);
                    levelPrompt += typewithLevel[i] + "，";
                }
                typePrompt += typewithLevel[0] + typewithLevel[1] + typewithLevel[2] + typewithLevel[3] + ")  ";
            }
            // The prompt combines the enabled types, the level list and the request to box-select.
            levelPrompt = typePrompt + levelPrompt + "  #框选构件，然后设置修改......";
            #endregion

            #region 建立事务，处理报错
            // The same transaction is started and committed once for each non-empty box, so each
            // type change is a separate undo step. The preprocessor set here is used on every
            // commit.
            Transaction tran = new Transaction(doc, "层间编辑-构件类型变更");
            FailureHandlingOptions failOpt = tran.GetFailureHandlingOptions();
            MyFailuresPreProcessor failPreproccessor = new MyFailuresPreProcessor();
            failOpt.SetFailuresPreprocessor(failPreproccessor);
            tran.SetFailureHandlingOptions(failOpt);
            #endregion

            #region 建立进度条界面
            // The progress window is owned by the Revit main window through WindowWrapper and
            // stays open across all passes of the loop.
            MyWindows.TheWindows thewindows = new MyWindows.TheWindows(recCurrentView);
            IntPtr ptr = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
            WindowWrapper revitWindow = new WindowWrapper(ptr);
            thewindows.Show(revitWindow);
            thewindows.ProSet(0, 100);
            thewindows.ProSet(0, true, levelPrompt);
            #endregion

            #region 构件类型设置窗口
            //以下是变更类型框
            ChangeTypeWindow ctWindow = new ChangeTypeWindow();
            // The type dialog is created once and reused for every box, so its combo box
            // selections carry over from one pass to the next.
            ctWindow.Left = (recCurrentView.Left + recCurrentView.Right) / 2 - ctWindow.Width / 2;
            ctWindow.Top = (recCurrentView.Top + recCurrentView.Bottom) / 2 - ctWindow.Height / 2;

            //获取大纲类型库
            FilteredElementCollector familyTpyeCollector = new FilteredElementCollector(doc);
            // Each combo box is filled in collector order. The apply step later picks the type at
            // the same position from a new collector with identical filters, so both must
            // enumerate in the same order.
            familyTpyeCollector.OfCategory(BuiltInCategory.OST_StructuralFraming).OfClass(typeof(FamilySymbol));
            foreach (Element beamType in familyTpyeCollector) { ctWindow.comboBox_Beam.Items.Add(beamType.Name); }
            // Preselects the first type only when the list has any entries. An empty list keeps
            // SelectedIndex at -1, which matches no position later.
            if (ctWindow.comboBox_Beam.Items.Count > 0) { ctWindow.comboBox_Beam.SelectedIndex = 0; }

            familyTpyeCollector = new FilteredElementCollector(doc);
            familyTpyeCollector.OfCategory(BuiltInCategory.OST_StructuralColumns).OfClass(typeof(FamilySymbol));
            foreach (Element columnType in familyTpyeCollector) { ctWindow.comboBox_Column.Items.Add(columnType.Name); }
            if (ctWindow.comboBox_Column.Items.Count > 0) { ctWindow.comboBox_Column.SelectedIndex = 0; }

            familyTpyeCollector = new FilteredElementCollector(doc);
            familyTpyeCollector.OfClass(typeof(WallType));
            foreach (Element wallType in familyTpyeCollector) { ctWindow.comboBox_Wall.Items.Add(wallType.Name); }
            if (ctWindow.comboBox_Wall.Items.Count > 0) { ctWindow.comboBox_Wall.SelectedIndex = 0; }

            familyTpyeCollector = new FilteredElementCollector(doc);
            familyTpyeCollector.OfClass(typeof(FloorType));
            foreach (Element floorType in familyTpyeCollector) { ctWindow.comboBox_Floor.Items.Add(floorType.Name); }
            if (ctWindow.comboBox_Floor.Items.Count > 0) { ctWindow.comboBox_Floor.SelectedIndex = 0; }
            #endregion

            // Hands activation back to the window handle saved at the start, after the progress
            // window was shown.
            SetActiveWindow(active);
            while (true)
            {
                #region 获取构件选择区域的PickedBox
                PickedBox pickB = null;
                //try 为达到按ESC退出循环并结束本方法的目的
                try
                {
                    // PickBox throws when the pick is cancelled, for example with Esc. The catch
                    // takes any exception as the end of the command, closing the progress window.
                    pickB = sel.PickBox(PickBoxStyle.Enclosing, "拖拽鼠标框选多层编辑的范围");
                }
                catch
                {
                    thewindows.Close();
                    thewindows.Dispose();
                    return Result.Succeeded;
                }
                #endregion

                #region 根据鼠标选择区域构造PickedBox（模型坐标系下的点）
                //获取模型坐标系下的区域
                XYZ myPt1 = pickB.Min;
                XYZ myPt2 = pickB.Max;
                //判断操作区域是否/非法
                if (myPt1.IsAlmostEqualTo(myPt2))
                {
                    // A click without a drag gives almost equal corners, so the loop asks for
                    // another box.
                    thewindows.ProSet(0, true, "类型变更操作未选中任何构件，继续框选类型变更构件或按ESC退出......");
                    continue;
                }
                //说明：如此直接用模型坐标XYZ构造Outline，是必须（或最方便）的，因为当选择的区域超过视图区域，框选仍可进行，如果用视图坐标法，则主窗口
                //     无法全部获得，（比如我将视图窗口放在一边，让需要出现的构件出现在视图以外，按住ctrl键然后运用框选手段将构件全部选中，如果用视图坐标法，
                //     则无法全部选中所有构件）

                #endregion

                //选择的构件列表
                ICollection<ElementId> elemIDs = new List<ElementId>();

                // Shows a modal strip 35 pixels high along the bottom edge of the view window,
                // spanning its full width. Filtering of the box waits until this form closes.
                SpeedUpForm suForm = new SpeedUpForm();
                suForm.Width = recCurrentView.Right - recCurrentView.Left;
                suForm.Height = 35;
                suForm.Left = recCurrentView.Left;
                suForm.Top = recCurrentView.Bottom - 35;
                suForm.ShowDialog();

                #region 根据各类构件要求设置，进行框选构件的筛选操作
                List<Element> beamSelected = new List<Element> { };
                // A selector runs only when its slot holds the flag text. It filters by the box
                // corners and the level names in typeCollection.
                if (typewithLevel[0] == "梁/")
                {
                    beamSelected = PlugInMethodSet.SelectBeamByRect_Rev(doc, myPt1, myPt2, typeCollection, sel);
                    foreach (Element elem in beamSelected) { elemIDs.Add(elem.Id); }
                }
                List<Element> columnSelected = new List<Element> { };
                if (typewithLevel[1] == "柱/")
                {
                    columnSelected = PlugInMethodSet.SelectColumnByRect_Rev(doc, myPt1, myPt2, typeCollection, sel);
                    foreach (Element elem in columnSelected) { elemIDs.Add(elem.Id); }
                }
                List<Element> wallSelected = new List<Element> { };
                if (typewithLevel[2] == "墙/")
                {
                    wallSelected = PlugInMethodSet.SelectWallByRect_Rev(doc, myPt1, myPt2, typeCollection, sel);
                    foreach (Element elem in wallSelected) { elemIDs.Add(elem.Id); }
                }
                List<Element> floorSelected = new List<Element>{ };
                // The final three entries are millimetre values converted to feet, taken from the
                // end as zDown, zMid and zUp. For example, 3048 mm becomes 10 ft. They are parsed
                // on every pass and passed only to the floor selector.
                double zDown = UnitUtils.Convert(double.Parse(typewithLevel[typewithLevel.Count - 1]), DisplayUnitType.DUT_MILLIMETERS, DisplayUnitType.DUT_DECIMAL_FEET);
                double zMid = UnitUtils.Convert(double.Parse(typewithLevel[typewithLevel.Count - 2]), DisplayUnitType.DUT_MILLIMETERS, DisplayUnitType.DUT_DECIMAL_FEET);
                double zUp = UnitUtils.Convert(double.Parse(typewithLevel[typewithLevel.Count - 3]), DisplayUnitType.DUT_MILLIMETERS, DisplayUnitType.DUT_DECIMAL_FEET);
                if (typewithLevel[3] == "板/")
                {
                    floorSelected = PlugInMethodSet.SelectFloorByRect_Rev(doc, myPt1, myPt2, typeCollection, zUp, zMid, zDown, sel);
                    foreach (Element elem in floorSelected) { elemIDs.Add(elem.Id); }
                }
                #endregion
                #region 若构件集合为空，重新开始循环
                // An empty box restarts the loop before anything is highlighted or the dialog is
                // opened.
                if ((beamSelected.Count + columnSelected.Count + wallSelected.Count + floorSelected.Count) == 0)
                {
                    thewindows.ProSet(0, true, "类型变更操作未选中任何构件，继续框选类型变更构件或按ESC退出......");
                    continue;
                }
                #endregion
                // UI被选择集高亮显示被选中构件
                sel.SetElementIds(elemIDs);

                #region 进度条设置状态和操作数量并设置变更类型
                //进度条设置状态
                thewindows.ProSet(0, true, "本次选中构件数量：" + "梁" + beamSelected.Count.ToString() + ";" + "柱" + columnSelected.Count.ToString() + ";"
                    + "墙" + wallSelected.Count.ToString() + ";" + "板" + floorSelected.Count.ToString());
                // The second call replaces the count message with the request to pick new types.
                thewindows.ProSet(0, true, "请选择或输入各类构件的变更类型......");

                //修改和设置属性类型
                #region 变更窗口
                //根据框选选取类型的数量进行窗口控件的启用调整
                if (beamSelected.Count == 0)
                {
                    // A category with no selected elements has its label and combo box disabled.
                    // Its loop below then has nothing to change anyway.
                    ctWindow.labe1.IsEnabled = false;
                    ctWindow.comboBox_Beam.IsEnabled = false;
                }
                else
                {
                    ctWindow.labe1.IsEnabled = true;
                    ctWindow.comboBox_Beam.IsEnabled = true;
                }
                if (columnSelected.Count == 0)
                {
                    ctWindow.labe2.IsEnabled = false;
                    ctWindow.comboBox_Column.IsEnabled = false;
                }
                else
                {
                    ctWindow.labe2.IsEnabled = true;
                    ctWindow.comboBox_Column.IsEnabled = true;
                }
                if (wallSelected.Count == 0)
                {
                    ctWindow.labe3.IsEnabled = false;
                    ctWindow.comboBox_Wall.IsEnabled = false;
                }
                else
                {
                    ctWindow.labe3.IsEnabled = true;
                    ctWindow.comboBox_Wall.IsEnabled = true;
                }
                if (floorSelected.Count == 0)
                {
                    ctWindow.labe4.IsEnabled = false;
                    ctWindow.comboBox_Floor.IsEnabled = false;
                }
                else
                {
                    ctWindow.labe4.IsEnabled = true;
                    ctWindow.comboBox_Floor.IsEnabled = true;
                }
                // Blocks until the type dialog closes. The selections in its combo boxes are read
                // after this call.
                ctWindow.ShowDialog();

                // A flag of 0 after the dialog closes ends the whole command without starting the
                // transaction for this box.
                if (ctWindow.flag == 0)
                {
                    thewindows.Close();
                    thewindows.Dispose();
                    return Result.Succeeded;
                }
                #endregion
                #region 属性变更并统一ERROR处理（Transaction）
                // All type assignments for this box happen inside one transaction, so a single
                // commit applies them together.
                tran.Start();


                //变更类型
                thewindows.ProSet(29, true, "梁类型变更，请稍候......");
                // The collector is rebuilt for every element. Each element gets the same type
                // because the selected index does not change inside the loop.
                foreach (Element elem in beamSelected)
                {
                    FilteredElementCollector typeCollector = new FilteredElementCollector(doc);
                    typeCollector.OfCategory(BuiltInCategory.OST_StructuralFraming).OfClass(typeof(FamilySymbol));
                    FamilySymbol myFS = null;
                    int n = 0;//按下拉框中的序号取类型（不同族可有同名类型）
                    foreach (Element typeElem in typeCollector)
                    {
                        // Keeps the type whose position equals SelectedIndex. For index 2, the
                        // third enumerated type is kept. An index of -1 or one past the end leaves
                        // myFS null.
                        if (n++ == ctWindow.comboBox_Beam.SelectedIndex)
                            myFS = typeElem as FamilySymbol;
                    }
                    // Elements whose type lookup failed are left unchanged.
                    if (myFS != null) (elem as FamilyInstance).Symbol = myFS;
                }

                thewindows.ProSet(45, true, "柱类型变更，请稍候......");
                foreach (Element elem in columnSelected)
                {
                    FilteredElementCollector typeCollector = new FilteredElementCollector(doc);
                    typeCollector.OfCategory(BuiltInCategory.OST_StructuralColumns).OfClass(typeof(FamilySymbol));
                    FamilySymbol myFS = null;
                    int n = 0;
                    foreach (Element typeElem in typeCollector)
                    {
                        if (n++ == ctWindow.comboBox_Column.SelectedIndex)
                            myFS = typeElem as FamilySymbol;
                    }
                    if (myFS != null) (elem as FamilyInstance).Symbol = myFS;
                }

                thewindows.ProSet(66, true, "墙类型变更，请稍候......");
                // Wall types come from every WallType in the document, matching the order used
                // when comboBox_Wall was filled.
                foreach (Element w in wallSelected)
                {
                    FilteredElementCollector typeCollector = new FilteredElementCollector(doc);
                    typeCollector.OfClass(typeof(WallType));
                    WallType newType = null;
                    int n = 0;
                    foreach (Element typeElem in typeCollector)
                    {
                        if (n++ == ctWindow.comboBox_Wall.SelectedIndex)
                            newType = typeElem as WallType;
                    }
                    // Assigning WallType switches the wall to the chosen type. A null lookup skips
                    // the wall.
                    if (newType != null) (w as Wall).WallType = newType;
                }

                thewindows.ProSet(77, true, "板类型变更，请稍候......");
                // Floors follow the same index lookup against every FloorType.
                foreach (Element elem in floorSelected)
                {
                    FilteredElementCollector typeCollector = new FilteredElementCollector(doc);
                    typeCollector.OfClass(typeof(FloorType));
                    FloorType newType = null;
                    int n = 0;
                    foreach (Element typeElem in typeCollector)
                    {
                        if (n++ == ctWindow.comboBox_Floor.SelectedIndex)
                            newType = typeElem as FloorType;
                    }
                    if (newType != null) (elem as Floor).FloorType = newType;
                }

                // Shown before Commit, which is where the model is regenerated and the
                // preprocessor handles warnings.
                thewindows.ProSet(88, true, "模型更新，请稍候......");

                // Commits this box's changes.
                tran.Commit();
                #endregion

                thewindows.ProSet(100, true, "类型变更操作完成......");
                thewindows.ProSet(0, true, "继续框选类型变更构件或按ESC退出......");
                // Clears the highlight set earlier, so the next box starts with an empty
                // selection.
                sel.SetElementIds(new List<ElementId> { });
                #endregion
            }
        }

        #region 如本插件有记录数据，则可用本方法获取记录数据用于处理
        /// <summary>
        /// 载入本插件相关信息的方法
        /// （当载入文件不存在时，返回构件类型选中模式写入的默认记录，选择操作的默认模式为选中仍在框选区域内的）
        /// （当选中构件类型文件不存在时，返回构件类型选中模式写入的默认记录，默认为框选的所有类型）
        /// （当操作模式文件不存在时，写入的默认记录，默认为选中构件包围盒含于框选区域内的）
        /// </summary>
        /// <param name="doc">当前激活的文档</param>
        /// <returns>返回构件类型选中模式、选中构件类型、操作模式等记录</returns>
        private List<string> ThisPlugInLoadComInfo(Document doc)
        {
            // Filled in a fixed order: four type flags, slot 4 and any further lines of the first
            // file, then exactly three entries from the second file. Execute indexes this list
            // from both ends.
            List<String> strInitialSet = new List<string>();

            //Revit的JS也是这样获取路径的；
            string dirNow = doc.PathName.Remove(doc.PathName.LastIndexOf("\\"));
            // The document path must contain a backslash. Otherwise LastIndexOf gives -1 and
            // Remove throws.
            string docTitle = null;
            // Cuts the title at its last ".rvt", so "Site.rvt" gives "Site" and files are looked
            // for in dirNow\Site[ProData].
            if (doc.Title.Contains(".rvt"))
            {
                docTitle = doc.Title.Remove(doc.Title.LastIndexOf(".rvt"));
            }
            else
            {
                docTitle = doc.Title;
            }
            //属性构件类型设置
            if (File.Exists(dirNow + "\\" + docTitle + "[ProData]\\PlugIn001001.dat"))
            {
                StreamReader streamRead = new StreamReader(dirNow + "\\" + docTitle + "[ProData]\\PlugIn001001.dat", Encoding.Default);
                // A type is enabled only when its line is exactly "1". Other text, or a missing
                // line, gives an empty slot.
                if (streamRead.ReadLine() == "1") { strInitialSet.Add("梁/"); }
                else { strInitialSet.Add(""); }
                if (streamRead.ReadLine() == "1") { strInitialSet.Add("柱/"); }
                else { strInitialSet.Add(""); }
                if (streamRead.ReadLine() == "1") { strInitialSet.Add("墙/"); }
                else { strInitialSet.Add(""); }
                if (streamRead.ReadLine() == "1") { strInitialSet.Add("板/"); }
                else { strInitialSet.Add(""); }
                string title = streamRead.ReadLine();
                // The marker FloorNum[0] leaves slot 4 empty, so Execute uses only the active
                // view's level. Any other fifth line fills slot 4, and every remaining line is
                // appended.
                if (title == "FloorNum[0]") { strInitialSet.Add(""); }
                else
                {
                    strInitialSet.Add(title);
                    title = "";
                    while (title != null)
                    {
                        title = streamRead.ReadLine();
                        if (title != null) { strInitialSet.Add(title); }
                    }
                }
                streamRead.Close();
                streamRead.Dispose();
            }
            else
            {
                // Without the first file, all four types are enabled and no level list is stored.
                strInitialSet.Add("梁/"); strInitialSet.Add("柱/"); strInitialSet.Add("墙/"); strInitialSet.Add("板/"); strInitialSet.Add("");
            }

            //属性定位选中方法
            if (File.Exists(dirNow + "\\" + docTitle + "[ProData]\\PlugIn006001.dat"))
            {
                StreamReader streamRead = new StreamReader(dirNow + "\\" + docTitle + "[ProData]\\PlugIn006001.dat", Encoding.Default);
                // The three lines become zUp, zMid and zDown in Execute. A missing line adds null,
                // which the later double.Parse rejects with an exception.
                strInitialSet.Add(streamRead.ReadLine());
                strInitialSet.Add(streamRead.ReadLine());
                strInitialSet.Add(streamRead.ReadLine());
                streamRead.Close();
                streamRead.Dispose();
            }
            else
            {
                // Without the second file, all three elevations are 0 mm.
                strInitialSet.Add("0"); strInitialSet.Add("0"); strInitialSet.Add("0");
            }
            return strInitialSet;
        }
        #endregion
    }
}

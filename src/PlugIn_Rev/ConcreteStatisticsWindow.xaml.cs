/*
 * Lets the user move Revit level names between two list boxes, then totals the concrete volume of
 * beams, columns, walls, floors and foundations on the levels in the right-hand list (listBox2),
 * split by element type. Before showing the window the caller fills levList, which stays the
 * master list. Every move between the lists ends in SortListboxItem, which rebuilds a list from
 * levList in elevation order. On load, the names saved last time are moved into listBox2. Clicking
 * OK first saves listBox2 next to the project file, then runs the collectors per level and checked
 * category and writes a text report to textBox.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using Autodesk.Revit.DB;

namespace PlugIn_Rev
{
    /// <summary>
    /// ConcreteStatisticsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConcreteStatisticsWindow : Window
    {
        //Revit文档
        private Document doc;
        //对话框打开修改判定
        public int flag = 0;

        //标高列表
        public List<Level> levList = new List<Level>();

        //标志，指明当前是否处于鼠标多选模式
        private bool inMouseSelectionMode = false;
        //保存多选项目的列表
        private List<ListBoxItem> selectedItems = new List<ListBoxItem>();

        //构造函数
        public ConcreteStatisticsWindow(Document revitdoc)
        {
            // The Revit document is kept for the whole window's life: it supplies the active view
            // on load, the project path and title for the save file, and the document the element
            // collectors query.
            doc = revitdoc;
            this.InitializeComponent();
        }

        //排序Listbox选项
        private void SortListboxItem(ListBox listbox)
        {
            // Works from a copy of levList, so the master list is never changed; only the box's
            // contents are rebuilt.
            List<Level> qList = new List<Level>(levList.ToArray());

            for (int i = qList.Count-1; i >= 0; i--)
            {
                // Levels whose names are not in the box are dropped, going backwards so removal
                // does not shift unvisited indices; a box entry that matches no level name is lost
                // in the rebuild.
                if (!listbox.Items.Contains(qList[i].Name))
                {
                    qList.Remove(qList[i]);
                }
            }

            // Sorts by the level's Elevation value, lowest first: levels at elevations 8.0 and 0.0
            // come out with the 0.0 level on top, whatever their old order.
            qList.Sort(delegate(Level a, Level b) { return a.Elevation.CompareTo(b.Elevation); });

            // The box is cleared and refilled only with names from levList, so it ends up as
            // strings in elevation order.
            listbox.Items.Clear();

            foreach (Level q in qList)
            {
                listbox.Items.Add(q.Name);
            }            
        }

        //取消
        private void button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // flag is reset to 0 when the dialog is cancelled; it is public, so code outside this
            // window can read it.
            flag = 0;
            this.Close();
        }

        //listBox右移所选选项
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Goes from last to first because removing an item from listBox1 also removes it from
            // its SelectedItems, which would shift later indices if the loop ran forwards.
            for (int i = listBox1.SelectedItems.Count - 1; i >= 0; i--)
            {
                listBox2.Items.Insert(0, listBox1.SelectedItems[i]);
                listBox1.Items.Remove(listBox1.SelectedItems[i]);
            }
            // Insertion position does not matter, since the target box is rebuilt in elevation
            // order straight after.
            SortListboxItem(listBox2);
        }

        //listBox左移所选选项
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            for (int i = listBox2.SelectedItems.Count - 1; i >= 0; i--)
            {
                listBox1.Items.Insert(0, listBox2.SelectedItems[i]);
                listBox2.Items.Remove(listBox2.SelectedItems[i]);
            }
            SortListboxItem(listBox1);
        }

        //listBox整体右移
        private void button3_Click(object sender, RoutedEventArgs e)
        {
            // Moves every item, selected or not; going backwards keeps the indices of the items
            // still to move valid while listBox1 shrinks.
            for (int i = listBox1.Items.Count - 1; i >= 0; i--)
            {
                listBox2.Items.Add(listBox1.Items[i]);
                listBox1.Items.Remove(listBox1.Items[i]);
            }
            SortListboxItem(listBox2);
        }

        //listBox整体左移
        private void button4_Click(object sender, RoutedEventArgs e)
        {
            // Mirror of the move-all-right handler, with listBox1 as the target and sorted
            // afterwards.
            for (int i = listBox2.Items.Count - 1; i >= 0; i--)
            {
                listBox1.Items.Add(listBox2.Items[i]);
                listBox2.Items.Remove(listBox2.Items[i]);
            }
            SortListboxItem(listBox1);
        }

        //窗口加载预操作
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //添加标高表
            foreach (Level q in levList)
                listBox1.Items.Add(q.Name);
            // Must run after listBox1 has been filled, because loading removes each saved name
            // from listBox1 while adding it to listBox2.
            PlugIn005001LoadComInfo();

            //选中活动标高
            Level ActiveLevel = doc.ActiveView.GenLevel;

            // A view with no generating level gives null, and then nothing is selected; otherwise
            // the active level is selected in whichever box now holds it, and that box gets focus.
            if (ActiveLevel != null)
            {
                if (listBox1.Items.Contains(ActiveLevel.Name))
                {
                    listBox1.Focus();
                    listBox1.SelectedItem = ActiveLevel.Name;
                }
                else if (listBox2.Items.Contains(ActiveLevel.Name))
                {
                    listBox2.Focus();
                    listBox2.SelectedItem = ActiveLevel.Name;
                }
            }
        }

        #region >>实现鼠标单击拖选批量选项
        //>>实现鼠标多选        
        //按下鼠标左键，进入鼠标多选模式
        private void listBox1_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //清空之前选中的内容
            if (selectedItems.Count != 0)
            {
                // Items dragged over in the last gesture keep highlight colours set directly on
                // them, so ClearValue puts back their default brushes before a new gesture starts.
                foreach (ListBoxItem item in selectedItems)
                {
                    item.ClearValue(ListBoxItem.BackgroundProperty);
                    item.ClearValue(ListBoxItem.ForegroundProperty);
                }
                selectedItems.Clear();
            }

            // This flag and the selectedItems list are shared by the handlers of listBox1,
            // listBox2 and listBox3, so only one drag gesture is tracked at a time.
            inMouseSelectionMode = true;
        }

        //释放鼠标左键，进入普通模式
        private void listBox1_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Leaves drag mode, but the dragged items keep their highlight until the next
            // left-button press clears it.
            inMouseSelectionMode = false;

            //选择多项
            if (listBox1.SelectedIndex != -1 && selectedItems.Count != 0 && selectedItems.Count != 1)
            {
                // A range is built only when at least two items were dragged over and the box has
                // a selection; a plain click leaves the normal selection as it is.
                int indexMax = -1;
                int indexMin = listBox1.Items.Count;
                foreach (ListBoxItem _item in selectedItems)
                {
                    if (listBox1.Items.IndexOf(_item.Content) > indexMax)
                        indexMax = listBox1.Items.IndexOf(_item.Content);
                    if (listBox1.Items.IndexOf(_item.Content) < indexMin)
                        indexMin = listBox1.Items.IndexOf(_item.Content);
                }

                // The clicked item is included in the range too: dragged items at indices 2, 3 and
                // 4 with SelectedIndex 1 give the range 1 to 4.
                if (listBox1.SelectedIndex > indexMax)
                    indexMax = listBox1.SelectedIndex;
                if (listBox1.SelectedIndex < indexMin)
                    indexMin = listBox1.SelectedIndex;

                listBox1.SelectedItems.Clear();

                // Every index between the extremes is selected, so items the mouse skipped inside
                // the range are selected as well.
                for (int i = indexMin; i <= indexMax; i++)                
                    listBox1.SelectedItems.Add(listBox1.Items[i]);   
            }        
        }

        //在鼠标多选模式中设置选中的项
        private void listBox1_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Acts only when the event is raised by a ListBoxItem; any other sender gives null and
            // is ignored.
            ListBoxItem item = sender as ListBoxItem;
            if (item != null && inMouseSelectionMode && e.LeftButton == MouseButtonState.Pressed)
            {
                item.Background = System.Windows.SystemColors.HighlightBrush;
                item.Foreground = System.Windows.SystemColors.HighlightTextBrush;

                // The Contains check stops an item from being added once for each mouse-move event
                // while the pointer stays over it.
                if (!selectedItems.Contains(item))
                    selectedItems.Add(item);
            }
        }
        #endregion
        
        //双击添加或移除标高名称
        private void listBox1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click moves only the current SelectedItem, then the target box is rebuilt
            // in elevation order.
            listBox2.Items.Add(listBox1.SelectedItem);
            listBox1.Items.Remove(listBox1.SelectedItem);
            SortListboxItem(listBox2);
        }

        //双击添加或移除标高名称互逆
        private void listBox2_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            listBox1.Items.Add(listBox2.SelectedItem);
            listBox2.Items.Remove(listBox2.SelectedItem);
            SortListboxItem(listBox1);
        }

        //确定
        private void button_OK_Click(object sender, RoutedEventArgs e)
        {                        
            // The level choice is written to disk before the statistics run, so it is saved even
            // if the calculation below throws.
            PlugIn005001SaveComInfo();
            //创建插件数学方法类
            PlugInMethod PlugIn_Math = new PlugInMethod();

           // The report has three parts in this order: a scope line, the totals block (stat1) and
           // the by-type block (stat2 with its five category sections).
           string stat0 = @"统计范围:所选标高，单位：立方米(m^3)" + "\r\n";
           string stat1 = @"===========↓ 合计 ↓===========" + "\r\n";

            double beam=0;
            double column=0;
            double wall=0;
            double floor=0;
            double fundation=0;

            string stat2 = @"==========↓ 分类统计 ↓=========" + "\r\n";
            string stat2_1 = @"梁 :" + "\r\n";
            string stat2_2 = @"柱 :" + "\r\n";
            string stat2_3 = @"墙 :" + "\r\n";
            string stat2_4 = @"楼板 :" + "\r\n";
            string stat2_5 = @"基础 :" + "\r\n";

            //定义实体列表
            List<FamilyInstance> BeamList = new List<FamilyInstance>();
            List<FamilyInstance> ColumnList = new List<FamilyInstance>();
            List<Wall> WallList = new List<Wall>();
            List<Floor> FloorList = new List<Floor>();
            List<FamilyInstance> FundationList = new List<FamilyInstance>();

            List<Level> OKlevList = new List<Level>();

            //遍历所有标高   
            foreach (Level lev in this.levList)
            {
                // Levels are matched by name, so listBox2 entries choose levels from levList; a
                // name that matches no level adds nothing.
                if (listBox2.Items.Contains(lev.Name))
                    OKlevList.Add(lev);
            }

            // For each chosen level, only the categories whose check box is ticked are queried; an
            // unticked category keeps a total of 0 and still shows as 0 in the report.
            foreach (Level lev in OKlevList)
            {
                if (checkBox_L.IsChecked == true)
                {

                    FilteredElementCollector BeamCollector = PlugIn_Math.GetBeamCollectorByLevel_Rev(doc, lev);
                    foreach (Element elem in BeamCollector)
                    {
                        // HOST_VOLUME_COMPUTED is summed as the raw internal value, and each
                        // element is also kept in a list so it can be grouped by type below.
                        Parameter temppara = elem.get_Parameter(BuiltInParameter.HOST_VOLUME_COMPUTED);
                        beam = beam + temppara.AsDouble();
                        BeamList.Add(elem as FamilyInstance);
                    }
                }

                if (checkBox_Z.IsChecked == true)
                {

                    FilteredElementCollector ColumnCollector = PlugIn_Math.GetColumnCollectorByLevel_Rev(doc, lev);
                    foreach (Element elem in ColumnCollector)
                    {
                        Parameter temppara = elem.get_Parameter(BuiltInParameter.HOST_VOLUME_COMPUTED);
                        column = column + temppara.AsDouble();
                        ColumnList.Add(elem as FamilyInstance);
                    }
                }

                if (checkBox_Q.IsChecked == true)
                {

                    FilteredElementCollector WallCollector = PlugIn_Math.GetWallCollectorByLevel_Rev(doc, lev);
                    foreach (Element elem in WallCollector)
                    {
                        Parameter temppara = elem.get_Parameter(BuiltInParameter.HOST_VOLUME_COMPUTED);
                        wall = wall + temppara.AsDouble();
                        WallList.Add(elem as Wall);
                    }
                }

                if (checkBox_B.IsChecked == true)
                {
                    FilteredElementCollector FloorCollector = PlugIn_Math.GetFloorCollectorByLevel_Rev(doc, lev);
                    foreach (Element elem in FloorCollector)
                    {
                        Parameter temppara = elem.get_Parameter(BuiltInParameter.HOST_VOLUME_COMPUTED);
                        floor = floor + temppara.AsDouble();
                        FloorList.Add(elem as Floor);
                    }
                }

                if (checkBox_JC.IsChecked == true)
                {
                    FilteredElementCollector FoundationCollector = PlugIn_Math.GetFoundationCollectorByLevel_Rev(doc, lev);
                    foreach (Element elem in FoundationCollector)
                    {
                        Parameter temppara = elem.get_Parameter(BuiltInParameter.HOST_VOLUME_COMPUTED);
                        fundation = fundation + temppara.AsDouble();
                        FundationList.Add(elem as FamilyInstance);
                    }
                }
            }

            //将不同集合中的所有体积转换为立方米
            beam = Math.Round((beam / 3.2808398950131235d / 3.2808398950131235d / 3.2808398950131235d), 3);

            // Revit holds volume internally in cubic feet, so each total is divided three times by
            // feet per metre (about 35.31 overall) and rounded to three decimals: 35.3147 cubic
            // feet becomes 1.0 cubic metre; the other totals follow the same steps.
            column = Math.Round((column / 3.2808398950131235d / 3.2808398950131235d / 3.2808398950131235d), 3);

            wall = Math.Round((wall / 3.2808398950131235d / 3.2808398950131235d / 3.2808398950131235d), 3);

            floor = Math.Round((floor / 3.2808398950131235d / 3.2808398950131235d / 3.2808398950131235d), 3);

            fundation = Math.Round((fundation / 3.2808398950131235d / 3.2808398950131235d / 3.2808398950131235d), 3);

            // The five totals are always written in the same order, whichever check boxes were
            // ticked.
            stat1 = stat1 + "梁：" + beam.ToString() + "\r\n";
            stat1 = stat1 + "柱：" + column.ToString() + "\r\n";
            stat1 = stat1 + "墙：" + wall.ToString() + "\r\n";
            stat1 = stat1 + "楼板：" + floor.ToString() + "\r\n";
            stat1 = stat1 + "基础：" + fundation.ToString() + "\r\n";

            //构建类型集合
            List<FamilySymbol> BeamTypeList = new List<FamilySymbol>();
            List<FamilySymbol> ColumnTypeList = new List<FamilySymbol>();
            List<WallType> WallTypeList = new List<WallType>();
            List<FloorType> FloorTypeList = new List<FloorType>();
            List<FamilySymbol> FundationTypeList = new List<FamilySymbol>();

            // Builds a list of distinct types by name: an instance's symbol is added only if no
            // symbol with the same Name is already listed, so two families with equally named
            // types share one row.
            foreach (FamilyInstance BRM in BeamList)
            {
                //构建临时整数
                int signal = 0;
                foreach (FamilySymbol BRMtype in BeamTypeList)
                {
                    // The loop does not stop at the first match; signal just stays 1 once any name
                    // matches.
                    if (BRMtype.Name == BRM.Symbol.Name)
                        signal = 1;
                }
                if (signal == 0)
                    BeamTypeList.Add(BRM.Symbol);
            }

            foreach (FamilyInstance CLM in ColumnList)
            {
                int signal = 0;
                foreach (FamilySymbol CLMtype in ColumnTypeList)
                {
                    if (CLMtype.Name == CLM.Symbol.Name)
                        signal = 1;
                }
                if (signal == 0)
                    ColumnTypeList.Add(CLM.Symbol);
            }

            foreach (Wall WAL in WallList)
            {
                int signal = 0;
                foreach (WallType WALtype in WallTypeList)
                {
                    if (WALtype.Name == WAL.WallType.Name)
                        signal = 1;
                }
                if (signal == 0)
                    WallTypeList.Add(WAL.WallType);
            }

            foreach (Floor FLO in FloorList)
            {
                int signal = 0;
                foreach (FloorType FLOtype in FloorTypeList)
                {
                    if (FLOtype.Name == FLO.FloorType.Name)
                        signal = 1;
                }
                if (signal == 0)
                    FloorTypeList.Add(FLO.FloorType);
            }

            foreach (FamilyInstance FUM in FundationList)
            {
                int signal = 0;
                foreach (FamilySymbol FUMtype in FundationTypeList)
                {
                    if (FUMtype.Name == FUM.Symbol.Name)
                        signal = 1;
                }
                if (signal == 0)
                    FundationTypeList.Add(FUM.Symbol);
            }

            //构建统计列表
            //梁            
            foreach (FamilySymbol BRMtype in BeamTypeList)
            {
                // For each distinct type name, the raw volumes of all instances with that name are
                // summed again from the element list.
                double BRMvolume=0;
                foreach (FamilyInstance BRM in BeamList)
                {
                    if (BRM.Symbol.Name == BRMtype.Name)
                    {
                        Parameter temppara=BRM.get_Parameter(BuiltInParameter.HOST_VOLUME_COMPUTED);
                        BRMvolume = BRMvolume + temppara.AsDouble();
                    }
                }

                // Each type is converted and rounded on its own, so the rows in a category may
                // differ slightly from its rounded total; for example, 0.0004 and 0.0004 each
                // round to 0, while the total of 0.0008 rounds to 0.001.
                BRMvolume = Math.Round(BRMvolume / 3.2808398950131235d / 3.2808398950131235d / 3.2808398950131235d, 3);
                stat2_1 = stat2_1 + "   " + BRMtype.Name + " : " + BRMvolume.ToString() + "\r\n";
            }

            //柱
            foreach (FamilySymbol CLMtype in ColumnTypeList)
            {
                double CLMvolume = 0;
                foreach (FamilyInstance CLM in ColumnList)
                {
                    if (CLM.Symbol.Name == CLMtype.Name)
                    {
                        Parameter temppara=CLM.get_Parameter(BuiltInParameter.HOST_VOLUME_COMPUTED);
                        CLMvolume = CLMvolume + temppara.AsDouble();
                    }
                }

                CLMvolume = Math.Round(CLMvolume / 3.2808398950131235d / 3.2808398950131235d / 3.2808398950131235d, 3);
                stat2_2 = stat2_2 + "   " + CLMtype.Name + " : " + CLMvolume.ToString() + "\r\n";
            }

            //墙
            foreach (WallType WALtype in WallTypeList)
            {
                double WALvolume = 0;
                foreach (Wall WAL in WallList)
                {
                    if (WAL.WallType.Name == WALtype.Name)
                    {
                        Parameter temppara=WAL.get_Parameter(BuiltInParameter.HOST_VOLUME_COMPUTED);
                        WALvolume = WALvolume + temppara.AsDouble();
                    }
                }

                WALvolume = Math.Round(WALvolume / 3.2808398950131235d / 3.2808398950131235d / 3.2808398950131235d, 3);
                stat2_3 = stat2_3 + "   " + WALtype.Name + " : " + WALvolume.ToString() + "\r\n";
            }

            //楼板
            foreach (FloorType FLOtype in FloorTypeList)
            {
                double FLOvlume=0;
                foreach (Floor FLO in FloorList)
                {
                    if (FLO.FloorType.Name == FLOtype.Name)
                    {
                        Parameter temppara=FLO.get_Parameter(BuiltInParameter.HOST_VOLUME_COMPUTED);
                        FLOvlume = FLOvlume + temppara.AsDouble();
                    }
                }

                FLOvlume = Math.Round(FLOvlume / 3.2808398950131235d / 3.2808398950131235d / 3.2808398950131235d, 3);
                stat2_4 = stat2_4 + "   " + FLOtype.Name + " : " + FLOvlume.ToString() + "\r\n";
            }

            //基础
            foreach (FamilySymbol FUMtype in FundationTypeList)
            {
                double FUMvolume = 0;
                foreach (FamilyInstance FUM in FundationList)
                {
                    if (FUM.Symbol.Name == FUMtype.Name)
                    {
                        Parameter temppara=FUM.get_Parameter(BuiltInParameter.HOST_VOLUME_COMPUTED);
                        FUMvolume = FUMvolume + temppara.AsDouble();
                    }
                }

                FUMvolume = Math.Round(FUMvolume / 3.2808398950131235d / 3.2808398950131235d / 3.2808398950131235d, 3);
                stat2_5 = stat2_5 + "   " + FUMtype.Name + " : " + FUMvolume.ToString() + "\r\n";
            }

            // Category sections are joined in a fixed order; a section with no types found still
            // shows its header line.
            stat2 =stat2+ stat2_1+stat2_2+stat2_3+stat2_4+stat2_5;

            string statistics = stat0 + stat1 + stat2;

            // The report replaces any earlier text in textBox, so pressing OK again recalculates
            // with the current boxes and check boxes.
            textBox.Text = statistics;

        }

        //实现鼠标多选   
        //按下鼠标左键，进入鼠标多选模式
        private void listBox2_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //清空之前选中的内容
            if (selectedItems.Count != 0)
            {
                foreach (ListBoxItem item in selectedItems)
                {
                    item.ClearValue(ListBoxItem.BackgroundProperty);
                    item.ClearValue(ListBoxItem.ForegroundProperty);
                }
                selectedItems.Clear();
            }

            inMouseSelectionMode = true;
        }

        //在鼠标多选模式中设置选中的项
        private void listBox2_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            ListBoxItem item = sender as ListBoxItem;
            if (item != null && inMouseSelectionMode && e.LeftButton == MouseButtonState.Pressed)
            {
                item.Background = System.Windows.SystemColors.HighlightBrush;
                item.Foreground = System.Windows.SystemColors.HighlightTextBrush;

                if (!selectedItems.Contains(item))
                    selectedItems.Add(item);
            }
        }

        //释放鼠标左键，进入普通模式
        private void listBox2_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            inMouseSelectionMode = false;
            
            //选择多项
            if (listBox2.SelectedIndex != -1 && selectedItems.Count != 0 && selectedItems.Count != 1)
            {
                int indexMax = -1;
                int indexMin = listBox2.Items.Count;
                foreach (ListBoxItem _item in selectedItems)
                {
                    if (listBox2.Items.IndexOf(_item.Content) > indexMax)
                        indexMax = listBox2.Items.IndexOf(_item.Content);
                    if (listBox2.Items.IndexOf(_item.Content) < indexMin)
                        indexMin = listBox2.Items.IndexOf(_item.Content);
                }

                if (listBox2.SelectedIndex > indexMax)
                    indexMax = listBox2.SelectedIndex;
                if (listBox2.SelectedIndex < indexMin)
                    indexMin = listBox2.SelectedIndex;

                listBox2.SelectedItems.Clear();

                for (int i = indexMin; i <= indexMax; i++)               
                    listBox2.SelectedItems.Add(listBox2.Items[i]);                
            }            
        }

        //鼠标多选中实现listbox3的选中属性
        private void listBox3_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            ListBoxItem item = sender as ListBoxItem;
            if (item != null && inMouseSelectionMode && e.LeftButton == MouseButtonState.Pressed)
            {
                item.Background = System.Windows.SystemColors.HighlightBrush;
                item.Foreground = System.Windows.SystemColors.HighlightTextBrush;

                if (!selectedItems.Contains(item))
                    selectedItems.Add(item);
            }
        }

        //保存标高相关信息
        private void PlugIn005001SaveComInfo()
        {

            //获取保存文件的路径
            string filePath = doc.PathName.Remove(doc.PathName.LastIndexOf(@"\"));

            //读取项目名称
            string projectName = null;
            // The project name is the title with the text from the last ".rvt" onward removed,
            // e.g. "Tower.rvt" gives "Tower"; the data folder is named "Tower[ProData]" beside the
            // project file.
            if (doc.Title.Contains(@".rvt"))
                projectName = doc.Title.Remove(doc.Title.LastIndexOf(@".rvt"));
            else
                projectName = doc.Title;

            //创建文件夹
            PlugInCommonTool.CreateFolder(filePath + @"\" + projectName + @"[ProData]");

            //创建文件流
            FileStream fs = File.Create(filePath + @"\" + projectName + @"[ProData]" + @"\" + @"PlugIn005001.dat");

            // File.Create overwrites any earlier file, so the file always holds exactly the
            // current contents of listBox2.
            StreamWriter sw = new StreamWriter(fs, Encoding.Default);

            //处理标识符
            sw.Write(@"FloorNum[" + listBox2.Items.Count.ToString() + @"]" + "\r\n");

            //保存行信息
            foreach (Object o in listBox2.Items)
            {
                //按行处理
                String output = o as String;
                // Format: a header line "FloorNum[n]" with the item count, then one level name per
                // line, each ending in CRLF.
                sw.Write(output + "\r\n");
            }

            //关闭写入流
            sw.Close();

            //关闭文件流
            fs.Close();
        }

        //加载标高相关信息
        private void PlugIn005001LoadComInfo()
        {
            //获取保存文件的路径
            string filePath = doc.PathName.Remove(doc.PathName.LastIndexOf(@"\"));

            //读取项目名称
            string projectName = null;
            // The path and name are worked out the same way as when saving, so both methods use
            // the same file.
            if (doc.Title.Contains(@".rvt"))
                projectName = doc.Title.Remove(doc.Title.LastIndexOf(@".rvt"));
            else
                projectName = doc.Title;

            // If there is no saved file, both boxes stay as filled from levList.
            if (File.Exists(filePath + @"\" + projectName + @"[ProData]" + @"\" + @"PlugIn005001.dat"))
            {
                //读取流
                StreamReader sr = new StreamReader(filePath + @"\" + projectName + @"[ProData]" + @"\" + @"PlugIn005001.dat", Encoding.Default);
                //读取头文件
                String firstline = sr.ReadLine();
                //判断数据是否为空
                if (firstline == @"FloorNum[0]")
                {
                    // A header of FloorNum[0] means nothing was saved; for any other header the
                    // count is not read, and every following line is taken as a name.
                    sr.Close();
                    sr.Dispose();
                }
                else
                {                                    
                    // Starts as an empty string rather than null so the loop body runs at least
                    // once; ReadLine returns null at the end of the file, which ends the loop.
                    String tempLine = @"";
                    while (tempLine != null)
                    {
                        tempLine = sr.ReadLine();
                     
                        if (tempLine != null)
                        {                                                      
                            // A saved name is added to listBox2 even if listBox1 has no such
                            // entry, for example when the level was renamed; the next
                            // SortListboxItem on listBox2 drops any name that matches no level.
                            listBox2.Items.Add(tempLine);
                            listBox1.Items.Remove(tempLine);
                        }
                    }
                    sr.Close();
                    sr.Dispose();
                }
            }
        }

        //全选
        private void button_ChooseAll_Click(object sender, RoutedEventArgs e)
        {
            // Ticks all five categories; only the check box states change, and nothing is counted
            // until OK is pressed.
            checkBox_L.IsChecked = true;
            checkBox_Z.IsChecked=true;
            checkBox_Q.IsChecked = true;
            checkBox_B.IsChecked = true;
            checkBox_JC.IsChecked = true;
        }

        //全不选
        private void button_ChooseNone_Click(object sender, RoutedEventArgs e)
        {
            checkBox_L.IsChecked = false;
            checkBox_Z.IsChecked = false;
            checkBox_Q.IsChecked = false;
            checkBox_B.IsChecked = false;
            checkBox_JC.IsChecked = false;
        }        
    }
}

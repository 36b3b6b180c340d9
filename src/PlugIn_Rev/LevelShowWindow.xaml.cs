/*
 * Dialog for choosing levels: listBox1 holds the names of levels not chosen and listBox2 the
 * chosen ones, and moves between them go through buttons or double-clicks. After every move the
 * receiving list is rebuilt in elevation order from levList. The caller must fill levList before
 * the window loads, because Window_Loaded fills listBox1 from it. Loading then restores the four
 * checkboxes and listBox2 from a data file beside the project, and OK writes them back. The
 * drag-select handlers of both lists share inMouseSelectionMode and selectedItems to turn a drag
 * into a contiguous range selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using System.IO;

using Autodesk.Revit.DB;

namespace PlugIn_Rev
{
    /// <summary>
    /// LevelShowWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LevelShowWindow
    {
        /// <summary>
        /// Used for the active view's level and for the project path and title that locate the data
        /// file.
        /// </summary>
        Document doc;
        public LevelShowWindow(Document revitdoc)
        {
            doc = revitdoc;
            InitializeComponent();
        }

        /// <summary>
        /// Source of both the names shown and their sort order; list items are plain name strings
        /// matched back to these levels by Name.
        /// </summary>
        public List<Level> levList = new List<Level>();

        //窗口排序属性
        private void SortListboxItem(ListBox listbox)
        {
            //保存排序好的名称
            List<Level> listTemp = new List<Level>(levList.ToArray());
            //创建临时List用于保存当前listBox的item,然后排序
            for (int i = listTemp.Count - 1; i >= 0; i--)
            {
                // Keeps only levels whose name is in this listbox, walking backwards so that
                // Remove does not shift the entries still to be checked.
                if (!listbox.Items.Contains(listTemp[i].Name))
                    listTemp.Remove(listTemp[i]);
            }
            // Ascending elevation, e.g. levels at -3.0, 0.0 and 3.6 are listed in that order
            // whatever order they were moved in.
            listTemp.Sort(delegate (Level a, Level b) { return a.Elevation.CompareTo(b.Elevation); });//按标高排序
            // The listbox is rebuilt from levList only, so any item that does not match a level
            // name is dropped here.
            listbox.Items.Clear();//清空原listbox的item
            foreach (Level lev in listTemp)     //赋值
            {
                listbox.Items.Add(lev.Name);
            }
        }

        private void button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
     
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Runs from the last selected item to the first because removing an item from listBox1
            // also removes it from SelectedItems. Insert position does not matter, since the list
            // is sorted afterwards.
            for (int i = listBox1.SelectedItems.Count - 1; i >= 0; i--)
            {
                listBox2.Items.Insert(0, listBox1.SelectedItems[i]);
                listBox1.Items.Remove(listBox1.SelectedItems[i]);
            }
            SortListboxItem(listBox2);
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            for (int i = listBox2.SelectedItems.Count - 1; i >= 0; i--)
            {
                listBox1.Items.Insert(0, listBox2.SelectedItems[i]);
                listBox2.Items.Remove(listBox2.SelectedItems[i]);
            }
            SortListboxItem(listBox1);
        }

        //全部转移
        private void button3_Click(object sender, RoutedEventArgs e)
        {
            // Walks backwards so that each Remove does not shift the indexes still to be read.
            for (int i = listBox1.Items.Count - 1; i >= 0; i--)
            {
                listBox2.Items.Add(listBox1.Items[i]);
                listBox1.Items.Remove(listBox1.Items[i]);
            }
            SortListboxItem(listBox2);
        }

        private void button4_Click(object sender, RoutedEventArgs e)
        {
            for (int i = listBox2.Items.Count - 1; i >= 0; i--)
            {
                listBox1.Items.Add(listBox2.Items[i]);
                listBox2.Items.Remove(listBox2.Items[i]);
            }
            SortListboxItem(listBox1);
        }

        /// <summary>
        /// Order matters: listBox1 must hold every level before loading, because loading moves
        /// saved names out of listBox1 into listBox2.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //添加标高名称赋值给listBox1
            foreach (Level lev in levList)
                this.listBox1.Items.Add(lev.Name);
            //加载保存信息
            PlugIn001001LoadComInfo();

            // GenLevel is null for views without an associated level, and then no default
            // selection is made.
            Autodesk.Revit.DB.Level viewLev = doc.ActiveView.GenLevel;
            //设置默认光标定位为活动视图所在标高
            if (viewLev != null)
            {
                if (listBox1.Items.Contains(viewLev.Name))
                {
                    listBox1.Focus();
                    listBox1.SelectedItem = viewLev.Name;
                }
                else if (listBox2.Items.Contains(viewLev.Name))
                {
                    listBox2.Focus();
                    listBox2.SelectedItem = viewLev.Name;
                }
            }
        }

        //框选功能的实现
        Boolean inMouseSelectionMode = false;
        /// <summary>
        /// Item containers highlighted during the current drag. The list is shared by the handlers
        /// of both listboxes and is reset at each new left press.
        /// </summary>
        List<ListBoxItem> selectedItems = new List<ListBoxItem>();

        /// <summary>
        /// ClearValue removes the manual highlight from the previous drag so those items fall back
        /// to their normal look, then drag mode starts.
        /// </summary>
        private void listBox1_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            foreach (ListBoxItem itemS in selectedItems)
            {
                itemS.ClearValue(ListBoxItem.BackgroundProperty);
                itemS.ClearValue(System.Windows.Documents.TextElement.ForegroundProperty);
            }
            selectedItems.Clear();
            inMouseSelectionMode = true;
        }
        private void listBox1_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            inMouseSelectionMode = false;
            // A range is applied only when at least two items were dragged over and there is a
            // selection, so a plain click keeps normal ListBox behaviour.
            if (this.listBox1.SelectedIndex != -1 && selectedItems.Count > 0 && selectedItems.Count != 1)
            {
                // The range spans the dragged items and the current SelectedIndex. For example,
                // dragged items at indexes 2, 3 and 5 with SelectedIndex 1 give min 1 and max 5,
                // and items 1 to 5 are selected.
                int max = -1;
                int min = this.listBox1.Items.Count;
                foreach (ListBoxItem s in selectedItems)//获取选中范围
                {
                    if (this.listBox1.Items.IndexOf(s.Content) > max)
                        max = this.listBox1.Items.IndexOf(s.Content);
                    if (this.listBox1.Items.IndexOf(s.Content) < min)
                        min = this.listBox1.Items.IndexOf(s.Content);
                }
                if (this.listBox1.SelectedIndex > max)
                    max = this.listBox1.SelectedIndex;
                if (this.listBox1.SelectedIndex < min)
                    min = this.listBox1.SelectedIndex;
                listBox1.SelectedItems.Clear();
                for (int i = min; i <= max; i++) listBox1.SelectedItems.Add(listBox1.Items[i]);
            }
        }
        private void listBox1_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // The cast gives null unless the event came from a ListBoxItem, and then nothing is
            // highlighted.
            ListBoxItem item = sender as ListBoxItem;
            // Highlights only while a drag started in a listbox press is still under way with the
            // left button held. Contains prevents adding the same container twice.
            if (item != null && this.inMouseSelectionMode && e.LeftButton == MouseButtonState.Pressed)
            {
                item.Background = SystemColors.HighlightBrush;
                item.SetValue(System.Windows.Documents.TextElement.ForegroundProperty, SystemColors.HighlightTextBrush);
                if (!selectedItems.Contains(item))
                    selectedItems.Add(item);
            }
        }

        //双击改变数据位
        private void listBox1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Moves the single SelectedItem, not a multi-selection.
            listBox2.Items.Add(listBox1.SelectedItem);
            listBox1.Items.Remove(listBox1.SelectedItem);
            SortListboxItem(listBox2);
        }
        private void listBox2_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            listBox1.Items.Add(listBox2.SelectedItem);
            listBox2.Items.Remove(listBox2.SelectedItem);
            SortListboxItem(listBox1);
        }

        /// <summary>
        /// Only OK persists; Cancel closes without writing, so changes made in the dialog are not
        /// saved.
        /// </summary>
        private void button_OK_Click(object sender, RoutedEventArgs e)
        {
            PlugIn001001SaveComInfo();
            this.Close();
        }

        private void listBox2_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            foreach (ListBoxItem itemS in selectedItems)
            {
                itemS.ClearValue(ListBoxItem.BackgroundProperty);
                itemS.ClearValue(System.Windows.Documents.TextElement.ForegroundProperty);
            }
            selectedItems.Clear();
            inMouseSelectionMode = true;
        }

        private void listBox2_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            ListBoxItem item = sender as ListBoxItem;
            if (item != null && this.inMouseSelectionMode && e.LeftButton == MouseButtonState.Pressed)
            {
                item.Background = SystemColors.HighlightBrush;
                item.SetValue(System.Windows.Documents.TextElement.ForegroundProperty, SystemColors.HighlightTextBrush);
                if (!selectedItems.Contains(item))
                    selectedItems.Add(item);
            }
        }

        private void listBox2_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            inMouseSelectionMode = false;
            if (this.listBox2.SelectedIndex != -1 && selectedItems.Count > 0 && selectedItems.Count != 1)
            {
                int max = -1;
                int min = this.listBox2.Items.Count;
                foreach (ListBoxItem s in selectedItems)//获取选中范围
                {
                    if (this.listBox2.Items.IndexOf(s.Content) > max)
                        max = this.listBox2.Items.IndexOf(s.Content);
                    if (this.listBox2.Items.IndexOf(s.Content) < min)
                        min = this.listBox2.Items.IndexOf(s.Content);
                }
                if (this.listBox2.SelectedIndex > max)
                    max = this.listBox2.SelectedIndex;
                if (this.listBox2.SelectedIndex < min)
                    min = this.listBox2.SelectedIndex;
                listBox2.SelectedItems.Clear();
                for (int i = min; i <= max; i++) listBox2.SelectedItems.Add(listBox2.Items[i]);
            }
        }


        //数据存储处理
        private void PlugIn001001SaveComInfo() 
        {
            //拼接文件名：模板名称
            string fileDir = doc.PathName.Remove(doc.PathName.LastIndexOf("\\"));
            // The file name is the title cut at its last ".rvt". For example, "Tower.rvt" in
            // folder D gives D\Tower[ProData]\PlugIn001001.dat.
            string fileName = null;
            if (doc.Title.Contains(".rvt"))
            {
                fileName = doc.Title.Remove(doc.Title.LastIndexOf(".rvt"));
            }
            else
            {
                fileName = doc.Title;
            }

            // Called before File.Create, which fails if the target folder does not exist.
            PlugInCommonTool.CreateFolder(fileDir + "\\" + fileName + "[ProData]");
            // File.Create overwrites any earlier file, so each save replaces the whole record.
            FileStream fs = File.Create(fileDir + "\\" + fileName + "[ProData]" + @"\PlugIn001001.dat");
            StreamWriter sw = new StreamWriter(fs, Encoding.Default);

            // The format is four lines of 1 or 0 for Beam, Column, Wall and Floor, then a
            // FloorNum[n] header, then the n names in listBox2. Load reads them in this exact
            // order.
            sw.Write(Convert.ToInt32(this.checkBox_Beam.IsChecked.Value).ToString() + "\r\n");
            sw.Write(Convert.ToInt32(this.checkBox_Column.IsChecked.Value).ToString() + "\r\n");
            sw.Write(Convert.ToInt32(this.checkBox_Wall.IsChecked.Value).ToString() + "\r\n");
            sw.Write(Convert.ToInt32(this.checkBox_Floor.IsChecked.Value).ToString() + "\r\n");

            sw.Write("FloorNum[" + listBox2.Items.Count.ToString() + "]\r\n");
            //listBox2数据存储
            foreach (string objItemString in listBox2.Items)
                sw.Write(objItemString + "\r\n");

            // Closing the writer flushes its buffered text into the stream before the stream is
            // closed.
            sw.Close();//写入
            sw.Dispose();
            fs.Close();
            fs.Dispose();
        }

        //数据加载处理
        private void PlugIn001001LoadComInfo() 
        {
            //拼接文件名：模板名称
            string fileDir = doc.PathName.Remove(doc.PathName.LastIndexOf("\\"));
            string fileName = null;
            if (doc.Title.Contains(".rvt"))
            {
                fileName = doc.Title.Remove(doc.Title.LastIndexOf(".rvt"));
            }
            else
            {
                fileName = doc.Title;
            }

            // With no file, the checkboxes keep their initial state and every level stays in
            // listBox1.
            if (File.Exists(fileDir + "\\" + fileName + "[ProData]" + @"\PlugIn001001.dat"))
            {
                StreamReader sr = new StreamReader(fileDir + "\\" + fileName + "[ProData]" + @"\PlugIn001001.dat", Encoding.Default);

                // Any line other than "1", including null at end of file, leaves the box
                // unchecked.
                if (sr.ReadLine() == "1")
                    this.checkBox_Beam.IsChecked = true;
                else
                    this.checkBox_Beam.IsChecked = false;

                if (sr.ReadLine() == "1")
                    this.checkBox_Column.IsChecked = true;
                else
                    this.checkBox_Column.IsChecked = false;

                if (sr.ReadLine() == "1")
                    this.checkBox_Wall.IsChecked = true;
                else
                    this.checkBox_Wall.IsChecked = false;

                if (sr.ReadLine() == "1")
                    this.checkBox_Floor.IsChecked = true;
                else
                    this.checkBox_Floor.IsChecked = false;

                string firstline = sr.ReadLine();
                // Only the zero-count header is checked; for any other header the stated count is
                // not used.
                if (firstline == "FloorNum[0]")
                {
                    sr.Close();
                    sr.Dispose();
                }
                else
                {
                    string tempStr = "";
                    //listBox2数据赋值等
                    while (tempStr != null)
                    {
                        tempStr = sr.ReadLine();
                        if (tempStr != null)
                        {
                            listBox2.Items.Add(tempStr);
                            listBox1.Items.Remove(tempStr);
                        }
                    }

                    sr.Close();
                    sr.Dispose();
                }
            }
        }
    }
}

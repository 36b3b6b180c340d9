/*
 * Lets the user pick levels and sub-discipline entries in a WPF dialog, lists the Revit views that
 * match both, and hands those views back to the caller. The caller fills levList, zgcdataList and
 * listBox1's level names before showing the window. Levels move between listBox1 (available) and
 * listBox2 (chosen), and each move re-sorts the target list by level elevation. The filter button
 * fills listBox3 with matching view names, and OK turns those names back into View objects in
 * selectedviewList. Every way of leaving the window only hides it and sets flag, so the caller
 * reads flag and selectedviewList afterwards.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace PlugIn_Rev
{
    /// <summary>
    /// ViewShowWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ViewShowWindow : Window
    {
        /// <summary>
        /// Result code read by the caller: 1 after OK, 0 after Cancel or the title-bar close.
        /// </summary>
        public int flag = 0;
        Document doc;
        /// <summary>
        /// Levels that SortListboxItem uses to turn list box names back into elevations; names not
        /// found here are lost on the next sort.
        /// </summary>
        public List<Level> levList = new List<Level>();
        /// <summary>
        /// Rows shown in dataGrid_ZGC; each row has a name matched against the views' "子规程"
        /// parameter and a checked flag used by the filter.
        /// </summary>
        public List<ZGCData> zgcdataList = new List<ZGCData>();
        /// <summary>
        /// Views built from listBox3 by the OK button; it is only appended to, never cleared, in
        /// this class.
        /// </summary>
        public List<View> selectedviewList = new List<View>();
        /// <summary>
        /// True between a left press and the mouse-up in any of the three list boxes; move events
        /// only record items while it is set.
        /// </summary>
        bool inMouseSelectionMode = false;
        /// <summary>
        /// Items dragged over during the current press, shared by all three list boxes and emptied
        /// on each new press.
        /// </summary>
        List<ListBoxItem> selectedItems = new List<ListBoxItem>();

        public ViewShowWindow(Document revitdoc)
        {
            doc = revitdoc;
            this.InitializeComponent();
        }

        private void SortListboxItem(ListBox listbox)    //list内的排序参考数据是同namelist的实例，出现bug，直接在新的list上进行数据排序
        {
            // Works on a copy so removing entries never changes levList itself.
            List<Level> levListtemp = new List<Level>(levList.ToArray());
            // Walks backwards so removing an entry does not shift the indexes still to be visited.
            for (int i = levListtemp.Count - 1; i >= 0; i--)
            {
                if (!listbox.Items.Contains(levListtemp[i].Name)) levListtemp.Remove(levListtemp[i]);
            }
            // Ascending elevation, e.g. levels at 0, 3600 and -3000 end up in the order -3000, 0,
            // 3600.
            levListtemp.Sort(delegate (Level a, Level b)
            {
                return a.Elevation.CompareTo(b.Elevation);
            });
            // Rebuilds the list from the sorted levels, which also drops any item text that
            // matched no level.
            listbox.Items.Clear();
            foreach (Level i in levListtemp)
            {
                listbox.Items.Add(i.Name);
            }
        }


        private void button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            flag = 0;
            // Hides instead of closing so the caller can still read flag from this instance.
            this.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Goes from the last selected item down because each Remove shrinks SelectedItems;
            // insert position does not matter since the sort below reorders listBox2.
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

        private void button3_Click(object sender, RoutedEventArgs e)
        {
            // Moves every level name into listBox2, then sorts once at the end.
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

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Line breaks stack the button caption one character per line.
            button_Filter.Content = "筛\r\n选\r\n视\r\n图\r\n->";
            // Preselects the active view's level in whichever list box holds its name; GenLevel is
            // null for views not tied to a level.
            Level Lv = doc.ActiveView.GenLevel;
            if (Lv != null)
            {
                if (listBox1.Items.Contains(Lv.Name)) { listBox1.Focus(); listBox1.SelectedItem = Lv.Name; }
                else if (listBox2.Items.Contains(Lv.Name)) { listBox2.Focus(); listBox2.SelectedItem = Lv.Name; }
            }

            // Binds the grid to the caller-filled list; the All and None buttons change the same
            // objects.
            dataGrid_ZGC.ItemsSource = zgcdataList;
        }

        private void listBox1_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A new press clears the highlight left from the previous drag and starts recording
            // again.
            foreach (ListBoxItem itm in selectedItems)
            {
                itm.ClearValue(ListBoxItem.BackgroundProperty);
                itm.ClearValue(ListBoxItem.ForegroundProperty);
            }
            selectedItems.Clear();
            inMouseSelectionMode = true;
        }

        private void listBox1_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            inMouseSelectionMode = false;
            // Only acts when at least two items were dragged over and something is selected;
            // single clicks keep the ListBox's own selection.
            if (listBox1.SelectedIndex != -1 && selectedItems.Count != 0 && selectedItems.Count != 1)
            {
                int iMax = -1;
                int iMin = listBox1.Items.Count;
                // Finds the lowest and highest index among the dragged items, located by their
                // content.
                foreach (ListBoxItem temp in selectedItems)
                {
                    if (listBox1.Items.IndexOf(temp.Content) > iMax) iMax = listBox1.Items.IndexOf(temp.Content);
                    if (listBox1.Items.IndexOf(temp.Content) < iMin) iMin = listBox1.Items.IndexOf(temp.Content);
                }
                // Widens the range to include the selected index, e.g. dragged items at 2, 3 and 5
                // with SelectedIndex 1 give a range of 1 to 5.
                if (listBox1.SelectedIndex > iMax) iMax = listBox1.SelectedIndex;
                if (listBox1.SelectedIndex < iMin) iMin = listBox1.SelectedIndex;
                listBox1.SelectedItems.Clear();
                // Selects the whole contiguous range, including items the pointer skipped.
                for (int i = iMin; i <= iMax; i++) listBox1.SelectedItems.Add(listBox1.Items[i]);
            }
        }
        private void listBox1_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Does nothing unless the sender is a ListBoxItem, the drag is active and the left
            // button is still down.
            ListBoxItem item = (sender as ListBoxItem);
            if (item != null && inMouseSelectionMode && e.LeftButton == MouseButtonState.Pressed)
            {
                item.Background = SystemColors.HighlightBrush;
                item.SetValue(ListBoxItem.ForegroundProperty, SystemColors.HighlightTextBrush);
                if (!selectedItems.Contains(item)) selectedItems.Add(item);
            }
        }
        private void listBox1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Moves the single selected level on double click and re-sorts listBox2.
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

        private void button_OK_Click(object sender, RoutedEventArgs e)
        {
            // Refuses to finish while no level is chosen, even if listBox3 holds view names.
            if (listBox2.Items.Count == 0)
            {
                MessageBox.Show("未添加要操作的楼层标高"); return;
            }

            FilteredElementCollector coll = new FilteredElementCollector(doc);
            coll.OfClass(typeof(View));

            // Maps each name in listBox3 back to a View by name; the first view with an equal name
            // wins and names with no match add nothing.
            foreach (object name in listBox3.Items)
            {
                foreach (Element itm in coll)
                {
                    if (itm.Name == name as string)
                    {
                        selectedviewList.Add(itm as View);
                        break;
                    }
                }
            }

            // Marks OK so the caller knows selectedviewList is meant to be used.
            flag = 1;
            this.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Same drag-selection start as listBox1, sharing selectedItems and the mode flag.
        /// </summary>
        private void listBox2_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            foreach (ListBoxItem itm in selectedItems)
            {
                itm.ClearValue(ListBoxItem.BackgroundProperty);
                itm.ClearValue(ListBoxItem.ForegroundProperty);
            }
            selectedItems.Clear();
            inMouseSelectionMode = true;
        }

        private void listBox2_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            ListBoxItem item = (sender as ListBoxItem);
            if (item != null && inMouseSelectionMode && e.LeftButton == MouseButtonState.Pressed)
            {
                item.Background = SystemColors.HighlightBrush;
                item.SetValue(ListBoxItem.ForegroundProperty, SystemColors.HighlightTextBrush);
                if (!selectedItems.Contains(item)) selectedItems.Add(item);
            }
        }

        private void listBox2_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            inMouseSelectionMode = false;
            // Same range selection as listBox1's mouse-up, applied to listBox2.
            if (listBox2.SelectedIndex != -1 && selectedItems.Count != 0 && selectedItems.Count != 1)
            {
                int iMax = -1;
                int iMin = listBox2.Items.Count;
                foreach (ListBoxItem temp in selectedItems)
                {
                    if (listBox2.Items.IndexOf(temp.Content) > iMax) iMax = listBox2.Items.IndexOf(temp.Content);
                    if (listBox2.Items.IndexOf(temp.Content) < iMin) iMin = listBox2.Items.IndexOf(temp.Content);
                }
                if (listBox2.SelectedIndex > iMax) iMax = listBox2.SelectedIndex;
                if (listBox2.SelectedIndex < iMin) iMin = listBox2.SelectedIndex;
                listBox2.SelectedItems.Clear();
                for (int i = iMin; i <= iMax; i++) listBox2.SelectedItems.Add(listBox2.Items[i]);
            }
        }

        private void listBox3_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            foreach (ListBoxItem itm in selectedItems)
            {
                itm.ClearValue(ListBoxItem.BackgroundProperty);
                itm.ClearValue(ListBoxItem.ForegroundProperty);
            }
            selectedItems.Clear();
            inMouseSelectionMode = true;
        }

        private void listBox3_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            inMouseSelectionMode = false;
            // Same range selection as listBox1's mouse-up, applied to listBox3.
            if (listBox3.SelectedIndex != -1 && selectedItems.Count != 0 && selectedItems.Count != 1)
            {
                int iMax = -1;
                int iMin = listBox3.Items.Count;
                foreach (ListBoxItem temp in selectedItems)
                {
                    if (listBox3.Items.IndexOf(temp.Content) > iMax) iMax = listBox3.Items.IndexOf(temp.Content);
                    if (listBox3.Items.IndexOf(temp.Content) < iMin) iMin = listBox3.Items.IndexOf(temp.Content);
                }
                if (listBox3.SelectedIndex > iMax) iMax = listBox3.SelectedIndex;
                if (listBox3.SelectedIndex < iMin) iMin = listBox3.SelectedIndex;
                listBox3.SelectedItems.Clear();
                for (int i = iMin; i <= iMax; i++) listBox3.SelectedItems.Add(listBox3.Items[i]);
            }
        }

        private void listBox3_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            ListBoxItem item = (sender as ListBoxItem);
            if (item != null && inMouseSelectionMode && e.LeftButton == MouseButtonState.Pressed)
            {
                item.Background = SystemColors.HighlightBrush;
                item.SetValue(ListBoxItem.ForegroundProperty, SystemColors.HighlightTextBrush);
                if (!selectedItems.Contains(item)) selectedItems.Add(item);
            }
        }

        private void button_All_Click(object sender, RoutedEventArgs e)
        {
            // Checks every grid row so every sub-discipline takes part in the next filter.
            foreach (ZGCData i in zgcdataList) i.IsZGCChecked = true;
        }

        private void button_None_Click(object sender, RoutedEventArgs e)
        {
            foreach (ZGCData i in zgcdataList) i.IsZGCChecked = false;
        }

        private void button_Filter_Click(object sender, RoutedEventArgs e)
        {
            FilteredElementCollector coll = new FilteredElementCollector(doc);
            coll.OfClass(typeof(View));

            List<string> LevNameList = new List<string>();
            List<string> ZGCNameList = new List<string>();

            List<Element> filteredViewList = new List<Element>();

            // Gathers checked sub-discipline names and the chosen level names as the two match
            // sets.
            foreach (ZGCData i in zgcdataList) if (i.IsZGCChecked) ZGCNameList.Add(i.ZGCname); 
            foreach (object i in listBox2.Items)    LevNameList.Add(i as string);

            foreach (Element itm in coll)
            {
                // Skips views with no "子规程" parameter or no associated level, so they never reach
                // the two lookups below.
                if (itm.GetParameters("子规程").Count <= 0 || (itm as View).GenLevel == null) continue;
                // A view is kept only when its first "子规程" value is a checked name and its level
                // name is in listBox2.
                if (ZGCNameList.Contains( itm.GetParameters("子规程").First().AsString()) && LevNameList.Contains((itm as View).GenLevel.Name))
                    filteredViewList.Add(itm);
            }

            // Replaces any earlier filter result instead of adding to it.
            listBox3.Items.Clear();
            foreach (Element i in filteredViewList)   listBox3.Items.Add(i.Name);
        }

        private void listBox3_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double click drops that view name from the result without touching the level lists.
            listBox3.Items.Remove(listBox3.SelectedItem);
        }

        private void button_Delete_Click(object sender, RoutedEventArgs e)
        {
            // Removes from the end because each Remove shrinks SelectedItems.
            for (int i = listBox3.SelectedItems.Count - 1; i >= 0; i--)
                listBox3.Items.Remove(listBox3.SelectedItems[i]);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancels the close and hides the window, so the instance survives and flag reads 0 as
            // for Cancel.
            flag = 0;
            this.Visibility = System.Windows.Visibility.Collapsed;
            e.Cancel = true;
        }
    }
}

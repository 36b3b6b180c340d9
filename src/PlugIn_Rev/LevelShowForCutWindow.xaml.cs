/*
 * Drives a dialog for picking Revit levels by moving level names between two list boxes, from
 * listBox1 into listBox2 and back, using buttons, double-clicks or a mouse drag. Names shown are
 * resolved against levList and re-sorted by elevation after every transfer. OK succeeds only when
 * listBox2 holds at least one name; it sets flag to 1 and hides the window. Cancel sets flag to 0
 * and also hides the window, so the object and its lists stay readable after either choice. Both
 * list boxes share one drag-selection state, and Alt+F4 is swallowed while Alt is tracked as held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Autodesk.Revit.DB;

namespace PlugIn_Rev
{
    /// <summary>
    /// LevelShowForCutWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LevelShowForCutWindow : Window
    {
        private Document doc;
        /// <summary>
        /// Result code: 0 after Cancel, 1 after a successful OK.
        /// </summary>
        public int flag = 0;
        /// <summary>
        /// Level pool used to map list box names back to elevations; a name with no matching level
        /// here is dropped on the next sort.
        /// </summary>
        public List<Level> levList = new List<Level>();
        public LevelShowForCutWindow(Document revitdoc)
        {
            doc = revitdoc;
            InitializeComponent();
        }
        /// <summary>
        /// 对控件Items字符串进行排序
        /// </summary>
        private void SortListboxItem(ListBox listbox)
        {
            // Works on a copy so the shared levList is left untouched.
            List<Level> templevelList = new List<Level>(levList.ToArray());
            // Walks backwards so removing an entry does not skip the next one; what remains are
            // the levels whose names the list box currently shows.
            for (int i = templevelList.Count - 1; i >= 0; i--)
            {
                if (!listbox.Items.Contains(templevelList[i].Name))
                {
                    templevelList.Remove(templevelList[i]);
                }
            }
            // Ascending elevation, e.g. levels at 3000, 0 and 6000 end up listed as 0, 3000, 6000.
            templevelList.Sort((a, b) => (a.Elevation.CompareTo(b.Elevation)));
            // The list box is rebuilt from the sorted levels, so any item that matched no level in
            // levList disappears here.
            listbox.Items.Clear();
            foreach (Level lev in templevelList)
            {
                listbox.Items.Add(lev.Name);
            }
        }
        private void button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            flag = 0;
            // Hidden rather than closed, so the window can be read or shown again.
            Visibility = System.Windows.Visibility.Hidden;
        }
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Iterates from the end because each Remove shrinks SelectedItems; the insert position
            // does not matter since the target is re-sorted right after.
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
            // Moves every item, not just the selection, again backwards because the source shrinks
            // on each pass.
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
            // Preselects the active view's own level in whichever list already holds its name;
            // views with no associated level are skipped.
            Level activelevel = doc.ActiveView.GenLevel;
            if (activelevel != null)
            {
                if (listBox1.Items.Contains(activelevel.Name))
                {
                    listBox1.Focus();
                    listBox1.SelectedItem = activelevel.Name;
                }
                else if (listBox2.Items.Contains(activelevel.Name))
                {
                    listBox2.Focus();
                    listBox2.SelectedItem = activelevel.Name;
                }
            }
        }

        /// <summary>
        /// Drag-selection state shared by both list boxes: the flag is set on left button down and
        /// cleared on mouse up, and the list collects the items the pointer passed over.
        /// </summary>
        private bool inMouseSelectionMode = false;
        List<ListBoxItem> selectedItems = new List<ListBoxItem>();
        /// <summary>
        /// Tracks whether Alt is held so Alt+F4 can be blocked.
        /// </summary>
        bool AltDown = false;

        private void listBox1_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Restores the default colours of items highlighted by the previous drag before a new
            // one starts.
            foreach (ListBoxItem item in selectedItems)
            {
                item.ClearValue(ListBoxItem.BackgroundProperty);
                item.ClearValue(ListBoxItem.ForegroundProperty);
            }
            selectedItems.Clear();
            inMouseSelectionMode = true;
        }
        private void listBox1_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            inMouseSelectionMode = false;
            // The range logic runs only when two or more items were dragged over and something is
            // selected; a plain click keeps the normal selection.
            if (listBox1.SelectedIndex != -1 && selectedItems.Count != 0 && selectedItems.Count != 1)
            {
                // Starts outside the valid index range so the first item always replaces both
                // bounds.
                int iMax = -1;
                int iMin = listBox1.Items.Count;
                foreach (ListBoxItem item in selectedItems)
                {
                    if (listBox1.Items.IndexOf(item.Content) > iMax)
                        iMax = listBox1.Items.IndexOf(item.Content);
                    if (listBox1.Items.IndexOf(item.Content) < iMin)
                        iMin = listBox1.Items.IndexOf(item.Content);
                }
                // The clicked item also widens the range, e.g. dragged items at indices 2 and 5
                // with SelectedIndex 7 select 2 through 7.
                if (listBox1.SelectedIndex > iMax)
                    iMax = listBox1.SelectedIndex;
                if (listBox1.SelectedIndex < iMin)
                    iMin = listBox1.SelectedIndex;
                listBox1.SelectedItems.Clear();
                for (int i = iMin; i <= iMax; i++)
                    listBox1.SelectedItems.Add(listBox1.Items[i]);
            }
        }

        private void listBox1_PreviewMouseMove(object sender, MouseEventArgs e)
        {

            // Does something only when the sender is a ListBoxItem; other senders are ignored.
            ListBoxItem listBoxItem = sender as ListBoxItem;
            if (listBoxItem != null && inMouseSelectionMode && e.LeftButton == MouseButtonState.Pressed)
            {
                // Paints the item with the system highlight colours so the drag shows before the
                // selection is applied on mouse up.
                listBoxItem.Background = SystemColors.HighlightBrush;
                listBoxItem.SetValue(ListBoxItem.ForegroundProperty, SystemColors.HighlightTextBrush);
                if (!selectedItems.Contains(listBoxItem))
                    selectedItems.Add(listBoxItem);
            }
        }
        private void listBox1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Moves the single selected item to the other list, which is then re-sorted by
            // elevation.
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
            // OK is refused while no level has been chosen; the window stays open.
            if (listBox2.Items.Count == 0)
            {
                MessageBox.Show("未添加要操作的楼层标高");
            }
            else
            {
                flag = 1;
                Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void listBox2_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            foreach (ListBoxItem item in selectedItems)
            {
                item.ClearValue(ListBoxItem.BackgroundProperty);
                item.ClearValue(ListBoxItem.ForegroundProperty);
            }
            selectedItems.Clear();
            inMouseSelectionMode = true;
        }

        private void listBox2_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            ListBoxItem listBoxItem = sender as ListBoxItem;
            if (listBoxItem != null && inMouseSelectionMode && e.LeftButton == MouseButtonState.Pressed)
            {
                listBoxItem.Background = SystemColors.HighlightBrush;
                listBoxItem.SetValue(ListBoxItem.ForegroundProperty, SystemColors.HighlightTextBrush);
                if (!selectedItems.Contains(listBoxItem))
                    selectedItems.Add(listBoxItem);
            }
        }
        private void listBox2_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            inMouseSelectionMode = false;
            if (listBox2.SelectedIndex != -1 && selectedItems.Count != 0 && selectedItems.Count != 1)
            {
                int iMax = -1;
                int iMin = listBox2.Items.Count;
                foreach (ListBoxItem item in selectedItems)
                {
                    if (listBox2.Items.IndexOf(item.Content) > iMax)
                        iMax = listBox2.Items.IndexOf(item.Content);
                    if (listBox2.Items.IndexOf(item.Content) < iMin)
                        iMin = listBox2.Items.IndexOf(item.Content);
                }
                if (listBox2.SelectedIndex > iMax)
                    iMax = listBox2.SelectedIndex;
                if (listBox2.SelectedIndex < iMin)
                    iMin = listBox2.SelectedIndex;
                listBox2.SelectedItems.Clear();
                for (int i = iMin; i <= iMax; i++)
                    listBox2.SelectedItems.Add(listBox2.Items[i]);
            }
        }
        private void Grid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // With Alt held, WPF reports keys through SystemKey, which is why that property is
            // checked rather than Key.
            if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
            {
                AltDown = true;
            }
            else if (e.SystemKey == Key.F4)
            {
                // Marking the event handled stops Alt+F4 from closing the window, so it can only
                // be dismissed through OK or Cancel.
                if (AltDown)
                    e.Handled = true;
            }
        }

        private void Grid_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
            {
                AltDown = false;
            }
        }
    }
}

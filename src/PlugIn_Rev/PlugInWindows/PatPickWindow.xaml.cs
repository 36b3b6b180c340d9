/*
 * Drafting fill pattern picker that highlights the item under the mouse and reports its name in
 * patname. Window_Loaded lists a no-fill entry followed by the name of every drafting
 * FillPatternElement in the document. Hovering picks an item, and releasing the mouse button hides
 * the window so the caller can read patname.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Autodesk.Revit.DB;

namespace PlugIn_Rev.PlugInWindows
{
    /// <summary>
    /// PatPickWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PatPickWindow : Window
    {
        Document doc;

        /// <summary>
        /// Set to the text of the last highlighted item. It becomes null if the mouse moves before
        /// any item has been highlighted, because the initial selectedItem has no content.
        /// </summary>
        public string patname = "";

        /// <summary>
        /// Every item ever hovered is kept here so its highlight can be cleared on later moves.
        /// </summary>
        List<ListBoxItem> selectedItemList = new List<ListBoxItem>();

        ListBoxItem selectedItem = new ListBoxItem();

        public PatPickWindow(Document revitdoc)
        {
            doc = revitdoc;
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            FilteredElementCollector fec = new FilteredElementCollector(doc);
            fec.OfClass(typeof(FillPatternElement));


            listBox.Items.Add("<无填充>");
            foreach (Element e1 in fec)
            {
                if ((e1 as FillPatternElement).GetFillPattern().Target == FillPatternTarget.Drafting)
                    listBox.Items.Add(e1.Name);
            }
        }

        private void listBox_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Sender is a ListBoxItem only when the handler is attached to an item. Otherwise
            // itemA is null, the highlights are just cleared and the last choice stays.
            ListBoxItem itemA = sender as ListBoxItem;
            if (!selectedItemList.Contains(itemA) && itemA != null)
                selectedItemList.Add(itemA);

            foreach (ListBoxItem item in selectedItemList)
            {
                item.ClearValue(ListBoxItem.BackgroundProperty);
                item.ClearValue(ListBoxItem.ForegroundProperty);
            }

            if (itemA != null)
                if (e.LeftButton != MouseButtonState.Pressed)
                {
                    itemA.Background = SystemColors.HighlightBrush;
                    itemA.SetValue(ListBoxItem.ForegroundProperty,
                        SystemColors.HighlightTextBrush);
                    selectedItem = itemA;
                }
            
            patname = selectedItem.Content as string;

            listBox.SelectedItem = selectedItem;
        }

        private void listBox_MouseDown(object sender, MouseButtonEventArgs e)
        {
            
        }

        private void listBox_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Hidden rather than closed, so the same window can be shown again; the selection is
            // reset for the next time.
            this.Visibility = System.Windows.Visibility.Hidden;
            listBox.SelectedIndex = -1;
        }
        
    }
}

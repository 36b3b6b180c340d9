/*
 * Modeless window that lets the user pick one of seven color checks and passes the choice to
 * CheckByColorExecuteEvent through an ExternalEvent. The handler and the event are created in
 * Window_Loaded, so the clicks rely on that having run. Each click sets handler.key and then
 * raises the event, which Revit runs later in its own API context.
 */
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace PlugIn_Rev.PlugInWindows
{
    /// <summary>
    /// CheckByColorWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CheckByColorWindow : Window
    {
        Autodesk.Revit.UI.ExternalCommandData commandData;
        public CheckByColorWindow(Autodesk.Revit.UI.ExternalCommandData commandData)
        {
            this.commandData = commandData;
            this.InitializeComponent();
        }
        /// <summary>
        /// Created once per window in Window_Loaded and reused by every click.
        /// </summary>
        CheckByColorExecuteEvent handler = null;
        ExternalEvent externalEvent = null;
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            handler = new CheckByColorExecuteEvent();
            handler.commandData = commandData;
            // The handler resets this button's label and enabled state during Execute.
            handler.buttonOK = this.button;
            externalEvent = ExternalEvent.Create(handler);
        }


        //一个整数变量，表示选择的按颜色标记模式
        //1'楼板厚度；2'楼板偏移量；3'梁类型；4'梁偏移量；5'梁/板偏移量；6'墙类型；7'柱类型 
        int fuctionkey = 0;
        /// <summary>
        /// The grid is handed over on each click. If no radio button is checked, fuctionkey keeps
        /// its previous value; that value is 0 before any mode has been chosen, so Execute would
        /// take the delete path.
        /// </summary>
        private void button_Click(object sender, RoutedEventArgs e)
        {
            handler.datagrid = dataGrid;
            if (radioButton1.IsChecked == true)
            {
                fuctionkey = 1;
                // The header of column 1 names what the grid values stand for in the chosen mode.
                dataGrid.Columns[1].Header = "楼板类型名称";
            }
            else if (radioButton2.IsChecked == true)
            {
                fuctionkey = 2;
                dataGrid.Columns[1].Header = "楼板偏移量(mm)";
            }
            else if (radioButton3.IsChecked == true)
            {
                fuctionkey = 3;
                dataGrid.Columns[1].Header = "梁段类型名称";
            }
            else if (radioButton4.IsChecked == true)
            {
                fuctionkey = 4;
                dataGrid.Columns[1].Header = "梁段偏移量(mm)";
            }
            else if (radioButton5.IsChecked == true)
            {
                fuctionkey = 5;
                dataGrid.Columns[1].Header = "梁/板偏移量(mm)";
            }
            else if (radioButton6.IsChecked == true)
            {
                fuctionkey = 6;
                dataGrid.Columns[1].Header = "墙类型名称";
            }
            else if (radioButton7.IsChecked == true)
            {
                fuctionkey = 7;
                dataGrid.Columns[1].Header = "柱类型名称";
            }
            handler.key = fuctionkey;
            // Raise only queues the request; the grid is filled when Revit calls Execute.
            externalEvent.Raise();

            
        }
        private void button_Clear_Click(object sender, RoutedEventArgs e)
        {
            // Key 0 makes Execute delete the color filters. The window closes right after raising,
            // before Execute runs.
            fuctionkey = 0;
            handler.key = fuctionkey;

            externalEvent.Raise();
            this.Close();
        }

        private void button_Close_Click(object sender, RoutedEventArgs e)
        {
            // Key -1 makes Execute commit an empty transaction and change nothing.
            fuctionkey = -1;
            handler.key = fuctionkey;

            externalEvent.Raise();
            this.Close();
        }

    }
    /// <summary>
    /// Row item for the grid: Execute wraps each dataList string in one instance.
    /// </summary>
    public class namedata
    {
        
        public string Names { get; set; }
        
            
        
    }
}

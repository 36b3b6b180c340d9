/*
 * Runs a color-coding check on the active Revit view from a modeless window and shows the result
 * in a WPF DataGrid. CheckByColorExecuteEvent is raised through an ExternalEvent, so Execute runs
 * inside Revit's API context. Before each raise the window sets key, datagrid and buttonOK, and
 * key chooses clear, close or one of seven checks. Execute gets a list of distinct values from
 * PlugInMethod, binds them as grid rows and paints the first cell of each row with a generated
 * color. DataGridPlus supplies the extension methods that reach those cells, scrolling rows into
 * view when their containers have not been generated yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Autodesk.Revit.UI.Selection;
using System.Windows.Media;

namespace PlugIn_Rev.PlugInWindows{
    /// <summary>
    /// Extension helpers that turn an item index into a generated row or cell container. Containers
    /// exist only for realized rows, which is why each lookup is retried after scrolling.
    /// </summary>
    public static class DataGridPlus
    {
        // 获取dataGrid指定单元格内的数据
        public static DataGridCell GetCell(this DataGrid dataGrid, int rowIndex, int columnIndex)
        {
            // Cell lookup goes through the row first. The cells of a row live inside its
            // DataGridCellsPresenter, which is found by a depth-first search of the row's visual
            // tree.
            DataGridRow row = dataGrid.GetRow(rowIndex);
            if (row != null)
            {
            DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(row);

            // try to get the cell but it may possibly be virtualized
                DataGridCell cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex);
            // A null container means the cell for this column has not been generated. Scrolling
            // the row and column into view generates it, and then the lookup is repeated once; the
            // result can still be null.
            if (cell == null)
            {
                // now try to bring into view and retreive the cell
                dataGrid.ScrollIntoView(row, dataGrid.Columns[columnIndex]);
                    cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex);
            }
            return cell;
            }
            else
            return null;
        }

        // 获取dataGrid指定行内的数据
        public static DataGridRow GetRow(this DataGrid dataGrid, int rowIndex)
        {
            // ContainerFromIndex returns null for rows that are virtualized away. UpdateLayout
            // plus ScrollIntoView realizes the row so the second lookup can succeed; it can still
            // return null.
            DataGridRow rowContainer = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex);
            if (rowContainer == null)
            {
                // may be virtualized, bring into view and try again
                dataGrid.UpdateLayout();
            dataGrid.ScrollIntoView(dataGrid.Items[rowIndex]);
                rowContainer = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex);
            }
            return rowContainer;
        }

        // 用于搜索指定父项下的指定类型的子项
        public static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            // Depth-first search: each child is tested, then its own subtree is searched before
            // the next sibling. The first match ends the loop, and default(T), which is null,
            // comes back when nothing matches.
            T child = default(T);
            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }

    }
    
    public class CheckByColorExecuteEvent : IExternalEventHandler
    {
        /// <summary>
        /// Mode set by the window before each Raise: 0 deletes the color filters, -1 changes
        /// nothing, and 1 to 7 choose which check Execute runs.
        /// </summary>
        public int key = 0;
        /// <summary>
        /// Values from the last check; each string becomes one grid row and one color. A key
        /// outside 0 to 7 leaves the previous list in place.
        /// </summary>
        public List<string> dataList= new List<string>();

        /// <summary>
        /// Supplied by the window; Execute reads the Revit application from it to pass to the
        /// checks and to get the background color.
        /// </summary>
        public ExternalCommandData commandData;
        /// <summary>
        /// The grid and the button are window controls handed in by the window, and Execute writes
        /// to them from inside the external event callback.
        /// </summary>
        public DataGrid datagrid;
        public Button buttonOK;

        public CheckByColorExecuteEvent()
        {
            
        }

        /// <summary>
        /// Called by Revit when the ExternalEvent is raised. All document changes happen inside one
        /// transaction, which is committed on every path, including the early returns for key 0 and
        /// -1.
        /// </summary>
        public void Execute(UIApplication uiapp)
        {
            PlugInMethod PlugInM = new PlugInMethod();
            Document doc = uiapp.ActiveUIDocument.Document;
            Autodesk.Revit.ApplicationServices.Application app = commandData.Application.Application;

            using (Transaction trans = new Transaction(doc, "设置-颜色过滤器"))
            {
                trans.Start();
                if (this.key == 0)
                {
                    // Deletes the filters whose names use this prefix, then commits and leaves the
                    // OK button untouched.
                    PlugInM.DeleteFilterOfColor_Rev(doc, "颜色区分# -");
                    trans.Commit();
                    return;
                }
                else if (this.key == -1)
                {
                    // Close mode: there is nothing to change, so the transaction is committed
                    // empty.
                    trans.Commit();
                    return;
                }

                // The button stays disabled for the rest of the run and gets its apply label back
                // after the transaction commits.
                buttonOK.Content = "正在涂色...";
                buttonOK.IsEnabled = false;

                // Earlier color filters are taken off the active view first. Regenerate refreshes
                // the document before the view's filter list is read.
                PlugInM.RemoveFilterOfColorFromView_Rev(doc, doc.ActiveView, "颜色区分# -");
                doc.Regenerate();

                // Read before the check runs, so the list holds the filters that are on the view
                // at this point.
                ICollection<ElementId> filterIds = doc.ActiveView.GetFilters();
                List<OverrideGraphicSettings> temOGS = new List<OverrideGraphicSettings>();
                List<bool> temV = new List<bool>();

                if (this.key == 1)
                    this.dataList = PlugInM.CheckFloorThicknessByColor_Rev(doc, app);
                else if (this.key == 2)
                    this.dataList = PlugInM.CheckFloorOffsetByColor_Rev(doc, app);
                else if (this.key == 3)
                    this.dataList = PlugInM.CheckBeamTypeByColor_Rev(doc, app);
                else if (this.key == 4)
                    this.dataList = PlugInM.CheckBeamOffsetByColor_Rev(doc, app);
                else if (this.key == 5)
                    this.dataList = PlugInM.CheckBeamAndFloorOffsetByColor_Rev(doc, app);
                else if (this.key == 6)
                    this.dataList = PlugInM.CheckWallTypeByColor_Rev(doc, app);
                else if (this.key == 7)
                    this.dataList = PlugInM.CheckColumnTypeByColor_Rev(doc, app);
                
                List<namedata> nameItems = new List<namedata>();
                foreach (string str in dataList)
                {
                    namedata ndata = new namedata();
                    ndata.Names = str;
                    nameItems.Add(ndata);
                }
                
                datagrid.ItemsSource = nameItems;
                // Colors are read from index 1 up to dataList.Count, so index 0 is never used.
                // With 3 values, tempColors[1], [2] and [3] paint rows 0, 1 and 2.
                List<Autodesk.Revit.DB.Color> tempColors = PlugInCommonTool.GetColorGroup(dataList.Count, app.BackgroundColor);
                for (int i = 1; i <= dataList.Count; i++)
                {
                    SolidColorBrush brush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(tempColors[i].Red, tempColors[i].Green, tempColors[i].Blue));
                    // Row i - 1 gets the i-th color. GetCell scrolls the grid when the row or cell
                    // is virtualized.
                    datagrid.GetCell(i - 1, 0).Background = brush;
                }
                
                // The overrides and visibility of each filter are saved, and then the filter is
                // removed from the view.
                foreach (ElementId eId in filterIds)
                {
                    temOGS.Add(doc.ActiveView.GetFilterOverrides(eId));
                    temV.Add(doc.ActiveView.GetFilterVisibility(eId));
                    doc.ActiveView.RemoveFilter(eId);
                }
                int index = 0;
                // The second pass writes the saved settings back. The index works because both
                // loops walk filterIds in the same order, so temOGS[index] and temV[index] belong
                // to that filter.
                foreach (ElementId eId in filterIds)
                {
                    doc.ActiveView.SetFilterOverrides(eId, temOGS[index]);
                    doc.ActiveView.SetFilterVisibility(eId, temV[index]);
                    index++;
                }

                trans.Commit();
            }
            buttonOK.Content = "应用";
            buttonOK.IsEnabled = true;
        }

        /// <summary>
        /// Name that Revit reports for this external event handler.
        /// </summary>
        public string GetName()
        {
            return "ColorWins";
        }

    }
}

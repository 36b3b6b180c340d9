/*
 * Colors the structural framing in the active Revit view by section size, and recolors matching
 * text notes to the same colors. Rectangular beam types are reduced to unique "WxH" size strings,
 * and one color is drawn per size. A first transaction normalizes text separators and deletes
 * texts that cannot carry a size. A second transaction replaces all view filters with one
 * solid-fill filter per size and moves each matching text to a per-size text note type. Size i
 * always pairs with color i + 1 and text note type i. A small WPF window below binds a data object
 * and draws a line on load.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;
using Autodesk.Revit.UI;
using PlugIn_Rev.PlugInWindows;
using ProjectPub_Rev;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace PlugIn_Rev
{
    /// <summary>
    /// 外部调用方法，用以调用直接添加到revit右键菜单的方法
    /// </summary>
    public partial class PlugInMethod
    {
        #region 添加视图标题
        private IntPtr active = IntPtr.Zero;  

        #endregion 

        #region 根据截面颜色判断梁尺寸
        public void CheckSquareBeamsizeByColor_Rev(Document doc, Autodesk.Revit.ApplicationServices.Application app)
        {
            #region 收集既有的元素
            List<string> beamsizelist = new List<string>();
            // A new collector is built for each query because filter calls such as OfClass narrow
            // and return the same collector, so reusing one would intersect the conditions.
            FilteredElementCollector collectors = new FilteredElementCollector(doc,doc.ActiveView.Id);
            List<Element> beamFamilylist = collectors.OfCategory(BuiltInCategory.OST_StructuralFraming).OfClass(typeof(FamilyInstance)).ToElements().ToList();
            collectors = new FilteredElementCollector(doc, doc.ActiveView.Id);
            List<Element> textlist = collectors.OfClass(typeof(TextElement)).ToElements().ToList();
            collectors = new FilteredElementCollector(doc);
            List<Element> textnotetypelist = collectors.OfClass(typeof(TextNoteType)).ToElements().ToList();
            collectors = new FilteredElementCollector(doc);
            IList<Element> viewfilterlist = collectors.OfClass(typeof(ParameterFilterElement)).ToElements();

            collectors = new FilteredElementCollector(doc);
            collectors.OfClass(typeof(FillPatternElement));
            // LINQ First throws if the document has no solid fill pattern; this fill later paints
            // the cut and surface patterns of every size filter.
            FillPatternElement solidfill = collectors.First(f => (f as FillPatternElement).GetFillPattern().IsSolidFill) as FillPatternElement;
            foreach (Element ele in beamFamilylist)
            {
                FamilyInstance beam = ele as FamilyInstance;
                // Only instances whose family name contains both 矩形 and 梁 count toward the size
                // list.
                if (beam.Symbol.Family.Name.Contains("矩形") && beam.Symbol.Family.Name.Contains("梁"))
                {
                    // Separators are normalized before size extraction, e.g. "300 X 600" becomes
                    // "300 x 600", then "300 x600", then "300x600".
                    String str = (beam.Symbol.Name.Replace("*","x").Replace("X","x").Replace("x ","x").Replace(" x","x"));
                    str = PlugInCommonTool.GetBeamSizeFromSymbolname(str);
                    // Duplicates are dropped while first-seen order is kept, so each size appears
                    // once and gets one filter and color.
                    if (!beamsizelist.Contains(str)) { beamsizelist.Add(str); }
                }
            }
            int order = 0;
            // Moves sizes whose part after the first x has four characters to the front by
            // swapping. For example, ["250x500","300x1000","200x400","400x1200"] becomes
            // ["300x1000","400x1200","200x400","250x500"]. Each entry must contain an x for wh[1]
            // to exist.
            for(int i = 0; i < beamsizelist.Count; i++)
            {
                string  temp = null;
                string[] wh = beamsizelist[i].Split('x');
                if (wh[1].Length == 4)
                {
                    temp = beamsizelist[order];
                    beamsizelist[order] = beamsizelist[i];
                    beamsizelist[i] = temp;
                    order++;
                }
            }
            // Colors are read at index i + 1 for size i, so this list must hold at least Count + 1
            // entries.
            List<Color> colorgroup = PlugInCommonTool.GetColorGroup(beamsizelist.Count, app.BackgroundColor);
            // The view's current filter ids are captured here so the second transaction can remove
            // them.
            ICollection<ElementId> viewfilteridlist = doc.ActiveView.GetFilters();
            using (Transaction newtransaction = new Transaction(doc, "DeleteText"))
            {
                newtransaction.Start();
                ICollection<ElementId> deltext = new List<ElementId>();
                foreach (Element ele in textlist)
                {
                    TextElement temp = ele as TextElement;
                    // Order matters: "*" is replaced before " * ", so "300 * 600" becomes "300 x
                    // 600" and is then collapsed to "300x600" by the last replace.
                    temp.Text = temp.Text.Replace("X", "x");
                    temp.Text = temp.Text.Replace("*", "x");
                    temp.Text = temp.Text.Replace(" * ", "x");
                    temp.Text = temp.Text.Replace(" X ", "x");
                    temp.Text = temp.Text.Replace(" x ", "x");
                }
                foreach (Element ele in textlist)
                {
                    TextElement temp = ele as TextElement;
                    // A text is deleted only if it has none of x, L or ".", so a bare "200" goes
                    // while "KL1" or "300x600" stays.
                    if (!temp.Text.Contains("x") && !temp.Text.Contains("L") && !temp.Text.Contains(".")) deltext.Add(temp.Id);

                }
                doc.Delete(deltext);
                newtransaction.Commit();
            }
            // Texts are collected again so that deleted elements are not touched later.
            collectors = new FilteredElementCollector(doc, doc.ActiveView.Id);
            textlist = collectors.OfClass(typeof(TextElement)).ToElements().ToList();
            #endregion
            using (Transaction newtransaction = new Transaction(doc,"Addfilter"))
            {
                newtransaction.Start();
                // Shading with edges makes the filters' solid surface colors visible.
                doc.ActiveView.DisplayStyle = DisplayStyle.ShadingWithEdges;
                foreach (ElementId id in viewfilteridlist)
                {
                    // Every filter on the view is removed, including any not made by this command.
                    doc.ActiveView.RemoveFilter(id);

                }
                //建立梁截面过滤选择器
                List<ElementId> beamcateid = new List<ElementId>();
                beamcateid.Add(new ElementId(BuiltInCategory.OST_StructuralFraming));
                ElementId constructtypeparaid = new ElementId(BuiltInParameter.SYMBOL_NAME_PARAM);
                for (int i = 0; i < beamsizelist.Count; i++)
                {
                    ParameterFilterElement thesizefilter = null;
                    try
                    {
                        // Create throws when a filter of this name already exists, for example
                        // from an earlier run. The catch then reuses that filter, found by name in
                        // the list collected at the start.
                        thesizefilter = ParameterFilterElement.Create(doc, "梁截面检查 - " + beamsizelist[i], beamcateid);
                        viewfilterlist.Add(thesizefilter);
                    }
                    catch
                    {
                        foreach (Element viewfilter in viewfilterlist)
                        {
                            if (viewfilter.Name == "梁截面检查 - " + beamsizelist[i])
                            {
                                thesizefilter = viewfilter as ParameterFilterElement;
                                break;
                            }
                        }
                    }
                    List<FilterRule> constructtypefilterlist = new List<FilterRule>();
                    string[] wh = beamsizelist[i].Split('x');
                    // Both contains rules must hold on the type name. For "300x600" the type name
                    // must contain both "300x" and "x600".
                    constructtypefilterlist.Add(ParameterFilterRuleFactory.CreateContainsRule(constructtypeparaid, wh[0] + "x", true));
                    constructtypefilterlist.Add(ParameterFilterRuleFactory.CreateContainsRule(constructtypeparaid, "x" + wh[1], true));
                    thesizefilter.SetElementFilter(new ElementParameterFilter(constructtypefilterlist));
                    OverrideGraphicSettings filtersetting = new OverrideGraphicSettings();
                    // Color i + 1 paints the surface, cut and projection lines of beams of size i.
                    filtersetting.SetSurfaceForegroundPatternColor(colorgroup[i + 1]);
                    filtersetting.SetCutForegroundPatternColor(colorgroup[i + 1]);
                    filtersetting.SetProjectionLineColor(colorgroup[i + 1]);
                    filtersetting.SetCutForegroundPatternId(solidfill.Id);
                    filtersetting.SetSurfaceForegroundPatternId(solidfill.Id);
                    doc.ActiveView.SetFilterOverrides(thesizefilter.Id, filtersetting);
                    doc.ActiveView.SetFilterVisibility(thesizefilter.Id, true);
                }
                //视图中没有文字：保留过滤器，无文字可改色
                if (textlist.Count == 0) { newtransaction.Commit(); return; }
                // Text note types are kept in the same order as the size list, so index i later
                // links text to size and color.
                List<TextNoteType> truethecolorTNT = new List<TextNoteType>();
                // The first text's type is the template for new types and the source of their font
                // size. It is read as a TextNoteType.
                Element thetextstyle = doc.GetElement(textlist[0].GetTypeId());
                foreach (String name in beamsizelist)
                {
                    int sign = 0;
                    foreach (Element ele in textnotetypelist)
                    {

                        // A type named for this size from an earlier run is reused instead of
                        // duplicated.
                        if (ele.Name == "梁截面检查 - " + name)
                        {
                            truethecolorTNT.Add(ele as TextNoteType);
                            sign = 1;
                            break;
                        }
                    }
                    if (sign == 0)
                    {
                        TextNoteType thetruecolorTNT = (thetextstyle as TextNoteType).Duplicate("梁截面检查 - " + name) as TextNoteType;
                        truethecolorTNT.Add(thetruecolorTNT);
                    }
                }
                List<string> checkconsistency = new List<string>();
                foreach (Element ele in textlist)
                {
                    TextElement te = ele as TextElement;
                    // Texts containing both L and "0x" are treated as full labels that carry a
                    // size, e.g. "KL1(2) 300x600".
                    if(te.Text.Contains("L") && te.Text.Contains("0x")) checkconsistency.Add(te.Text);
                }
                foreach (Element ele in textlist)
                {
                    string symbolname = "";
                    TextElement text = ele as TextElement;
                    // A text with L but no "0x" takes its size from a full label with the same
                    // prefix before "(". For example, "KL1(3)" adopts "KL1(2) 300x600". If several
                    // labels match, the last one wins.
                    if (text.Text.Contains("L") && !text.Text.Contains("0x")) 
                    {
                        string type = text.Text.Split('(')[0];
                        foreach(string s in checkconsistency)
                        {
                            string ss = s.Split('(')[0];
                            if(ss == type) symbolname = s;
                        }
                    }
                    else symbolname = text.Text;                
                    // Empty results and texts containing "." are not matched to a size.
                    if (symbolname != null && symbolname != "" && !symbolname.Contains("."))
                    {
                        symbolname = PlugInCommonTool.GetBeamSizeFromSymbolname(symbolname);
                        for (int i = 0; i < beamsizelist.Count; i++)
                        {
                            // Only texts whose extracted size equals a listed size change type.
                            // All other texts keep their type.
                            if (symbolname == beamsizelist[i]) text.ChangeTypeId(truethecolorTNT[i].Id);

                        }
                    }
                }
                Parameter textstylefont = thetextstyle.get_Parameter(BuiltInParameter.TEXT_SIZE);
                // Every colored type gets this template font size, so recolored texts keep a
                // uniform size.
                double thefontsizeofSTorTxtN = textstylefont.AsDouble();
                for (int i=0;i < truethecolorTNT.Count; i++)
                {
                    if (truethecolorTNT[i] == null) continue;
                    Parameter textcolor = truethecolorTNT[i].get_Parameter(BuiltInParameter.LINE_COLOR);
                    // Revit stores this color as red + green·256 + blue·65536. For example, R=255,
                    // G=0, B=0 gives (0·256+0)·256+255 = 255.
                    int txtcolor = (colorgroup[i + 1].Blue * 256 + colorgroup[i + 1].Green) * 256 + colorgroup[i + 1].Red;
                    textcolor.Set(txtcolor);
                    Parameter textbackground = truethecolorTNT[i].get_Parameter(BuiltInParameter.TEXT_BACKGROUND);
                    textbackground.Set(1);
                    Parameter fontsize = truethecolorTNT[i].get_Parameter(BuiltInParameter.TEXT_SIZE);
                    fontsize.Set(thefontsizeofSTorTxtN);
                    Parameter fixwide = truethecolorTNT[i].get_Parameter(BuiltInParameter.TEXT_WIDTH_SCALE);
                    fixwide.Set(1);

                }
                newtransaction.Commit();
            }
        }
        #endregion 
    }

    namespace PlugInWindows
    {
        /// <summary>
        /// BindingTestWindow.xaml 的交互逻辑
        /// </summary>
        public partial class BindingTestWindow : Window
        {
            /// <summary>
            /// The field starts with a placeholder object that Grid_Loaded replaces.
            /// </summary>
            BindingTestData data = new BindingTestData();

            public BindingTestWindow()
            {
                InitializeComponent();
            }

            /// <summary>
            /// On load, a fresh data object becomes the window's DataContext, so bindings read its
            /// Text. The canvas is then redrawn with a single line.
            /// </summary>
            private void Grid_Loaded(object sender, RoutedEventArgs e)
            {
                data = new BindingTestData();
                data.Text = "DJAJA";
                this.DataContext = data;
                canvas.Children.Clear();
                System.Windows.Shapes.Line l = new System.Windows.Shapes.Line();
                l.Stroke = System.Windows.Media.Brushes.Black;
                l.StrokeThickness = 3;
                l.Height = 130;
                l.Width = 160;
                l.X1 = 1160;
                l.Y1 = 0;
                // X2 evaluates to 10, so the line runs from (1160, 0) to (10, 30) inside a shape
                // sized 160 by 130.
                l.X2 = 1160 - 1150;
                l.Y2 = 0 + 30;
                canvas.Children.Add(l);
            }

            /// <summary>
            /// The message box shows Text before it is overwritten, so only the next click shows
            /// "2222".
            /// </summary>
            private void button_Click(object sender, RoutedEventArgs e)
            {
                button.Content = "以改变";
                MessageBox.Show(data.Text);
                data.Text = "2222";
            }
        }
    }
}

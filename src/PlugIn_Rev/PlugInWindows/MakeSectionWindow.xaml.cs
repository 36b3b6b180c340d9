// 错层剖面设置窗口（MakeSectionWindow.xaml 的交互逻辑）：载入时列出模型的填充区域类型；确定只隐藏窗口，随后读 textBox、comboBox
using System.Windows;
using Autodesk.Revit.DB;

namespace PlugIn_Rev.PlugInWindows
{
    public partial class MakeSectionWindow : Window
    {
        Document doc;

        public MakeSectionWindow(Document revitdoc)
        {
            doc = revitdoc;
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            FilteredElementCollector fec = new FilteredElementCollector(doc);
            fec.OfClass(typeof(FilledRegionType));
            foreach (Element e1 in fec)
            {
                comboBox.Items.Add(e1.Name);
            }
        }

        private void button_OK_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }
    }
}

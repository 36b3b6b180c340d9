// 错层剖面设置窗口（MakeSectionWindow.xaml 的交互逻辑）：确定只隐藏窗口，随后读 textBox、comboBox
using System.Windows;

namespace PlugIn_Rev.PlugInWindows
{
    public partial class MakeSectionWindow : Window
    {
        public MakeSectionWindow()
        {
            InitializeComponent();
        }

        private void button_OK_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }
    }
}

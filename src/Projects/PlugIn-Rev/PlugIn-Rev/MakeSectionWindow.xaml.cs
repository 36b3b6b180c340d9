// 错层剖面设置窗口（MakeSectionWindow.xaml 的交互逻辑）：确定/取消只隐藏窗口，命令随后读 textBox、comboBox
using System.Windows;

namespace PlugIn_Rev.PlugInWindows
{
    public partial class MakeSectionWindow : Window
    {
        public int flag = 0;//1 确定，0 取消

        public MakeSectionWindow()
        {
            InitializeComponent();
        }

        private void button_OK_Click(object sender, RoutedEventArgs e)
        {
            double ratio;
            if (!double.TryParse(textBox.Text, out ratio) || comboBox.SelectedItem == null)
            {
                MessageBox.Show("请输入正确的比例并选择填充区域类型"); return;
            }
            flag = 1;
            Hide();
        }

        private void button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            flag = 0;
            Hide();
        }

        //点关闭按钮时只隐藏；窗口已隐藏时（程序调用 Close）才真正关闭
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!IsVisible) return;
            flag = 0;
            e.Cancel = true;
            Hide();
        }
    }
}

// 构件类型变更窗口（ChangeTypeWindow.xaml 的交互逻辑）：循环中反复 ShowDialog，确定/取消只隐藏窗口
using System.Windows;

namespace PlugIn_Rev.PlugInWindows
{
    public partial class ChangeTypeWindow : Window
    {
        public int flag = 0;//1 确定，0 取消

        public ChangeTypeWindow()
        {
            InitializeComponent();
        }

        private void button_OK_Click(object sender, RoutedEventArgs e)
        {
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

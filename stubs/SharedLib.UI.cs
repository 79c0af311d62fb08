// Stand-in for the company's shared window library (MelsaRa.Shared.Lib.UI.*, MelsaRa.Shared.Lib.
// Controls.*), which is not part of this project and is served by no registry. MessageBoxEx hands on
// to WPF's MessageBox; the window extensions, which hook the library's own Win32 window chrome,
// leave a standard WPF window as it is.
using System.Windows;

namespace MelsaRa.Shared.Lib.UI.Dialogs
{
    public static class MessageBoxEx
    {
        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            return MessageBox.Show(text, caption, button, image);
        }
    }
}

namespace MelsaRa.Shared.Lib.Controls.MetroWindow.Extensions
{
    public static class MaximizeWindow
    {
        public static void InitMaximizeWindow(Window window)
        {
        }
    }

    public static class SingleInstanceEx
    {
        public static void InitSingleInstance(Window window)
        {
        }
    }

    public static class SnapLayoutEx
    {
        public static void InitSnapLayout(Window window)
        {
        }
    }
}

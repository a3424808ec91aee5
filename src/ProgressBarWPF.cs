using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;

namespace ZH.Common.WPF.Loadins
{
    public class ProgressBarWPF : Window
    {
        private readonly ProgressBar bar;
        private readonly TextBlock label = new TextBlock();

        public ProgressBarWPF(int total)
        {
            bar = new ProgressBar { Maximum = total, Height = 20 };
            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(bar);
            panel.Children.Add(label);
            Content = panel;
            Width = 300;
            SizeToContent = SizeToContent.Height;
        }

        // The export loop runs on the UI thread, so the dispatcher is pumped to repaint.
        public void ShowDiaLogProgressBar(int value, string text)
        {
            bar.Value = value;
            label.Text = text;
            Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
        }

        public void CloseProgressBar()
        {
            Close();
        }
    }
}

namespace ZH.Revit.Plugin.Common.Utils
{
    public static class WPFUtil
    {
        // Keeps the window above Revit's main window.
        public static void WindowTopOnRevit(Window window)
        {
            new WindowInteropHelper(window).Owner = Process.GetCurrentProcess().MainWindowHandle;
        }
    }
}
